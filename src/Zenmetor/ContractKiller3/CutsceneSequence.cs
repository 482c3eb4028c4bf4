/*
 * Runs a list of game actions as one cutscene, owning a fade controller and a cutscene camera
 * controller added to the given object. A final action appended to the list reports a normal
 * finish and then destroys those components, while Terminate stops the sequence early and reports
 * termination.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.ContractKiller3;

namespace Zenmetor.ContractKiller3
{
    public class CutsceneSequence
    {
        /// <summary>
        /// Cleared after its first call, so each StartSequence reports at most once: false from the
        /// appended finish action, true from Terminate.
        /// </summary>
        private Action<bool> _onFinish;

        private GameAction cutsceneSequence;

        public FadeToBlackController fadeToBlack { get; private set; }

        public CutsceneCameraController cameraController { get; private set; }

        public CutsceneSequence(GameObject mainObject)
        {
            fadeToBlack = mainObject.AddComponent<FadeToBlackController>();
            cameraController = mainObject.AddComponent<CutsceneCameraController>();

            fadeToBlack.Init();
            cameraController.Init();
        }

        public void StartSequence(GameAction[] commands, Action<bool> onFinish)
        {
            _onFinish = onFinish;

			List<GameAction> actions = new List<GameAction>(commands);

            ActionCall finish = new ActionCall(() =>
				{
					if (_onFinish != null)
					{
						_onFinish(false);
						_onFinish = null;
					}

					DestroyCutscene();
				}
			);

            // Appended last so it runs only after every supplied command.
            actions.Add(finish);

            cutsceneSequence = new ActionSequence(actions);
            cutsceneSequence.Start();
        }     

        public void Terminate()
        {
            if (cutsceneSequence != null)
            {
                cutsceneSequence.Terminate();
            }
            
			if (_onFinish != null)
			{
				_onFinish(true);
				_onFinish = null;
			}
        }

        /// <summary>
        /// Leaves fadeToBlack and cameraController null, so this instance cannot run another
        /// cutscene that uses them, and a later Terminate skips the sequence.
        /// </summary>
        private void DestroyCutscene()
        {
            if (cutsceneSequence != null)
            {
                cutsceneSequence.Terminate();
                cutsceneSequence = null;
            }

            if (fadeToBlack != null)
            {
                UnityEngine.Object.Destroy(fadeToBlack);
                fadeToBlack = null;
            }

            if (cameraController != null)
            {
                UnityEngine.Object.Destroy(cameraController);
                cameraController = null;
            }
        }
    }
}
