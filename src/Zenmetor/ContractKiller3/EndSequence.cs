/*
 * Plays the win ending on the player: fade out, pose the protagonist on its target node facing
 * along it, play the WinScene legacy clip through the scene's camera dummies, and fade back in.
 * The sequence finishes through FinishSequence once the clip stops. Create attaches a new instance
 * to the player controller's GameObject.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class EndSequence : FinalSequence
	{
		public EndSequence()
		{
		}
		
		public static EndSequence Create()
		{
			var protagonist = GameplayController.PlayerController;
			return protagonist.gameObject.AddComponent<EndSequence>();
		}

		public override void StartSequence()
		{
			base.StartSequence();
			GameMessenger.Get<MessageFinalSequence>().Send(MessageFinalSequence.Type.Started);

			GameplayController.PlayerController.WeaponController.CurrentWeapon.StopFiring();
			var protagonist = GameplayController.PlayerController.Protagonist;
			// Flag shared by the fade callbacks and by the triggers that wait on them.
			bool endFade = false;
			var animator = protagonist.animationBehaviour.animator;
			var anim = animator.GetComponent<Animation>();
            // No time scale is pushed here, so nothing is popped at the end.
            Env.playTime.ResetTimeScale();
			
			_cutscene = new CutsceneSequence(GameplayController.PlayerController.gameObject);
			_cutscene.StartSequence(new GameAction[] {
				new ActionCall(()=>
				{
					endFade = false;
					_cutscene.fadeToBlack.Fade(()=> 
					{
						endFade = true;
						GameMessenger.Get<MessageHUDState>().Send(HUDState.FinalSequence);
					}
					, true);
				}), 
				new ActionTrigger(() => {return endFade;}),
				new ActionCall(()=>
				{
					//disabling transparency
					var transparencyController = protagonist.GetComponent<PlayerTransparencyController>();
					transparencyController.enabled = false;
					transparencyController.ClearEffect();
					
					//making ragdoll's colliders active
					var protagonistColliders = protagonist.gameObject.GetComponentsInChildren<Collider>();
					foreach (var collider in protagonistColliders)
					{
						collider.enabled = true;
					}

					//making rigidbody kinematic
					protagonist.rigidbody.isKinematic = true;

					//getting node position
					PlayerNode node = protagonist.travelingBehaviour.TargetNode as PlayerNode;
					// If the target is an opened door, walk to its first link and keep following
					// first links past transitional nodes. For example, door, transitional,
					// transitional, room ends on the room node, and a transitional node with no
					// links stops the walk.
					if ( node.IsDoorNode && node.Links.Count > 0 && protagonist.nodeArrivalBehaviour.isDoorOpened )
					{
                        node = node.Links[0].LinkedNode as PlayerNode;
                        while (node.IsTransitional && node.Links.Count > 0)
                        {
                            node = node.Links[0].LinkedNode as PlayerNode;
                        }
					}

					//setting protagonist to the node's position
					protagonist.travelingBehaviour.PlaceOnNode(node);
					// Overrides the placed position with the node's camera shifts along its
					// forward and right axes.
					protagonist.transform.position = node.transform.position +
						node.transform.forward*node.CameraForwardShift + node.transform.right*node.CameraHorizontalShift;

					//setting root motion xz-mode
					protagonist.rootMotion.SetXZModeAnimation();
					
					//setting protagonist to look at node's forward
					protagonist.transform.forward = node.transform.forward;

                    // The Animator is disabled so that the legacy clip alone drives the rig.
                    animator.enabled = false;
					anim.enabled = true;
					anim.Play("WinScene");

					//Settings weapon
					protagonist.throwingBehaviour.DestroyThrowableObject();
					(protagonist.weaponBehaviour.weapon as PlayerWeapon).Show();
					(protagonist.weaponBehaviour as PlayerWeaponBehaviour).ReattachWeaponToThirdPerson();

					//setting camera
					_cutscene.cameraController.SetCameraDummy(
						Utils.FindChildTransform(anim.transform, "shotCamera"),
						Utils.FindChildTransform(anim.transform, "FOV_dummy"));
					_cutscene.cameraController.SetDummyCamera();

					endFade = false;
					_cutscene.fadeToBlack.Fade( ()=> {endFade = true;}, false);
				}),
				new ActionTrigger(()=> { return !anim.isPlaying; })
			}, FinishSequence);
		}
	}
}
