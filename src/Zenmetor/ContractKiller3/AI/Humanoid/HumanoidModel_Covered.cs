/*
 * Cover mode. On activation it requests animator mode 1 with the chosen cover pose and hands XZ
 * and Y movement to the animation. While layer 0 transitions into a "covered" state, Tick pins the
 * root on a line from where the transition began to the stored base position. It also plays one
 * action at a time through GenericIdleAction (idle variations, reload and weapon switch), with a
 * timed callback for the moment a weapon swap happens.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3.AI.Humanoid
{
    public class HumanoidModel_Covered : HumanoidModel.IMode, IHumanoidCoveredModel
    {
        public struct Parameters
        {
            public CoveredPoses pose;
            public Vector3 basePosition;
            public Vector3 baseDirection;
        }

        private static readonly int COVERED_POSE_PARAM_ID = Animator.StringToHash("CoveredPose");
        /// <summary>
        /// Idle variations are action ids 1 to 4; reload and weapon switch use the fixed ids 99 and
        /// 98.
        /// </summary>
        private const int IDLE_ANIMATIONS_COUNT = 4;

        private const int RELOAD_ACTION_ID = 99;
        private const int WEAPON_SWITCH_ID = 98;

        private static readonly int COVERED_MODE = 1;
        private static readonly int FIRING_FLAG = Animator.StringToHash("FlagShootingFiring");

        private IAnimatorTools _animatorTools;
        private IRootMotion _rootMotion;

        public HumanoidModel_Covered(IAnimatorTools animatorTools, IRootMotion rootMotion)
        {
            _animatorTools = animatorTools;
            _rootMotion = rootMotion;

            // Integer Random.Range excludes the top value, so the start is 0 to 3 and the first
            // DoIdleAnim plays a random variation from 1 to 4.
            _lastIdleActionId = UnityEngine.Random.Range(0, IDLE_ANIMATIONS_COUNT);
        }

        public Parameters _currentParameters;

        public string Tag
        {
            get { return "covered"; }
        }

        public void Activate(object parameters)
        {
            Assertion.Check(parameters is Parameters);
            this._currentParameters = (Parameters) parameters;

            _animatorTools.animator.SetInteger(COVERED_POSE_PARAM_ID, (int) _currentParameters.pose);
            _animatorTools.animator.SetInteger("RequestedMode", COVERED_MODE);
            _animatorTools.animator.SetBool(FIRING_FLAG, false);

            _rootMotion.SetXZModeAnimation();
            _rootMotion.SetYModeAnimation();

            // Vector3.zero marks the transition start as not yet captured.
            transitionStartPosition = Vector3.zero;
        }

        public void Deactivate()
        {
            if (_currentAction != null)
            {
                _currentAction.Abort();
            }
        }

        private Vector3 transitionStartPosition;

        public void Tick()
        {
            if (_currentAction != null)
            {
                _currentAction.Tick();
            }

            // The weapon-switch callback fires once, 0.5 s after DoSwitchWeapon, independent of
            // the action's own completion.
            if (_waitForWeaponSwitch > float.Epsilon)
            {
                _waitForWeaponSwitch -= Time.deltaTime;
                if (_waitForWeaponSwitch <= float.Epsilon)
                {
                    if (_onWeaponSwitch != null)
                    {
                        var t = _onWeaponSwitch;
                        _onWeaponSwitch = null;
                        t();
                    }
                }
            }

            if (_animatorTools.animator.IsInTransition(0))
            {
                if (_animatorTools.animator.GetNextAnimatorStateInfo(0).IsTag(this.Tag))
                {
                    var info = _animatorTools.animator.GetAnimatorTransitionInfo(0);
                    // Captured on the first transition frame; after that the root is pinned each
                    // frame at the lerp by transition progress. Example: start (2,0,0), base
                    // (4,0,0), normalizedTime 0.25 gives (2.5,0,0).
                    if (transitionStartPosition == Vector3.zero)
                    {
                        transitionStartPosition = _rootMotion.position;
                    }

                    _rootMotion.SetXZModeFixedPoint(Vector3.Lerp(transitionStartPosition, _currentParameters.basePosition, info.normalizedTime));
                }
            }
        }

        private GenericIdleAction _currentAction;

        private float _waitForWeaponSwitch;
        private Action _onWeaponSwitch;

        private int _lastIdleActionId;

        public void DoIdleAnim(Action onComplete)
        {
            // Cycles 1→2→3→4→1; a value above 4 wraps to 1.
            _lastIdleActionId++;
            if (_lastIdleActionId > IDLE_ANIMATIONS_COUNT)
            {
                _lastIdleActionId = 1;
            }

            DoAction(_lastIdleActionId, onComplete);
        }

        public void DoReload(Action onComplete)
        {
            DoAction(RELOAD_ACTION_ID, onComplete);
        }

        /// <summary>
        /// Aborts any running action first so only one plays. Clearing the transition start lets a
        /// later entry transition capture a new start. The completion closure clears _currentAction
        /// before calling onComplete, which may be null.
        /// </summary>
        private void DoAction(int id, Action onComplete)
        {
            if (_currentAction != null)
            {
                _currentAction.Abort();
            }

            transitionStartPosition = Vector3.zero;

            _currentAction = new GenericIdleAction(_animatorTools, id, () =>
            {
                _currentAction = null;
                if (onComplete != null)
                {
                    onComplete();
                }
            });
        }

        public void DoSwitchWeapon(Action onSwitch, Action onComplete)
        {
            _waitForWeaponSwitch = 0.5f;
            _onWeaponSwitch = onSwitch;
            DoAction(WEAPON_SWITCH_ID, onComplete);
        }
    }
}
