/*
 * Radio-style group: holds the chosen integer, pushes it to every option and reports selections
 * through a callback.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class UISelector : MonoBehaviour
    {
        public UISelectorOption[] Options;

        private int _value;

        public Action<int> _onSelect;

        public void Init(int val, Action<int> onSelect)
        {
            // Forced refresh, because _value starts at 0 and an initial 0 would otherwise skip the
            // options; the callback is stored afterwards, so Init never invokes it.
            UpdateWith(val, true);
            this._onSelect = onSelect;
        }

        public void Select(int val)
        {
            UpdateWith(val, false);
            // Invoked even when the value did not change.
            LangUtils.InvokeEvent(_onSelect, _value);
        }

        private void UpdateWith(int val, bool forced)
        {
            if(forced || val != _value)
            {
               _value = val;

                foreach(var option in Options)
                {
                    option.UpdateWith(_value);
                }
            }
        }
    }
}
