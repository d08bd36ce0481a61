// Stand-in for the advert network plugin (full-screen interstitials, "more apps"): prints what is shown.
public static class Adverts
{
	public static void ShowFullscreen(System.Action onClosed = null)
	{
		UnityEngine.Debug.Log("[ad] fullscreen");
	}

	public static void ShowMoreApps()
	{
		UnityEngine.Debug.Log("[ad] more apps");
	}
}
