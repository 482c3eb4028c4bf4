/*
 * Turns a sentry gun toward a target as one state of the sentry state machine. Activate puts the
 * model into idle and starts a rotation toward the targeter's point over the given time. The start
 * callback plays the turning sound, and the finish callback stops it and raises TargetingComplete,
 * which the machine's transition table maps to the next state. Deactivate also stops the sound, so
 * leaving mid-turn does not leave it playing, and OnEvent ignores all events.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.StateMachine;
using System;

namespace Zenmetor.ContractKiller3.SentryGun
{
    internal class TurningState : IStateImplementation
    {
        private ISentryGunModel   _model;
        private ISentryGunSoundModel   _soundModel;

        private IStateMachineEventTriggerer _eventTrigger;
        private Func<Vector3>     _targeter;
        
        private float _rotationTime;

        public TurningState(
            ISentryGunModel model,
            ISentryGunSoundModel soundModel,
            IStateMachineEventTriggerer eventTrigger,
            Func<Vector3> targeter,
            float rotationTime)
        {
            _model = model;
            _soundModel = soundModel;
            _eventTrigger = eventTrigger;
            _targeter = targeter;
            _rotationTime = rotationTime;
        }

        public void Activate()
        {
            _model.StartIdle();
            // The target is sampled once here, so a target that moves during the turn is not
            // followed until the state is entered again.
            _model.Rotate(_targeter(), _rotationTime, delegate
            {
                _soundModel.StartTurning();
            }, delegate
            {
                SentryGunLogger.Warn("Model acquired lock.");
                _soundModel.EndTurning();
                _eventTrigger.TriggerEvent(BaseEvent<SentryGunEvents.TargetingComplete>.Instance);
            }
                );
        }

        public void Deactivate()
        {
            _soundModel.EndTurning();
        }

        public void OnEvent(object triggeredEvent)
        {
        }

    }
}
