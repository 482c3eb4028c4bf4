/*
 * Base for view transitions with a fixed life cycle. Start stores the direction and the visibility
 * callback, resets elapsed time and calls OnEnable. Each Update adds time and calls OnUpdate; once
 * IsFinished is true, it calls OnDisable and returns true. SetImmediately runs Start,
 * OnSetImmediately and OnDisable in one call, and Stop only calls OnDisable.
 */
using System;

namespace Zenmetor.ContractKiller3
{
    public abstract class ViewTransition
    {
        protected TransitionDirection _direction;
        /// <summary>
        /// Seconds elapsed since Start, available to subclasses and reset on each Start.
        /// </summary>
        protected float _timePassed;
        protected Action<bool> _playerVisibilityCallback;

        public void Start(TransitionDirection direction, Action<bool> playerVisibilityCallback)
        {
            _direction = direction;
            _playerVisibilityCallback = playerVisibilityCallback;
            _timePassed = 0f;
            OnEnable();
        }

        public void SetImmediately(TransitionDirection direction, Action<bool> playerVisibilityCallback)
        {
            Start(direction, playerVisibilityCallback);
            OnSetImmediately();
            OnDisable();
        }

        public bool Update(float deltaTime)
        {
            _timePassed += deltaTime;
            OnUpdate();
            if (!IsFinished())
            {
                return false;
            }
            OnDisable();
            return true;
        }

        public void Stop()
        {
            OnDisable();
        }

        public abstract ViewType GetTargetView();

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnSetImmediately()
        {
        }

        protected virtual void OnUpdate()
        {
        }

        protected abstract bool IsFinished();
    }
}
