// Stand-in for the Unity engine: the frame loop and the registry of live objects. This API is the stand-in's
// own (Unity has no such class); the host calls it:
//   Engine.RunFrame(float deltaTime = 1/60)  one frame: advance Time, Start pending scripts, FixedUpdate
//                                            steps (+ WaitForFixedUpdate), Update, coroutines (null, WaitForSeconds,
//                                            Coroutine), Invoke, LateUpdate, OnGUI, WaitForEndOfFrame,
//                                            pending Destroy, pending LoadLevel
//   Engine.RunFrames(int count, float deltaTime = 1/60)
//   Engine.Reset()                           destroys every object and clears time, input, levels and caches
//   Engine.levels                            level names in build order (LoadLevel of an unknown name appends it)
//   Engine.onLevelLoad(name, index, additive)  called by LoadLevel* after the old level is gone and the level's
//                                            prefab Resources/Levels/<name> (if any) is instantiated
//   Engine.Pause(bool paused)                the player leaves the game (true) or comes back to it (false):
//                                            OnApplicationPause(paused) to every active script
//   Engine.rethrowExceptions                 rethrow exceptions of script messages instead of logging them
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Object> assets = new List<Object>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invocations = new List<Invocation>();
		static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
		static readonly List<Action> pendingLevelLoads = new List<Action>();
		internal static bool loadingTemplate;
		internal static bool inFrame;

		public static readonly List<string> levels = new List<string>();
		public static Action<string, int, bool> onLevelLoad;
		public static bool rethrowExceptions;

		public static void RunFrames(int count, float deltaTime = 1f / 60f)
		{
			for (int i = 0; i < count; i++)
				RunFrame(deltaTime);
		}

		public static void RunFrame(float deltaTime = 1f / 60f)
		{
			inFrame = true;
			try
			{
				Time.Advance(deltaTime);
				StartPending();
				FixedSteps();
				foreach (var mb in Live())
				{
					if (!mb.started && mb.isActiveAndEnabled)
						CallStart(mb);
					if (mb.started && mb.isActiveAndEnabled && !mb.destroyed)
						Send(mb, mb.messages.Update);
				}
				ResumeCoroutines(co => co.waitFor == null || co.waitFor is WaitForSeconds || co.waitFor is WaitForSecondsRealtime || co.waitFor is Coroutine);
				RunInvocations();
				SendToRunning(m => m.LateUpdate);
				SendToRunning(m => m.OnGUI);
				ResumeCoroutines(co => co.waitFor is WaitForEndOfFrame);
				// Scheduled destroys are carried out only here, after LateUpdate, OnGUI and
				// WaitForEndOfFrame coroutines. Unity destroys them after the Update loop and
				// before rendering. An object passed to ScheduleDestroy during Update therefore
				// still receives LateUpdate and OnGUI in this frame.
				ProcessDestroys();
				while (pendingLevelLoads.Count > 0)
				{
					var load = pendingLevelLoads[0];
					pendingLevelLoads.RemoveAt(0);
					load();
				}
			}
			finally
			{
				inFrame = false;
			}
		}

		public static void Pause(bool paused)
		{
			SendToAll(m => m.OnApplicationPause, paused);
		}

		public static void Reset()
		{
			for (int pass = 0; pass < 3 && (objects.Count > 0 || assets.Count > 0); pass++)
			{
				foreach (var go in objects.Where(g => (object)g.transform.parentValue == null).ToList())
					DestroyNow(go);
				foreach (var asset in assets.ToList())
					DestroyNow(asset);
			}
			foreach (var go in objects)
			{
				go.destroyed = true;
				go.components.ForEach(c => c.destroyed = true);
			}
			objects.Clear();
			behaviours.Clear();
			assets.Clear();
			coroutines.Clear();
			invocations.Clear();
			pendingDestroys.Clear();
			pendingLevelLoads.Clear();
			levels.Clear();
			onLevelLoad = null;
			rethrowExceptions = false;
			Application.loadedLevel = 0;
			Application.loadedLevelName = string.Empty;
			Time.Reset();
			Input.Reset();
			Resources.ClearCache();
			PlayerPrefs.Reload();
		}

		static List<MonoBehaviour> Live()
		{
			return behaviours.ToList();
		}

		static void SendToRunning(Func<Messages, MethodInfo> message)
		{
			foreach (var mb in Live())
				if (mb.started && mb.isActiveAndEnabled && !mb.destroyed)
					Send(mb, message(mb.messages));
		}

		static void StartPending()
		{
			foreach (var mb in Live())
				if (!mb.started && mb.awoken && mb.isActiveAndEnabled && !mb.destroyed)
					CallStart(mb);
		}

		static void CallStart(MonoBehaviour mb)
		{
			mb.started = true;
			var result = Send(mb, mb.messages.Start);
			if (result is IEnumerator routine && mb.isActiveAndEnabled)
				mb.StartCoroutine(routine);
		}

		static void FixedSteps()
		{
			if (Time.fixedDeltaTime <= 0f)
				return;
			int maxSteps = Math.Max(1, (int)Math.Ceiling(Time.maximumDeltaTime / Time.fixedDeltaTime));
			for (int i = 0; Time.fixedTime + Time.fixedDeltaTime <= Time.time; i++)
			{
				if (i == maxSteps)
				{
					Time.fixedTime = Time.time;
					break;
				}
				Time.fixedTime += Time.fixedDeltaTime;
				Time.inFixedStep = true;
				try
				{
					SendToRunning(m => m.FixedUpdate);
					ResumeCoroutines(co => co.waitFor is WaitForFixedUpdate);
				}
				finally
				{
					Time.inFixedStep = false;
				}
			}
		}

		// Object registry and life cycle

		internal static void Register(GameObject go)
		{
			objects.Add(go);
		}

		internal static void ComponentAdded(Component c)
		{
			if (c is MonoBehaviour mb)
			{
				behaviours.Add(mb);
				if (c.gameObject.activeInHierarchy)
					Activate(mb);
			}
		}

		static void Activate(MonoBehaviour mb)
		{
			if (!mb.awoken)
			{
				mb.awoken = true;
				Send(mb, mb.messages.Awake);
			}
			RefreshEnabled(mb);
		}

		internal static void RefreshEnabled(MonoBehaviour mb)
		{
			bool should = mb.awoken && !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy;
			if (should == mb.enabledState)
				return;
			mb.enabledState = should;
			Send(mb, should ? mb.messages.OnEnable : mb.messages.OnDisable);
		}

		internal static void RefreshActive(GameObject root)
		{
			if (!root.inScene || root.destroyed)
				return;
			foreach (var t in root.transform.SelfAndDescendants().ToList())
			{
				var go = t.gameObject;
				foreach (var mb in go.components.OfType<MonoBehaviour>().ToList())
				{
					if (mb.destroyed || (object)mb.gameObject != go)
						continue;
					if (go.activeInHierarchy)
						Activate(mb);
					else
					{
						StopCoroutines(mb);
						RefreshEnabled(mb);
					}
				}
			}
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, delay)));
		}

		static void ProcessDestroys()
		{
			var due = pendingDestroys.Where(p => p.Value <= Time.time).ToList();
			pendingDestroys.RemoveAll(p => p.Value <= Time.time);
			foreach (var p in due)
				DestroyNow(p.Key);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null)
				return;
			if (obj is GameObject go)
			{
				var all = go.transform.SelfAndDescendants().Select(t => t.gameObject).ToList();
				var scripts = all.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
				scripts.ForEach(Disable);
				foreach (var mb in scripts)
					if (mb.awoken && !mb.destroyed)
						Send(mb, mb.messages.OnDestroy);
				foreach (var g in all)
				{
					foreach (var c in g.components)
						c.destroyed = true;
					g.destroyed = true;
					objects.Remove(g);
				}
				foreach (var mb in scripts)
					behaviours.Remove(mb);
				go.transform.parentValue?.children.Remove(go.transform);
				go.transform.parentValue = null;
			}
			else if (obj is Transform)
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			else if (obj is Component c)
			{
				if (c is MonoBehaviour mb)
				{
					Disable(mb);
					if (mb.awoken)
						Send(mb, mb.messages.OnDestroy);
					behaviours.Remove(mb);
				}
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			}
			else
			{
				obj.destroyed = true;
				assets.Remove(obj);
			}
		}

		static void Disable(MonoBehaviour mb)
		{
			StopCoroutines(mb);
			invocations.RemoveAll(i => i.owner == mb);
			if (mb.enabledState)
			{
				mb.enabledState = false;
				Send(mb, mb.messages.OnDisable);
			}
		}

		internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
		{
			foreach (var go in objects.ToList())
			{
				if (go.destroyed || (!includeInactive && !go.activeInHierarchy))
					continue;
				if (type.IsInstanceOfType(go))
					yield return go;
				foreach (var c in go.components.ToList())
					if (type.IsInstanceOfType(c) && !c.destroyed)
						yield return c;
			}
			foreach (var asset in assets.ToList())
				if (type.IsInstanceOfType(asset) && !asset.destroyed)
					yield return asset;
		}

		internal static Object[] TypedArray(Type type, IEnumerable<Object> items)
		{
			var list = items.ToList();
			var array = typeof(Object).IsAssignableFrom(type) ? (Object[])Array.CreateInstance(type, list.Count) : new Object[list.Count];
			list.CopyTo(array);
			return array;
		}

		internal static Type FindType(string name)
		{
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				var type = asm.GetType(name, false);
				if (type != null)
					return type;
			}
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try
				{
					types = asm.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types.Where(t => t != null).ToArray();
				}
				var type = types.FirstOrDefault(t => t.Name == name);
				if (type != null)
					return type;
			}
			return LoadPlayerAssemblies() ? FindType(name) : null;
		}

		static bool playerAssembliesLoaded;

		// As the Unity player does, every assembly beside the game's is loaded once a type is looked up by name.
		static bool LoadPlayerAssemblies()
		{
			if (playerAssembliesLoaded)
				return false;
			playerAssembliesLoaded = true;
			var loaded = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name));
			foreach (var file in System.IO.Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
			{
				if (!loaded.Contains(System.IO.Path.GetFileNameWithoutExtension(file)))
				{
					try
					{
						Assembly.LoadFrom(file);
					}
					catch (BadImageFormatException)
					{
					}
				}
			}
			return true;
		}

		// Script calls

		internal static object Send(MonoBehaviour mb, MethodInfo method)
		{
			return method == null ? null : Call(mb, method, null);
		}

		internal static object Call(object target, MethodInfo method, object value)
		{
			var ps = method.GetParameters();
			object[] args = null;
			if (ps.Length == 1)
				args = new[] { value ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
			try
			{
				return method.Invoke(target, args);
			}
			catch (TargetInvocationException e) when (!rethrowExceptions)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
			catch (ArgumentException e) when (!rethrowExceptions)
			{
				Debug.LogException(e);
				return null;
			}
			catch (TargetInvocationException e) when (e.InnerException != null)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
		}

		internal static void SendToAll(Func<Messages, MethodInfo> message, object value)
		{
			foreach (var mb in Live())
			{
				var method = message(mb.messages);
				if (method != null && !mb.destroyed && mb.gameObject.activeInHierarchy)
					Call(mb, method, value);
			}
		}

		// Coroutines and Invoke

		internal static void Step(Coroutine co)
		{
			while (!co.done)
			{
				var top = co.stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e) when (!rethrowExceptions)
				{
					Debug.LogException(e);
					Stop(co);
					return;
				}
				catch
				{
					Stop(co);
					throw;
				}
				if (co.done)
					return;
				if (!moved)
				{
					co.stack.Pop();
					if (co.stack.Count == 0)
					{
						Stop(co);
						return;
					}
					continue;
				}
				var current = top.Current;
				co.yieldFrame = Time.frameCount;
				co.waitFor = current;
				if (current is IEnumerator nested)
				{
					co.stack.Push(nested);
					continue;
				}
				if (current is Coroutine other && other.done)
					continue;
				if (current is WaitForSeconds wait)
					co.resumeAt = Time.time + wait.seconds;
				else if (current is WaitForSecondsRealtime waitReal)
					co.resumeAt = Time.realtimeSinceStartup + waitReal.seconds;
				else if (!(current is Coroutine || current is WaitForEndOfFrame || current is WaitForFixedUpdate))
					co.waitFor = null;
				return;
			}
		}

		internal static void Stop(Coroutine co)
		{
			if (co.done)
				return;
			co.done = true;
			coroutines.Remove(co);
			foreach (var waiting in coroutines.Where(c => c.waitFor == co).ToList())
				Step(waiting);
		}

		internal static void StopCoroutines(MonoBehaviour mb)
		{
			foreach (var co in coroutines.Where(c => c.owner == mb).ToList())
			{
				co.done = true;
				coroutines.Remove(co);
			}
		}

		static void ResumeCoroutines(Func<Coroutine, bool> kind)
		{
			foreach (var co in coroutines.ToList())
			{
				if (co.done || !kind(co) || co.owner.destroyed)
					continue;
				bool ready;
				if (co.waitFor is Coroutine other)
					ready = other.done;
				else if (co.waitFor is WaitForSeconds)
					ready = Time.frameCount > co.yieldFrame && Time.time >= co.resumeAt;
				else if (co.waitFor is WaitForSecondsRealtime)
					ready = Time.frameCount > co.yieldFrame && Time.realtimeSinceStartup >= co.resumeAt;
				else if (co.waitFor == null)
					ready = Time.frameCount > co.yieldFrame;
				else
					ready = true;
				if (ready)
					Step(co);
			}
		}

		static void RunInvocations()
		{
			foreach (var inv in invocations.ToList())
			{
				if (!invocations.Contains(inv) || inv.due > Time.time)
					continue;
				if (inv.owner.destroyed)
				{
					invocations.Remove(inv);
					continue;
				}
				invocations.Remove(inv);
				var method = Messages.FindMethod(inv.owner.GetType(), inv.methodName);
				if (method == null)
					Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.methodName + " couldn't be called.");
				else
					Call(inv.owner, method, null);
			}
		}

		// Levels (there are no scene files: a level is a name and an index; its objects come from the prefab
		// Resources/Levels/<name> where there is one, then from onLevelLoad)

		internal static void LoadLevel(string name, int index, bool additive)
		{
			if (name == null)
				name = index >= 0 && index < levels.Count ? levels[index] : index.ToString();
			if (index < 0)
			{
				index = levels.IndexOf(name);
				// Unity logs an error and loads nothing for a level missing from the build
				// settings. Here an unknown name is appended to levels instead: loading "Menu"
				// into an empty list makes it level 0.
				if (index < 0)
				{
					levels.Add(name);
					index = levels.Count - 1;
				}
			}
			Action load = () =>
			{
				if (!additive)
				{
					foreach (var go in objects.Where(g => (object)g.transform.parentValue == null && !g.dontDestroyOnLoad).ToList())
						DestroyNow(go);
					Application.loadedLevel = index;
					Application.loadedLevelName = name;
					Time.levelLoadTime = Time.time;
				}
				var content = Resources.Load("Levels/" + name) as GameObject;
				if (content != null)
					Object.Instantiate(content).name = content.name;
				else
					Debug.Log("Engine: level " + name + " has no prefab Resources/Levels/" + name + " (an engine scene that is not written): it loads no object");
				onLevelLoad?.Invoke(name, index, additive);
				if (!additive)
					SendToAll(m => m.OnLevelWasLoaded, index);
			};
			if (inFrame)
				pendingLevelLoads.Add(load);
			else
				load();
		}
	}
}
