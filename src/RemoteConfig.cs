/*
 * Keeps one ConfigData parsed from JSON text, exposed read-only through data. Init fills it from
 * the copy cached in PlayerPrefs, or from the bundled resource if none parses, and at the same
 * time starts a download of the remote copy. Update is registered with Middleware and polls that
 * download; a result that parses replaces data and is cached for the next Init. Init must run
 * before data is read, or data stays null.
 */
using UnityEngine;

public static class RemoteConfig
{
	const string configPlayerKey = "RemoteConfigPlayerKey";
	const string remoteURL = "https://config-host.example/content/data.txt";
	const string localConfigPath = "AppEngineProject/content/data"; // must not include ".txt" at end of path

	static ConfigData _data;
	static public ConfigData data { get { return _data; } private set { _data = value; } }

	static WWW www;	// for downloading remote config

	static RemoteConfig ()
	{
	}

	static public void Init ()
	{
		// The random query value makes each request URL differ between launches.
		string url = remoteURL + "?r=" + Random.value.ToString();
		www = new WWW (url);
		Middleware.AddUpdateDelegate (Update);
		// A previously downloaded config takes precedence over the bundled one.
		data = ReadConfigFromPlayerPrefs ();
		if (data == null) {
			data = ReadLocalConfig ();
		}
		if (data == null) {
			Debug.LogError ("Failed loading " + localConfigPath);
			return;
		}
	}

	static private ConfigData ReadConfigFromPlayerPrefs ()
	{
		if (!PlayerPrefs.HasKey (configPlayerKey)) {
			return null;
		}
		string configText = PlayerPrefs.GetString (configPlayerKey);
		if (configText == null || configText.Length <= 0) {
			Debug.LogError ("Invalid stored json file");
			return null;
		}
		return TryParse (configText);
	}

	static private ConfigData TryParse (string json)
	{
		ConfigData configData = null; // default return value is null
		try {
			// Any parse exception is logged and swallowed, so callers only ever see null on
			// failure.
			configData = LitJson.JsonMapper.ToObject<ConfigData> (json);
		} catch (System.Exception e) {
			Debug.LogError ("Failed parsing json string: " + e.ToString ());
		}
		return configData;
	}

	static private ConfigData ReadLocalConfig ()
	{
		TextAsset asset = Resources.Load (localConfigPath) as TextAsset;
		if (asset == null || asset.text == null || asset.text.Length <= 0) {
			Debug.LogError ("Unable to load " + localConfigPath);
			return null;
		}
		return TryParse (asset.text);
	}

	static void Update ()
	{
		// if no pendng www ... don't do anything
		if (www == null) {
			// Reached on the first call after a finished download set www to null.
			Middleware.RemoveUpdateDelegate (Update); // no longer need to check
			return;
		}
		// if www is done ... check results and Init with new data
		if (www.isDone) {
			if (www.error != null) {
				Debug.LogError ("Unable to retrieve remote config.");
			} else {
				string configText = www.text;
				if (configText != null && configText.Length > 0) {
					ConfigData configData = TryParse (configText);
					if (configData != null) {
						data = configData;
						// Only text that parsed is cached, so the next Init can read it back.
						PlayerPrefs.SetString (configPlayerKey, configText);
					}
				}
			}
			// On error or empty or bad text, data keeps its earlier value.
			www = null;
		}
	}

}
