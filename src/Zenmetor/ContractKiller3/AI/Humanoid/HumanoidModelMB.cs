/*
 * Unity component that builds a HumanoidModel from its AnimatorTools and RootMotionBehaviour on
 * Awake, then drives the model every frame after copying in its inspector aiming values.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3.AI.Humanoid
{
    [RequireComponent(typeof(RootMotionBehaviour))]
    public class HumanoidModelMB : MonoBehaviour
    {
        private HumanoidModel _model;

        private IAnimatorTools _animatorTools;
        private IRootMotion _rootMotion;

        public float HandsLevel = 1.5f;
        public float StandingYawAimingCorrection = 8.4f;
        public float StandingPitchAimingCorrection = -3.2f;
        public float CoverYawAimingCorrection = 1.3f;
        public float CoverPitchAimingCorrection = -8.0f;
        
        public IHumanoidModel HumanoidModel
        {
            get { return _model; }
        }

        /// <summary>
        /// Adds a new AnimatorTools component on Awake; RequireComponent ensures the
        /// RootMotionBehaviour lookup finds one.
        /// </summary>
        void Awake()
        {
            _animatorTools = gameObject.AddComponent<AnimatorTools>();
            _rootMotion = gameObject.GetComponent<RootMotionBehaviour>();

            _model = new HumanoidModel(_animatorTools, _rootMotion);
        }

        void Update()
        {
            // Copied every frame so inspector edits apply live; the Cover fields feed the model's
            // Crouch corrections.
            _model.HandsLevel = this.HandsLevel;
            
            _model.CrouchYawAimingCorrection = this.CoverYawAimingCorrection;
            _model.CrouchPitchAimingCorrection = this.CoverPitchAimingCorrection;
            
            _model.StandingYawAimingCorrection = this.StandingYawAimingCorrection;
            _model.StandingPitchAimingCorrection = this.StandingPitchAimingCorrection;
            
            _model.Update();

            // Scene-view debug line showing the facing, 1.5 m long.
            Debug.DrawRay(transform.position, transform.forward * 1.5f, Color.cyan);
        }
    }
}
