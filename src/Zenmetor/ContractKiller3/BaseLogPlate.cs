/*
 * Holds the labels and win/lose groups shared by attack and defense log plates. Subclasses call
 * InitCommon once after instantiating the prefab to fill them, and the page layout reads GetHeight
 * to stack the plates.
 */
using zenmetor.Telbeto;

namespace Zenmetor.ContractKiller3
{
	public abstract class BaseLogPlate : UnityEngine.MonoBehaviour
	{
		public LabelLocalization Name;
		public LabelLocalization TimeSince;
		public UnityEngine.GameObject WinGroup;
		public UnityEngine.GameObject LoseGroup;
		public LabelLocalization VP;
		public LabelLocalization TC;

		public virtual float GetHeight()
		{
			return 80;
		}
		
		int FloorToInt(double value)
		{			
			return System.Convert.ToInt32(System.Math.Floor(value));
		}

		protected void InitCommon(string name, System.DateTime createDate, bool hasWon, int vp, int tc, UIScrollView scrollView)
		{
			Name.nonLocalizedText = name;

			// Picks the first unit whose total exceeds one and floors it. For example, 30 hours
			// gives TotalDays 1.25, so it shows 1 day ago, while exactly 24 hours is not over one
			// day and shows 24 hours. A gap under a second, or a date ahead of server time, leaves
			// the text empty.
			var timeSince = (Env.serverTime.UtcNow - createDate);
			if (timeSince.TotalDays > 1)
			{
				TimeSince.nonLocalizedText = Zenmetor.Localization.Strings.GetStringFormat("LID_DAYS_AGO", FloorToInt(timeSince.TotalDays));
			} 
			else if (timeSince.TotalHours > 1) 
			{
				TimeSince.nonLocalizedText = Zenmetor.Localization.Strings.GetStringFormat("LID_HOURS_AGO", FloorToInt(timeSince.TotalHours));
			} 
			else if (timeSince.TotalMinutes > 1)
			{
				TimeSince.nonLocalizedText = Zenmetor.Localization.Strings.GetStringFormat("LID_MIN_AGO", FloorToInt(timeSince.TotalMinutes));
			} 
			else if (timeSince.TotalSeconds > 1) 
			{
				TimeSince.nonLocalizedText = Zenmetor.Localization.Strings.GetStringFormat("LID_SEC_AGO", FloorToInt(timeSince.TotalSeconds));
			} 
			else
			{
				TimeSince.nonLocalizedText = string.Empty;
			}

			WinGroup.SetActive(hasWon);
			LoseGroup.SetActive(!hasWon);

			// Positive values get a plus and negatives a spaced minus: 5 shows +5, -3 shows - 3
			// and 0 shows 0. The currency format also groups thousands, as +12,345.
			VP.nonLocalizedText = vp.ToString("+#;- #;0");
			TC.nonLocalizedText = tc.ToString("+##,###;- ##,###;0");

			// The plate must carry a UIDragScrollView so that dragging it scrolls the list.
			GetComponent<UIDragScrollView>().scrollView = scrollView;
		}
	}
}
