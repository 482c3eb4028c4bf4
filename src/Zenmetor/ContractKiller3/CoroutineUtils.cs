/*
 * Coroutine that waits the given number of seconds, clamping negative values to zero, then invokes
 * a callback.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    internal static class CoroutineUtils
    {
        public static IEnumerator WaitFor(float seconds, Action onComplete)
        {
            if (seconds < 0f)
            {
                seconds = 0f;
            }

            // Iterator bodies run lazily, so this null check fires on the first MoveNext, not when
            // WaitFor is called.
            if (onComplete == null)
            {
                throw new ArgumentNullException("onComplete");
            }

            yield return new WaitForSeconds(seconds);

            onComplete();
        }
    }
}
