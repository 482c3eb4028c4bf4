/*
 * Plays the bomb objective ending on the player: a fade out, a staged scene with a win or fail
 * legacy animation, two timed explosions and a sound, then a fade back in. Awake loads the
 * settings asset and a hidden particle effect. SetVictory must be called before StartSequence,
 * because every win or fail choice reads _isVictory. StartSequence builds a CutsceneSequence whose
 * steps clear the room, place the protagonist and start the clip, and OnUpdate reads the clip's
 * normalized time to fire the explosions and drive Time.timeScale and the tinted fade. The
 * completion callback pops the pushed time scale, unfades and finishes, and onComplete releases
 * the sound.
 */
using System;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

using Zenmetor.SoundManager;

namespace Zenmetor.ContractKiller3
{
	public class BombObjectiveSequence : FinalSequence
	{
	    const string ANIM_WIN_NAME = "BombObjectiveWin";
	    const string ANIM_FAIL_NAME = "BombObjectiveFail";
	    const string SOUND_WIN_ID = "cutscene_bomb_win";
	    const string SOUND_FAIL_ID = "cutscene_bomb_fail";
        const string SETTINGS_PATH = "Assets/AssetBundles/CutsceneSettings/BombObjectiveCutsceneSettings.asset";

        ParticleSystem _explosionEffect;
	    BombObjectiveCutsceneSettings _settings;
	    AnimationState _animState;
	    Animation _animation;
	    ISoundEffectInstance _sound;

	    /// <summary>
	    /// World positions of the two blasts, computed from the chosen node once the scene is
	    /// staged.
	    /// </summary>
	    Vector3 _explosionPosition;
	    Vector3 _explosionPosition2;
	    /// <summary>
	    /// Each explosion fires at most once per run; these flags are reset in StartSequence.
	    /// </summary>
	    bool _wasExploded;
	    bool _wasExploded2;
	    /// <summary>
	    /// Set only after the fade-in ends, so the color fade in OnUpdate waits until then.
	    /// </summary>
	    bool _wasFullyStarted;
	    bool _wasFinished;
	    /// <summary>
	    /// Last fade curve value pushed to the overlay, so the overlay is only updated when the
	    /// value changes.
	    /// </summary>
	    float _lastFadeValue;

	    bool _cutsceneWasFinished;

	    bool _isVictory;

        public override void Awake()
        {
            base.Awake();

            _settings = Utils.Load( SETTINGS_PATH ) as BombObjectiveCutsceneSettings;
            // One particle system is instantiated up front, kept inactive and reused for both
            // explosions.
            _explosionEffect = ( Instantiate( _settings.explosionEffect ) as GameObject ).GetComponentInChildren<ParticleSystem>();
            _explosionEffect.gameObject.SetActive( false );
        }

	    public void SetVictory( bool isVictory )
	    {
	        _isVictory = isVictory;
	    }

        /// <summary>
        /// Adds a new component to the player controller's GameObject on each call.
        /// </summary>
        public static BombObjectiveSequence Create()
		{
			var protagonist = GameplayController.PlayerController;
			var sequence = protagonist.gameObject.AddComponent<BombObjectiveSequence>();

            return sequence;
        }

