// Stand-in for Unity's UnityEngine.Resources: text files from the output's Resources/ folder, blank placeholders for art and sound.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		// a TextAsset for <output>/Resources/<path>.txt; otherwise a silent AudioClip for a sound path,
		// or a blank Texture2D
		public static Object Load(string path)
		{
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
			if (File.Exists(file))
				return new TextAsset(File.ReadAllBytes(file));
			if (path.ToLowerInvariant().Contains("sound"))
				return new AudioClip();
			return new Texture2D();
		}

		public static void UnloadAsset(Object assetToUnload)
		{
		}

		public static void UnloadUnusedAssets()
		{
		}
	}

	public class TextAsset : Object
	{
		byte[] data;

		public TextAsset(byte[] bytes)
		{
			data = bytes;
		}

		public byte[] bytes { get { return data; } }
		public string text { get { return new StreamReader(new MemoryStream(data), true).ReadToEnd(); } }
	}

	public class Texture : Object
	{
	}

	// blank: every pixel is transparent
	public class Texture2D : Texture
	{
		public Color GetPixel(int x, int y)
		{
			return Color.clear;
		}
	}

	// silent
	public class AudioClip : Object
	{
	}
}
