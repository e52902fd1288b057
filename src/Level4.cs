/// <summary>
/// Level id 4 has no script of its own: LevelBase's init and processEvent run for it.
/// </summary>
public class Level4 : LevelBase {
}
