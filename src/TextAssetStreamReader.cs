/*
 * Wraps a TextAsset's raw bytes in an in-memory stream so they can be read with StreamReader
 * methods. Instances come only from the two Create factories, which log and return null when the
 * asset is missing.
 */
using System.IO;
using UnityEngine;

public class TextAssetStreamReader : StreamReader
{
	private TextAssetStreamReader (Stream stream) : base (stream)
	{
	}

	public static TextAssetStreamReader Create (TextAsset textAsset)
	{
		if (textAsset == null) {
			Debug.Log ("TextAsset is null");
			return null;
		}

		Stream stream = new MemoryStream (textAsset.bytes);
		if (stream == null) {
			Debug.Log ("Error creating MemoryStream from text: " + textAsset.text);
			return null;
		}

		return new TextAssetStreamReader (stream);
	}

	public static TextAssetStreamReader Create (string textAssetPath)
	{
		TextAsset asset = Resources.Load (textAssetPath) as TextAsset;
		if (asset == null) {
			Debug.LogError ("Failed loading TextAsset: " + textAssetPath);
			return null;
		}
		// The asset is unloaded after the reader is built from its bytes.
		var reader = Create (asset);
		Resources.UnloadAsset (asset);
		return reader;
	}

}
