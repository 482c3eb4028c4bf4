/*
 * Waits for a LevelFinished game message while forwarding other gameplay events to virtual hooks
 * that subclasses override. OnGame routes gameplay end, result dialog close, and level-up dialog
 * open and close to their hooks. Any unit death goes to OnUnitDied without its arguments. The HUD
 * message is hidden when gameplay finishes or the final sequence starts.
 */
using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3
{
    public class TutorialStep_WaitForLevelFinished : TutorialStep,
                                                     MessageFinalSequence.ISubscriber,
                                                     MessageGame.ISubscriber,
                                                     MessageUnitDied.ISubscriber
    {
		/// <summary>
		/// Set only by the LevelFinished message; other messages never end the step.
		/// </summary>
		bool _levelFinished;

		protected override void OnStart()
		{
			_levelFinished = false;

			GameMessenger.Get<MessageGame>().Subscribe(this);
			GameMessenger.Get<MessageFinalSequence>().Subscribe(this);
			GameMessenger.Get<MessageUnitDied>().Subscribe(this);
		}

		protected override void OnFinish()
		{
			GameMessenger.Get<MessageGame>().Unsubscribe(this);
			GameMessenger.Get<MessageFinalSequence>().Unsubscribe(this);
			GameMessenger.Get<MessageUnitDied>().Unsubscribe(this);
		}

		protected override bool IsComplete()
		{
			return _levelFinished;
		}

        public void OnFinalSequence(MessageFinalSequence.Type messageType)
        {
            if (messageType == MessageFinalSequence.Type.Started)
            {
                HideMessage();
            }
        }


        public void OnGame(MessageGame.Type messageType)
        {
            switch (messageType)
            {
                // Hides the message before the hook runs, so an override sees it already hidden.
                case MessageGame.Type.GameplayFinished:
                    HideMessage();
                    OnGameplayFinished();
                    break;

                case MessageGame.Type.ResultDialogClosed:
                    OnResultDialogClosed();
                    break;

                case MessageGame.Type.LevelUpDialogOpened:
                    OnLevelUpDialogOpened();
                    break;

                case MessageGame.Type.LevelUpDialogClosed:
                    OnLevelUpDialogClosed();
                    break;

                case MessageGame.Type.LevelFinished:
                    _levelFinished = true;
                    break;
            }
        }

        /// <summary>
        /// The unit, weapon and hit target are dropped; subclasses only learn that some unit died.
        /// </summary>
        public void OnUnitDied(Unit unit, IWeapon weapon, Hitable hitable)
        {
            OnUnitDied();
        }

        /// <summary>
        /// These hooks are empty, so overrides need not call the base.
        /// </summary>
        protected virtual void OnGameplayFinished()
		{
		}

		protected virtual void OnResultDialogClosed()
		{
		}

		protected virtual void OnLevelUpDialogOpened()
		{
		}

		protected virtual void OnLevelUpDialogClosed()
		{
		}

		protected virtual void OnUnitDied()
		{
		}

        private void HideMessage()
        {
            hud.Message.Hide();
        }
    }
}
