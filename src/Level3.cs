/// <summary>
/// Level id 3 has no script of its own: LevelBase's init and processEvent run for it.
/// </summary>
public class Level3 : LevelBase {
}
