/*
 * Plays the failure cutscene for either player death or running out of time, chosen with
 * SetFailReason before StartSequence. After fading out, it places the player on the node they were
 * heading to, or past an opened door onto the first non-transitional linked node. It then switches
 * from the Animator to the legacy clip "Death" or "EndTime", hides or shows the weapon, and films
 * through the rig's camera dummies. The cutscene completes when that clip stops, and
 * FinishSequence reports it. The time scale is reset here but nothing is pushed.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{

	public class PlayerFailSequence : FinalSequence
	{
		/// <summary>
		/// Action ids assigned to the base layer for death and time-out respectively.
		/// </summary>
		private static int DEATH_ACTION_ID = 1000;
		private static int END_OF_TIME_ACTION_ID = 1001;

		/// <summary>
		/// False by default, so without SetFailReason the time-out version plays.
		/// </summary>
		private bool _death;

		public void SetFailReason(bool death)
		{
			_death = death;
		}

		public static PlayerFailSequence Create()
		{
			PlayerController go = GameplayController.PlayerController;
			PlayerFailSequence component = go.gameObject.AddComponent<PlayerFailSequence>();
			return component;
		}

		public override void StartSequence()
		{
			base.StartSequence();
			GameMessenger.Get<MessageFinalSequence>().Send(MessageFinalSequence.Type.Started);

			GameplayController.PlayerController.WeaponController.CurrentWeapon.StopFiring();

			PlayerUnit player = GameplayController.PlayerController.Protagonist;
			bool endFade = false;

			Animator animator = player.animationBehaviour.animator;
			Animation anim = animator.GetComponent<Animation>();

			Env.playTime.ResetTimeScale();

			_cutscene = new CutsceneSequence(GameplayController.PlayerController.gameObject);
			_cutscene.StartSequence(new GameAction[] { new ActionCall(() => {
				endFade = false;
				_cutscene.fadeToBlack.Fade(() => {
					endFade = true;
					GameMessenger.Get<MessageHUDState>().Send(HUDState.FinalSequence);
				}, true, 0.5f);
			}),
				new ActionTrigger(() => endFade),
				new ActionCall(() => {

					PlayerTransparencyController transparency = player.GetComponent<PlayerTransparencyController>();
					transparency.enabled = false;
					transparency.ClearEffect();

					foreach (Collider col in player.gameObject.GetComponentsInChildren<Collider>()) {
						col.enabled = true;
					}

					player.rigidbody.isKinematic = true;
					player.animationBehaviour.BaseLayerAction = _death ? DEATH_ACTION_ID : END_OF_TIME_ACTION_ID;
					GameplayController.PlayerController.Protagonist.animationBehaviour.BaseLayerAction = 0;
					PlayerNode node = player.travelingBehaviour.TargetNode as PlayerNode;
					// If the target is a door node with links and the door is open, the player
					// moves to its first link and keeps following first links while the node is
					// transitional. The walk stops at a non-transitional node or at one with no
					// links.
					if (node.IsDoorNode && node.Links.Count > 0 && player.nodeArrivalBehaviour.isDoorOpened) {
						node = node.Links[0].LinkedNode as PlayerNode;
						while (node.IsTransitional && node.Links.Count > 0) {
							node = node.Links[0].LinkedNode as PlayerNode;
						}
					}
					player.travelingBehaviour.PlaceOnNode(node);

					player.rootMotion.SetXZModeAnimation();

					// Facing is taken from the chosen node after placement.
					player.transform.forward = node.transform.forward;

					animator.enabled = false;
					anim.enabled = true;
					anim.Play(_death ? "Death" : "EndTime");
					player.throwingBehaviour.DestroyThrowableObject();

					// Death hides the weapon. Time-out shows it and reattaches it to the
					// third-person rig.
					if (_death) {
						((player.weaponBehaviour.weapon) as PlayerWeapon).Hide();
					}
					else {
						((player.weaponBehaviour.weapon) as PlayerWeapon).Show();
						((player.weaponBehaviour as PlayerWeaponBehaviour)).ReattachWeaponToThirdPerson();
					}

					// The camera dummies are looked up under the legacy Animation's object.
					_cutscene.cameraController.SetCameraDummy(Utils.FindChildTransform(anim.transform, "shotCamera"), Utils.FindChildTransform(anim.transform, "FOV_dummy"));
					_cutscene.cameraController.SetDummyCamera();
					endFade = false;
					_cutscene.fadeToBlack.Fade(() => {
						endFade = true;
					}, false, 0.5f);
				}),
				new ActionTrigger(() => anim.isPlaying == false) }, FinishSequence);
		}
	}
}
