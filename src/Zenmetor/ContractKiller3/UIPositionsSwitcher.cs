/*
 * Moves each target to the position with a shared index, and optionally hides targets that have no
 * such position.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class UIPositionsSwitcher : MonoBehaviour
    {
        [Serializable]
        public class Element
        {
            public Transform Target;
            public List<Transform> Positions = new List<Transform>();
        }

        public List<Element> Elements = new List<Element>();

        public bool AllowHiding = true;

        public void SetPositionNumber(int number)
        {
            foreach (var element in Elements)
            {
                if (element.Target != null)
                {
                    Transform p = null;

                    // An out-of-range index, including a negative one, leaves p null.
                    if (0 <= number && number < element.Positions.Count)
                    {
                        p = element.Positions[number];
                    }

                    // Let's move only when position exists
                    if (p != null)
                    {
                        element.Target.transform.position = p.position;
                    }

                    // E.g. number 2 against two positions hides the target; with AllowHiding off,
                    // the target keeps its old place and visibility.
                    if(AllowHiding)
						element.Target.gameObject.SetActive(p != null);
                }
            }
        }
    }
}
