using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    /// <summary> 
    /// Provides generic logic for NGUI buttons with an icon, providing an OnClick callback value to specify some random action via delegates.
    /// </summary>
    public class BaseIconButton : MonoBehaviour
    {
        private Action      _onClick;

        /// <summary>
        /// The callback fires at most once. It is cleared after running, so SetOnClick must be
        /// called again for the next click.
        /// </summary>
        public void OnClick()
        {
            if (_onClick != null)
            {
                _onClick();
                _onClick = null;
            }
        }

        public void SetOnClick(Action click)
        {
            _onClick = click;
        }
    }
}
