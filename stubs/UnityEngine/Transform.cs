// Stands in for Unity's UnityEngine.Transform: a local position, rotation and scale under a parent,
// and the children in order.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform parentTransform;
		[NonSerialized] internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = new Vector3(1f, 1f, 1f);

		public Transform parent
		{
			get { return parentTransform; }
			set { SetParent(value); }
		}

		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }

		public void SetParent(Transform newParent)
		{
			SetParent(newParent, true);
		}

		/// <summary>
		/// Moves under a new parent, last among its children; with worldPositionStays the object
		/// keeps its place in the world.
		/// </summary>
		public virtual void SetParent(Transform newParent, bool worldPositionStays)
		{
			bool wasActive = gameObject.activeInHierarchy;
			Vector3 p = position;
			Quaternion r = rotation;
			Vector3 s = lossyScale;
			if (parentTransform != null) parentTransform.children.Remove(this);
			else Scene.roots.Remove(gameObject);
			parentTransform = newParent;
			if (newParent != null) newParent.children.Add(this);
			else Scene.roots.Add(gameObject);
			// A RectTransform never keeps its world place here, whatever worldPositionStays says;
			// Unity keeps it for RectTransforms too.
			if (worldPositionStays && !(this is RectTransform))
			{
				position = p;
				rotation = r;
				Vector3 ps = newParent == null ? new Vector3(1f, 1f, 1f) : newParent.lossyScale;
				localScale = new Vector3(s.x / ps.x, s.y / ps.y, s.z / ps.z);
			}
			Scene.activationChanged(gameObject, wasActive);
		}

		internal void takeHierarchy(Transform from)
		{
			parentTransform = from.parentTransform;
			children = from.children;
			if (parentTransform != null) parentTransform.children[parentTransform.children.IndexOf(from)] = this;
			foreach (var c in children) c.parentTransform = this;
			localPosition = from.localPosition;
			localRotation = from.localRotation;
			localScale = from.localScale;
		}

		internal Vector3 lossyScale
		{
			get
			{
				Vector3 ps = parentTransform == null ? new Vector3(1f, 1f, 1f) : parentTransform.lossyScale;
				return new Vector3(ps.x * localScale.x, ps.y * localScale.y, ps.z * localScale.z);
			}
		}

		public Vector3 position
		{
			get
			{
				if (parentTransform == null) return localPosition;
				Vector3 s = parentTransform.lossyScale;
				return parentTransform.position + parentTransform.rotation * new Vector3(localPosition.x * s.x, localPosition.y * s.y, localPosition.z * s.z);
			}
			set
			{
				if (parentTransform == null) { localPosition = value; return; }
				Vector3 s = parentTransform.lossyScale;
				Vector3 v = Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position);
				localPosition = new Vector3(v.x / s.x, v.y / s.y, v.z / s.z);
			}
		}

		public Quaternion rotation
		{
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 eulerAngles { set { rotation = Quaternion.Euler(value.x, value.y, value.z); } }
		public Vector3 localEulerAngles { set { localRotation = Quaternion.Euler(value.x, value.y, value.z); } }

		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			rotation = Quaternion.LookRotation(worldPosition - position, worldUp);
		}
	}

	/// <summary>
	/// A rectangle of the screen, placed in its parent's rectangle by anchors (fractions of the
	/// parent) and offsets (pixels); a root one covers the screen. The children of an object with a
	/// VerticalLayoutGroup are stacked from its top, each with its own height.
	/// </summary>
	public class RectTransform : Transform
	{
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
		public Vector2 offsetMin = new Vector2(-50f, -50f);
		public Vector2 offsetMax = new Vector2(50f, 50f);

		public Vector2 sizeDelta
		{
			get { return offsetMax - offsetMin; }
			set
			{
				Vector2 middle = (offsetMin + offsetMax) * 0.5f;
				offsetMin = middle - value * 0.5f;
				offsetMax = middle + value * 0.5f;
			}
		}

		public Rect rect
		{
			get
			{
				Rect r = screenRect();
				// The rectangle is always centred on the origin, as Unity's is with its default
				// pivot of (0.5, 0.5), because no other pivot is modelled here.
				return new Rect(-r.width * 0.5f, -r.height * 0.5f, r.width, r.height);
			}
		}

		/// <summary>
		/// The corners in screen pixels: bottom left, top left, top right, bottom right.
		/// </summary>
		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			Rect r = screenRect();
			fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
			fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
			fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
			fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
		}

		Rect screenRect()
		{
			var p = parentTransform as RectTransform;
			if (p == null) return new Rect(0f, 0f, Screen.width, Screen.height);
			Rect pr = p.screenRect();
			var layout = p.gameObject.GetComponent<UI.VerticalLayoutGroup>();
			if (layout != null && layout.enabled)
			{
				// Children are stacked by their sizeDelta height and given the parent's full width
				// with no padding, whereas Unity's VerticalLayoutGroup also weighs padding, child
				// alignment and the children's preferred sizes.
				float top = pr.yMax;
				foreach (var sibling in p.children)
				{
					var rt = sibling as RectTransform;
					if (rt == null || !rt.gameObject.activeSelf) continue;
					float height = rt.sizeDelta.y;
					if (rt == this) return new Rect(pr.xMin, top - height, pr.width, height);
					top -= height + layout.spacing;
				}
			}
			Vector2 min = new Vector2(pr.xMin + anchorMin.x * pr.width + offsetMin.x, pr.yMin + anchorMin.y * pr.height + offsetMin.y);
			Vector2 max = new Vector2(pr.xMin + anchorMax.x * pr.width + offsetMax.x, pr.yMin + anchorMax.y * pr.height + offsetMax.y);
			return new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
		}
	}
}
