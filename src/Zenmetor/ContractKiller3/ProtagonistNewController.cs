/*
 * Drives the protagonist's Animator through an integer "action" parameter. It starts in Walk,
 * switches to Smoke on a left mouse click, and returns to Walk while the animator is in the
 * transition named "action_finish".
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class ProtagonistNewController : MonoBehaviour
    {
        static int ACTION_PARAM_ID = Animator.StringToHash("action");
        static int TRANSITION_ACTION_FINISH_ID = Animator.StringToHash("action_finish");

        public GameObject Protagonist;

        Animator _animator;
        int _action;

        void Awake()
        {
            _animator = Protagonist.GetComponent<Animator>();
            Action = ActionType.Walk;
        }

        void Start()
        {
        
        }
	
        void Update()
        {
            if (_animator.GetAnimatorTransitionInfo(0).userNameHash == TRANSITION_ACTION_FINISH_ID)
            {
                Action = ActionType.Walk;
            }

            if (Input.GetMouseButtonDown(0))
            {
                Action = ActionType.Smoke;
            }
        }

        /// <summary>
        /// Setting the property also pushes the value to the Animator, so writing _action directly
        /// would leave the animator out of step.
        /// </summary>
        int Action
        {
            get { return _action; }

            set
            {
                _action = value;
                _animator.SetInteger(ACTION_PARAM_ID, _action);
            }
        }
    }
}
