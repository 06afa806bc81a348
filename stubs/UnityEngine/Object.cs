// Stands in for Unity's UnityEngine.Object: the base of everything the engine holds.
namespace UnityEngine
{
	public class Object
	{
		public string name = string.Empty;
	}
}
