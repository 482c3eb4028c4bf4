using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Instantiates a game object as a child named 'DelayedCall' to execute an action after
/// a given delay defined in yield instructions.
/// </summary>
/// <example>
/// Example:
/// DelayedCall.ExecuteOnNextFrame(() => Debug.Log("Executed on next frame"));
/// DelayedCall.ExecuteAfterFrames(() => Debug.Log("Executed after 4 frames"), 4);
/// DelayedCall.ExecuteAfterSeconds(() => Debug.Log("Executed after 4.26 seconds"), 4.26f);
/// DelayedCall.Execute(
///                  new List<YieldInstruction>(){new WaitForEndOfFrame(), new WaitForSeconds(10)},
///                          () => Debug.Log("Executed after a lot of time")
/// );
/// </example>
namespace Zenmetor.ContractKiller3
{
	public class DelayedCall : MonoBehaviour
	{
		private const string OBJECT_NAME = "DelayedCall";
		
		private static int _instancesCounter = 0;
		private Queue<YieldInstruction> _yieldInstructions;
		private Action _action;
		
		public static void ExecuteOnNextFrame(Action action)
		{
			ExecuteAfterFrames(action, 1);
		}
		
		/// <summary>
		/// Zero or negative counts leave the queue empty, so the action runs in Start.
		/// </summary>
		public static void ExecuteAfterFrames(Action action, int framesCount)
		{
			List<YieldInstruction> waiters = new List<YieldInstruction>();
			for (int i = 0; i < framesCount; i++)
			{
				waiters.Add(new WaitForEndOfFrame());
			}
			
			Execute(waiters, action);
		}
		
		/// <summary>
		/// WaitForSeconds follows Time.timeScale.
		/// </summary>
		public static void ExecuteAfterSeconds(Action action, float seconds)
		{
			Execute(new[] { new WaitForSeconds(seconds) }, action);
		}
		
		public static void Execute(IEnumerable<YieldInstruction> yieldInstructions, Action action)
		{
			// The name is read before Awake increments the counter, so the first object is
			// DelayedCall_0. Fields are set after AddComponent because the coroutine begins only
			// in Start.
			DelayedCall delayedCall = new GameObject(GetName()).AddComponent<DelayedCall>();
			
			delayedCall._yieldInstructions = new Queue<YieldInstruction>(yieldInstructions);
			delayedCall._action = action;
		}
		
		private void Awake()
		{
			// Shared by all instances; it exists only to make names distinct.
			_instancesCounter++;
		}
		
		private void Start()
		{
			StartCoroutine(CoroutineAction());
		}
		
		private void OnDestroy()
		{
			// Releases the action and any queued waits, including when a scene load destroys the
			// object early.
			_yieldInstructions.Clear();
			_yieldInstructions = null;
			_action = null;
		}
		
		private static string GetName()
		{
			return  String.Format("{0}_{1}", OBJECT_NAME, _instancesCounter);
		}
		
		private IEnumerator CoroutineAction()
		{
			while (_yieldInstructions.Count > 0)
				yield return _yieldInstructions.Dequeue();
			
			// The action runs once, after every queued instruction has completed in order.
			_action();
			Destroy(gameObject);
		}
	}
}
