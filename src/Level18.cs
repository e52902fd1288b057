/// <summary>
/// Level id 18 has no script of its own: LevelBase's init and processEvent run for it.
/// </summary>
public class Level18 : LevelBase {
}
