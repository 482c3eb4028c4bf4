/*
 * Builds and runs the objective for the current mission. On Awake it subscribes to final-sequence
 * messages, adds an objective component to this GameObject that matches the mission's objective
 * type, and initialises it with the mission reference. It also keeps the ordered list of final
 * sequences and shows the objective's start message on the HUD. When a final sequence finishes, it
 * sends a gameplay-finished message.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
    public class ObjectiveController : MonoBehaviour, MessageFinalSequence.ISubscriber
    {
        /// <summary>
        /// Only the first queued sequence is exposed. This is null when the list was never created
        /// or is empty.
        /// </summary>
        public FinalSequence FinalSequence
        {
            get
            {
                if (FinalSequences != null && FinalSequences.Count > 0)
                {
                    return FinalSequences[0];
                }
                else
                {
                   return null; 
                } 
            }
        }

        public List<FinalSequence> FinalSequences { get; private set;}
        public Objective Objective { get; private set;}

        /// <summary>
        /// Subscription comes first, so this controller is already listening when the objective
        /// component's own Awake and Init run.
        /// </summary>
        void Awake()
        {
            SubscribeToEvents();
            Objective = CreateObjective(PrototypeGame.Mission.Ref.objective);
            Objective.Init(PrototypeGame.Mission.Ref);
        }

        void OnDestroy()
        { 
            UnsubscribeFromEvents();
        }

        /// <summary>
        /// Some mission types share one component: KillBossThenMinions uses the kill-all objective
        /// and KillMinionsThenBoss uses the kill-boss objective. The component sits on this
        /// GameObject, so it is destroyed along with the controller.
        /// </summary>
        private Objective CreateObjective(Model.ObjectiveType type)
        {
            switch (type)
            {
                case Model.ObjectiveType.KillAll:
                case Model.ObjectiveType.KillBossThenMinions:
                    return gameObject.AddComponent<ObjectiveKillAll>();

                case Model.ObjectiveType.KillBoss:
                case Model.ObjectiveType.KillMinionsThenBoss:
                    return gameObject.AddComponent<ObjectiveKillBoss>();

                case Model.ObjectiveType.KillBossOnly:
                    return gameObject.AddComponent<ObjectiveKillBossOnly>();

                case Model.ObjectiveType.KillBossWithHeadshot:
                    return gameObject.AddComponent<ObjectiveKillBossWithHeadshot>();

                case Model.ObjectiveType.PlantBomb:
                    return gameObject.AddComponent<ObjectivePlantBomb>();

                case Model.ObjectiveType.DestroyObject:
                    return gameObject.AddComponent<ObjectiveDestroyObject>();
            }

            // An unlisted type trips the assertion but still yields a kill-all objective, so Awake
            // can go on to call Init.
            Assertion.Fail("Unknown type of objective type: " + type.ToString());
            return gameObject.AddComponent<ObjectiveKillAll>();
        }

        private void SubscribeToEvents()
        {
            GameMessenger.Get<MessageFinalSequence>().Subscribe(this);
        }

        private void UnsubscribeFromEvents()
        {
            GameMessenger.UnsubscribeFromAll(this);
        }

        /// <summary>
        /// Only the Finished stage matters here; other stages are ignored.
        /// </summary>
        public void OnFinalSequence(MessageFinalSequence.Type type)
        {
            if (type == MessageFinalSequence.Type.Finished)
            {
                GameMessenger.Get<MessageGame>().Send(MessageGame.Type.GameplayFinished);
            }
        }

        /// <summary>
        /// The old list is emptied before a new one is assigned, so any holder of the previous list
        /// sees it empty rather than with stale sequences.
        /// </summary>
        public void ResetFinalSequence()
        {
            if (FinalSequences != null)
            {
                FinalSequences.Clear();
            }

            FinalSequences = new List<FinalSequence>();
        }

        /// <summary>
        /// Creates the list on first use and ignores a sequence that is already queued, so adding
        /// one twice leaves a single entry. The order of first addition is kept, and the first
        /// entry is what FinalSequence returns.
        /// </summary>
        public void AddFinalSequence(FinalSequence sequence)
        {
              if (FinalSequences == null)
            {
                ResetFinalSequence();
            }
            if (FinalSequences != null && !FinalSequences.Contains(sequence))
            {
                FinalSequences.Add(sequence);
            }
        }

        /// <summary>
        /// No start message is shown in PVP missions or when the tutorial asks to skip it.
        /// </summary>
        public void ShowObjectiveTitleMessage()
        {
            if (PrototypeGame.Mission.IsPVP)
                return;

            if (TutorialProps.SkipMissionObjectiveAtStart)
                return;

            GUIMessage.Message message = new GUIMessage.Message();

            var missionRef = PrototypeGame.Mission.Ref;

            switch (missionRef.objective)
            {
                case Model.ObjectiveType.DestroyObject:
                    
                    // For DestroyObject the parameter is either a count such as "5" or a price
                    // target with a '$' prefix such as "$20000". The prefix is removed and the
                    // number fills the localized template; an empty parameter shows 0.
                    var objectiveParameter = missionRef.objective_parameter;
                    bool isPriceMode = !String.IsNullOrEmpty(objectiveParameter) && objectiveParameter[0] == '$';
                    if (isPriceMode)
                        objectiveParameter = objectiveParameter.Substring(1);
                    
                    message.message = String.Format(LocalizationHelper.ToLocalizedStringStartMessage(missionRef.objective), string.IsNullOrEmpty(objectiveParameter) ? 0 : int.Parse(objectiveParameter));
                    break;

                case Model.ObjectiveType.KillBoss:
                case Model.ObjectiveType.KillBossOnly:
                case Model.ObjectiveType.KillMinionsThenBoss:
                case Model.ObjectiveType.KillBossThenMinions:
                case Model.ObjectiveType.KillBossWithHeadshot:

                    // Boss objectives put the localized boss name into the template, and every
                    // other type uses the template text as is.
                    message.message = String.Format(LocalizationHelper.ToLocalizedStringStartMessage(missionRef.objective), Strings.GetString(missionRef.lid_boss_name));
                    break;

                default:

                    message.message = LocalizationHelper.ToLocalizedStringStartMessage(missionRef.objective);
                    break;
            }

            message.lifeTime = Model.RefUtils.GetFloat(Env.play.reference, "objective_start_message_lifetime");
            message.priority = 1;
            message.isActual = delegate { return true; };

            GameMessenger.Get<MessageShowHUDMessage>().Send(message);
        }

        /// <summary>
        /// Every success result, including the cheat win, counts as victory; any other result
        /// counts as a loss.
        /// </summary>
        public static bool IsVictory(ObjectiveResult result)
        {
            switch (result)
            {
                case ObjectiveResult.BossKilled:
                case ObjectiveResult.AllEnemiesKilled:
                case ObjectiveResult.LastNodeReached:
                case ObjectiveResult.AllBombsPlanted:
                case ObjectiveResult.AllObjectsDestroyed:
                case ObjectiveResult.ObjectsDestroyedWithTotalPrice:
                case ObjectiveResult.CheatWin:
                    return true;
            }

            return false;
        }
    }
}
