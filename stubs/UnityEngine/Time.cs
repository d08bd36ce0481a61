// Stand-in for Unity's UnityEngine.Time: Player advances it one frame at a time.
namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; internal set; }
	}
}
