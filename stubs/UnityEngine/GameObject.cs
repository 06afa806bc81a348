// Stands in for Unity's UnityEngine.GameObject: a named, activatable node holding components, the
// first of them its Transform.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class GameObject : Object
	{
		[NonSerialized] internal List<Component> components = new List<Component>();
		[NonSerialized] Transform myTransform;
		bool active = true;
		/// <summary>
		/// Any string can be stored as the tag here; Unity throws when a tag that is not defined in
		/// its tag manager is set.
		/// </summary>
		public string tag = "Untagged";
		/// <summary>
		/// Any int is kept as the layer here, whereas Unity rejects a layer outside 0 to 31.
		/// </summary>
		public int layer;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			myTransform = new Transform();
			attach(myTransform);
			Scene.add(this);
		}

		public Transform transform { get { return myTransform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy
		{
			get { return active && !isDestroyed && (myTransform.parent == null || myTransform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (active == value) return;
			bool was = activeInHierarchy;
			active = value;
			Scene.activationChanged(this, was);
		}

		internal void attach(Component c)
		{
			c.owner = this;
			if (c is Transform)
			{
				myTransform = (Transform)c;
				components.Insert(0, c);
			}
			else
			{
				components.Add(c);
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			if (typeof(Transform).IsAssignableFrom(componentType))
			{
				// a RectTransform takes the place of the Transform
				var old = myTransform;
				var t = (Transform)Activator.CreateInstance(componentType);
				components.Remove(old);
				attach(t);
				t.takeHierarchy(old);
				return t;
			}
			var c = (Component)Activator.CreateInstance(componentType, true);
			attach(c);
			Scene.added(c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (var c in components)
			{
				if (c is T && !c.isDestroyed) return (T)(object)c;
			}
			return default(T);
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			var all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			collect(list, includeInactive);
			return list.ToArray();
		}

		void collect<T>(List<T> list, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return;
			foreach (var c in components)
			{
				if (c is T && !c.isDestroyed) list.Add((T)(object)c);
			}
			foreach (Transform child in myTransform)
			{
				child.gameObject.collect(list, includeInactive);
			}
		}
	}
}
