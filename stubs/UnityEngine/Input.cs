// Stand-in for Unity's UnityEngine.Input and KeyCode: Player sets the pointer, keys and tilt for each frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		Escape = 27
	}

	public static class Input
	{
		internal static bool held;
		internal static bool down;
		internal static bool up;
		internal static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

		// bottom-left origin, pixels
		public static Vector3 mousePosition { get; internal set; }

		public static Vector3 acceleration { get; internal set; } = new Vector3(0f, 0f, -1f);

		public static bool GetMouseButton(int button)
		{
			return button == 0 && held;
		}

		public static bool GetMouseButtonDown(int button)
		{
			return button == 0 && down;
		}

		public static bool GetMouseButtonUp(int button)
		{
			return button == 0 && up;
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return keysDown.Contains(key);
		}
	}
}
