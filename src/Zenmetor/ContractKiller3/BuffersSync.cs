/*
 * On Start, looks up a PostProcessManager through Utils.FindObjectOfType and, if one is found,
 * attaches this object's Camera to it.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class BuffersSync : MonoBehaviour
    {
        PostProcessManager _postProcessManager;

        void Start()
        {
            _postProcessManager = Utils.FindObjectOfType<PostProcessManager>();
            if (_postProcessManager != null)
            {
                _postProcessManager.AttachCameraToPostProcess(GetComponent<Camera>());
            }
        }
    }
}
