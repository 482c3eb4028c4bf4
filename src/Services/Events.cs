/*
 * Turns unread PVP event result mail into calls on Env.play, and decides when to announce a new
 * VIP or PVP event with a dialog. The service listens for MessageMailReceived from StartUp until
 * ShutDown. OnMailReceived skips the whole batch while gameplay is running; otherwise it handles
 * finished-event mail first and lost-duel mail second. Each kind of mail is handled once per
 * leaderboard or event name, and any further unread copies are only marked read. The popup methods
 * check the current screen and a PlayerPrefs key per event kind, so an announcement depends on the
 * stored event id.
 */
using System;
using System.Linq;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using zenmetor.Telbeto;
using Zenmetor.JSON;
using System.Collections.Generic;
using UnityEngine;
using Model = Zenmetor.ContractKiller3.Model;

namespace Services
{
    public class Events : Service, Message.ISubscriber, MessageMailReceived.ISubscriber
    {
        public Events()
        {
        }

        public override void StartUp()
        {
            base.StartUp();
            GameMessenger.Get<MessageMailReceived>().Subscribe(this);
        }

        public override void ShutDown()
        {
            base.ShutDown();
            GameMessenger.Get<MessageMailReceived>().Unsubscribe(this);
        }

        public void OnMailReceived(IEnumerable<MailMessage> messages)
        {
            // A batch delivered during gameplay is ignored by this handler, so nothing here marks
            // it read.
            if (Env.flags.Has(EnvFlags.GameplayRunning))
                return;

            // Copying into a List enumerates the batch once and allows FindAll on it.
            List<MailMessage> mail = new List<MailMessage>(messages);
            ProcessEventFinishedMessages(mail);
            ProcessEventLostDuelMessages(mail);
        }

        void ProcessEventFinishedMessages(List<MailMessage> eventMessages)
        {
            List<MailMessage> eventFinishedMessages = eventMessages.FindAll(m => m.isRead == false && m.subject == "PVPEventFinished");
            // Oldest first, so the earliest unread message for a leaderboard is the one passed to
            // PVPEventFinished and later ones are only marked read.
            eventFinishedMessages.Sort((x, y) => { return x.createDate > y.createDate ? 1 : -1; });

            // This list is shared by both loops, so a bracket message whose leaderboard already
            // appeared among regular finished messages is only marked read.
            List<string> processedLeaderboards = new List<string>();

            for (int i = 0; i < eventFinishedMessages.Count; ++i)
            {
                PVPEventFinishedBody body = JSONCodec.Decode<PVPEventFinishedBody>(eventFinishedMessages[i].body);

                if (!processedLeaderboards.Contains(body.leaderboard))
                {
                    Env.play.PVPEventFinished(body, eventFinishedMessages[i].id);
                    processedLeaderboards.Add(body.leaderboard);
                }
                else
                {
                    // The callback is empty because nothing here waits for the read flag to be
                    // stored.
                    Env.mail.MarkAsReadTelbeTo(eventFinishedMessages[i].id, () => { });
                }
            }

            List<MailMessage> bracketEventFinishedMessages = eventMessages.FindAll(m => m.isRead == false && m.subject == "PVPBracketEventFinished");
            bracketEventFinishedMessages.Sort((x, y) => { return x.createDate > y.createDate ? 1 : -1; });

            for (int i = 0; i < bracketEventFinishedMessages.Count; ++i)
            {
                PVPBracketEventFinishedBody body = JSONCodec.Decode<PVPBracketEventFinishedBody>(bracketEventFinishedMessages[i].body);

                if (!processedLeaderboards.Contains(body.leaderboard))
                {
                    Env.play.PVPBracketEventFinished(body, bracketEventFinishedMessages[i].id);
                    processedLeaderboards.Add(body.leaderboard);
                }
                else
                {
                    Env.mail.MarkAsReadTelbeTo(bracketEventFinishedMessages[i].id, () => { });
                }
            }
        }

