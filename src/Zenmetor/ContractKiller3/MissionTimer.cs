/*
 * Counts down mission seconds toward a target time and broadcasts the remaining whole seconds
 * whenever that number changes; Objective reacts when it goes negative. StartCountdown sets the
 * target and the clock source, which is local game time, or server time for PVP. Pause messages
 * freeze a local-time countdown by shifting its target. An objective result stops the countdown
 * for good.
 */
namespace Zenmetor.ContractKiller3
{
    using System;
    using UnityEngine;

    public class MissionTimer : MonoBehaviour, Message.ISubscriber, MessageObjectiveResult.ISubscriber, MessagePauseFinished.ISubscriber, MessagePauseStarted.ISubscriber
    {
        private bool _active;
        /// <summary>
        /// Local clock reading taken when a pause starts, used to push the target back on resume.
        /// </summary>
        private DateTime _pausedTime;
        private int _seconds;
        private MessageMissionTimeRemaining _messageTimeRemaining;
        private DateTime _targetTime;
        private bool _timerUpdated;
        private bool _useServerTime;
        private bool _wasActive;

        public void Awake()
        {
            this._messageTimeRemaining = GameMessenger.Get<MessageMissionTimeRemaining>();
            GameMessenger.Get<MessageObjectiveResult>().Subscribe(this);
            GameMessenger.Get<MessagePauseStarted>().Subscribe(this);
            GameMessenger.Get<MessagePauseFinished>().Subscribe(this);
        }

        private DateTime GetCurrentTime()
        {
            if (this._useServerTime)
            {
                return Env.serverTime.UtcNow;
            }
            // Truncates Time.time to whole seconds and offsets it from DateTime's zero tick, so
            // only differences between readings matter.
            return new DateTime(0L).Add(new TimeSpan(0, 0, (int) Time.time));
        }

        public void OnDestroy()
        {
            GameMessenger.Get<MessageObjectiveResult>().Unsubscribe(this);
            GameMessenger.Get<MessagePauseStarted>().Unsubscribe(this);
            GameMessenger.Get<MessagePauseFinished>().Unsubscribe(this);
        }

        public void OnObjectiveResult(ObjectiveResult result)
        {
            this._active = false;
            // Clearing _wasActive stops a later resume from a pause from restarting the timer.
            this._wasActive = false;
        }

        public void OnPauseFinished()
        {
            // Server-time countdowns keep running through pauses.
            if (!this._useServerTime)
            {
                if (this._wasActive)
                {
                    this.Start();
                }
                DateTime currentTime = this.GetCurrentTime();
                // Example: with the target at 100 s, a pause at 40 s and a resume at 55 s, the new
                // target is 115 s, which keeps the 60 s that were left.
                this._targetTime = this._targetTime.Add(currentTime - this._pausedTime);
            }
        }

        public void OnPauseStarted()
        {
            if (!this._useServerTime)
            {
                this._wasActive = this._active;
                this.Stop();
                this._pausedTime = this.GetCurrentTime();
            }
        }

        public void PlayTimerUpdated()
        {
            this._timerUpdated = true;
        }

        public void Start()
        {
            this._active = true;
        }

        public void StartCountdown(int duration, bool useServerTime)
        {
            this._useServerTime = useServerTime;
            this._targetTime = this.GetCurrentTime().Add(new TimeSpan(0, 0, duration));
            this._active = true;
            // No message is sent for the starting value. The first broadcast comes once the
            // floored remainder drops below it.
            this._seconds = Mathf.FloorToInt((float) duration);
        }

        public void Stop()
        {
            this._active = false;
        }

        /// <summary>
        /// Returns the last value computed in Update, not a fresh reading.
        /// </summary>
        public int TimeLeft()
        {
            return this._seconds;
        }

        private void Update()
        {
            if (this._active)
            {
                DateTime currentTime = this.GetCurrentTime();
                int num = Mathf.FloorToInt((float) (this._targetTime - currentTime).TotalSeconds);
                // Under these tutorial flags the value is clamped at 0. Objective fails the
                // mission only on a negative time, so the timer never expires here.
                if (TutorialProps.DisableMissionTimer || TutorialProps.IgnoreMissionTimer)
                {
                    if (num < 0)
                    {
                        num = 0;
                    }
                }
                if (num != this._seconds)
                {
                    this._seconds = num;
                    this._messageTimeRemaining.Send(this._seconds);
                }
                // The update notice goes out only while the timer is active. A flag set while it
                // is stopped waits until the timer runs again.
                if (this._timerUpdated)
                {
                    GameMessenger.Get<MessageMissionTimeUpdated>().Send();
                    this._timerUpdated = false;
                }
            }
        }
    }
}
