/*
 * Locomotion mode. Activation requests animator mode 4, fires the walk or run trigger and picks a
 * start side from the trajectory's first segment. It then hands XZ movement to the trajectory
 * follower and Y to physics. Arrival at the trajectory end calls the caller's onArrival, and
 * deactivation gives both axes back to animation.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3.AI.Humanoid
{
    public class HumanoidModel_Motion : HumanoidModel.IMode, IHumanoidMotionModel
    {
        public struct Parameters
        {
            public MotionPoses pose;
            public Vector3[] trajectory;
            public Vector3 finalDirection;
            public Action onArrival;
        }

        private const float MATCH_ROTATION_DISTANCE = 0.5f;

        private static readonly int MOTION_MODE = 4;

        private static int RUN_TRIGGER = Animator.StringToHash("TriggerRun");
        private static int WALK_TRIGGER = Animator.StringToHash("TriggerWalk");

        private static int MOTION_START_ANGLE_PARAM = Animator.StringToHash("MotionStartSide");

        private Parameters _currentParameters;

        private IAnimatorTools _animatorTools;
        private IRootMotion _rootMotion;

        public HumanoidModel_Motion(IAnimatorTools animatorTools, IRootMotion rootMotion)
        {
            _animatorTools = animatorTools;
            _rootMotion = rootMotion;
        }

        public string Tag
		{
            get { return "motion"; }
        }

        public void Activate(object parameters)
        {
            Assertion.Check(parameters is Parameters);
            _currentParameters = (Parameters) parameters;

            _animatorTools.animator.SetInteger("RequestedMode", MOTION_MODE);

            // Dot threshold for starting straight. A walk starts straight if the first segment is
            // within about 37° of facing (cos above 0.8), and a run up to about 93° (cos above
            // -0.05). Any other pose never starts straight, since a dot of unit vectors cannot
            // exceed 1.
            var frontBarrier = 1.0f;
            
            switch (_currentParameters.pose)
            {
                case MotionPoses.Walk:
                {
                    _animatorTools.SetTrigger(WALK_TRIGGER);

                    frontBarrier = 0.8f;
                    break;
                }
                case MotionPoses.Run:
                {
                    _animatorTools.SetTrigger(RUN_TRIGGER);
                    frontBarrier = -0.05f;
                    break;
                }
            }

            float rotationDirection = 0.0f;
            // A one-point trajectory has no segment, so the start side stays 0.
            if (_currentParameters.trajectory.Length > 1)
            {
                Vector3 moveDirection = _currentParameters.trajectory[1] - _currentParameters.trajectory[0];
                moveDirection.y = 0.0f;
                moveDirection.Normalize();
        
                Vector3 forward = _rootMotion.direction;
                forward.y = 0.0f;
                forward.Normalize();
        
                // Cross(forward, up) points to the character's left in Unity's coordinates, so the
                // sign is +1 for a left start and -1 for a right one. Example: facing +Z and
                // moving +X gives a dot of -1 with left and 0 with forward, so a walk starts with
                // -1.
                rotationDirection = Vector3.Dot(moveDirection, Vector3.Cross(forward, Vector3.up));
                
                if (Vector3.Dot(moveDirection, forward) > frontBarrier)
                {
                    rotationDirection = 0.0f;
                }
                else
                {
                    rotationDirection = Mathf.Sign(rotationDirection);
                }
            }

            _animatorTools.animator.SetFloat(MOTION_START_ANGLE_PARAM, rotationDirection);

            float matchRotationDistance = MATCH_ROTATION_DISTANCE;
            _rootMotion.SetXZModeTrajectory(_currentParameters.trajectory, FinishTrajectory, true, null, matchRotationDistance, _currentParameters.finalDirection);
            _rootMotion.SetYModePhysics();
        }

        public void Deactivate()
        {
            _rootMotion.SetXZModeAnimation();
            _rootMotion.SetYModeAnimation();
        }

        public void Tick()
        {
            
        }

        /// <summary>
        /// Unfinished ends are ignored; onArrival runs only when the follower reports finished.
        /// </summary>
        private void FinishTrajectory(bool finished)
        {
            if (finished)
            {
                if (_currentParameters.onArrival != null)
                {
                    _currentParameters.onArrival();
                }
            }
        }
    }
}
