// Stand-in for Unity's UnityEngine.Application and RuntimePlatform.
using System;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		IPhonePlayer = 8,
		Android = 11
	}

	public static class Application
	{
		/// <summary>
		/// Writable here, unlike Unity's read-only property.
		/// </summary>
		public static RuntimePlatform platform = RuntimePlatform.OSXEditor;

		public static void OpenURL(string url)
		{
			Console.WriteLine("[url] " + url);
		}

		public static void Quit()
		{
			Console.WriteLine("[quit]");
		}
	}
}
