// Stand-in for the engine's services around the object model: inspector attributes, Debug,
// PlayerPrefs (kept in a file), JsonUtility, Resources (the project's Resources folder and the
// assets the host registered), SceneManager, Application, Camera, Sprite, Texture and TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public class HideInInspector : Attribute { }
	/// <summary>
	/// Both attributes drop their arguments, unlike Unity, which keeps the header text and the min
	/// and max in public fields.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	[AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
	[AttributeUsage(AttributeTargets.Class)]
	public class CreateAssetMenuAttribute : Attribute { public string fileName, menuName; }
	[AttributeUsage(AttributeTargets.Class)]
	public class DefaultExecutionOrder : Attribute
	{
		public readonly int order;
		public DefaultExecutionOrder(int order) { this.order = order; }
	}
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type type) { m_Type0 = type; }
		public RequireComponent(Type type, Type type2) { m_Type0 = type; m_Type1 = type2; }
	}

	public static class Debug
	{
		/// <summary>Everything logged, newest last.</summary>
		public static readonly List<string> log = new List<string>();
		/// <summary>
		/// Lines go only to this list, not to Unity's console or log file. Once it holds more than
		/// 5000 entries, the oldest 1000 are dropped before the next line is added.
		/// </summary>
		static void Write(string line)
		{
			if (log.Count > 5000) log.RemoveRange(0, 1000);
			log.Add(line);
		}
		public static void Log(object message) => Write(message?.ToString());
		public static void LogError(object message) => Write("Error: " + message);
		/// <summary>Scripts' exceptions are also kept in EngineHost.errors and shown on the console.</summary>
		public static void LogException(Exception e)
		{
			EngineHost.errors.Add(e);
			Write("Exception: " + e);
			Console.Error.WriteLine("Exception: " + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace?.Split('\n').FirstOrDefault());
		}
		internal static void ResetState() => log.Clear();
	}

	/// <summary>Keys kept in a file, a line each (type, key, value): the path comes from the PLAYERPREFS_PATH environment variable, or the path setting.</summary>
	public static class PlayerPrefs
	{
		public static string path = Environment.GetEnvironmentVariable("PLAYERPREFS_PATH")
			?? System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-playerprefs.txt");
		static Dictionary<string, object> values;
		static string loadedFrom;
		static readonly System.Globalization.CultureInfo inv = System.Globalization.CultureInfo.InvariantCulture;

		static Dictionary<string, object> Values
		{
			get
			{
				if (values != null && loadedFrom == path) return values;
				values = new Dictionary<string, object>();
				loadedFrom = path;
				if (File.Exists(path))
					foreach (string line in File.ReadAllLines(path))
					{
						string[] p = line.Split('\t', 3);
						if (p.Length < 3) continue;
						values[p[1]] = p[0] == "i" ? int.Parse(p[2], inv) : p[0] == "f" ? float.Parse(p[2], inv) : (object)Uri.UnescapeDataString(p[2]);
					}
				return values;
			}
		}

		/// <summary>
		/// Every set rewrites the whole file at once, unlike Unity, which keeps changes in memory
		/// until Save is called or the application quits.
		/// </summary>
		static void Set(string key, object value) { Values[key] = value; Save(); }
		public static void SetInt(string key, int value) => Set(key, value);
		public static void SetFloat(string key, float value) => Set(key, value);
		public static void SetString(string key, string value) => Set(key, value);
		public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
		public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
		public static bool HasKey(string key) => Values.ContainsKey(key);
		public static void Save()
		{
			Directory.CreateDirectory(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(path)));
			File.WriteAllLines(path, Values.Select(p => p.Value is int i ? "i\t" + p.Key + "\t" + i.ToString(inv)
				: p.Value is float f ? "f\t" + p.Key + "\t" + f.ToString("R", inv) : "s\t" + p.Key + "\t" + Uri.EscapeDataString((string)p.Value)));
		}
		internal static void ResetState() { values = null; }
	}

	/// <summary>Public fields and [SerializeField] ones, of [Serializable] classes, as the engine's JSON does.</summary>
	public static class JsonUtility
	{
		public static string ToJson(object obj) => Write(obj).ToJsonString();
		public static T FromJson<T>(string json) => (T)Read(JsonNode.Parse(json), typeof(T));

		/// <summary>
		/// Nested objects are written and read whether or not their class has [Serializable],
		/// unlike Unity, which leaves out fields of a custom class that lacks it.
		/// </summary>
		static IEnumerable<FieldInfo> Fields(Type t)
			=> t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)));

		static JsonNode Write(object v)
		{
			switch (v)
			{
				case null: return null;
				case string s: return JsonValue.Create(s);
				case bool b: return JsonValue.Create(b);
				case Enum e: return JsonValue.Create(Convert.ToInt32(e));
				case float f: return JsonValue.Create(f);
				case double d: return JsonValue.Create(d);
				case int i: return JsonValue.Create(i);
				case System.Collections.IList list:
					var a = new JsonArray();
					foreach (object item in list) a.Add(Write(item));
					return a;
			}
			if (v.GetType().IsPrimitive) return JsonValue.Create(Convert.ToDouble(v));
			var o = new JsonObject();
			foreach (FieldInfo f in Fields(v.GetType())) o[f.Name] = Write(f.GetValue(v));
			return o;
		}

		static object Read(JsonNode n, Type t)
		{
			if (n == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
			if (t == typeof(string)) return n.GetValue<string>();
			if (t.IsEnum) return Enum.ToObject(t, n.GetValue<int>());
			if (t.IsPrimitive) return Convert.ChangeType(n.GetValue<JsonElement>().GetDouble(), t);
			if (t.IsArray)
			{
				var items = n.AsArray();
				var arr = Array.CreateInstance(t.GetElementType(), items.Count);
				for (int i = 0; i < items.Count; i++) arr.SetValue(Read(items[i], t.GetElementType()), i);
				return arr;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (System.Collections.IList)Activator.CreateInstance(t);
				foreach (JsonNode item in n.AsArray()) list.Add(Read(item, t.GetGenericArguments()[0]));
				return list;
			}
			object o = Activator.CreateInstance(t, true);
			var obj = n.AsObject();
			foreach (FieldInfo f in Fields(t))
				if (obj.TryGetPropertyValue(f.Name, out JsonNode value)) f.SetValue(o, Read(value, f.FieldType));
			return o;
		}
	}

	public class TextAsset : Object
	{
		public string text { get; }
		public TextAsset(string text) { this.text = text; }
	}

	public class Texture : Object { }

	public class Sprite : Object
	{
	}

	/// <summary>Assets the host registered by path; else the text files of the Resources folder beside the program; else blank art.</summary>
	public static class Resources
	{
		static readonly Type[] art = { typeof(Sprite), typeof(Texture) };
		static readonly List<Func<Type, Object>> artMakers = new List<Func<Type, Object>>();
		static readonly Dictionary<string, Object> blanks = new Dictionary<string, Object>();

		/// <summary>Lets another part of the stand-in (audio, particles) make a blank placeholder of its art.</summary>
		internal static void AddArt(Func<Type, Object> maker) => artMakers.Add(maker);

		public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
		public static Object Load(string path, Type type)
		{
			if (EngineHost.assets.TryGetValue(path, out Object[] found))
			{
				foreach (Object o in found)
				{
					if (type.IsInstanceOfType(o)) return o;
					if (o is GameObject go && typeof(Component).IsAssignableFrom(type) && go.GetComponent(type) != null) return go.GetComponent(type);
				}
			}
			if (type == typeof(TextAsset) || type == typeof(Object))
			{
				string dir = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");
				string file = Directory.Exists(System.IO.Path.GetDirectoryName(System.IO.Path.Combine(dir, path)))
					? Directory.GetFiles(System.IO.Path.GetDirectoryName(System.IO.Path.Combine(dir, path)), System.IO.Path.GetFileName(path) + ".*").FirstOrDefault()
					: null;
				if (file != null) return new TextAsset(File.ReadAllText(file)) { name = System.IO.Path.GetFileName(path) };
			}
			string key = type.FullName + ":" + path;
			// A path that matches nothing still gives a blank Sprite or Texture, or one made by a
			// registered maker. It is named after the path and cached per type and path, unlike
			// Unity, which returns null for a missing asset.
			if (blanks.TryGetValue(key, out Object blank)) return blank;
			Object made = art.Contains(type) ? (Object)Activator.CreateInstance(type) : artMakers.Select(m => m(type)).FirstOrDefault(o => o != null);
			if (made == null) return null;
			made.name = System.IO.Path.GetFileName(path);
			return blanks[key] = made;
		}

		public static T[] LoadAll<T>(string path) where T : Object
			=> EngineHost.assets.TryGetValue(path, out Object[] found) ? found.OfType<T>().ToArray() : new T[0];

		internal static void ResetState() => blanks.Clear();
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		/// <summary>A setting: the host says whether the device is online.</summary>
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static int loadedLevel => SceneManager.GetActiveScene().buildIndex;
		public static void LoadLevel(int index) => SceneManager.LoadScene(index);
		public static void LoadLevel(string name) => SceneManager.LoadScene(name);
		internal static void ResetState() => internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
	}

	public class Camera : Behaviour
	{
		public float farClipPlane = 1000f;

		/// <summary>The first enabled camera tagged MainCamera.</summary>
		public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));

	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		internal static readonly Scene DontDestroy = new Scene { name = "DontDestroyOnLoad", buildIndex = -1, handle = -1 };
		static int handles;
		internal int handle;
		public string name { get; internal set; }
		public int buildIndex { get; internal set; }
		public bool IsValid() => handle != 0;
		internal static Scene Make(string name, int index) => new Scene { name = name, buildIndex = index, handle = ++handles };
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}

	/// <summary>Keeps what was loaded; a scene the host registered is built by its builder, others load empty.</summary>
	public static class SceneManager
	{
		internal static readonly List<Scene> loaded = new List<Scene>();
		public static int sceneCount => loaded.Count;
		public static Scene GetSceneAt(int index) => loaded[index];
		public static Scene GetActiveScene() => loaded.Count > 0 ? loaded[0] : default;

		public static void LoadScene(string name, LoadSceneMode mode = LoadSceneMode.Single) => LoadSceneAsync(name, mode);
		public static void LoadScene(int index, LoadSceneMode mode = LoadSceneMode.Single) => LoadSceneAsync(index, mode);
		public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode = LoadSceneMode.Single)
		{
			// A name the host did not register still loads, as an empty scene with build index -1,
			// unlike Unity, which logs an error and loads nothing for a scene outside the build
			// settings.
			var entry = EngineHost.scenes.FirstOrDefault(s => s.name == name);
			return Load(name, entry.build != null ? entry.index : -1, entry.build, mode);
		}
		public static AsyncOperation LoadSceneAsync(int index, LoadSceneMode mode = LoadSceneMode.Single)
		{
			var entry = EngineHost.scenes.FirstOrDefault(s => s.index == index && s.build != null);
			return Load(entry.name ?? "Scene" + index, index, entry.build, mode);
		}

		static AsyncOperation Load(string name, int index, Action build, LoadSceneMode mode)
		{
			var op = new AsyncOperation();
			Loop.AtEndOfFrame(() =>
			{
				if (mode == LoadSceneMode.Single)
				{
					foreach (GameObject go in Loop.sceneObjects.ToArray())
						if (go && go.transform.parent == null && go.scene.handle != Scene.DontDestroy.handle) Loop.DestroyNow(go);
					loaded.Clear();
					Loop.levelLoadTime = Time.time;
				}
				Scene scene = Scene.Make(name, index);
				loaded.Add(scene);
				Loop.currentScene = scene;
				Loop.buildingScene = true;
				try { build?.Invoke(); }
				finally { Loop.buildingScene = false; Loop.currentScene = default; }
				Loop.FinishSceneBuild();
				op.isDone = true;
			});
			return op;
		}

		public static AsyncOperation UnloadSceneAsync(string name) => Unload(loaded.FirstOrDefault(s => s.name == name));
		public static AsyncOperation UnloadSceneAsync(int index) => Unload(loaded.FirstOrDefault(s => s.buildIndex == index));
		public static AsyncOperation UnloadSceneAsync(Scene scene) => Unload(scene);

		static AsyncOperation Unload(Scene scene)
		{
			var op = new AsyncOperation();
			Loop.AtEndOfFrame(() =>
			{
				foreach (GameObject go in Loop.sceneObjects.ToArray())
					if (go && go.transform.parent == null && go.scene.handle == scene.handle) Loop.DestroyNow(go);
				loaded.RemoveAll(s => s.handle == scene.handle);
				op.isDone = true;
			});
			return op;
		}
	}
}
