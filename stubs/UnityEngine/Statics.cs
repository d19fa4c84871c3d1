// Stand-in for Unity's engine API (UnityEngine): the static services - Time, Input, PlayerPrefs, Application, Resources, Physics2D and the rest.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		internal static double now;
		internal static int frame;

		public static float deltaTime => 1f / 60f;
		public static float time => (float)now;
	}

	public enum KeyCode
	{
		None = 0,
		Escape = 27
	}

	// The host sets the mouse and keys for the next frame only (cleared at the end of Host.Frame).
	public static class Input
	{
		static bool mouse_down;
		static bool mouse_held;
		static bool mouse_up;
		static readonly List<KeyCode> keys_up = new List<KeyCode>();

		public static Vector3 mousePosition { get; set; }

		public static bool GetMouseButtonDown(int button) => button == 0 && mouse_down;
		public static bool GetMouseButton(int button) => button == 0 && mouse_held;
		public static bool GetMouseButtonUp(int button) => button == 0 && mouse_up;
		public static bool GetKeyUp(KeyCode key) => keys_up.Contains(key);

		public static void SetMouse(bool down, bool held, bool up)
		{
			mouse_down = down;
			mouse_held = held;
			mouse_up = up;
		}

		public static void SetKeyUp(KeyCode key)
		{
			keys_up.Add(key);
		}

		internal static void Clear()
		{
			SetMouse(false, false, false);
			keys_up.Clear();
		}
	}

	// Kept in memory; Application.persistentDataPath/prefs.txt, a line per key: KEY<TAB>int|string<TAB>VALUE.
	public static class PlayerPrefs
	{
		static Dictionary<string, object> prefs;

		static string FilePath => Path.Combine(Application.persistentDataPath, "prefs.txt");

		static Dictionary<string, object> Prefs
		{
			get
			{
				if (prefs == null)
				{
					prefs = new Dictionary<string, object>();
					if (File.Exists(FilePath))
					{
						foreach (string line in File.ReadAllLines(FilePath))
						{
							string[] part = line.Split('\t', 3);
							prefs[part[0]] = part[1] == "int" ? int.Parse(part[2], CultureInfo.InvariantCulture) : part[2];
						}
					}
				}
				return prefs;
			}
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			return Prefs.TryGetValue(key, out object value) && value is int i ? i : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Prefs[key] = value;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			return Prefs.TryGetValue(key, out object value) && value is string s ? s : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			Prefs[key] = value;
		}

		public static void DeleteKey(string key)
		{
			Prefs.Remove(key);
		}

		public static void Save()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, object> pair in Prefs)
			{
				string value = pair.Value is int i ? "int\t" + i.ToString(CultureInfo.InvariantCulture) : "string\t" + pair.Value;
				lines.Add(pair.Key + "\t" + value);
			}
			File.WriteAllLines(FilePath, lines);
		}

		// Host.Reset: read the file again on the next access.
		internal static void Unload()
		{
			prefs = null;
		}
	}

	public enum RuntimePlatform
	{
		Android = 11
	}

	public enum SystemLanguage
	{
		English = 10,
		Japanese = 22,
		Portuguese = 28,
		Spanish = 34
	}

	public static class Application
	{
		// The host's data folder.
		public static string persistentDataPath { get; set; } = Directory.GetCurrentDirectory();

		// The game's target.
		public static RuntimePlatform platform => RuntimePlatform.Android;

		public static SystemLanguage systemLanguage
		{
			get
			{
				switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
				{
					case "ja": return SystemLanguage.Japanese;
					case "es": return SystemLanguage.Spanish;
					case "pt": return SystemLanguage.Portuguese;
					default: return SystemLanguage.English;
				}
			}
		}

		public static void OpenURL(string url)
		{
			Console.WriteLine("OpenURL " + url);
		}

		// Unity saves PlayerPrefs on quit; the host ends its loop on Host.quit.
		public static void Quit()
		{
			Console.WriteLine("Application.Quit");
			PlayerPrefs.Save();
			Host.quit = true;
		}
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
		static readonly Dictionary<string, Sprite> blanks = new Dictionary<string, Sprite>();

		// What the host added under the path; a missing Sprite is a blank placeholder named by its path.
		public static T Load<T>(string path) where T : Object
		{
			if (assets.TryGetValue(path, out Object asset) && asset is T found)
			{
				return found;
			}
			if (typeof(T) == typeof(Sprite))
			{
				if (!blanks.TryGetValue(path, out Sprite blank))
				{
					blank = new Sprite(path);
					blanks[path] = blank;
				}
				return (T)(Object)blank;
			}
			return null;
		}

		// For the host. A GameObject becomes a prefab: out of the live scene, with its hierarchy.
		public static void Add(string path, Object asset)
		{
			assets[path] = asset;
			if (asset is GameObject go)
			{
				Host.MakePrefab(go);
			}
		}

		public static void UnloadUnusedAssets()
		{
		}

		internal static void Clear()
		{
			assets.Clear();
			blanks.Clear();
		}
	}

	// No renderer here: the screenshot is a blank 1x1 PNG.
	public static class ScreenCapture
	{
		static readonly byte[] blank_png =
		{
			0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0x00, 0x00, 0x00, 0x0D, 0x49, 0x48, 0x44, 0x52,
			0x00, 0x00, 0x00, 0x01, 0x00, 0x00, 0x00, 0x01, 0x08, 0x06, 0x00, 0x00, 0x00, 0x1F, 0x15, 0xC4,
			0x89, 0x00, 0x00, 0x00, 0x0B, 0x49, 0x44, 0x41, 0x54, 0x78, 0x9C, 0x63, 0x60, 0x00, 0x02, 0x00,
			0x00, 0x05, 0x00, 0x01, 0x7A, 0x5E, 0xAB, 0x3F, 0x00, 0x00, 0x00, 0x00, 0x49, 0x45, 0x4E, 0x44,
			0xAE, 0x42, 0x60, 0x82
		};

		public static void CaptureScreenshot(string filename)
		{
			File.WriteAllBytes(Path.Combine(Application.persistentDataPath, filename), blank_png);
		}
	}

	public static class LayerMask
	{
		public static int NameToLayer(string layerName)
		{
			switch (layerName)
			{
				case "Default": return 0;
				case "Ignore Raycast": return 2;
				case "UI": return 5;
				case "COIN": return 8;
				default: return -1;
			}
		}
	}

	// Over the enabled BoxCollider2D of active scene objects whose layer is in the mask (scene order).
	public static class Physics2D
	{
		public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask)
		{
			List<Collider2D> hits = new List<Collider2D>();
			foreach (GameObject go in Host.objects)
			{
				if ((layerMask & (1 << go.layer)) != 0 && go.activeInHierarchy)
				{
					foreach (Component c in go.components)
					{
						if (c is BoxCollider2D box && box.enabled && box.Contains(point))
						{
							hits.Add(box);
						}
					}
				}
			}
			return hits.ToArray();
		}
	}

	// Set by the host.
	public static class Screen
	{
		public static int width { get; set; } = 640;
		public static int height { get; set; } = 1024;
	}

	public static class RenderSettings
	{
		public static Color ambientLight { get; set; } = Color.white;
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}
	}

	public static class Random
	{
		static System.Random random = new System.Random();

		// max excluded
		public static int Range(int min, int max)
		{
			return random.Next(min, max);
		}

		// max included
		public static float Range(float min, float max)
		{
			double u = random.Next() / (double)(int.MaxValue - 1);
			return (float)(min + u * (max - min));
		}

		public static void InitState(int seed)
		{
			random = new System.Random(seed);
		}
	}
}

namespace UnityEngine.SceneManagement
{
	// Only for the scripts' using: no scene loading here.
	public static class SceneManager
	{
	}
}
