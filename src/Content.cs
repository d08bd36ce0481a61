/*
 * Returns a Resources text asset's text, or logs an error and returns null when the asset is
 * missing.
 */
using UnityEngine;

public static class Content
{
	public static string LoadText(string path)
	{
		TextAsset asset = Resources.Load(path) as TextAsset;
		if (asset == null)
		{
			Debug.LogError("Unable to load " + path);
			return null;
		}
		return asset.text;
	}
}
