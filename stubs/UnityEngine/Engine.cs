// Stand-in for the Unity engine: the frame loop that the host calls, scene loading, time, input,
// screen, application paths, PlayerPrefs, JsonUtility, Debug and Resources. No rendering, no sound.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<(MonoBehaviour target, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
		internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		static readonly List<(Object target, float time)> doomed = new List<(Object, float)>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
		internal static string sceneToLoad;

		public static int frameCount { get; private set; }
		public static string scene { get; private set; }

		public static void RegisterScene(string name, Action build) => scenes[name] = build;

		// A registered prefab leaves the scene: it gets no Update and Find does not see it.
		public static void RegisterPrefab(string path, GameObject prefab)
		{
			foreach (GameObject o in Hierarchy(prefab))
				objects.Remove(o);
			prefabs[path] = prefab;
		}

		// Drops every object and all timing state, as a fresh start of the player does.
		public static void Reset()
		{
			objects.Clear();
			coroutines.Clear();
			invokes.Clear();
			doomed.Clear();
			touching.Clear();
			sceneToLoad = null;
			Time.Reset();
			Input.SetMouse(false, Vector3.zero);
		}

		public static void Step(float seconds)
		{
			frameCount++;
			Time.Advance(seconds);
			Input.NextFrame();
			List<MonoBehaviour> due;
			while ((due = Behaviours().Where(b => !b.started).ToList()).Count > 0)
				foreach (MonoBehaviour b in due)
				{
					b.started = true;
					b.Call("Start");
				}
			Triggers();
			Send("Update");
			foreach (var invoke in invokes.Where(i => i.time <= Time.time).OrderBy(i => i.time).ToList())
			{
				invokes.Remove(invoke);
				if (invoke.target)
					invoke.target.Call(invoke.method);
			}
			foreach (Coroutine c in coroutines.Where(c => c.Due).ToList())
				c.Step();
			coroutines.RemoveAll(c => c.done);
			Send("OnGUI");
			foreach (var d in doomed.Where(d => d.time <= Time.time).ToList())
			{
				doomed.Remove(d);
				DestroyNow(d.target);
			}
			if (sceneToLoad != null)
				LoadNow();
		}

		static IEnumerable<MonoBehaviour> Behaviours() => Object.FindObjectsOfType<MonoBehaviour>();

		static void Send(string message)
		{
			foreach (MonoBehaviour b in Behaviours().Where(b => b.started).ToList())
				if (b && b.gameObject.activeInHierarchy)
					b.Call(message);
		}

		// OnTriggerEnter2D goes to the behaviours of both objects in the frame their boxes start to overlap.
		static void Triggers()
		{
			Collider2D[] colliders = Object.FindObjectsOfType<Collider2D>();
			var now = new HashSet<(Collider2D, Collider2D)>();
			for (int i = 0; i < colliders.Length; i++)
				for (int j = i + 1; j < colliders.Length; j++)
				{
					Collider2D a = colliders[i], b = colliders[j];
					Vector3 pa = a.transform.position, pb = b.transform.position;
					// Boxes are compared by position and size alone, with no rotation, scale or
					// offset. Any two colliders trigger each other, whereas Unity's 2D physics
					// sends OnTriggerEnter2D only when one of them has a Rigidbody2D and one is
					// set as a trigger.
					if (Math.Abs(pa.x - pb.x) * 2 >= a.size.x + b.size.x || Math.Abs(pa.y - pb.y) * 2 >= a.size.y + b.size.y)
						continue;
					now.Add((a, b));
					if (touching.Contains((a, b)))
						continue;
					foreach (MonoBehaviour m in a.gameObject.components.OfType<MonoBehaviour>().ToList())
						m.Call("OnTriggerEnter2D", b);
					foreach (MonoBehaviour m in b.gameObject.components.OfType<MonoBehaviour>().ToList())
						m.Call("OnTriggerEnter2D", a);
				}
			touching = now;
		}

		internal static void Destroy(Object target, float delay) => doomed.Add((target, Time.time + delay));

		static IEnumerable<GameObject> Hierarchy(GameObject root) =>
			new[] { root }.Concat(root.transform.children.SelectMany(c => Hierarchy(c.gameObject)));

		static void DestroyNow(Object target)
		{
			if (target is Component component)
			{
				component.destroyed = true;
				component.gameObject.components.Remove(component);
				return;
			}
			var root = (GameObject)target;
			if (!root)
				return;
			root.transform.parent = null;
			foreach (GameObject o in Hierarchy(root).ToList())
			{
				o.destroyed = true;
				o.components.ForEach(c => c.destroyed = true);
				objects.Remove(o);
			}
		}

		static void LoadNow()
		{
			string name = sceneToLoad;
			sceneToLoad = null;
			foreach (GameObject o in objects.Where(o => !o.transform.parent && !o.kept).ToList())
				DestroyNow(o);
			touching.Clear();
			scene = name;
			scenes[name]();
		}
	}

	public static class Time
	{
		static float scale = 1f;

		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float timeScale { get => scale; set => scale = value; }

		internal static void Advance(float seconds)
		{
			deltaTime = seconds * scale;
			time += deltaTime;
		}

		internal static void Reset()
		{
			time = deltaTime = 0f;
			scale = 1f;
		}
	}

	public struct Touch
	{
		public Vector2 position;
	}

	public static class Input
	{
		static bool held, wasHeld, down, up;

		public static Vector3 mousePosition { get; private set; }
		/// <summary>
		/// No touch is ever reported, unlike a touch device under Unity, so the game's input comes
		/// only through the mouse.
		/// </summary>
		public static int touchCount => 0;

		// The host presses or releases the mouse before a frame; the frame sees the change.
		public static void SetMouse(bool pressed, Vector3 position)
		{
			held = pressed;
			mousePosition = position;
		}

		internal static void NextFrame()
		{
			down = held && !wasHeld;
			up = !held && wasHeld;
			wasHeld = held;
		}

		public static Touch GetTouch(int index) => new Touch { position = mousePosition };
		/// <summary>
		/// Only button 0 ever reads as pressed, while Unity also reports the right and middle
		/// buttons.
		/// </summary>
		public static bool GetMouseButton(int button) => button == 0 && held;
		public static bool GetMouseButtonDown(int button) => button == 0 && down;
		public static bool GetMouseButtonUp(int button) => button == 0 && up;
	}

	public static class Screen
	{
		public static int width { get; set; } = 1080;
		public static int height { get; set; } = 1920;
	}

	public enum RuntimePlatform { OSXPlayer, IPhonePlayer, Android, LinuxPlayer }

	public static class Application
	{
		static string persistent = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity-stand-in");

		/// <summary>
		/// The platform is always reported as Linux, whereas Unity reports the platform the player
		/// actually runs on.
		/// </summary>
		public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;

		public static string persistentDataPath
		{
			get => Directory.CreateDirectory(persistent).FullName;
			// Unlike Unity's persistentDataPath, which is read-only, this path can be set.
			set => persistent = value;
		}

		public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
	}

	// Kept as one "key<TAB>value" line each in playerprefs.txt under persistentDataPath, written on every change.
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static string loadedFrom;

		static string File => Path.Combine(Application.persistentDataPath, "playerprefs.txt");

		static Dictionary<string, string> Values
		{
			get
			{
				if (loadedFrom != File)
				{
					loadedFrom = File;
					values = System.IO.File.Exists(File)
						? System.IO.File.ReadAllLines(File).Select(l => l.Split('\t', 2)).ToDictionary(p => p[0], p => p[1])
						: new Dictionary<string, string>();
				}
				return values;
			}
		}

		static void Save() => System.IO.File.WriteAllLines(File, Values.Select(p => p.Key + "\t" + p.Value));

		public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue;
		public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out string v) ? v : defaultValue;
		public static bool HasKey(string key) => Values.ContainsKey(key);
		public static void SetInt(string key, int value) => SetString(key, value.ToString());

		public static void SetString(string key, string value)
		{
			Values[key] = value;
			// Each set or delete writes the file at once, while Unity keeps changes in memory
			// until PlayerPrefs.Save is called or the application quits.
			Save();
		}

		public static void DeleteKey(string key)
		{
			Values.Remove(key);
			Save();
		}
	}

	public static class JsonUtility
	{
		/// <summary>
		/// Public properties are serialized along with public fields, whereas Unity's JsonUtility
		/// writes only serializable fields and skips properties.
		/// </summary>
		static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

		public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
		public static T FromJson<T>(string json) => string.IsNullOrEmpty(json) ? default : JsonSerializer.Deserialize<T>(json, options);
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
		public static void LogError(object message) => Console.WriteLine("Error: " + message);
		public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);
	}

	// Reads the output folder's Resources/: text files as TextAsset, .png files as Sprite; prefabs the host registered.
	public static class Resources
	{
		static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

		public static T Load<T>(string path) where T : Object
		{
			if (Engine.prefabs.TryGetValue(path, out GameObject prefab))
				return prefab as T ?? prefab.GetComponent<T>();
			string folder = Path.Combine(Root, Path.GetDirectoryName(path));
			return Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(path) + ".*").Select(Asset<T>).FirstOrDefault(a => a != null) : null;
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			string folder = Path.Combine(Root, path);
			return Directory.Exists(folder) ? Directory.GetFiles(folder).OrderBy(f => f).Select(Asset<T>).Where(a => a != null).ToArray() : new T[0];
		}

		static T Asset<T>(string file) where T : Object
		{
			string name = Path.GetFileNameWithoutExtension(file);
			if (typeof(T) == typeof(Sprite) && file.EndsWith(".png"))
				return new Sprite { name = name } as T;
			if (typeof(T) == typeof(TextAsset))
				return new TextAsset(System.IO.File.ReadAllText(file)) { name = name } as T;
			return null;
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		// Loads at the end of the frame: every object not kept is destroyed and the host's builder makes the scene.
		public static void LoadScene(string sceneName) => Engine.sceneToLoad = sceneName;
	}
}
