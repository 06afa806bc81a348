// Stands in for Unity's UnityEngine.Transform: a position and a rotation.
namespace UnityEngine
{
	public class Transform
	{
		public Vector3 position = Vector3.zero;
		public Quaternion rotation = Quaternion.identity;

		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			rotation = Quaternion.LookRotation(worldPosition - position, worldUp);
		}
	}
}
