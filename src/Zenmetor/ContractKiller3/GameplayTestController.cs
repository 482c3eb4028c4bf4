/*
 * Removes its own GameObject immediately in Awake, before it can do anything else.
 */
namespace Zenmetor.ContractKiller3
{
    using System;
    using UnityEngine;

    public class GameplayTestController : MonoBehaviour
    {
        private void Awake()
        {
            UnityEngine.Object.DestroyImmediate(base.gameObject);
        }
    }
}
