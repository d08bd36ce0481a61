// Stand-in for Unity's player loop: starts a MonoBehaviour and runs its frames with the input the host gives.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Player
	{
		static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();

		public static T Start<T>() where T : MonoBehaviour, new()
		{
			behaviours.Clear();
			Input.held = false;
			Input.down = false;
			Input.up = false;
			Input.keysDown.Clear();
			Input.acceleration = new Vector3(0f, 0f, -1f);
			Time.deltaTime = 0f;
			T behaviour = new T();
			behaviours.Add(behaviour);
			Call(behaviour, "Awake");
			Call(behaviour, "Start");
			return behaviour;
		}

		// one frame: Update of every behaviour, then OnGUI; the input edges last this frame only
		public static void Frame()
		{
			Time.deltaTime = 1f / 30f;
			foreach (MonoBehaviour b in behaviours.ToArray())
				Call(b, "Update");
			foreach (MonoBehaviour b in behaviours.ToArray())
				Call(b, "OnGUI");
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

		static void Call(MonoBehaviour b, string method)
		{
			MethodInfo m = b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (m == null)
				return;
			try
			{
				m.Invoke(b, null);
			}
			catch (TargetInvocationException e)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}
	}
}