        void ProcessEventLostDuelMessages(List<MailMessage> eventMessages)
        {
            // This subject is matched literally. These messages are not sorted, so the first
            // unread one per eventName in delivery order wins. Duplicates are keyed by eventName,
            // not by leaderboard.
            List<MailMessage> eventLostDuelMessages = eventMessages.FindAll(m => m.isRead == false && m.subject == "PVPEventLostDuelBody");
            List<string> processedLeaderboards = new List<string>();

            for (int i = 0; i < eventLostDuelMessages.Count; ++i)
            {
                PVPEventLostDuelBody body = JSONCodec.Decode<PVPEventLostDuelBody>(eventLostDuelMessages[i].body);

                if (!processedLeaderboards.Contains(body.eventName))
                {
                    Env.play.PVPEventLostDuel(body, eventLostDuelMessages[i].id);
                    processedLeaderboards.Add(body.eventName);
                }
                else
                {
                    Env.mail.MarkAsReadTelbeTo(eventLostDuelMessages[i].id, () => { });
                }
            }
        }

        public void TryShowNewVIPEventPopup()
        {
            // Without a screen manager there is nowhere to show a dialog, and no PlayerPrefs key
            // is touched.
            if (!ScreensManager.Exists())
                return;

            if ((ScreensManager.Instance.GetCurrentScreen() is PVECampaignScreen) && (ScreensManager.Instance.GetCurrentScreen() as PVECampaignScreen).IsReorganizing)
                return;

            // vipEvent is checked before TryUpdatePlayerPrefs, so the stored key is left alone
            // when no VIP event is current.
            Model.VIPEventRef vipEvent = Env.play.rules.RefreshAndGetCurrentVIPEvent();

            if (vipEvent != null &&
                Utils.TryUpdatePlayerPrefs("last_vip_event_announced", vipEvent.id))
            {
                GameObject campaignButton = GameObject.Find("7. ButtonCampaign");
                GameObject tutorialArrow = GameObject.Find("TutorialArrow(Clone)");

                // The dialog opens when the campaign button exists and is unlocked, or when
                // neither that button nor a tutorial arrow is in the scene. A locked button
                // therefore suppresses it after the prefs call has already run.
                if ((campaignButton != null && campaignButton.gameObject.GetComponent<LockableButton>().IsLocked() == false) ||
                    (campaignButton == null && GameObject.Find("TutorialArrow(Clone)") == null))
                {
                    VIPEventStartedDialog.Create(vipEvent);
                }
            }
        }

        public void TryShowNewPVPEventPopup()
        {

            if (ScreensManager.Exists() == false)
                return;

            if ((ScreensManager.Instance.GetCurrentScreen() is PVECampaignScreen) && (ScreensManager.Instance.GetCurrentScreen() as PVECampaignScreen).IsReorganizing)
                return;

            // PVP announcements wait until the drone tutorial is done.
            if (!Env.play.rules.gameState.DroneTutorialCompleted)
                return;

            Model.PVPEventRef currentPVPEvent = Env.leaderboards.GetCurrentEventRef(Model.PVPEventRef.EventType.PVPEvent);

            // With no current event, the player's CurrentEventName is passed to the prefs call
            // instead of an event id, but a dialog is only created when an event ref exists.
            if (Utils.TryUpdatePlayerPrefs("last_pvp_event_1_announced", currentPVPEvent != null ? currentPVPEvent.id : Env.play.rules.gameState.PlayerData.CurrentEventName))
            {
                if (currentPVPEvent != null)
                {
                    PVPEventRulesDialog.Create(currentPVPEvent);
                }
            }

            Model.PVPEventRef currentPVPBracketEvent = Env.leaderboards.GetCurrentEventRef(Model.PVPEventRef.EventType.PVPBracketEvent);

            // This uses a separate key from the regular event, so one call can open two rules
            // dialogs.
            if (Utils.TryUpdatePlayerPrefs("last_pvp_event_2_announced", currentPVPBracketEvent != null ? currentPVPBracketEvent.id : Env.play.rules.gameState.PlayerData.CurrentBracketEventName))
            {
                if (currentPVPBracketEvent != null)
                {
                    PVPEventRulesDialog.Create(currentPVPBracketEvent);
                }
            }
        }
    }
}
