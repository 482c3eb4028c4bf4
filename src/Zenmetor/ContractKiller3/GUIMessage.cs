/*
 * A HUD message banner that shows one message at a time and keeps a queue of pending ones.
 * Messages arrive through the Show and ShowLocalized calls or through MessageShowHUDMessage, and
 * every path ends in ShowMessage. That method either refreshes the current message, queues the new
 * one, or hides the current one so that a higher-precedence message can follow. The banner fades
 * out when its lifetime runs out, when isActual turns false, or when Hide is called. When the
 * fade-out finishes, the next queued message is chosen. A lower priority number means higher
 * precedence.
 */
using System;
using System.Collections.Generic;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3;
using Zenmetor.UIAnimation;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class GUIMessage : MonoBehaviour, Zenmetor.ContractKiller3.Message.ISubscriber, MessageShowHUDMessage.ISubscriber, ITutorialEntity
	{
		public const float DEFAULT_FADE_TIME = 10.0f;

		private const string ANIM_SHOW = "TutorialMessageShow";
		private const string ANIM_HIDE = "TutorialMessageHide";

		public LabelLocalization Label;
		public UISprite Background;
		public UITexture Mentor;
		public Vector3 PositionShift;

		private UIWidget _widget;
		private float _secondsToHide;
        private Vector3 _initialPosition;
        private bool _useShiftOnNextShow;
        private UIAnimationAlpha _anim;
		private Message _currentMessage;

		/// <summary>
		/// Pending messages, kept unique by text; the message on screen is held separately in
		/// _currentMessage.
		/// </summary>
		private List<Message> _messages;

		public class Message
		{
		    public string message;
		    public float lifeTime;
		    public int priority;
		    public Func<bool> isActual;
		}

		public void Show( string text )
		{
			var message = new Message();
		    message.message = text;
		    // A lifetime of 0 starts no countdown in Update, so the message stays until it is
		    // replaced or hidden.
		    message.lifeTime = 0.0f;
		    message.priority = 0;
		    message.isActual = () => { return true; };

		    ShowMessage( message );
		}

		public void ShowLocalized( string messageId )
		{
			ShowLocalized( messageId, 0.0f, 0, () => true );
		}

	    public void ShowLocalized(string messageId, float lifeTime)
	    {
            // The end time is fixed at call time. A message that waits in the queue past that time
            // is treated as stale and dropped.
            var endTime = Env.realTime.SinceStartup + lifeTime;
	        ShowLocalized(messageId, lifeTime, 0, () => Env.realTime.SinceStartup < endTime);
	    }

        public void ShowLocalized(string messageId, float lifeTime, int priority, Func<bool> isActual)
        {
			Message message = CreateMessage( messageId, lifeTime, priority, isActual );
			ShowMessage( message );
        }

        public void SetShift(bool shift)
        {
            // Affects where later show sequences place the banner. The flag is kept until it is
            // set again.
            _useShiftOnNextShow = shift;      
        }

		public void Hide()
		{
			_secondsToHide = 0.0f;
			StartHideSequence();
		}

		public void HideImmediate()
		{
			_currentMessage = null;
			_secondsToHide = 0.0f;
			// Unlike Hide, this stops the animation without its completion callback. Queued
			// messages are left in place and are not shown.
			_anim.Pause();
			gameObject.SetActive(false);
		}

        public void Clear()
        {
            _messages.Clear();
            HideImmediate();
        }

		protected virtual void Awake()
		{
            _messages = new List<Message>();
			// The alpha starts at 0 so that the first show fades in from fully transparent.
			_widget = gameObject.AddMissingComponent<UIWidget>();
			_anim = gameObject.AddMissingComponent<UIAnimationAlpha>();
			_widget.alpha = 0.0f;
            _initialPosition = transform.localPosition;

			GameMessenger.Get<MessageShowHUDMessage>().Subscribe(this);

			HideImmediate();
		}

		protected virtual void Update()
		{
			if (_secondsToHide > 0.0f)
			{
				// The countdown uses Time.deltaTime, while the timed isActual check uses
				// Env.realTime.
				_secondsToHide -= Time.deltaTime;
				if (_secondsToHide <= 0.0f)
				{
					Hide();
				}
			}

		    // The current message is hidden as soon as its isActual condition stops holding.
		    if (_currentMessage != null && !_currentMessage.isActual())
		    {
		        Hide();
		    }
		}

		protected virtual void OnDestroy()
		{
			GameMessenger.Get<MessageShowHUDMessage>().Unsubscribe(this);
		}
		
		public void Activate()
		{
		}

		public void Deactivate()
		{
		}

		public void OnShowHUDMessage(Message message)
		{
			ShowMessage(message);
		}

		public void OnShowAnimationCompleted()
		{
		}

		public void OnHideAnimationCompleted()
		{
			Message message = GetNextMessageByPriority();

			if(message != null)
			{
				// Clearing the current message makes ShowMessage take its start-show path for the
				// next one.
				_currentMessage = null;
				ShowMessage(message);
			}
			else
			{
				HideImmediate();
			}
		}

	    protected virtual bool MessagesEnabled
	    {
	        get { return true; }
	    }

	    protected virtual void AssignTextToLabel(LabelLocalization label, string text)
        {
            UIAnimationPresets.SetTextAndAnimate(label, text, 1.0f, 0.0f, 0.5f);
        }

		private void ShowMessage(Message message)
		{
		    if (!MessagesEnabled)
		    {
		        return;
		    }

			if (_currentMessage == null)
			{
                LoggerSingleton<AppLogger>.Debug("Show - not active, StartShowSequence");
				// StartShowSequence sets _currentMessage to this message, so the text comparison
				// below matches and starts its lifetime countdown.
				StartShowSequence(message);
			}

			// The same text only replaces the current message and restarts its countdown; there is
			// no new fade.
			if (_currentMessage.message == message.message)
			{
                LoggerSingleton<AppLogger>.Debug("Update current message, StartShowSequence");
				_currentMessage = message;
				_secondsToHide = _currentMessage.lifeTime;
			}
			else
			{
                LoggerSingleton<AppLogger>.Debug("Add message to stack = " + message.message);
				_messages.RemoveAll(m => m.message == message.message);
				_messages.Add(message);
				// A new message with a priority number less than or equal to the current one
				// interrupts it. For example, with current 2 and new 1, the current message fades
				// out and the new one follows. With new 3, the message waits in the queue. The
				// message that was interrupted is not queued again.
				if (message.priority <= _currentMessage.priority)
				{
                    LoggerSingleton<AppLogger>.Debug("Show - active, HideAndShowNew");
					Hide();
				}
			}
		}

	    private Message GetNextMessageByPriority()
	    {
            // Stale messages are dropped first. The scan then keeps the lowest priority number,
            // and because the comparison is strict, the earliest message wins on ties.
            _messages.RemoveAll(m => !m.isActual());
            Message result = null;

            if (_messages.Count > 0)
            {
                result = _messages[0];

                for (int i = 1, n = _messages.Count; i < n; ++i)
                {
                    if (result.priority > _messages[i].priority)
                    {
                        result = _messages[i];
                    }
                }

                _messages.Remove(result);
            }

            return result;
	    }

        private Message CreateMessage(string messageId, float lifeTime, int priority, Func<bool> isActual)
        {
            var message = new Message();
            message.message = Strings.GetString(messageId);
            message.lifeTime = lifeTime;
            message.priority = priority;
            message.isActual = isActual;
            return message;
        }

        private void StartShowSequence(Message message)
		{
            _currentMessage = message;
            LoggerSingleton<AppLogger>.Debug("StartShowSequence message = " + _currentMessage.message);

            AssignTextToLabel(Label, _currentMessage.message);
            // The shift is applied from the position captured in Awake, so repeated shows do not
            // accumulate it.
            transform.localPosition = _useShiftOnNextShow ? _initialPosition + PositionShift : _initialPosition;

			gameObject.SetActive(true);
			// The fade starts from the current alpha, so a show that interrupts a partial fade
			// continues from where that fade stopped.
			_anim.Setup(_widget.alpha, 1.0f, 0.0f, 0.3f, Interpolators.EasingType.Linear);
			_anim.Play(OnShowAnimationCompleted);
		}

		private void StartHideSequence()
		{
			_anim.Setup(_widget.alpha, 0.0f, 0.0f, 0.3f, Interpolators.EasingType.Linear);
			_anim.Play(OnHideAnimationCompleted);
		}
    }
}
