/// <summary>
/// Level id 2 has no script of its own: LevelBase's init and processEvent run for it.
/// </summary>
public class Level2 : LevelBase {
}
