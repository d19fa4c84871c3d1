// Stand-in for Unity's engine API (UnityEngine): Object (Unity's null for destroyed objects, Destroy, Instantiate) and GameObject.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;

		public virtual string name { get; set; }

		// As in Unity, a destroyed object compares equal to null.
		public static bool operator ==(Object a, Object b)
		{
			bool a_null = a is null || a.destroyed;
			bool b_null = b is null || b.destroyed;
			if (a_null || b_null)
			{
				return a_null && b_null;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals(object other)
		{
			if (other != null && !(other is Object))
			{
				return false;
			}
			return this == (Object)other;
		}

		public override int GetHashCode()
		{
			return RuntimeHelpers.GetHashCode(this);
		}

		/// <summary>
		/// Unity destroys at the end of the current frame. Here the object leaves the scene and
		/// compares equal to null at once.
		/// </summary>
		public static void Destroy(Object obj)
		{
			if (obj is GameObject go)
			{
				go.transform.Detach();
				Host.Drop(go);
			}
			else if (obj is Component c)
			{
				c.gameObject.components.Remove(c);
				Host.Drop(c);
			}
			else
			{
				obj.destroyed = true;
			}
		}

		public static GameObject Instantiate(GameObject original)
		{
			return Copy(original, null, true, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
		}

		public static GameObject Instantiate(GameObject original, Transform parent, bool worldPositionStays)
		{
			return Copy(original, parent, worldPositionStays, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
		}

		// T a Component: its gameObject is copied and the copy's matching component returned.
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
		{
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject source = original is Component c ? c.gameObject : original as GameObject;
			Copy(source, parent, worldPositionStays, map);
			return (T)map[original];
		}

		// A deep copy of the hierarchy, put in the live scene; then Awake on the copy's behaviours.
		static GameObject Copy(GameObject original, Transform parent, bool stays, Dictionary<object, object> map)
		{
			List<Component> sources = new List<Component>();
			GameObject copy = CopyTree(original, null, map, sources);
			copy.name = original.name + "(Clone)";
			if (parent is null || stays)
			{
				copy.transform.localPosition = original.transform.position;
				copy.transform.localScale = original.transform.lossyScale;
			}
			if (!(parent is null))
			{
				copy.transform.SetParent(parent, stays);
			}
			foreach (Component c in sources)
			{
				Component cc = (Component)map[c];
				CopyFields(c, cc, c is MonoBehaviour ? typeof(MonoBehaviour) : typeof(Component), map);
				if (c is Behaviour b)
				{
					((Behaviour)cc).enabled = b.enabled;
				}
			}
			foreach (Component c in sources)
			{
				if (map[c] is MonoBehaviour b && !b.destroyed && b.gameObject.activeInHierarchy)
				{
					Host.Awake(b);
				}
			}
			return copy;
		}

		static GameObject CopyTree(GameObject original, Transform parent, Dictionary<object, object> map, List<Component> sources)
		{
			GameObject copy = new GameObject(original.name);
			copy.active_self = original.active_self;
			copy.layer = original.layer;
			copy.tag = original.tag;
			copy.transform.CopyLocal(original.transform);
			if (!(parent is null))
			{
				copy.transform.SetParent(parent, false);
			}
			map[original] = copy;
			map[original.transform] = copy.transform;
			foreach (Component c in original.components)
			{
				if (!(c is Transform))
				{
					map[c] = copy.Add(c.GetType());
					sources.Add(c);
				}
			}
			foreach (Transform child in original.transform.children)
			{
				CopyTree(child.gameObject, copy.transform, map, sources);
			}
			return copy;
		}

		// Every instance field of the type and its bases up to (not including) stop.
		static void CopyFields(object from, object to, Type stop, Dictionary<object, object> map)
		{
			for (Type t = from.GetType(); t != stop && t != null; t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!f.IsDefined(typeof(NonSerializedAttribute), false))
					{
						// Every instance field is copied, private ones too, unless marked
						// NonSerialized. Unity copies only serialized fields and leaves the rest
						// at their initial values.
						f.SetValue(to, CopyValue(f.GetValue(from), map));
					}
				}
			}
		}

		// References into the copied hierarchy point at the copies; arrays are new arrays;
		// [Serializable] plain classes of the game are cloned; anything else is shared.
		static object CopyValue(object value, Dictionary<object, object> map)
		{
			if (value == null)
			{
				return null;
			}
			if (value is Object)
			{
				return map.TryGetValue(value, out object copy) ? copy : value;
			}
			if (value is Array array)
			{
				Array copy = (Array)array.Clone();
				if (!array.GetType().GetElementType().IsValueType)
				{
					for (int i = 0; i < array.Length; i++)
					{
						copy.SetValue(CopyValue(array.GetValue(i), map), i);
					}
				}
				return copy;
			}
			Type type = value.GetType();
			if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && !type.Assembly.GetName().Name.StartsWith("System"))
			{
				object copy = RuntimeHelpers.GetUninitializedObject(type);
				CopyFields(value, copy, typeof(object), map);
				return copy;
			}
			// Lists, dictionaries and other library objects end up shared with the original here,
			// while Unity gives a copied List its own new list.
			return value;
		}
	}

	public class GameObject : Object
	{
		internal bool active_self = true;
		internal bool in_scene;
		internal readonly List<Component> components = new List<Component>();

		public GameObject(string name)
		{
			this.name = name;
			in_scene = true;
			transform = (Transform)Add(typeof(Transform));
			Host.objects.Add(this);
		}

		public Transform transform { get; }
		public GameObject gameObject => this;
		public int layer { get; set; }
		public string tag { get; set; } = "Untagged";
		public bool activeSelf => active_self;
		public bool activeInHierarchy => active_self && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			active_self = value;
			if (!value)
			{
				Host.StopCoroutinesUnder(transform);
			}
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
			{
				if (c is T found)
				{
					return found;
				}
			}
			return default(T);
		}

		// For the host: Awake is left to the next frame.
		public T AddComponent<T>() where T : Component
		{
			return (T)Add(typeof(T));
		}

		internal Component Add(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.game_object = this;
			components.Add(c);
			if (in_scene && c is MonoBehaviour b)
			{
				Host.behaviours.Add(b);
			}
			return c;
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject go in Host.objects)
			{
				if (go.name == name && go.activeInHierarchy)
				{
					return go;
				}
			}
			return null;
		}

		// Calls the named method on each MonoBehaviour of the object, with the value when it takes one parameter.
		public void SendMessage(string methodName, object value = null)
		{
			foreach (Component c in components.ToArray())
			{
				if (c is MonoBehaviour b)
				{
					MethodInfo m = Host.FindMethod(b.GetType(), methodName, 1);
					// A message with no receiver passes silently here, unlike Unity's default,
					// which logs an error.
					if (m != null)
					{
						object[] args = m.GetParameters().Length == 1 ? new object[] { value } : null;
						m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, args, null);
					}
				}
			}
		}
	}
}
