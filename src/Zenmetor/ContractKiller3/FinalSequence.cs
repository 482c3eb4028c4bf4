/*
 * Base component for end-of-mission cutscenes. A subclass calls StartSequence, builds a
 * CutsceneSequence into _cutscene, and calls FinishSequence from that sequence's completion
 * callback. Update runs OnUpdate and accumulates time only between those two calls. Releasing a
 * touch after more than one second of that time terminates the cutscene and starts a half-second
 * fade, so the player can skip. FinishSequence resets the time scale before raising onComplete
 * with the skipped flag.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class FinalSequence : MonoBehaviour, Message.ISubscriber, MessageTouch.ISubscriber
	{
		private const float SKIP_TIME = 1f;

		protected bool _started { get; private set; }
		protected bool _finished { get; private set; }

		protected CutsceneSequence _cutscene { get; set; }

		public System.Action<bool> onComplete; // (isSkipped)

		private float _timeFromStart;

		public virtual void Awake()
		{
			_started = false;
			_finished = false;

			GameMessenger.Get<MessageTouch>().Subscribe(this);
		}

		public virtual void OnDestroy()
		{
			GameMessenger.Get<MessageTouch>().Unsubscribe(this);

			if (_cutscene != null)
			{
				_cutscene.Terminate();
			}
		}

		public virtual void StartSequence()
		{
			_started = true;
			_timeFromStart = 0f;
		}

		protected void FinishSequence(bool skipped)
		{
			_finished = true;
			Env.playTime.ResetTimeScale();
			if (onComplete != null)
			{
				onComplete(skipped);
			}
		}

		public void OnTouch(MessageTouch.Type inputType, Vector2 screenPos)
		{
			if (inputType == MessageTouch.Type.Released)
			{
				// The comparison is strict, so a release at 0.8 s or at exactly 1.0 s does
				// nothing.
				if (_started && _finished == false && _timeFromStart > SKIP_TIME)
				{
					if (_cutscene != null)
					{
						_cutscene.Terminate();
						_cutscene.fadeToBlack.StopFadeWithColor();
						_cutscene.fadeToBlack.Fade(null, false, 0.5f);
					}
				}
			}
		}

		private void Update()
		{
			if (_started && _finished == false)
			{
				OnUpdate();

				// Time is added after OnUpdate, so OnUpdate sees zero on the first running frame.
				_timeFromStart += Env.realTime.Delta;
			}
		}

		protected virtual void OnUpdate()
		{
		}
	}
}
