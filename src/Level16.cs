/// <summary>
/// Level id 16 has no script of its own: LevelBase's init and processEvent run for it.
/// </summary>
public class Level16 : LevelBase {
}
