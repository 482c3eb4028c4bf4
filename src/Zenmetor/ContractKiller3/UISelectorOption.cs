/*
 * One choice in a UISelector; selecting it reports its Value to the selector.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class UISelectorOption : MonoBehaviour
    {
        public UISelector Selector;
        public UITweener[] Tweeners;
        public int Value;

        public void OnSelect(bool selected)
        {
            if(selected)
            {
                Selector.Select(Value);
            }
        }

        public void UpdateWith(int value)
        {
            // Each tweener plays with forward = true unless this option is the current one.
            Array.ForEach(Tweeners, t => t.Play(value != Value));
        }
    }
}
