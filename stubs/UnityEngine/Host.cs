// Stand-in for Unity's engine API (UnityEngine): Host stands for Unity's player loop - the live scene, prefabs, and the frame the host steps.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		// Set by Application.Quit: the host ends its loop.
		public static bool quit;

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<GameObject> prefabs = new List<GameObject>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		// The live scene objects, in creation order.
		public static IEnumerable<GameObject> Objects => objects.ToArray();

		/// <summary>
		/// Unlike Unity's player loop, only Awake, Start and Update are called here, besides
		/// stepping coroutines. OnEnable, FixedUpdate, LateUpdate, OnDisable and OnDestroy are
		/// never called.
		/// </summary>
		public static void Frame()
		{
			Time.now += Time.deltaTime;
			Time.frame++;
			foreach (MonoBehaviour b in behaviours.ToArray())
			{
				if (!b.awake && !b.destroyed && b.gameObject.activeInHierarchy)
				{
					Awake(b);
				}
			}
			foreach (MonoBehaviour b in behaviours.ToArray())
			{
				if (b.awake && !b.started && !b.destroyed && b.enabled && b.gameObject.activeInHierarchy)
				{
					b.started = true;
					Call(b, "Start");
				}
			}
			foreach (MonoBehaviour b in behaviours.ToArray())
			{
				if (b.started && !b.destroyed && b.enabled && b.gameObject.activeInHierarchy)
				{
					Call(b, "Update");
				}
			}
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.Ready)
				{
					c.Step();
				}
			}
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (!c.done && c.end_of_frame)
				{
					c.Step();
				}
			}
			coroutines.RemoveAll(c => c.done);
			Input.Clear();
		}

		// For tests: an empty engine, as at the start of the process.
		public static void Reset()
		{
			foreach (GameObject go in objects)
			{
				Mark(go);
			}
			foreach (GameObject go in prefabs)
			{
				Mark(go);
			}
			objects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			prefabs.Clear();
			Resources.Clear();
			Input.Clear();
			Input.mousePosition = Vector3.zero;
			Time.now = 0.0;
			Time.frame = 0;
			RenderSettings.ambientLight = Color.white;
			Screen.width = 640;
			Screen.height = 1024;
			quit = false;
			PlayerPrefs.Unload();
		}

		static void Mark(GameObject go)
		{
			go.destroyed = true;
			foreach (Component c in go.components)
			{
				c.destroyed = true;
			}
			foreach (Transform child in go.transform.children)
			{
				Mark(child.gameObject);
			}
		}

		internal static void Awake(MonoBehaviour b)
		{
			b.awake = true;
			Call(b, "Awake");
		}

		static void Call(MonoBehaviour b, string name)
		{
			if (!methods.TryGetValue((b.GetType(), name), out MethodInfo m))
			{
				m = FindMethod(b.GetType(), name, 0);
				methods[(b.GetType(), name)] = m;
			}
			if (m != null)
			{
				// An exception from a script leaves Frame at once with the rest of the frame
				// undone, whereas Unity logs it and goes on.
				m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null);
			}
		}

		// The method declared by the most derived class, public or private, with at most max_params parameters.
		internal static MethodInfo FindMethod(Type type, string name, int max_params)
		{
			for (Type t = type; t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && m.GetParameters().Length <= max_params)
					{
						return m;
					}
				}
			}
			return null;
		}

		// Destroy: out of the scene with its hierarchy, coroutines stopped, marked destroyed.
		internal static void Drop(GameObject go)
		{
			foreach (Transform child in go.transform.children.ToArray())
			{
				Drop(child.gameObject);
			}
			objects.Remove(go);
			foreach (Component c in go.components)
			{
				Drop(c);
			}
			go.destroyed = true;
		}

		internal static void Drop(Component c)
		{
			if (c is MonoBehaviour b)
			{
				behaviours.Remove(b);
				foreach (Coroutine co in coroutines)
				{
					if (ReferenceEquals(co.owner, b))
					{
						co.done = true;
					}
				}
			}
			c.destroyed = true;
		}

		// Deactivation stops the coroutines of the behaviours under the object.
		internal static void StopCoroutinesUnder(Transform root)
		{
			foreach (Coroutine co in coroutines)
			{
				for (Transform t = co.owner.transform; !(t is null); t = t.parent)
				{
					if (ReferenceEquals(t, root))
					{
						co.done = true;
						break;
					}
				}
			}
		}

		internal static void MakePrefab(GameObject go)
		{
			if (go.transform.parent is null)
			{
				prefabs.Add(go);
			}
			Unlist(go);
		}

		static void Unlist(GameObject go)
		{
			go.in_scene = false;
			objects.Remove(go);
			foreach (Component c in go.components)
			{
				if (c is MonoBehaviour b)
				{
					behaviours.Remove(b);
				}
			}
			foreach (Transform child in go.transform.children)
			{
				Unlist(child.gameObject);
			}
		}
	}
}
