/*
 * Idle mode. Activation requests animator mode 0 with the chosen idle pose, clears firing, pins
 * the root to its base position and turns look-at off. It then plays at most one action at a time,
 * either a numbered idle variation or an alert wave, aborting any running one first. It can also
 * turn look-at toward a targeter on or off.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3.AI.Humanoid
{
    public class HumanoidModel_Idle : HumanoidModel.IMode, IHumanoidIdleModel
    {
        public struct Parameters
        {
            public IdlePoses pose;

            public Vector3 basePosition;
            public Vector3 baseDirection;
        }

        private static readonly int IDLE_POSE_PARAM_ID = Animator.StringToHash("IdlePose");

        private static readonly int IDLE_MODE = 0;
        private static readonly int FIRING_FLAG = Animator.StringToHash("FlagShootingFiring");

        private Parameters _currentParameters;

        private IAnimatorTools _animatorTools;
        private IRootMotion _rootMotion;

        private IHumanoidAction _currentAction;

        public HumanoidModel_Idle(IAnimatorTools animatorTools, IRootMotion rootMotion)
        {
            _animatorTools = animatorTools;
            _rootMotion = rootMotion;
        }

        public string Tag
        {
            get { return "idle"; }
        }

        public void Activate(object parameters)
        {
            Assertion.Check(parameters is Parameters);
            _currentParameters = (Parameters) parameters;

            _animatorTools.animator.SetInteger(IDLE_POSE_PARAM_ID, (int) _currentParameters.pose);
            _animatorTools.animator.SetInteger("RequestedMode", IDLE_MODE);
            _animatorTools.animator.SetBool(FIRING_FLAG, false);

            // Fixed-point XZ holds the character at the position ToIdle captured.
            _rootMotion.SetXZModeFixedPoint(_currentParameters.basePosition);

            DisableLookAt();
        }

        public void Deactivate()
        {
            if (_currentAction != null)
            {
                _currentAction.Abort();
                _currentAction = null;
            }

            DisableLookAt();
        }

        public void Tick()
        {
            if (_currentAction != null)
            {
                _currentAction.Tick();
            }

            // Pressing P aborts the running action.
            if (Input.GetKeyDown(KeyCode.P) && (_currentAction != null))
            {
                _currentAction.Abort();
            }
        }

        /// <summary>
        /// Look-at fades in or out over 0.4 s.
        /// </summary>
        private const float LOOKAT_SWITCH_TIME = 0.4f;

        public void EnableLookAt(Func<Vector3> targeter)
        {
            _animatorTools.EnableLookAt(targeter, LOOKAT_SWITCH_TIME, false);
        }

        public void DisableLookAt()
        {
            _animatorTools.DisableLookAt(LOOKAT_SWITCH_TIME);
        }
        
        private void PlayAction(int actionId, Action onComplete)
        {
            if (_currentAction != null)
            {
                _currentAction.Abort();
            }

            // Any id maps into 1 to 4 by modulo. Example: id 6 gives 1 + 2 = 3, and id 4 gives 1.
            actionId = 1 + (actionId % 4);

            _currentAction = new GenericIdleAction(_animatorTools, actionId, () =>
            {
                _currentAction = null;
                onComplete();
            });
        }

        /// <summary>
        /// Null descriptors throw. An EmptyIdleActionDesc completes at once without touching the
        /// animator or the running action. Any other descriptor is read as SimpleIdleActionDesc.
        /// </summary>
        public void DoAction(IIdleActionDesc actionDesc, Action onComplete)
        {
            if (actionDesc == null)
            {
                throw new ArgumentNullException("actionDesc");
            }

            if (actionDesc is EmptyIdleActionDesc)
            {
                onComplete();
                return;
            }

            var simpleIdle = actionDesc as SimpleIdleActionDesc;

            PlayAction(simpleIdle.IdleActionId, onComplete);
        }

        /// <summary>
        /// Aborts any running action and starts an AtomicAction built from the alert_action and
        /// AlertActionTrigger animator hashes; onComplete is handed to it unchanged.
        /// </summary>
        public void DoAlertWaving(Action onComplete)
        {
            if (_currentAction != null)
            {
                _currentAction.Abort();
            }

            _currentAction = new AtomicAction(_animatorTools,
                0,
                Animator.StringToHash("alert_action"),
                Animator.StringToHash("AlertActionTrigger"),
                1,
                onComplete
            );
        }
    }
}
