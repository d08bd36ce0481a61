// Stand-in for Unity's player loop: starts a MonoBehaviour and runs its frames with the input the host gives.
using System;
using System.Reflection;

namespace UnityEngine
{
	public static class Player
	{
		static MonoBehaviour behaviour;
		static MethodInfo update;
		static MethodInfo onGUI;

		public static T Start<T>() where T : MonoBehaviour, new()
		{
			Input.held = false;
			Input.down = false;
			Input.up = false;
			Input.keysDown.Clear();
			Input.acceleration = new Vector3(0f, 0f, -1f);
			Time.deltaTime = 0f;
			T started = new T();
			behaviour = started;
			update = Method("Update");
			onGUI = Method("OnGUI");
			Call(Method("Awake"));
			Call(Method("Start"));
			return started;
		}

		// one frame: Update, then OnGUI; the input edges last this frame only
		public static void Frame()
		{
			Time.deltaTime = 1f / 30f;
			Call(update);
			Call(onGUI);
			Input.down = false;
			Input.up = false;
			Input.keysDown.Clear();
		}

		public static void Wait(float seconds)
		{
			int frames = (int)Math.Round(seconds * 30f);
			for (int i = 0; i < frames; i++)
				Frame();
		}

		// x, y: pixels from the top-left corner
		public static void PointerDown(float x, float y)
		{
			Input.mousePosition = new Vector3(x, Screen.height - y, 0f);
			if (!Input.held)
			{
				Input.held = true;
				Input.down = true;
			}
		}

		public static void PointerUp()
		{
			if (Input.held)
			{
				Input.held = false;
				Input.up = true;
			}
		}

		public static void Tilt(float x)
		{
			Vector3 a = Input.acceleration;
			Input.acceleration = new Vector3(x, a.y, a.z);
		}

		// down in the next frame only
		public static void KeyDown(KeyCode key)
		{
			Input.keysDown.Add(key);
		}

		// the behaviour's method of that name, public or not (null when it has none)
		static MethodInfo Method(string name)
		{
			return behaviour.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
		}

		static void Call(MethodInfo m)
		{
			if (m != null)
				m.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
		}
	}
}
