// Stands in for the part of the Unity player that keeps the scene: the objects, the calls of the
// MonoBehaviour messages, Instantiate and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Scene
	{
		internal static List<GameObject> roots = new List<GameObject>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static bool loading;
		static List<Object> toDestroy = new List<Object>();
		static Dictionary<string, Dictionary<Type, MethodInfo>> messages = new Dictionary<string, Dictionary<Type, MethodInfo>>();

		internal static void add(GameObject go)
		{
			roots.Add(go);
		}

		// calls a MonoBehaviour message, such as "Update", if its class has one
		internal static void send(MonoBehaviour b, string message)
		{
			Dictionary<Type, MethodInfo> byType;
			if (!messages.TryGetValue(message, out byType))
			{
				messages[message] = byType = new Dictionary<Type, MethodInfo>();
			}
			MethodInfo method;
			Type type = b.GetType();
			if (!byType.TryGetValue(type, out method))
			{
				for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					method = t.GetMethod(message, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				}
				byType[type] = method;
			}
			if (method != null)
			{
				try
				{
					// The return value is dropped, so a Start written as an IEnumerator runs none
					// of its body here; Unity runs such a Start as a coroutine.
					method.Invoke(b, null);
				}
				catch (TargetInvocationException e)
				{
					System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				}
			}
		}

		static bool isLive(MonoBehaviour b)
		{
			return !b.isDestroyed && b.enabled && b.gameObject.activeInHierarchy;
		}

		// a component added to an object: it wakes at once if the object is active
		internal static void added(Component c)
		{
			var b = c as MonoBehaviour;
			if (b == null) return;
			behaviours.Add(b);
			if (!loading && b.gameObject.activeInHierarchy) wake(b);
		}

		static void wake(MonoBehaviour b)
		{
			if (!b.awoken)
			{
				b.awoken = true;
				send(b, "Awake");
			}
			if (isLive(b)) send(b, "OnEnable");
		}

		/// <summary>
		/// Ends the loading of a scene: every behaviour of an active object wakes, in the order they
		/// were made.
		/// </summary>
		internal static void endLoad()
		{
			loading = false;
			foreach (var b in behaviours.ToArray())
			{
				if (!b.awoken && !b.isDestroyed && b.gameObject.activeInHierarchy) wake(b);
			}
		}

		internal static void activationChanged(GameObject go, bool wasActive)
		{
			if (loading || go.activeInHierarchy == wasActive) return;
			propagate(go, !wasActive);
		}

		// the object whose activity changed, then those below it that are themselves active
		static void propagate(GameObject go, bool nowActive)
		{
			foreach (var c in go.components.ToArray())
			{
				var b = c as MonoBehaviour;
				if (b == null || b.isDestroyed) continue;
				if (nowActive) wake(b);
				else if (b.enabled && b.awoken) send(b, "OnDisable");
			}
			foreach (Transform child in go.transform)
			{
				if (child.gameObject.activeSelf) propagate(child.gameObject, nowActive);
			}
		}

		internal static void enabledChanged(Behaviour c)
		{
			var b = c as MonoBehaviour;
			if (loading || b == null || !b.gameObject.activeInHierarchy) return;
			if (b.enabled) wake(b);
			else if (b.awoken) send(b, "OnDisable");
		}

		/// <summary>
		/// One frame of the scripts: Start of those that have become live, FixedUpdate at the fixed step, Update,
		/// LateUpdate, then the destruction of what Destroy named.
		/// </summary>
		internal static void runFrame(int fixedSteps)
		{
			foreach (var b in behaviours.ToArray())
			{
				if (b.awoken && !b.started && isLive(b))
				{
					b.started = true;
					send(b, "Start");
				}
			}
			for (int i = 0; i < fixedSteps; i++) callAll("FixedUpdate");
			callAll("Update");
			callAll("LateUpdate");
			foreach (var o in toDestroy.ToArray()) destroy(o);
			toDestroy.Clear();
		}

		// a behaviour gets the frame's messages once its Start has run
		static void callAll(string message)
		{
			foreach (var b in behaviours.ToArray())
			{
				if (b.started && isLive(b)) send(b, message);
			}
		}

		internal static void destroyLater(Object o)
		{
			toDestroy.Add(o);
		}

		/// <summary>
		/// No OnDestroy message is sent here, unlike Unity, which calls OnDestroy on a destroyed
		/// behaviour whose object has been active.
		/// </summary>
		internal static void destroy(Object o)
		{
			if (o == null) return;
			var go = o as GameObject;
			if (go == null)
			{
				// Any Object that is not a GameObject is taken as a Component here, whereas
				// Unity's Destroy also takes assets such as materials and textures.
				var c = (Component)o;
				var b = c as MonoBehaviour;
				if (b != null && b.awoken && isLive(b)) send(b, "OnDisable");
				c.isDestroyed = true;
				c.gameObject.components.Remove(c);
				behaviours.Remove(b);
				return;
			}
			if (go.activeInHierarchy) propagate(go, false);
			var t = go.transform;
			if (t.parentTransform != null) t.parentTransform.children.Remove(t);
			else roots.Remove(go);
			markDestroyed(go);
		}

		static void markDestroyed(GameObject go)
		{
			go.isDestroyed = true;
			foreach (var c in go.components)
			{
				c.isDestroyed = true;
				var b = c as MonoBehaviour;
				if (b != null) behaviours.Remove(b);
			}
			foreach (Transform child in go.transform) markDestroyed(child.gameObject);
		}

		internal static Object instantiate(Object original, Transform parent)
		{
			var source = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<object, object>();
			bool wasLoading = loading;
			loading = true;
			GameObject copy = copyTree(source, map);
			foreach (var pair in map)
			{
				if (pair.Key is Component) copyFields(pair.Key, pair.Value, map);
			}
			copy.name = source.name + "(Clone)";
			if (parent != null)
			{
				copy.transform.SetParent(parent, false);
			}
			else
			{
				copy.transform.localPosition = source.transform.position;
				copy.transform.localRotation = source.transform.rotation;
			}
			loading = wasLoading;
			if (!loading && copy.activeInHierarchy) propagate(copy, true);
			return (Object)map[original];
		}

		static GameObject copyTree(GameObject source, Dictionary<object, object> map)
		{
			var copy = new GameObject(source.name);
			map[source] = copy;
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.SetActive(source.activeSelf);
			foreach (var c in source.components)
			{
				map[c] = c.GetType() == typeof(Transform) ? copy.transform : copy.AddComponent(c.GetType());
			}
			foreach (Transform child in source.transform)
			{
				var childCopy = copyTree(child.gameObject, map);
				childCopy.transform.SetParent(copy.transform, false);
			}
			return copy;
		}

		// copies what Unity saves of a component: the public fields of the game's classes, and all
		// but the [NonSerialized] fields of the engine's own
		static void copyFields(object from, object to, Dictionary<object, object> map)
		{
			for (Type t = from.GetType(); t != null && t != typeof(Object); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly) continue;
					// Non-public fields of the game's classes are never copied here, whereas Unity
					// also copies those marked SerializeField.
					if (!engine && !f.IsPublic) continue;
					object value;
					if (copyValue(f.GetValue(from), f.FieldType, map, out value)) f.SetValue(to, value);
				}
			}
		}

		static bool copyValue(object value, Type type, Dictionary<object, object> map, out object result)
		{
			result = value;
			// A null field of a [Serializable] class type stays null in the copy here, whereas
			// Unity's serializer gives the copy a new instance.
			if (value == null || value is string || type.IsPrimitive || type.IsEnum) return true;
			object mapped;
			if (value is Object) { if (map.TryGetValue(value, out mapped)) result = mapped; return true; }
			if (value is Array)
			{
				var array = (Array)value;
				var elementType = type.GetElementType();
				var copy = Array.CreateInstance(elementType, array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					object element;
					if (!copyValue(array.GetValue(i), elementType, map, out element)) return false;
					copy.SetValue(element, i);
				}
				result = copy;
				return true;
			}
			if (value is IList && type.IsGenericType)
			{
				var elementType = type.GetGenericArguments()[0];
				var copy = (IList)Activator.CreateInstance(type);
				foreach (var item in (IList)value)
				{
					object element;
					if (!copyValue(item, elementType, map, out element)) return false;
					copy.Add(element);
				}
				result = copy;
				return true;
			}
			if (type.IsValueType) return true;
			if (value is IEnumerable) return false;
			if (type.GetCustomAttribute<SerializableAttribute>() == null || value is Delegate) return false;
			result = Activator.CreateInstance(value.GetType());
			foreach (var f in value.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				object fieldValue;
				if (copyValue(f.GetValue(value), f.FieldType, map, out fieldValue)) f.SetValue(result, fieldValue);
			}
			return true;
		}
	}
}
