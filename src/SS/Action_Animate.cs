/*
 * Plays every legacy Animation component found under a base object when the action is performed.
 * Each call is logged through a nested logger named after the class.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SS
{
	public class Action_Animate : Action
	{
        public GameObject BaseObject;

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
                anim.Play();
                Logger.Info("Animation.Play() was sent to the \"{0}\"", anim.name);
            }
        }

        /// <summary>
        /// The list is gathered once in Init, so components added later are not played.
        /// GetComponentsInChildren includes BaseObject itself but skips inactive objects.
        /// </summary>
        private void CollectAnimations()
        {
            _animations = new List<Animation>(BaseObject.GetComponentsInChildren<Animation>());
        }
        
        public class Logger: LoggerSingleton<Logger>
        {
            public Logger()
            {
                Logger.SetLoggerName("SS.Action_Animate");
            }
        }
	}
}
