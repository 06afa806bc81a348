// Stands in for Unity's UnityEngine.Object: the base of everything the engine holds. A destroyed
// object compares equal to null, as in Unity.
using System;

namespace UnityEngine
{
	public class Object
	{
		string objectName = string.Empty;
		internal bool isDestroyed;

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		static bool isNull(Object o)
		{
			return ReferenceEquals(o, null) || o.isDestroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			if (isNull(a) || isNull(b)) return isNull(a) && isNull(b);
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !isNull(o); }
		public override bool Equals(object other) { return base.Equals(other); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name; }

		/// <summary>
		/// Copies a GameObject, or the GameObject of a component, with its children and components;
		/// references inside the copied hierarchy point at the copies.
		/// </summary>
		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Scene.instantiate(original, null);
		}

		// the copy is made a child of parent before it wakes
		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Scene.instantiate(original, parent);
		}

		// destroys at the end of the frame
		public static void Destroy(Object obj)
		{
			Scene.destroyLater(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			Scene.destroy(obj);
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HeaderAttribute : Attribute
	{
		public HeaderAttribute(string header) { }
	}
}
