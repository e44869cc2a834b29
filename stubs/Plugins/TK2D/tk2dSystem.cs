// Stand-in for 2D Toolkit's tk2dSystem: the platform (resolution) name assets are loaded for.
public class tk2dSystem
{
	public static string CurrentPlatform { get; set; } = "";
}
