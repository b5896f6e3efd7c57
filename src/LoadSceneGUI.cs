/// <summary>
/// The loading screen's download progress, 0 to 1.
/// </summary>
public class LoadSceneGUI
{
	public static float progress;
}
