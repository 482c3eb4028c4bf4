// Stand-in for the Android-specific helper component CustomAndroidUtils: game-state flags and text tweaks.

public class CustomAndroidUtils
{
	public static bool isGameLoaded;
	public static bool inMainMenu;
	public static bool isMysteryBoxActive;
	public static bool networkSignInErrorPopupShowing;

	private static CustomAndroidUtils _instance = new CustomAndroidUtils();

	public static CustomAndroidUtils Instance
	{
		get { return _instance; }
	}

	public string buildTag = string.Empty;

	public void PanelBuyButtonFix()
	{
	}

	public string AddAndroidBuildTag(string text)
	{
		return string.IsNullOrEmpty(buildTag) ? text : text + "\n" + buildTag;
	}

	public string AddAndroidCredits(string text)
	{
		return text;
	}

	public void PostIntroInit()
	{
	}
}
