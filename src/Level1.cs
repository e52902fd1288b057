/// <summary>
/// Level id 1 has no script of its own: LevelBase's init and processEvent run for it.
/// </summary>
public class Level1 : LevelBase {
}
