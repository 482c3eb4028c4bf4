using System;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Hides a boot loading screen first, since Show ignores a second screen, then shows the
	/// tutorial or gameplay screen as TutorialProps requires.
	/// </summary>
	public class LoadingScreenStrategyGame : ILoadingScreenStrategy
	{
		public void Show (Action onStartLoading)
		{
			if (LoadingScreen.bootLoading)
			{
				LoadingScreen.HideImmediately();
			}

			if (TutorialProps.ShouldShowSpecialLoadingScreen)
			{
				LoadingScreen.ShowTutorial(onStartLoading);
			}
			else
			{
				LoadingScreen.ShowGameplayLoading(onStartLoading);
			}
		}
	}
}
