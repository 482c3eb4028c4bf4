using System;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Always shows the tutorial loading screen, passing the start-loading callback through.
	/// </summary>
	public class LoadingScreenStrategyTutorialAlways : ILoadingScreenStrategy
	{
		public void Show (Action onStartLoading)
		{
			LoadingScreen.ShowTutorial(onStartLoading);
		}
	}
}
