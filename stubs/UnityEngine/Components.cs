// Stand-in for Unity's engine API (UnityEngine): components, MonoBehaviour with its coroutines, and the assets they hold.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject game_object;

		public GameObject gameObject => game_object;
		public Transform transform => game_object.transform;

		public override string name
		{
			get { return game_object.name; }
			set { game_object.name = value; }
		}

		public string tag
		{
			get { return game_object.tag; }
			set { game_object.tag = value; }
		}

		public T GetComponent<T>()
		{
			return game_object.GetComponent<T>();
		}
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}

	// Awake, Start and Update are called by the frame (Host.Frame).
	public class MonoBehaviour : Behaviour
	{
		internal bool awake;
		internal bool started;

		// The first step runs at once, as in Unity.
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				Console.WriteLine("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(this, routine);
			Host.coroutines.Add(c);
			c.Step();
			return c;
		}
	}

	public sealed class Coroutine
	{
		internal readonly MonoBehaviour owner;
		readonly IEnumerator routine;
		internal bool done;
		internal bool end_of_frame;
		int frame;
		double until;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			this.routine = routine;
		}

		// null (or anything else) waits for the next frame, WaitForSeconds for game time as well.
		internal bool Ready => !done && !end_of_frame && frame < Time.frame && Time.now >= until;

		internal void Step()
		{
			if (!routine.MoveNext())
			{
				done = true;
				return;
			}
			object yielded = routine.Current;
			frame = Time.frame;
			end_of_frame = yielded is WaitForEndOfFrame;
			until = yielded is WaitForSeconds wait ? Time.now + wait.seconds : 0.0;
		}
	}

	public sealed class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame
	{
	}

	// Orthographic, on Screen's size, at transform.position looking down +z (scale and rotation ignored).
	public class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 5f;

		// The first active camera tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (GameObject go in Host.objects)
				{
					if (go.tag == "MainCamera" && go.activeInHierarchy)
					{
						Camera c = go.GetComponent<Camera>();
						if (c != null && c.enabled)
						{
							return c;
						}
					}
				}
				return null;
			}
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float w = Screen.width;
			float h = Screen.height;
			Vector3 p = transform.position;
			return new Vector3(
				p.x + (position.x / w - 0.5f) * 2f * orthographicSize * (w / h),
				p.y + (position.y / h - 0.5f) * 2f * orthographicSize,
				p.z + position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			float w = Screen.width;
			float h = Screen.height;
			Vector3 p = transform.position;
			return new Vector3(
				((position.x - p.x) / (2f * orthographicSize * (w / h)) + 0.5f) * w,
				((position.y - p.y) / (2f * orthographicSize) + 0.5f) * h,
				position.z - p.z);
		}
	}

	public class Collider2D : Behaviour
	{
		public Vector2 offset { get; set; }
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;

		// The box: centred at position + offset * lossyScale, size * |lossyScale|, rotation ignored.
		internal bool Contains(Vector2 point)
		{
			Vector3 s = transform.lossyScale;
			Vector3 p = transform.position;
			float cx = p.x + offset.x * s.x;
			float cy = p.y + offset.y * s.y;
			return Math.Abs(point.x - cx) <= Math.Abs(size.x * s.x) / 2f && Math.Abs(point.y - cy) <= Math.Abs(size.y * s.y) / 2f;
		}
	}

	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public bool flipX { get; set; }
	}

	public class MeshRenderer : Renderer
	{
	}

	public class TextMesh : Component
	{
		public string text { get; set; } = "";
	}

	public class Sprite : Object
	{
		// A blank placeholder: the art is not here.
		public Sprite(string name)
		{
			this.name = name;
		}
	}

	// Named through Object.name; no sound data here, only its length in seconds (set by the host).
	public class AudioClip : Object
	{
		public float length { get; set; }
	}

	// Plays a clip for its length (or until stopped, when it loops).
	public class AudioSource : Behaviour
	{
		double started;
		bool playing;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool isPlaying => playing && (loop || clip == null || Time.now < started + clip.length);

		public void Play()
		{
			playing = true;
			started = Time.now;
		}

		public void Stop()
		{
			playing = false;
		}
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }

		public void Play()
		{
			isPlaying = true;
		}
	}

	// No clips: the states are made on demand and what plays is only recorded.
	public class Animation : Behaviour
	{
		[NonSerialized]
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		public bool isPlaying { get; private set; }

		public AnimationState this[string name]
		{
			get
			{
				if (!states.TryGetValue(name, out AnimationState state))
				{
					state = new AnimationState();
					states[name] = state;
				}
				return state;
			}
		}

		public bool Play()
		{
			isPlaying = true;
			return true;
		}

		// The named state plays; the others stop.
		public bool Play(string animation)
		{
			foreach (AnimationState state in states.Values)
			{
				state.enabled = false;
			}
			this[animation].enabled = true;
			isPlaying = true;
			return true;
		}
	}

	public class AnimationState
	{
		public bool enabled { get; set; }
		public float time { get; set; }
		public float normalizedTime { get; set; }
		public float speed { get; set; } = 1f;
	}
}
