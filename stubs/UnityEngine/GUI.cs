// Stand-in for Unity's UnityEngine.GUI: nothing is drawn.
namespace UnityEngine
{
	public static class GUI
	{
		public static Color color = Color.white;

		public static void DrawTexture(Rect position, Texture image)
		{
		}
	}
}
