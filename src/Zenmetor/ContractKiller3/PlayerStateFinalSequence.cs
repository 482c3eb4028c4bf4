/*
 * Plays the mission's final sequences once the player enters this state. On entry it turns off
 * bomb activation and picks a pre-final HUD mode based on the previous state. On a won mission it
 * waits a configured delay. It then plays each FinalSequence in list order, each one started by
 * the completion of the one before, and sends Finished at the end. It never reports itself ready
 * to switch.
 */
namespace Zenmetor.ContractKiller3
{
    using System.Collections.Generic;
    using UnityEngine;
    using Model;

    public class PlayerStateFinalSequence : PlayerState
    {
        protected override void OnEnter(PlayerState prevState)
        {
            base.OnEnter(prevState);
            
           // Reset so that a new entry does not reuse a stack from an earlier run.
           _finalSequencesStack = null;
            GameMessenger.Get<MessagePlayerCanActivateBomb>().Send(false, false);
            if (prevState is PlayerStateInScope)
            {
                GameMessenger.Get<MessageHUDState>().Send(HUDState.PreFinalSecuenceScope);
            }
            else if (prevState is PlayerStateInLawRocketScope)
            {
                // From the rocket scope, the launcher stays out with the scope HUD and is hidden
                // only when the sequences begin.
                GetPlayerController().WeaponController.SwitchToConsumableShootingWeapon(WeaponType.LawRocketLauncher);
                GameMessenger.Get<MessageHUDState>().Send(HUDState.PreFinalSecuenceScope);

                _comeFromRocketLauncher = true;
            }
            else
            {
                GameMessenger.Get<MessageHUDState>().Send(HUDState.PreFinalSecuenceDefault);
            }
            
            var sequences = GameplayController.ObjectiveController.FinalSequences;
            // The delay is skipped when there are no sequences, the first one is a bullet camera
            // or bomb sequence, there is no objective, or the result is not a victory; for
            // example, a failed mission calls Finish immediately.
            if (sequences == null || sequences[0] is BulletCamera || sequences[0] is BombObjectiveSequence || GameplayController.ObjectiveController.Objective == null || !ObjectiveController.IsVictory(GameplayController.ObjectiveController.Objective.Result))
            {
                _timeBeforeStartFinalSequence = 0;

                if (_comeFromRocketLauncher)
                {
                    GetPlayerController().WeaponController.HideConsumableShootingWeapon();
                    GameMessenger.Get<MessageHUDState>().Send(HUDState.PreFinalSecuenceDefault);
                }
                Finish();
            }
            else
            {
                // Otherwise OnUpdate counts this reference value down in seconds before calling
                // Finish.
                _timeBeforeStartFinalSequence = RefUtils.GetFloat(Env.play.reference, "delay_after_win_mission");
            }
        }
        
        protected override void OnExit()
        {
            base.OnExit();
        }
        
        protected override void OnDestroy()
        {
            OnExit();
            base.OnDestroy();
        }

        public override bool IsStateReadyToSwitch()
        {
            return false;
        }
        
        protected override void OnUpdate()
        {
            base.OnUpdate();
            
            // A zero timer means Finish already ran in OnEnter. Example: with a 2.0 delay and 0.5
            // s frames, the timer goes 1.5, 1.0, 0.5, 0.0, so Finish runs on the fourth update.
            if (_timeBeforeStartFinalSequence > 0)
            {
                _timeBeforeStartFinalSequence -= Time.deltaTime;
                if (_timeBeforeStartFinalSequence <= 0)
                {
                    if (_comeFromRocketLauncher)
                    {
                        GetPlayerController().WeaponController.HideConsumableShootingWeapon();
                        GameMessenger.Get<MessageHUDState>().Send(HUDState.PreFinalSecuenceDefault);
                    }
                    Finish();
                }
            }
        }

        private void Finish()
        {
            _finalSequencesStack = new Stack<FinalSequence>();
            
            if (GameplayController.ObjectiveController.FinalSequences != null)
            {
                // Pushing from last to first leaves the first sequence on top, so sequences pop in
                // list order: with [A, B, C], C, B and A are pushed and A pops first.
                for (int i = GameplayController.ObjectiveController.FinalSequences.Count - 1; i >= 0; i--)
                {
                    _finalSequencesStack.Push(GameplayController.ObjectiveController.FinalSequences[i]);
                }
            }
            
            TryShowNextFinalSequence(false);
        }
        
        private void SendFinalSequenceFinished()
        {
            GameMessenger.Get<MessageFinalSequence>().Send(MessageFinalSequence.Type.Finished);
        }
        
        private void TryShowNextFinalSequence(bool skipped)
        {
            // This method is also each sequence's onComplete handler. A skipped sequence ends the
            // chain and sends Finished without playing the rest.
            if (!skipped && _finalSequencesStack != null && _finalSequencesStack.Count > 0)
            {
                FinalSequence finalSequence = _finalSequencesStack.Pop();
                finalSequence.StartSequence();
                finalSequence.onComplete += TryShowNextFinalSequence;
            }
            else
            {
                SendFinalSequenceFinished();
            }
        }

        Stack<FinalSequence> _finalSequencesStack;
        private float _timeBeforeStartFinalSequence;
        private bool _comeFromRocketLauncher;
    }
}
