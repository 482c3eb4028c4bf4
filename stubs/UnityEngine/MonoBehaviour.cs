// Stand-in for the Unity engine: MonoBehaviour (script messages found by reflection, coroutines, Invoke)
// and the coroutine yield instructions. The frame loop that drives them is in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal readonly Messages messages;
		internal bool awoken;
		internal bool started;
		internal bool enabledState;

		public MonoBehaviour()
		{
			messages = Messages.For(GetType());
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null)
				throw new NullReferenceException("routine is null");
			if (destroyed || gameObject == null || !gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var co = new Coroutine(this, routine, null);
			Engine.coroutines.Add(co);
			Engine.Step(co);
			return co;
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			var method = Messages.FindMethod(GetType(), methodName);
			if (method == null || !typeof(IEnumerator).IsAssignableFrom(method.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			var routine = (IEnumerator)Engine.Call(this, method, value);
			if (routine == null)
				return null;
			var co = StartCoroutine(routine);
			if (co != null)
				co.methodName = methodName;
			return co;
		}

		public void StopCoroutine(string methodName)
		{
			foreach (var co in Engine.coroutines.Where(c => c.owner == this && c.methodName == methodName).ToList())
				Engine.Stop(co);
		}

		public void StopAllCoroutines()
		{
			Engine.StopCoroutines(this);
		}

		public void Invoke(string methodName, float time)
		{
			Engine.invocations.Add(new Invocation { owner = this, methodName = methodName, due = Time.time + time });
		}
	}

	internal sealed class Invocation
	{
		public MonoBehaviour owner;
		public string methodName;
		public float due;
	}

	// Script messages of one MonoBehaviour type, looked up once on private and public instance methods.
	internal sealed class Messages
	{
		static readonly Dictionary<Type, Messages> cache = new Dictionary<Type, Messages>();

		public readonly MethodInfo Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy;
		public readonly MethodInfo OnLevelWasLoaded, OnGUI, OnApplicationPause;

		Messages(Type t)
		{
			Awake = FindMethod(t, "Awake");
			OnEnable = FindMethod(t, "OnEnable");
			Start = FindMethod(t, "Start");
			Update = FindMethod(t, "Update");
			LateUpdate = FindMethod(t, "LateUpdate");
			FixedUpdate = FindMethod(t, "FixedUpdate");
			OnDisable = FindMethod(t, "OnDisable");
			OnDestroy = FindMethod(t, "OnDestroy");
			OnLevelWasLoaded = FindMethod(t, "OnLevelWasLoaded");
			OnGUI = FindMethod(t, "OnGUI");
			OnApplicationPause = FindMethod(t, "OnApplicationPause");
		}

		public static Messages For(Type type)
		{
			lock (cache)
			{
				if (!cache.TryGetValue(type, out var m))
					cache[type] = m = new Messages(type);
				return m;
			}
		}

		public static MethodInfo FindMethod(Type type, string name)
		{
			for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				MethodInfo withParam = null;
				foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition)
						continue;
					int count = m.GetParameters().Length;
					if (count == 0)
						return m;
					if (count == 1)
						withParam = withParam ?? m;
				}
				if (withParam != null)
					return withParam;
			}
			return null;
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal string methodName;
		internal object waitFor;
		internal float resumeAt;
		internal int yieldFrame;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			this.owner = owner;
			this.methodName = methodName;
			stack.Push(routine);
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	/// <summary>
	/// Unity derives this class from CustomYieldInstruction, which is polled each frame through
	/// keepWaiting and exposes waitTime; here it is a plain YieldInstruction that only holds the
	/// seconds.
	/// </summary>
	public class WaitForSecondsRealtime : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSecondsRealtime(float time)
		{
			seconds = time;
		}
	}
}
