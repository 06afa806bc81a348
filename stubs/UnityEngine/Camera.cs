// Stands in for Unity's Camera, Physics and colliders: what a camera sees is only worked out as
// far as turning a screen point into a ray, and a ray is cast against sphere colliders.
using System;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		Rect viewport = new Rect(0f, 0f, 1f, 1f);

		/// <summary>
		/// Where the camera draws, in screen pixels.
		/// </summary>
		public Rect pixelRect
		{
			get { return new Rect(viewport.x * Screen.width, viewport.y * Screen.height, viewport.width * Screen.width, viewport.height * Screen.height); }
			set { viewport = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
		}

		public int pixelWidth { get { return (int)pixelRect.width; } }
		public int pixelHeight { get { return (int)pixelRect.height; } }
		public float aspect { get { Rect r = pixelRect; return r.height == 0f ? 1f : r.width / r.height; } }

		/// <summary>
		/// The screen pixel where a point of the world is seen, and its distance in front of the camera.
		/// </summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Rect r = pixelRect;
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float nx, ny;
			if (orthographic)
			{
				nx = p.x / (orthographicSize * aspect);
				ny = p.y / orthographicSize;
			}
			else
			{
				float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
				nx = p.z == 0f ? 0f : p.x / (p.z * tan * aspect);
				ny = p.z == 0f ? 0f : p.y / (p.z * tan);
			}
			return new Vector3(r.x + (nx + 1f) * 0.5f * r.width, r.y + (ny + 1f) * 0.5f * r.height, p.z);
		}

		public Ray ScreenPointToRay(Vector3 pos)
		{
			Rect r = pixelRect;
			float nx = r.width == 0f ? 0f : (pos.x - r.x) / r.width * 2f - 1f;
			float ny = r.height == 0f ? 0f : (pos.y - r.y) / r.height * 2f - 1f;
			Quaternion q = transform.rotation;
			if (orthographic)
			{
				Vector3 offset = new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, 0f);
				return new Ray(transform.position + q * offset, q * Vector3.forward);
			}
			float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Ray(transform.position, q * new Vector3(nx * tan * aspect, ny * tan, 1f));
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
	}

	public static class Physics
	{
		/// <summary>
		/// The nearest sphere collider of an active object that the ray meets.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			hitInfo.distance = float.MaxValue;
			foreach (var go in Scene.roots.ToArray())
			{
				foreach (var sphere in go.GetComponentsInChildren<SphereCollider>(false))
				{
					if (!sphere.enabled) continue;
					Vector3 s = sphere.transform.lossyScale;
					float radius = sphere.radius * Mathf.Max(Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)), Mathf.Abs(s.z));
					Vector3 centre = sphere.transform.position + sphere.transform.rotation * Vector3.Scale(s, sphere.center);
					Vector3 rel = ray.origin - centre;
					float b = Vector3.Dot(rel, ray.direction);
					float c = Vector3.Dot(rel, rel) - radius * radius;
					float disc = b * b - c;
					if (disc < 0f) continue;
					float t = -b - Mathf.Sqrt(disc);
					if (t < 0f) t = -b + Mathf.Sqrt(disc);
					if (t < 0f || t >= hitInfo.distance) continue;
					hitInfo.distance = t;
					hitInfo.collider = sphere;
					hitInfo.point = ray.origin + ray.direction * t;
				}
			}
			return hitInfo.collider != null;
		}
	}
}
