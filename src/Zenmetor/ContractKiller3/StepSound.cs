/*
 * Plays footstep sounds in step with the animator. Init stores the sound set and the actor's
 * animation behaviour and begins waiting. A watch on do_step plays one step, then a low-level
 * watch on the same parameter re-arms the normal watch, so each cycle plays one sound.
 */
using Zenmetor.Actor;
using Zenmetor.CharacterActor;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class StepSound
    {
        private PlayerSounds _sounds;
        private AnimationBehaviour _animationBeh;
        private static readonly int DO_STEP_PARAM_ID = Animator.StringToHash("do_step");
        
        public void Init(PlayerSounds sounds, Zenmetor.Actor.Actor actor)
        {
            _sounds = sounds;
            // The actor must implement ICharacterAnimation, because the animation behaviour is
            // read through that interface.
            Assertion.Check(actor is ICharacterAnimation);
            _animationBeh = (actor as ICharacterAnimation).animationBehaviour;
            WaitStartNewStep();
        }

        private void PlayStepSound()
        {
            if(_sounds == null)
            {
                return;
            }
            _sounds.Play(PlayerSounds.Sound.Step);
            _animationBeh.AddLowLevelParameterWatch(DO_STEP_PARAM_ID, WaitStartNewStep);
        }

        private void WaitStartNewStep()
        {
            _animationBeh.AddParameterWatch(DO_STEP_PARAM_ID, PlayStepSound);
        }
    }
}
