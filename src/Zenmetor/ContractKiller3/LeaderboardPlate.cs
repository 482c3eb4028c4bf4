/*
 * Fills one leaderboard row from a ranked entry and links the row to the scroll view for dragging.
 */
using Zenmetor.Localization;
using zenmetor.Telbeto;

namespace Zenmetor.ContractKiller3
{
	public class LeaderboardPlate : UnityEngine.MonoBehaviour
	{
		public UISprite Border;
		public UISprite Line1;
		public UISprite Line2;
		public LabelLocalization Position;
		public LabelLocalization Name;
		public LabelLocalization Score;
		public UnityEngine.Color PlayerColor;

		public void Init(RankedLeaderboardEntry entry, UIScrollView scrollView, bool isPlayer, bool isQualified)
		{
			// Entries that are not qualified show the not-available text instead of a rank.
			Position.nonLocalizedText = isQualified ? entry.entryValueRank.ToString() : Strings.GetString("LID_N_A");
			Name.nonLocalizedText = entry.extraInfo;
			Score.nonLocalizedText = entry.value.ToString();
			
			// The player's own row is tinted with PlayerColor, while other rows keep the prefab
			// colors. Line1 and Line2 are optional.
			if (isPlayer)
			{
				Border.color = PlayerColor;
				if (Line1 != null)
				{
					Line1.color = PlayerColor;
				}
				if (Line2 != null)
				{
					Line2.color = PlayerColor;
				}
				Position.GetComponent<UILabel>().color = PlayerColor;
				Name.GetComponent<UILabel>().color = PlayerColor;
				Score.GetComponent<UILabel>().color = PlayerColor;
			}

			// The drag component is optional here, unlike on the log plates.
			UIDragScrollView scroll = GetComponent<UIDragScrollView>();
			if (scroll != null)
			{
				scroll.scrollView = scrollView;
			}
		}
	}
}
