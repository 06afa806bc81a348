// Stands in for Unity's UnityEngine.Canvas: the root of a screen-space user interface.
namespace UnityEngine
{
	public class Canvas : Behaviour
	{
	}
}
