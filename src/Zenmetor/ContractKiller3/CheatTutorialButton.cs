/*
 * Sets the play state's tutorial step to the configured Step, then flushes queued operations with
 * a callback that restarts Env.
 */
using Zenmetor.ContractKiller3.Game;
using Zenmetor.ContractKiller3.Game.Server;
using UnityEngine;
using Attr = Zenmetor.ContractKiller3.Game.Server.TutorialData.Step;

namespace Zenmetor.ContractKiller3
{
    public class CheatTutorialButton : MonoBehaviour
    {
        public Attr Step;

        private void OnClick()
        {
            Env.play.SetTutorialStep(Step);
            Env.netflow.FlushOperationsQueue(() => Env.Restart());
        }
    }
}
