using System;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Always shows the gameplay loading screen, passing the start-loading callback through.
	/// </summary>
	public class LoadingScreenStrategySimple : ILoadingScreenStrategy
	{
		public void Show (Action onStartLoading)
		{
			LoadingScreen.ShowGameplayLoading(onStartLoading);
		}
	}		
}
