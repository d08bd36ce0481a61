// Stand-in for Unity's UnityEngine.Object and MonoBehaviour.
namespace UnityEngine
{
	public class Object
	{
	}

	public class MonoBehaviour : Object
	{
	}
}
