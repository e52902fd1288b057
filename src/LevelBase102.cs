/// <summary>
/// The elements of level id 102, which has no level script: autoCamera, the view CameraControls
/// pushes for it, and the notes. initLevel starts it as a level without a script (LevelBase.init)
/// and registers them through CameraControls.registerElement.
/// </summary>
public class LevelBase102 : LevelBase {
	public static Element
		autoCamera, note1, note2, note3;

	public static void initLevel() {
		init();
		LevelElements.register(typeof(LevelBase102));
	}
}
