/// <summary>
/// Level id 7 has no script of its own: LevelBase's init and processEvent run for it.
/// </summary>
public class Level7 : LevelBase {
}
