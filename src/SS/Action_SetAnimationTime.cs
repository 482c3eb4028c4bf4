/*
 * Poses every Animation under a base object at a fixed point of its default clip, without leaving
 * the clip playing, and logs each change.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SS
{
    public class Action_SetAnimationTime : Action
    {
        public GameObject BaseObject;
        public float NormalizedTime;

        private List<Animation> _animations;

        public override void Init()
        {
            base.Init();
            CollectAnimations();
        }

        public override void Release()
        {
            _animations.Clear();
            base.Release();
        }

        public override void Perform()
        {
            foreach (var anim in _animations) {
                SetTime(anim, NormalizedTime);
                Logger.Info("Animation time of \"{0}\" was set to \"{1}\"", anim.name, NormalizedTime);
            }
        }

        private void CollectAnimations()
        {
            _animations = new List<Animation>(BaseObject.GetComponentsInChildren<Animation>());
        }

        /// <summary>
        /// Play makes the clip's state active and normalizedTime picks the point: 0 is the start
        /// and 1 the end, so 0.5 is halfway. Sample then applies that pose at once, and Stop keeps
        /// the clip from advancing further.
        /// </summary>
        private void SetTime(Animation anim, float t)
        {
            anim.Play(anim.clip.name);
            anim[anim.clip.name].normalizedTime = t;
            anim.Sample();
            anim.Stop();
        }

        public class Logger : LoggerSingleton<Logger>
        {
            public Logger()
            {
                Logger.SetLoggerName("SS.Action_SetAnimationTime");
            }
        }
    }
}
