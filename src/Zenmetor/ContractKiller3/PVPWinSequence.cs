/*
 * Plays the PvP victory cutscene of a safe opening, using the PVPSafeController passed to Init
 * before StartSequence. StartSequence picks a crystal pack size from the duel's win rewards,
 * pauses SFX and queues a CutsceneSequence: fade out; enable the safe and start its animation,
 * sound and dummy camera; fade in; then wait for the animation to stop or for OnUpdate to mark the
 * end. OnUpdate fires three timed particle effects, drives the time scale and a colour overlay
 * from the safe's curves, and past a set time fades to black, pops the time scale and marks the
 * cutscene finished. The completion handler stops the sound and resumes SFX.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{

	public class PVPWinSequence : FinalSequence
	{
		private const string ANIM_NAME = "safeOpening";

		/// <summary>
		/// Reference keys whose integer values are the medal thresholds for the huge and middle
		/// packs.
		/// </summary>
		private const string HUGE_CRISTALL_COUNT_ID = "pvp_huge_crystal_pack_count";
		private const string MIDDLE_CRISTALL_COUNT_ID = "pvp_middle_crystal_pack_count";

		private const string SOUND_WIN_ID = "cutscene_pvp_win";


		private AnimationState _animState;
		private Animation _animation;
		private Zenmetor.SoundManager.ISoundEffectInstance _sound;
		private PVPSafeController _safeController;
		/// <summary>
		/// Normalized time from the previous frame. An effect fires when its start time lies above
		/// this value and at or below the current time.
		/// </summary>
		private float _lastAnimationProgress;
		private bool _cutsceneWasFinished;
		/// <summary>
		/// Set once the final fade to black begins. It stops the overlay curve and prevents a
		/// second final fade.
		/// </summary>
		private bool _wasFinishedWithFadeToBlack;
		private bool _wasFullyStarted;
		private float _lastFadeValue;

		public static PVPWinSequence Create()
		{
			PlayerController go = GameplayController.PlayerController;
			PVPWinSequence component = go.gameObject.AddComponent<PVPWinSequence>();
			return component;
		}

		/// <summary>
		/// Must be called before StartSequence, which asserts that a safe controller was supplied.
		/// </summary>
		public void Init(PVPSafeController safeController)
		{
			_safeController = safeController;
		}

		public override void StartSequence()
		{
			base.StartSequence();
			GameMessenger.Get<MessageFinalSequence>().Send(MessageFinalSequence.Type.Started);
			// Paused SFX is resumed by the onComplete handler added below.
			Zenmetor.SoundManager.SoundManager.Instance.PauseSoundSystem(0.5f, Zenmetor.SoundManager.AudioType.SFX);

			GameplayController.PlayerController.WeaponController.CurrentWeapon.StopFiring();
			Assertion.Check(_safeController != null, "You try play PVP win cutscene on this mission, but you don't have safe on this scene.");

			// Sums the vault and supply win rewards, or uses 0 when there is no active duel.
			int winmedal = Env.play.rules.gameState.ActiveDuelData != null ? Env.play.rules.gameState.ActiveDuelData.resultSelf.tcVaultRewardWin + Env.play.rules.gameState.ActiveDuelData.resultSelf.tcSupplyRewardWin : 0;
			int hugeCrystalCount = Model.RefUtils.GetInt(Env.play.reference, HUGE_CRISTALL_COUNT_ID);
			int middleCrystalCount = Model.RefUtils.GetInt(Env.play.reference, MIDDLE_CRISTALL_COUNT_ID);
			// Thresholds are checked from huge down, and a threshold of zero or less disables that
			// size. For example, with thresholds 50 and 20, winmedal 30 gives middle and 10 gives
			// small.
			if (hugeCrystalCount > 0 && winmedal >= hugeCrystalCount) {
				_safeController.EnableCrystalPack(PVPSafeController.CrystalPackSize.huge);
			}
			else if (middleCrystalCount > 0 && winmedal >= middleCrystalCount) {
				_safeController.EnableCrystalPack(PVPSafeController.CrystalPackSize.middle);
			}
			else {
				_safeController.EnableCrystalPack(PVPSafeController.CrystalPackSize.small);
			}

			bool endFade = false;
			_cutsceneWasFinished = false;
			_wasFinishedWithFadeToBlack = false;
			_wasFullyStarted = false;
			_lastFadeValue = 0;

			_animation = _safeController.animationObject;
			_lastAnimationProgress = 0f;

			Env.playTime.ResetTimeScale();
			// Pushes 1 to pair with the PopTimeScale inside the final fade callback in OnUpdate.
			Env.playTime.PushTimeScale(1f);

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
					_safeController.EnableSafe(true);
					_animation.enabled = true;
					_animation.Play(ANIM_NAME);
					_animState = _animation[ANIM_NAME];
					_sound = Zenmetor.SoundManager.SoundManager.Instance.GetEffectInstance (SOUND_WIN_ID);
					_sound.Play ();

					_cutscene.cameraController.SetCameraDummy(_safeController.cameratDummy, _safeController.cameraFOVDummy);
					_cutscene.cameraController.SetDummyCamera();
					endFade = false;
					_cutscene.fadeToBlack.Fade(() => {
						endFade = true;
						_wasFullyStarted = true;
					}, false, 0.5f);
				}), new ActionTrigger(() => _animation.isPlaying == false || _cutsceneWasFinished) }, FinishSequence);

			onComplete += (skipped) => {
				if (_sound != null) {
					_sound.Stop ();
					((System.IDisposable)_sound).Dispose ();
					_sound = null;
				}
				Zenmetor.SoundManager.SoundManager.Instance.ResumeSoundSystem(0.5f, Zenmetor.SoundManager.AudioType.SFX);
			};
		}

		protected override void OnUpdate()
		{
			base.OnUpdate();
			if (_animState != null && _animation.IsPlaying(_animState.name))
			{
				// Fires only in the frame where normalizedTime first reaches the start time. For
				// example, with a start time of 0.5, a previous value of 0.48 and a current value
				// of 0.52, the effect fires; on the next frame the previous value is 0.52, so it
				// does not fire again. A start time of 0 never fires, since the previous value
				// starts at 0.
				if (_animState.normalizedTime >= _safeController.timeToStartExplosionEffect && _safeController.timeToStartExplosionEffect > _lastAnimationProgress) {
					SpawnEffect(_safeController.safeExplosionEffect, _safeController.explosionEffectDummy);
				}
				if (_animState.normalizedTime >= _safeController.timeToStartSparksEffect && _safeController.timeToStartSparksEffect > _lastAnimationProgress) {
					SpawnEffect(_safeController.sparksEffect, _safeController.sparksEffectDummy);
				}
				if (_animState.normalizedTime >= _safeController.timeToStartCrystalFallEffect && _safeController.timeToStartCrystalFallEffect > _lastAnimationProgress) {
					SpawnEffect(_safeController.crystalFallEffect, _safeController.crystalFallEffectDummy);
				}
				// Past finishTimeToFadeToBlack, the overlay is cleared and a fade to black runs.
				// When it completes, the time scale is popped, _cutsceneWasFinished stops the time
				// curve and releases the final trigger, and a 0.1 fade back starts.
				if (_wasFinishedWithFadeToBlack == false && _animState.normalizedTime > _safeController.finishTimeToFadeToBlack)
				{
					_wasFinishedWithFadeToBlack = true;
					_cutscene.fadeToBlack.StopFadeWithColor();
					_cutscene.fadeToBlack.Fade(() => {
						Env.playTime.PopTimeScale();
						_cutsceneWasFinished = true;
						_cutscene.fadeToBlack.Fade (null, false, 0.1f);
					}, true, 0.5f);
				}
				// Keeps writing timeScale from the curve until the end fade has completed.
				if (_cutsceneWasFinished == false)
				{
					AnimationCurve TimeScaleCurve = _safeController.timeScaleCurve;
					UnityEngine.Time.timeScale = TimeScaleCurve.Evaluate(_animState.normalizedTime);
				}
				if (_wasFinishedWithFadeToBlack == false && _wasFullyStarted == true)
				{
					AnimationCurve fadeCurve = _safeController.fadeCurve;
					Color targetColor = _safeController.fadeEffectColor;
					// The curve value is used directly as the alpha of a single colour.
					float fade = fadeCurve.Evaluate(_animState.normalizedTime);
					if (_lastFadeValue != fade)
					{
						targetColor.a = fade;
						_cutscene.fadeToBlack.PlayFadeWithColor(targetColor);
						_lastFadeValue = fade;
					}
				}
				// Stored after all the checks, so the next frame's thresholds use this frame as
				// their lower bound.
				_lastAnimationProgress = _animState.normalizedTime;
			}
		}

		/// <summary>
		/// Instantiates the prefab, takes the first ParticleSystem in its children, parents that
		/// object to the dummy with an identity local transform and plays it. If the ParticleSystem
		/// sits on a child, only that child is moved under the dummy.
		/// </summary>
		private void SpawnEffect(GameObject effectObj, Transform dummy)
		{
			ParticleSystem effect = (Object.Instantiate(effectObj) as GameObject).GetComponentInChildren<ParticleSystem>();
			effect.transform.parent = dummy;
			effect.transform.localPosition = Vector3.zero;
			effect.transform.localRotation = Quaternion.identity;
			effect.transform.localScale = Vector3.one;
			effect.Play();
		}
	}
}