		public override void StartSequence()
		{
			base.StartSequence();
			GameMessenger.Get<MessageFinalSequence>().Send(MessageFinalSequence.Type.Started);

            SoundManager.SoundManager.Instance.PauseSoundSystem(0.5f, AudioType.GUI);
            
            GameplayController.PlayerController.WeaponController.CurrentWeapon.StopFiring();
			var protagonist = GameplayController.PlayerController.Protagonist;
			bool endFade = false;

	        // Reset so that a repeated start begins with no explosions fired and no fade state.
	        _wasExploded = false;
	        _wasExploded2 = false;
            _cutsceneWasFinished = false;
	        _wasFullyStarted = false;
	        _wasFinished = false;
	        _lastFadeValue = 0.0f;

            var m_animator = protagonist.animationBehaviour.animator;
            _animation = m_animator.GetComponent<Animation>();

            protagonist.animationBehaviour.ResetAnimatorSpeed();
            Env.playTime.ResetTimeScale();
            // Pushed here and popped in the completion callback, which keeps the time scale stack
            // balanced.
            Env.playTime.PushTimeScale(1.0f);

	        _explosionPosition = Vector3.zero;

			_cutscene = new CutsceneSequence(GameplayController.PlayerController.gameObject);
			// Steps run in order: fade out, wait for the fade, stage the scene and fade in, then
			// wait until the clip stops playing or the finished flag is set.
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
					//killing all units
					foreach (var unit in protagonist.roomBehaviour.CurrentRoom.UnitController.Units)
					{
						// Only non-player units are deactivated and hidden.
						if (unit is PlayerUnit)
							continue;

						unit.Deactivate();
						unit.gameObject.SetActive(false);
					}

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
					GameplayController.PlayerController.Protagonist.animationBehaviour.BaseLayerAction = PlayerAnimationBehaviour.AnimationAction.None;
					//setting protagonist to the node
			        PlayerNode node = protagonist.roomBehaviour.CurrentRoom
			                                      .GetComponentsInChildren<PlayerNode>()
			                                      .ToList<PlayerNode>()
			                                      .Find(n => n.NodeObjectiveType == PlayerNode.ObjectiveType.BomberExit);
			        // Node choice falls back in order: a BomberExit objective node, then a Finish
			        // node that is not a door, then the protagonist's traveling target.
			        if (node == null)
			        {
			            node = protagonist.roomBehaviour.CurrentRoom
			                 .GetComponentsInChildren<PlayerNode>()
			                 .ToList<PlayerNode>()
			                 .Find(n => n.Type == PlayerNode.NodeType.Finish && !n.IsDoorNode);
			        }
					
					if (node == null)
						node = protagonist.travelingBehaviour.TargetNode as PlayerNode;

					protagonist.travelingBehaviour.PlaceOnNode(node);

					//setting root motion xz-mode
					protagonist.rootMotion.SetXZModeAnimation();

					//setting protagonist to look at node's forward
					protagonist.transform.forward = -node.transform.forward;

			        // Offset x moves along the node's right axis and y along its forward axis,
			        // lifted 0.001 above the node; an offset of (2, 3) puts the blast 2 units
			        // right and 3 forward. Because the protagonist faces opposite the node's
			        // forward, a positive y lands behind them.
			        _explosionPosition = Vector3.up*0.001f + node.transform.position +
			                             node.transform.forward*(_isVictory ? _settings.winExplosionOffset.y : _settings.failExplosionOffset.y) + 
			                             node.transform.right*(_isVictory ? _settings.winExplosionOffset.x : _settings.failExplosionOffset.x);
			        _explosionPosition2 = Vector3.up * 0.001f + node.transform.position +
			                             node.transform.forward * (_isVictory ? _settings.winExplosion2Offset.y : _settings.failExplosion2Offset.y) +
			                             node.transform.right * (_isVictory ? _settings.winExplosion2Offset.x : _settings.failExplosion2Offset.x);

			        // The Animator is disabled so that the legacy Animation clip alone drives the
			        // rig.
			        m_animator.enabled = false;
			        _animation.enabled = true;
                    _animation.Play( _isVictory ? ANIM_WIN_NAME : ANIM_FAIL_NAME );
			        // Kept for OnUpdate, which stays idle while this is null.
			        _animState = _animation[_isVictory ? ANIM_WIN_NAME : ANIM_FAIL_NAME];

			        _sound = SoundManager.SoundManager.Instance.GetEffectInstance( _isVictory ? SOUND_WIN_ID : SOUND_FAIL_ID );
			        _sound.Play();

					//Settings weapon
					protagonist.throwingBehaviour.DestroyThrowableObject();
					(protagonist.weaponBehaviour.weapon as PlayerWeapon).Show();
					(protagonist.weaponBehaviour as PlayerWeaponBehaviour).ReattachWeaponToThirdPerson();

					//setting camera
                    _cutscene.cameraController.SetCameraDummy(
                        Utils.FindChildTransform(_animation.transform, "shotCamera"),
                        Utils.FindChildTransform(_animation.transform, "FOV_dummy"));
                    _cutscene.cameraController.SetDummyCamera();

					endFade = false;
			        // Fade back in; once this is done, the color fade in OnUpdate may start.
			        _cutscene.fadeToBlack.Fade( () => {
			            endFade = true;
			            _wasFullyStarted = true;
			        }, false );
				}),
				new ActionTrigger(()=> { return !_animation.isPlaying || _cutsceneWasFinished; })
			}, (skipped) =>
			{
				_wasFinished = true;
				// Clears the tinted overlay before the final unfade, whose length comes from the
				// win or fail settings.
				_cutscene.fadeToBlack.StopFadeWithColor();
				Env.playTime.PopTimeScale();
				_cutscene.fadeToBlack.Fade(null, false, _isVictory ? _settings.finishUnfadeLengthOnWin : _settings.finishUnfadeLengthOnFail);
				FinishSequence(skipped);
			});

            // Stops and disposes the cutscene sound, then clears the reference so it is not
            // stopped twice.
            onComplete += (skipped) =>
            {
                if (_sound != null)
                {
                    _sound.Stop();
                    _sound.Dispose();
                    _sound = null;
                }
            };
		}

        /// <summary>
        /// Returns the first linked node whose Frontline is greater than this node's, or null when
        /// there is none; a linked node that is not a PlayerNode also yields null.
        /// </summary>
        PlayerNode GetNextFrontlineNode( PlayerNode node )
        {
	        for ( int i=0; i<node.Links.Count; i++ )
	        {
	            if ( node.Links[i].LinkedNode.Frontline > node.Frontline )
	            {
	                return node.Links[i].LinkedNode as PlayerNode;
	            }
	        }
            return null;
        }

	    protected override void OnUpdate()
		{
            base.OnUpdate();
			// Runs only while the staged clip is playing.
			if (_animState != null && _animation.IsPlaying(_animState.name))
			{
                float time = _isVictory ? _settings.timeToStartExplosionEffectOnWin : _settings.timeToStartExplosionEffectOnFail;
                // Thresholds are in normalized time: with a threshold of 0.4 the blast fires on
                // the first frame past 40% of the clip, and the flag stops it from repeating.
                if ( !_wasExploded && _animState.normalizedTime > time )
			    {
			        _wasExploded = true;

			        Explode( true );
			    }
			    time = _isVictory ? _settings.timeToStartExplosion2EffectOnWin : _settings.timeToStartExplosion2EffectOnFail;
                if ( !_wasExploded2 && _animState.normalizedTime > time )
                {
                    _wasExploded2 = true;

                    Explode(false);
                }

                if ( !_cutsceneWasFinished )
			    {
			        var curve = _isVictory ? _settings.winTimeScaleCurve : _settings.failTimeScaleCurve;
                    // Sets Time.timeScale straight from the curve; a curve value of 0.2 plays the
                    // scene at one fifth speed.
                    Time.timeScale =  curve.Evaluate(_animState.normalizedTime);
			    }

				if (!_wasFinished && _wasFullyStarted)
				{
                    var curve = _isVictory ? _settings.fadeCurveOnWin : _settings.fadeCurveOnFail;
				    float value = curve.Evaluate(_animState.normalizedTime);
					// The sign of the curve value picks the normal or inverted color and its
					// magnitude becomes the alpha, so -0.3 gives the inverted color at alpha 0.3.
					Color color = _isVictory 
                        ? (value >= 0 ? _settings.fadeEffectColorOnWin : _settings.fadeEffectColorOnWinInverted)
					    : (value >= 0 ? _settings.fadeEffectColorOnFail : _settings.fadeEffectColorOnFailInverted);

                    if ( _lastFadeValue != value )
				    {
                        color.a = Mathf.Abs(value);
                        _cutscene.fadeToBlack.PlayFadeWithColor(color);
				    
                        _lastFadeValue = value;
				    }
				}
			}
		}

	    /// <summary>
	    /// Moves the single shared effect to the first or second blast point, so the second blast
	    /// relocates the same effect.
	    /// </summary>
	    void Explode(bool first)
	    {
	        _explosionEffect.gameObject.SetActive(true);
	        _explosionEffect.transform.position = first ? _explosionPosition : _explosionPosition2;
            // Playback speed comes from the win or fail settings.
            _explosionEffect.playbackSpeed = _isVictory ? _settings.speedExplosionOnWin : _settings.speedExplosionOnFail;
            _explosionEffect.Play();
	    }
	}
}
