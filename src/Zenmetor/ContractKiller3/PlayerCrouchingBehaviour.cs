/*
 * Drives the player's crouch-and-shoot animation on top of the shared crouching behaviour. Init
 * runs its body only once: it caches the actor's root motion and subscribes to base-layer
 * transition-tag events. The handler then sets or resets the isnt_shooting trigger, or switches
 * root motion to XZ animation mode, as transitions end. Stopping the crouch selects the
 * fire-position action.
 */
using Zenmetor.Actor;
using Zenmetor.CharacterActor;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class PlayerCrouchingBehaviour : CrouchingBehaviour
	{
	    /// <summary>
	    /// Base-layer action chosen in StopCrouching; StartCrouching puts the action back to 0.
	    /// </summary>
	    private const int FIRE_POSITION_ACTION_ID = 500;
	    
#pragma warning disable 169
        private static int UNCOVERED_TRANSITION_AFTER_SHOOTING = Animator.StringToHash("uncovered_after_shooting_pose");
        private static int END_COVERED_TRANSITION_AFTER_SHOOTING = Animator.StringToHash("crouch_idle");
        private static int FINISH_TRANSITION_TO_SHOOTING = Animator.StringToHash("finish_stand_to_shooting_pose");
        private static int ISNT_SHOOTING_TRIGGER_ID = Animator.StringToHash("isnt_shooting");
#pragma warning restore 169

        private IRootMotion _rootMotion;

		public PlayerCrouchingBehaviour()
		{
		}

	    public override void Init(Actor.Actor actor)
	    {
	        if (isInitialized == false)
	        {
	            base.Init(actor);

	            // The actor must implement IActorMotion, because its rootMotion is cached here and
	            // used by StopCrouching and the transition handler.
	            Assertion.Check((actor as IActorMotion) != null);
                _rootMotion = (actor as IActorMotion).rootMotion;

                _animationBehaviour.baseLayerTransitionTagEventEnd += CheckBaseLayerTransitionTag;
	            _animator.SetTrigger(ISNT_SHOOTING_TRIGGER_ID);
	        }
	    }

	    public override void Cleanup()
	    {
            // Detaches the handler added in Init, so the animation behaviour stops calling into
            // this instance.
            _animationBehaviour.baseLayerTransitionTagEventEnd -= CheckBaseLayerTransitionTag;

	        _rootMotion = null;
            base.Cleanup();
        }

	    protected override void StartCrouching()
	    {
	        base.StartCrouching();

	        _animationBehaviour.BaseLayerAction = 0;
	    }

	    protected override void StopCrouching()
	    {
	        base.StopCrouching();
	        
	        _animationBehaviour.BaseLayerAction = FIRE_POSITION_ACTION_ID;

	        _rootMotion.SetXZModeAnimation();
	        _animator.SetTrigger(ISNT_SHOOTING_TRIGGER_ID);
        }

	    private void CheckBaseLayerTransitionTag(int tagID)
	    {
	        // Reaching the shooting pose clears isnt_shooting, so IsStandOnShooting becomes true;
	        // reaching crouch_idle sets the trigger again.
	        if (tagID == FINISH_TRANSITION_TO_SHOOTING)
	        {
	            _animator.ResetTrigger(ISNT_SHOOTING_TRIGGER_ID);
	        }
	        else if(tagID == UNCOVERED_TRANSITION_AFTER_SHOOTING)
	        {
	            _rootMotion.SetXZModeAnimation();
	        }
	        else if (tagID == END_COVERED_TRANSITION_AFTER_SHOOTING)
	        {
	            _animator.SetTrigger(ISNT_SHOOTING_TRIGGER_ID);
	        }
	    }

	    public bool IsStandOnShooting
	    {
	        get { return !_animator.GetBool(ISNT_SHOOTING_TRIGGER_ID); }
	    }
	}
}
