/*
 * Tracks total play time across sessions, runs registered timers and manages a stack of Unity time
 * scales. StartUp reads the saved total from PlayerPrefs and adds the real time since startup.
 * Update ticks every timer with the frame delta in milliseconds and adds the real-time delta to
 * the total. It writes the total to PlayerPrefs only after GetTotalTimeInGame(true) has requested
 * a save. PushTimeScale and PopTimeScale save and restore Time.timeScale, and ResetTimeScale
 * discards the stack and sets the scale back to 1.
 */
namespace Services
{
    using System.Collections.Generic;
    using Zenmetor.ContractKiller3;
    using UnityEngine;

    public class PlayTime : Service
    {
        public class Logger : LoggerSingleton<PlayTime.Logger>
        {
            public Logger()
            {
                SetLoggerName("PlayTime");
            }
        }

        /// <summary>
        /// In seconds: a save is requested only when more than 10 seconds of play have accumulated
        /// since the last saved value.
        /// </summary>
        private const int SAVE_TIME_IN_GAME_PERIOD = 10;
        private float _lastRealtimeSinceStartup;
        private float _timeInGame;
        private float _timeInGameInSave;
        private float _startTimeInGameInSave;
        private bool _saveTimeInGame;

        private CachedList<Timer> _timers = new CachedList<Timer>();
        private Stack<float> _previousTimeScale = new Stack<float>();

        public PlayTime()
        {
        }

        public int GetTimeInGame()
        {
            // Play time in this session. Each value is rounded separately, e.g. 125.6 and 100.4
            // give 126 - 100 = 26.
            return Mathf.RoundToInt(_timeInGame) - Mathf.RoundToInt(_startTimeInGameInSave);
        }

        public int GetTotalTimeInGame(bool save)
        {
            // Passing save=true only sets a flag; the PlayerPrefs write happens in the next
            // Update.
            if (save && _timeInGame - _timeInGameInSave > SAVE_TIME_IN_GAME_PERIOD)
                _saveTimeInGame = true;

            return Mathf.RoundToInt(_timeInGame);
        }

        public Timer CreateTimer(float periodMs)
        {
            Timer timer = new Timer(periodMs);
            _timers.Add(timer);
            return timer;
        }

        public void DestroyTimer(Timer timer)
        {
            _timers.Remove(timer);
        }

        public void PushTimeScale(float newTimeScale)
        {
            _previousTimeScale.Push(Time.timeScale);
            Time.timeScale = newTimeScale;
            LoggerSingleton<PlayTime.Logger>.Info("push -> {0}, stack_size = {1}", Time.timeScale, _previousTimeScale.Count);
        }

        public void SetTimeScale(float newTimeScale)
        {
            Time.timeScale = newTimeScale;
        }

        public void PopTimeScale()
        {
            // Popping an empty stack falls back to scale 1 instead of throwing.
            Time.timeScale = _previousTimeScale.Count > 0
                ? _previousTimeScale.Pop()
                : 1;
            LoggerSingleton<PlayTime.Logger>.Info("pop -> {0}, stack_size = {1}", Time.timeScale, _previousTimeScale.Count);
        }

        public void ResetTimeScale()
        {
            _previousTimeScale.Clear();
            Time.timeScale = 1;
            LoggerSingleton<PlayTime.Logger>.Info("reset");
        }

        public override void StartUp()
        {
            base.StartUp();

            _lastRealtimeSinceStartup = Env.realTime.SinceStartup;
            _startTimeInGameInSave = PlayerPrefs.GetFloat("timeInGame", 0);
            // The realtime that elapsed before StartUp is counted as part of this session.
            _timeInGame = _startTimeInGameInSave + _lastRealtimeSinceStartup;
        }

        public override void Update()
        {
            base.Update();

            // Example: a Delta of 0.0166 s becomes 17 ms for the timers.
            int deltaInMs = Mathf.RoundToInt(Env.realTime.Delta * 1000);

            _timers.Lock();
            for (int i = 0; i < _timers.Count; ++i)
                _timers[i].Tick(deltaInMs);

            float newTimeSinceStartup = Env.realTime.SinceStartup;
            // The delta is taken from the stored baseline rather than RealTime.Delta, so moving
            // the baseline in OnApplicationPause changes what gets added.
            float delta = newTimeSinceStartup - _lastRealtimeSinceStartup;
            _timeInGame += delta;
            _lastRealtimeSinceStartup = newTimeSinceStartup;

            if (_saveTimeInGame)
            {
                PlayerPrefs.SetFloat("timeInGame", _timeInGame);
                _timeInGameInSave = _timeInGame;
                _saveTimeInGame = false;
            }
        }

        public override void OnApplicationPause(bool pause)
        {
            if (!pause)
            {
                // On resume the baseline is moved to the current SinceStartup, so the next Update
                // measures its delta from this value rather than from before the pause.
                _lastRealtimeSinceStartup = Env.realTime.SinceStartup;
            }
        }
    }
}
