/*
 * Interfaces for long-running work. Every operation can be polled for completion, cancelled,
 * enumerated as a coroutine and asked for an exception, and the variants add a typed progress, a
 * typed result or both. Separate interfaces cover running a callback on the main thread and
 * starting coroutines.
 */
using System;
using System.Collections;

namespace Zenmetor.AsyncOperations
{
	public interface IAsyncAction<OperationProgress> : IAsyncOperation
	{
		OperationProgress progress { get; }
	}

	public interface IAsyncFunc<OperationResult> : IAsyncOperation
	{
		OperationResult result { get; }
	}

	public interface IAsyncFunc<OperationProgress, OperationResult> : IAsyncOperation
	{
		OperationProgress progress { get; }
		OperationResult result { get; }
	}

	public interface IAsyncOperation
	{
		bool isFinished { get; }
		void Cancel();
		IEnumerator GetEnumerator();
		Exception exception { get; }
	}

	public interface IMainThreadCallbackPump
	{
		void CallOnMainThread(Action callback);
	}
}

namespace Zenmetor.AsyncOperations.Coroutines
{
	public interface ICoroutineStarter
	{
		object StartCoroutine(IEnumerator enumerator);
	}
}
