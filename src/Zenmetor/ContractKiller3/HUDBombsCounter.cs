/*
 * Label that shows planted and total bombs for a plant-bomb objective. When gameplay loads with
 * any other objective, the object turns itself off. Otherwise each bomb-planted message rewrites
 * the text from the objective. Awake also appends the format, filled with zeros, to the
 * LabelTextCacher's extra text.
 */
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	[RequireComponent(typeof(UILabel))]
	public class HUDBombsCounter : MonoBehaviour, MessageBombPlanted.ISubscriber, GameplayLoadedMessage.ISubscriber
    {
		private LabelLocalization _label;

	    private static string BOMBS_PLANTED_LID = "LID_BOMBS_PLANTED_COUNT";

		private void Awake()
		{
			// Besides the required UILabel, LabelLocalization and LabelTextCacher must also be on
			// this object.
			_label = GetComponent<LabelLocalization>();
			// Subscribing in Awake means messages arrive from the moment the object wakes, before
			// Start.
			GameMessenger.Get<MessageBombPlanted>().Subscribe(this);
			GameMessenger.Get<GameplayLoadedMessage>().Subscribe(this);
			GetComponent<LabelTextCacher>().AdditionalCacheText += Strings.GetStringFormat(BOMBS_PLANTED_LID, new object[] { 0, 0 });
		}

		private void OnDestroy()
		{
			GameMessenger.UnsubscribeFromAll(this);
		}

	    public void OnGameplayLoaded()
	    {
		    var objective = GameplayController.ObjectiveController.Objective as ObjectivePlantBomb;
		    if (objective == null)
		    {
				gameObject.SetActive(false);
				return;
		    }
		    SetLabelValues(objective.BombsPlanted, objective.BombsTotalCount);
	    }

	    public void OnBombPlanted()
		{
			var objective = GameplayController.ObjectiveController.Objective as ObjectivePlantBomb;
			// The cast result is used without a null check, so this expects the plant-bomb
			// objective to be active.
			SetLabelValues(objective.BombsPlanted, objective.BombsTotalCount);
		}

		private void SetLabelValues(int planted, int total)
		{
			_label.nonLocalizedText = Strings.GetStringFormat(BOMBS_PLANTED_LID, new object[] {planted, total});
		}
	}
}
