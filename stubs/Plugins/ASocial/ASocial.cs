// Stand-in for the ASocial Android social plug-in (game services sign-in, cloud save, achievements, leaderboards): nobody is signed in, nothing is sent.
using System.Collections;

public class ASocial_Wrapper
{
	private static ASocial_Wrapper _instance = new ASocial_Wrapper();

	public readonly GameServices AndroidGameServices = new GameServices();

	public static ASocial_Wrapper Instance
	{
		get { return _instance; }
	}

	public class GameServices
	{
		public string mTelbeToID;

		public void InitASocialButtons()
		{
		}

		public void DestroyASocialButtons()
		{
		}

		public void CheckASocialButtonStates()
		{
		}

		public void CloudSave(string telbeToId)
		{
		}

		public IEnumerator DelayedAmazonCloudSave(float delay)
		{
			yield break;
		}

		public void UpdateAchievementProgress(string achievementId, float percentage)
		{
		}

		public void UpdateLeaderboardProgress(string leaderboardId, long score)
		{
		}
	}
}

public static class ASocial
{
	public static class CrossStoreHelper
	{
		public enum ePaymentStatusCode
		{
			BILLING_RESPONSE_RESULT_ITEM_UNAVAILABLE = 4,
		}
	}
}
