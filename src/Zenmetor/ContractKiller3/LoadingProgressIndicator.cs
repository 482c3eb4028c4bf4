/*
 * Base for loading-screen progress widgets: each subclass names the progress data type it accepts
 * and applies it, and visibility toggles the whole GameObject.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public abstract class LoadingProgressIndicator : MonoBehaviour
    {
        public abstract Type DataType { get; }

        public abstract void SetProgress(ProgressData data);

        public void SetVisible(bool visible)
        {
            gameObject.SetActive(visible);
        }
    }
}
