// Stand-in for the engine's player loop (lifecycle messages, coroutines, Invoke, delayed Destroy,
// Time, scene loading) and the small host surface (EngineHost) that the example and the tests use
// to build scenes, register assets and run frames of game time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		public static int frameCount { get; internal set; }
		public static float timeScale { get; set; } = 1f;
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool stopped, done;
		internal float resumeAt;
		internal int resumeFrame;
		internal Coroutine waitFor;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }
		internal bool Runs(IEnumerator routine) => stack.Contains(routine);
	}

	/// <summary>Services the game's scenes and assets for whoever drives the game: the example and the tests.</summary>
	public static class EngineHost
	{
		/// <summary>Seconds of unscaled time one frame lasts.</summary>
		public static float frameTime = 0.02f;
		/// <summary>Exceptions thrown by scripts, which the engine logs and survives.</summary>
		public static readonly List<Exception> errors = new List<Exception>();
		internal static readonly Dictionary<string, Object[]> assets = new Dictionary<string, Object[]>();
		internal static readonly List<(string name, int index, Action build)> scenes = new List<(string, int, Action)>();

		public static void RegisterScene(string name, int buildIndex, Action build) => scenes.Add((name, buildIndex, build));
		public static void RegisterAsset(string path, params Object[] asset) => assets[path] = asset;

		/// <summary>Builds an asset (a prefab): its objects take no part in the scene until instantiated.</summary>
		public static GameObject Prefab(string name, Action<GameObject> fill = null)
		{
			bool was = Loop.buildingAsset;
			Loop.buildingAsset = true;
			try
			{
				var go = new GameObject(name);
				fill?.Invoke(go);
				return go;
			}
			finally { Loop.buildingAsset = was; }
		}

		/// <summary>Loads a scene by its registered name at once (single mode).</summary>
		public static void LoadScene(string name) => SceneManager.LoadScene(name);

		public static void Frame() => Loop.Frame();

		/// <summary>Runs frames until the given seconds of unscaled time have passed.</summary>
		public static void Run(float seconds)
		{
			for (float t = 0; t < seconds - 1e-4f; t += frameTime) Loop.Frame();
		}

		/// <summary>Destroys every object and forgets scenes, assets and time, for a fresh start.</summary>
		public static void Reset()
		{
			foreach (GameObject go in Loop.sceneObjects.ToArray()) if (go && go.transform.parent == null) Loop.DestroyNow(go);
			Loop.Clear();
			assets.Clear();
			scenes.Clear();
			errors.Clear();
			SceneManager.loaded.Clear();
			Time.time = Time.unscaledTime = Time.realtimeSinceStartup = 0;
			Time.deltaTime = Time.unscaledDeltaTime = 0;
			Time.frameCount = 0;
			Time.timeScale = 1f;
			foreach (Type t in typeof(EngineHost).Assembly.GetTypes())
				t.GetMethod("ResetState", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public, Type.EmptyTypes)?.Invoke(null, null);
		}
	}

	internal static class Loop
	{
		internal static readonly List<GameObject> sceneObjects = new List<GameObject>();
		static readonly List<MonoBehaviour> scripts = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		static readonly List<(Object obj, float at)> destroys = new List<(Object, float)>();
		static readonly List<Action> endOfFrame = new List<Action>();
		internal static bool buildingAsset, buildingScene, inFrame;
		internal static Scene currentScene;
		internal static float levelLoadTime;

		class InvokeEntry
		{
			public MonoBehaviour owner;
			public string method;
			public float at, repeat;
		}

		internal static void Clear()
		{
			sceneObjects.Clear(); scripts.Clear(); pendingAwake.Clear(); coroutines.Clear();
			invokes.Clear(); destroys.Clear(); endOfFrame.Clear();
			buildingAsset = buildingScene = inFrame = false;
		}

		static readonly Dictionary<Type, int> orders = new Dictionary<Type, int>();
		static int Order(MonoBehaviour mb)
		{
			Type t = mb.GetType();
			if (!orders.TryGetValue(t, out int o))
				orders[t] = o = t.GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0;
			return o;
		}

		internal static void Register(GameObject go)
		{
			go.scene = currentScene.IsValid() ? currentScene : SceneManager.GetActiveScene();
			sceneObjects.Add(go);
		}

		internal static void ComponentAdded(Component c)
		{
			if (!(c is MonoBehaviour mb)) return;
			scripts.Add(mb);
			if (buildingScene) pendingAwake.Add(mb);
			else if (mb.gameObject.activeInHierarchy) AwakeAndEnable(mb);
		}

		static void AwakeAndEnable(MonoBehaviour mb)
		{
			if (!mb.awoken)
			{
				mb.awoken = true;
				Send(mb, "Awake");
			}
			if (mb.enabled && mb.gameObject.activeInHierarchy && !mb.destroyed) Send(mb, "OnEnable");
		}

		/// <summary>After a scene's objects and fields are all set: Awake and OnEnable in execution order.</summary>
		internal static void FinishSceneBuild()
		{
			var list = pendingAwake.ToList();
			pendingAwake.Clear();
			foreach (MonoBehaviour mb in list.OrderBy(Order))
				if (!mb.destroyed && mb.gameObject.activeInHierarchy) AwakeAndEnable(mb);
		}

		internal static void Activated(GameObject go)
		{
			if (buildingScene) return;
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed && go.activeInHierarchy) AwakeAndEnable(mb);
		}

		internal static void Deactivated(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				if (!(c is MonoBehaviour mb) || !mb.awoken) continue;
				if (mb.enabled) Send(mb, "OnDisable");
				foreach (Coroutine co in mb.coroutines) co.stopped = true;
			}
		}

		internal static void EnabledChanged(Behaviour b, bool value)
		{
			if (!(b is MonoBehaviour mb) || !mb.gameObject.activeInHierarchy || buildingScene) return;
			if (!mb.awoken) { AwakeAndEnable(mb); return; }
			Send(mb, value ? "OnEnable" : "OnDisable");
		}

		internal static object Send(MonoBehaviour mb, string message, object arg = null)
		{
			try
			{
				return Messages.Invoke(mb, message, arg);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				return null;
			}
		}

		internal static void Frame()
		{
			inFrame = true;
			float dt = EngineHost.frameTime;
			Time.unscaledDeltaTime = dt;
			Time.deltaTime = dt * Time.timeScale;
			Time.unscaledTime += dt;
			// realtimeSinceStartup moves by the simulated frame time here, not by wall-clock time
			// as in Unity.
			Time.realtimeSinceStartup += dt;
			Time.time += Time.deltaTime;
			Time.frameCount++;

			foreach (MonoBehaviour mb in scripts.Where(s => !s.started && s.awoken).OrderBy(Order).ToList())
			{
				if (mb.destroyed || mb.started || !mb.isActiveAndEnabled) continue;
				mb.started = true;
				if (Send(mb, "Start") is IEnumerator routine) StartCoroutine(mb, routine);
			}

			// Physics advances once per frame by the scaled frame time, and no FixedUpdate message
			// is sent, unlike Unity, which steps physics and calls FixedUpdate at the fixed
			// timestep, possibly several times or not at all in one frame.
			Physics.Step(Time.deltaTime);
			Call("Update");
			RunInvokes();
			RunCoroutines();
			foreach (GameObject go in sceneObjects.ToArray())
				if (go && go.activeInHierarchy)
					foreach (Component c in go.components.ToArray())
						if (!c.destroyed && c.Ticking)
							try { c.EngineTick(Time.deltaTime); } catch (Exception e) { Debug.LogException(e); }
			Call("LateUpdate");

			foreach (var d in destroys.Where(d => d.at <= Time.time).ToList())
			{
				destroys.Remove(d);
				if (Object.IsAlive(d.obj)) DestroyNow(d.obj);
			}
			inFrame = false;
			foreach (Action a in endOfFrame.ToList()) { endOfFrame.Remove(a); a(); }
		}

		static void Call(string message)
		{
			foreach (MonoBehaviour mb in scripts.OrderBy(Order).ToList())
				if (!mb.destroyed && mb.started && mb.isActiveAndEnabled && Messages.Find(mb.GetType(), message) != null)
					Send(mb, message);
		}

		/// <summary>Work that must wait for the frame to end, such as a scene load asked for by a script.</summary>
		internal static void AtEndOfFrame(Action a)
		{
			if (inFrame) endOfFrame.Add(a); else a();
		}

		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
		{
			if (routine == null) return null;
			if (!mb.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine(mb, routine);
			mb.coroutines.Add(co);
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		static void RunCoroutines()
		{
			foreach (Coroutine co in coroutines.ToList())
			{
				if (co.stopped || co.owner.destroyed) { co.done = true; }
				else if (co.waitFor != null ? co.waitFor.done : Time.frameCount >= co.resumeFrame && Time.time >= co.resumeAt)
					Advance(co);
				if (co.done) { coroutines.Remove(co); co.owner.coroutines.Remove(co); }
			}
		}

		static void Advance(Coroutine co)
		{
			co.waitFor = null;
			co.resumeAt = 0;
			co.resumeFrame = Time.frameCount + 1;
			while (co.stack.Count > 0 && !co.stopped)
			{
				IEnumerator top = co.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); co.stack.Clear(); break; }
				if (!more) { co.stack.Pop(); continue; }
				// Only nested enumerators, WaitForSeconds and Coroutine get their own handling;
				// any other yielded object resumes on the next frame's coroutine step, whereas
				// Unity gives other instructions, such as WaitForEndOfFrame or
				// WaitForSecondsRealtime, their own timing.
				switch (top.Current)
				{
					case IEnumerator nested: co.stack.Push(nested); continue;
					case WaitForSeconds w: co.resumeAt = Time.time + w.seconds; break;
					case Coroutine other: co.waitFor = other; break;
				}
				return;
			}
			co.done = true;
		}

		internal static void AddInvoke(MonoBehaviour mb, string method, float time, float repeat)
			=> invokes.Add(new InvokeEntry { owner = mb, method = method, at = Time.time + time, repeat = repeat });

		internal static void CancelInvoke(MonoBehaviour mb, string method) => invokes.RemoveAll(i => i.owner == (object)mb && (method == null || i.method == method));
		internal static bool IsInvoking(MonoBehaviour mb, string method) => invokes.Any(i => i.owner == (object)mb && i.method == method);

		static void RunInvokes()
		{
			foreach (InvokeEntry i in invokes.OrderBy(i => i.at).ToList())
			{
				if (i.owner.destroyed) { invokes.Remove(i); continue; }
				if (i.at > Time.time || !invokes.Contains(i)) continue;
				if (i.repeat > 0) i.at += i.repeat; else invokes.Remove(i);
				Send(i.owner, i.method);
			}
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			// With zero delay outside a frame the object is destroyed at once, whereas Unity
			// always defers Destroy until after the current Update loop.
			if (delay <= 0 && !inFrame) DestroyNow(obj);
			else destroys.Add((obj, Time.time + delay));
		}

		internal static void DestroyNow(Object obj)
		{
			switch (obj)
			{
				case GameObject go:
					foreach (Transform t in go.transform.SelfAndDescendants().Reverse().ToList())
					{
						GameObject g = t.gameObject;
						if (g.activeInHierarchy) Deactivated(g);
						foreach (Component c in g.components.ToArray()) DestroyComponent(c, false);
						g.destroyed = true;
						sceneObjects.Remove(g);
					}
					go.transform.parent?.children.Remove(go.transform);
					break;
				case Component c:
					if (c is MonoBehaviour mb && mb.enabled && mb.awoken && mb.gameObject.activeInHierarchy) Send(mb, "OnDisable");
					DestroyComponent(c, true);
					break;
				default:
					obj.destroyed = true;
					break;
			}
		}

		static void DestroyComponent(Component c, bool remove)
		{
			if (c is MonoBehaviour mb)
			{
				if (mb.awoken) Send(mb, "OnDestroy");
				foreach (Coroutine co in mb.coroutines) co.stopped = true;
				scripts.Remove(mb);
				pendingAwake.Remove(mb);
				invokes.RemoveAll(i => i.owner == (object)mb);
			}
			c.destroyed = true;
			if (remove) c.gameObject.components.Remove(c);
		}
	}
}
