/*
 * Drives the bomb-planting animation, step sounds and ghost-bomb visuals in response to messenger
 * events. OnBombPlantingStarted plays the clip at a speed that reaches plantingAnimationProgress
 * just as the activation time ends. Falling progress messages pause the clip through a coroutine,
 * and OnBombPlanted speeds up the remainder so it lasts finishTime seconds. During the finish
 * phase, Update fades the glow, then sends MessageBombAnimationFinished and hides the bomb
 * objects. _state is read or set by every handler and by the coroutine, and it decides which of
 * them still act.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.SoundManager;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    public class PlantingBombProcessor : MonoBehaviour, 
        MessageBombPlantingStarted.ISubscriber,
        MessageBombPlantingProgress.ISubscriber, 
        MessageBombPlanted.ISubscriber,
        MessageBombPlantingInterrupted.ISubscriber,
        MessagePlayerMoveToNode.ISubscriber,
        MessageFinalSequence.ISubscriber 
    {
        public Animation plantingAnimation;
        public DynamicVolumetricGlow bombGlow;
        public Renderer bombSpirit;
        /// <summary>
        /// Normalized clip time the animation reaches at the end of the activation time; the rest
        /// of the clip is the finish phase. For example, 0.8 leaves the last 20% for OnBombPlanted.
        /// </summary>
        public float plantingAnimationProgress;
        public string interuptSoundId;
        /// <summary>
        /// Normalized clip times that trigger a sound. Each index pairs with the same index in
        /// plantingSoundIDsOnSteps, so that list must be at least as long as this one.
        /// </summary>
        public List<float> plantingSoundSteps = new List<float>();
        public List<string> plantingSoundIDsOnSteps = new List<string>();
        public float finishTime = 2.0f;
        public float spiritAlphaOnPlanting = 0.5f;
        
        /// <summary>
        /// Sound instances cached by ID, created on first play, so StopAllSounds can reach every
        /// sound started here.
        /// </summary>
        private Dictionary<string, ISoundEffectInstance> _sounds = new Dictionary<string, ISoundEffectInstance> ();

        private PlantingStates _state;
        private AnimationState _animationState;
        private Color _spiritBombColor;
        private float _activationTimeTotal;
        /// <summary>
        /// Last planting progress value received by message, compared both against new values and
        /// against the clip's normalized time.
        /// </summary>
        private float _lastProgress;
        /// <summary>
        /// Clip speed saved when a pause begins, restored when the pause ends.
        /// </summary>
        private float _savedSpeed;
        /// <summary>
        /// Normalized time seen on the previous Forward frame; only steps after it and up to the
        /// current time fire.
        /// </summary>
        private float _lastAnimationProgress;
        
        void Awake()
        {
            GameMessenger.Get<MessageBombPlantingStarted>().Subscribe(this);
            GameMessenger.Get<MessageBombPlantingProgress>().Subscribe(this);
            GameMessenger.Get<MessageBombPlanted>().Subscribe(this);
            GameMessenger.Get<MessageBombPlantingInterrupted>().Subscribe(this);
            GameMessenger.Get<MessagePlayerMoveToNode>().Subscribe(this);
            GameMessenger.Get<MessageFinalSequence>().Subscribe(this);
            
            // Awake needs the clip named "planting_bomb" on plantingAnimation; every later call
            // works through this state.
            _animationState = plantingAnimation["planting_bomb"];

            plantingAnimation.Stop();
            _animationState.normalizedTime = 0f;
            bombGlow.gameObject.SetActive(true);
            bombSpirit.gameObject.SetActive(true);
            plantingAnimation.gameObject.SetActive(false);
            
            // Original spirit colour, kept so handlers can change only its alpha and later restore
            // full opacity.
            _spiritBombColor = bombSpirit.material.GetColor("_Color");
            _activationTimeTotal = Env.play.rules.reference.GetFloat("bomb_activation_time");
            _state = PlantingStates.Stop;
        }

        void Update()
        {
            if ( _state == PlantingStates.Finish ) 
            { 
                // Fades from 1 at plantingAnimationProgress to 0 at the clip end: with progress
                // 0.8 and normalized time 0.9, (1 - 0.9) / (1 - 0.8) = 0.5.
                float fantomByAnimationInvProgressNormalized = (1 - _animationState.normalizedTime) / (1 - plantingAnimationProgress);
                
                // Finishes when the clip ends or when it is no longer playing, so a stopped clip
                // also completes the sequence.
                if ( _animationState.normalizedTime >= 1 || !plantingAnimation.IsPlaying(_animationState.name) )
                {
                    fantomByAnimationInvProgressNormalized = 0;
                    GameMessenger.Get<MessageBombAnimationFinished>().Send();
                    
                    bombSpirit.sharedMaterial.SetColor("_Color", new Color(_spiritBombColor.r, _spiritBombColor.g, _spiritBombColor.b, 1f));

                    _state = PlantingStates.Stop;
                    bombGlow.gameObject.SetActive(false);
                    bombSpirit.gameObject.SetActive(false);
                }

                SetFantomVisibility(fantomByAnimationInvProgressNormalized);
            }  // if ( _state == PlantingStates.Finish ) 
                
            if (_state == PlantingStates.Forward)
            {
                // Sounds fire only while the clip moves forward; Pause and Finish play no step
                // sounds.
                PlaySoundByProgress(_animationState.normalizedTime);
            }
        }

        void OnDestroy()
        {
            GameMessenger.UnsubscribeFromAll(this);
        }

        public void OnBombPlantingStarted()
        {
            _lastProgress = 0;
            _state = PlantingStates.Forward;
            _lastAnimationProgress = 0;

            bombSpirit.sharedMaterial.SetColor("_Color", new Color(_spiritBombColor.r, _spiritBombColor.g, _spiritBombColor.b, spiritAlphaOnPlanting));
            plantingAnimation.Play(_animationState.name); 
            // Sets the pace so that after the activation time the clip reaches
            // plantingAnimationProgress. For example, a clip length of 4 with an activation time
            // of 8 and a progress of 0.8 gives speed 0.4, which plays 3.2 seconds of clip,
            // normalized 0.8.
            _animationState.speed = _animationState.length / _activationTimeTotal * plantingAnimationProgress;
            _animationState.normalizedTime = 0;          
            plantingAnimation.gameObject.SetActive(true);
        }

        public void OnPlayerMoveToNode(PlayerNode node)
        {
            // Cancels planting only when the crouching behaviour reports IsStandOnShooting; other
            // moves leave planting running.
            if (!(GameplayController.PlayerController.Protagonist.crouchingBehaviour as PlayerCrouchingBehaviour).IsStandOnShooting)
                return;

            // Only Forward or Pause are cancelled; a finishing animation is left to complete.
            if ( _state != PlantingStates.Finish && _state != PlantingStates.Stop) 
            { 
                _state = PlantingStates.Stop;
                plantingAnimation.Stop(_animationState.name);
                plantingAnimation.gameObject.SetActive(false);

                bombSpirit.sharedMaterial.SetColor("_Color", new Color(_spiritBombColor.r, _spiritBombColor.g, _spiritBombColor.b, 1f));
            }
        }
        
        public void OnBombPlantingProgress(float p)
        {
            if (_state != PlantingStates.Stop)
            {
                // A drop in progress starts or restarts the pause coroutine. Rising progress only
                // records the value, which the running coroutine polls.
                if ( p < _lastProgress ) 
                {			
                    StopCoroutine("DecreasePlantingBombProgress");
                    StartCoroutine("DecreasePlantingBombProgress", _lastProgress - p);
                }
            }
            
            // Stored even in Stop, so the next drop is measured from the latest value.
            _lastProgress = p;
        }

        public void OnBombPlantingInterrupted()
        {
            // Stopped first so a pending coroutine cannot later switch back to Forward and restore
            // the saved speed.
            StopCoroutine("DecreasePlantingBombProgress");
            _state = PlantingStates.Stop;
            StopAllSounds();
            PlaySound(interuptSoundId);
            plantingAnimation.Stop(_animationState.name);   
            plantingAnimation.gameObject.SetActive(false);
            bombSpirit.sharedMaterial.SetColor("_Color", new Color(_spiritBombColor.r, _spiritBombColor.g, _spiritBombColor.b, 1f));
        }

        public void OnFinalSequence(MessageFinalSequence.Type messageType)
        {
            switch(messageType)
            {
                case MessageFinalSequence.Type.Started:
                    
                    // Same teardown as an interruption but without the interrupt sound, and
                    // skipped if nothing is in progress.
                    if (_state != PlantingStates.Stop)
                    {
                        StopCoroutine("DecreasePlantingBombProgress");
                        _state = PlantingStates.Stop;
                        StopAllSounds();
                        plantingAnimation.Stop(_animationState.name);   
                        plantingAnimation.gameObject.SetActive(false);
                        bombSpirit.sharedMaterial.SetColor("_Color", new Color(_spiritBombColor.r, _spiritBombColor.g, _spiritBombColor.b, 1f));
                    }

                    break;
            }
        }

        public void OnBombPlanted()
        {
            _state = PlantingStates.Finish;

            bombGlow.animation.enabled = false;
            // Speeds up the remaining clip to last finishTime seconds: from normalized 0.8 with
            // length 4 and finishTime 2, speed = 0.2 * 4 / 2 = 0.4.
            _animationState.speed =  ((1 - _animationState.normalizedTime) * _animationState.length) / finishTime;   
        }
        
        private IEnumerator DecreasePlantingBombProgress(float decrease)
        {
            StopAllSounds();
            PlaySound(interuptSoundId);
            
            // The speed is saved only on entering Pause, so a second drop during a pause does not
            // overwrite the real speed with 0.
            if (_state != PlantingStates.Pause)
            {
                _state = PlantingStates.Pause;
                _savedSpeed = _animationState.speed;
                _animationState.speed = 0f;
            }
            
            yield return new WaitForEndOfFrame(); 
            // Holds the clip frozen until received progress catches up with the clip's normalized
            // time.
            while (_lastProgress < _animationState.normalizedTime)
            {
               yield return null;
            }
            
            _state = PlantingStates.Forward;
            _animationState.speed = _savedSpeed;
        }

        void PlaySoundByProgress(float progress)
        {
            string soundID = string.Empty;
            // If several steps were crossed in one frame, the last matching index wins and only
            // that one sound plays. For example, steps [0.1, 0.5] with a previous time of 0.05 and
            // a current time of 0.12 play only index 0.
            for (int i = 0; i < plantingSoundSteps.Count; i++)
            {
                if (plantingSoundSteps[i] > _lastAnimationProgress && plantingSoundSteps[i] <= progress)
                    soundID = plantingSoundIDsOnSteps[i];
            }
            PlaySound(soundID);
            _lastAnimationProgress = progress;
        }

        private void PlaySound(string soundID)
        {
            // An empty ID, as passed when no step was crossed, plays nothing.
            if (!string.IsNullOrEmpty(soundID))
            {
                ISoundEffectInstance soundInstance;

                if (!_sounds.TryGetValue (soundID, out soundInstance)) 
                {
                    soundInstance = SoundManager.SoundManager.Instance.GetEffectInstance (soundID);
                    _sounds.Add (soundID, soundInstance);
                }
                
                soundInstance.Play();
            }
        }        
        
        private void StopAllSounds()
        {
            foreach(var sound in _sounds.Values)
            {
                sound.Stop();
            }
        }
        
        private void SetFantomVisibility(float end)
        {
            if (bombGlow != null)
            {
                // Only the alpha of the glow's inner colour changes.
                bombGlow.innerColor = new Color(bombGlow.innerColor.r, bombGlow.innerColor.g, bombGlow.innerColor.b, end);
            }
        }
    }
}
