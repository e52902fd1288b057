/// <summary>
/// Level id 6 has no script of its own: LevelBase's init and processEvent run for it.
/// </summary>
public class Level6 : LevelBase {
}
