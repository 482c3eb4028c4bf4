/*
 * Runs queued jobs on the main thread through a hidden Pump object that survives scene loads and
 * is created on the first Enqueue; its Update executes a few jobs each frame. Download returns the
 * bytes of one URL, or null, and sets the Info's progress to 1 or 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.AssetBundles
{
	public static class DownloadManager
	{
		public class Info
		{
			public enum CacheStatus
			{
				NotCached,
				AlreadyCached,
				JustCached
			}

			public string url;
			public float ReceivingProgress;
			public CacheStatus cacheStatus = CacheStatus.NotCached;
		}

		public static int ThreadCount = 1;

		private static readonly Queue<Action> _jobs = new Queue<Action>();
		private static Pump _pump;

		public static void Enqueue(Action job)
		{
			_jobs.Enqueue(job);
			if (_pump == null)
			{
				var go = new GameObject("Zenmetor.AssetBundles.DownloadManager");
				UnityEngine.Object.DontDestroyOnLoad(go);
				_pump = go.AddComponent<Pump>();
			}
		}

		public static void RunPending()
		{
			// ThreadCount only caps the jobs run per frame and is treated as at least 1; the count
			// is fixed before the loop, so jobs queued by a running job wait for a later frame.
			int count = Math.Min(Math.Max(ThreadCount, 1), _jobs.Count);
			for (int i = 0; i < count; i++)
			{
				_jobs.Dequeue()();
			}
		}

		public static byte[] Download(Info info)
		{
			byte[] data = ContentServer.Get(info.url);
			info.ReceivingProgress = data != null ? 1f : 0f;
			return data;
		}

		private class Pump : MonoBehaviour
		{
			private void Update()
			{
				RunPending();
			}
		}
	}
}
