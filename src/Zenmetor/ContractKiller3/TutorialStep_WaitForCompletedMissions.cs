/*
 * Counts completed missions in PlayerPrefs and completes once the count reaches the subclass's
 * target and a screen then opens. OnGame adds one to the count when a result dialog closes after a
 * completed mission. Each screen-opened event rechecks the count.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public abstract class TutorialStep_WaitForCompletedMissions : TutorialStep_BaseScreen<PVECampaignScreen>, MessageGame.ISubscriber
	{
		private readonly string _keyName;
		private readonly int _missionsToCompleteCount;

		private bool _requiredMissionsCountCompleted;
		private bool _requiredMissionsCountCompletedAndGameOnCampaignScreen;

		public TutorialStep_WaitForCompletedMissions(TutorialData.Step step)
			: base(step)
		{
			// The step's name is the PlayerPrefs key, so the count survives restarts, and steps
			// with different names keep separate counts.
			_keyName = step.ToString();
			// This virtual call runs before the subclass constructor body, so overrides must not
			// rely on subclass instance fields.
			_missionsToCompleteCount = GetMissionsToCompleteCount();
		}

        protected abstract int GetMissionsToCompleteCount();

		protected override void OnStart()
		{
			base.OnStart();

			_requiredMissionsCountCompleted = false;
			_requiredMissionsCountCompletedAndGameOnCampaignScreen = false;

			BaseScreen.OnScreenOpened += OnCampaignScreenStarted;
			GameMessenger.Get<MessageGame>().Subscribe(this);

			// Meeting the target here alone does not complete the step; completion waits for the
			// next screen-opened event.
			CheckForCompletedMissions();
		}

		protected override void OnFinish()
		{
			BaseScreen.OnScreenOpened -= OnCampaignScreenStarted;
			GameMessenger.Get<MessageGame>().Unsubscribe(this);

			base.OnFinish();
		}

		protected override bool IsComplete()
		{
			return _requiredMissionsCountCompletedAndGameOnCampaignScreen;
		}

		private void OnCampaignScreenStarted(BaseScreen screen)
		{
			CheckForCompletedMissions();

			if (_requiredMissionsCountCompleted)
			{
				_requiredMissionsCountCompletedAndGameOnCampaignScreen = true;
			}
		}

		public void OnGame(MessageGame.Type messageType)
		{
			if (messageType == MessageGame.Type.ResultDialogClosed)
			{
				OnLevelFinished();
			}
		}

		void OnLevelFinished()
		{
		    if (Env.staticData.LastMissionCompleted)
		    {
		        OnMissionCompleted();
		    }
		}

		void OnMissionCompleted()
		{
			CompletedMissionsCount += 1;
		}

		private int CompletedMissionsCount
		{
			get { return PlayerPrefs.GetInt(_keyName, 0); }
			set	{ PlayerPrefs.SetInt(_keyName, value); }
		}

		private void CheckForCompletedMissions()
		{
			// With a target of 3 and 2 stored, one more completed mission stores 3, and 3 >= 3
			// holds.
			_requiredMissionsCountCompleted = CompletedMissionsCount >= _missionsToCompleteCount;
		}
	}
}
