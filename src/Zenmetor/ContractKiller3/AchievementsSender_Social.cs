/*
 * Reports achievements through Unity's Social API, using Game Center calls for the completion
 * banner and for reset. Authenticate keeps both callbacks until OnAuthenticated runs, which calls
 * the one matching the result and then clears both. A second Authenticate before the first
 * completes replaces the pending callbacks. Progress is sent only while the local user is
 * authenticated, and send results are only logged.
 */
using UnityEngine;
using System;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class AchievementsSender_Social : IAchievementsSender
	{
		#region Logger
		private class Logger : LoggerSingleton<Logger>
		{
			public Logger()
			{
				SetLoggerName("Achievements.AchievementsSender_Social");
			}
		}
		#endregion
		
		private Action _onAuthenticationSuccess;
		private Action _onAuthenticationFail;
		
		public AchievementsSender_Social()
		{
		}
		
		public void Authenticate(Action onSuccess, Action onFail)
		{
			_onAuthenticationSuccess = onSuccess;
			_onAuthenticationFail = onFail;
			// Turns on Game Center's own completion banner before the sign-in request is made.
			UnityEngine.SocialPlatforms.GameCenter.GameCenterPlatform.ShowDefaultAchievementCompletionBanner(true);
			Social.localUser.Authenticate(OnAuthenticated);
		}
		
		public bool IsAuthenticated
		{
			get
			{
				return Social.localUser.authenticated;
			}
		}
		
		public void ReportProgress(AchievementRef achievementRef, float percentage)
		{
			if(Social.localUser.authenticated)
			{
				Social.ReportProgress( achievementRef.lid, percentage, OnAchievementProgressSent );
			}
			else
			{
				Logger.Error( "{0} -> skipped - not authenticated", achievementRef.lid );
			}
		}

		public void Reset()
		{
			// Passing null means no completion callback, so the result of the reset is not
			// observed here.
			UnityEngine.SocialPlatforms.GameCenter.GameCenterPlatform.ResetAllAchievements(null);
		}

		public void Show()
		{
			Social.ShowAchievementsUI();
		}

		#region Callbacks
		
		private void OnAchievementProgressSent(bool succeeded)
		{
			if(succeeded)
			{
				Logger.Info( "Achievement progress sent, succeeded = {0}", succeeded );
			}
			else
			{
				Logger.Error( "Achievement progress sent, succeeded = {0}", succeeded );
			}
		}
		
		private void OnAuthenticated(bool succeeded)
		{
			if(succeeded)
			{
				Logger.Info( "Authenticated, succeeded = {0}", succeeded );
				if(_onAuthenticationSuccess!=null)
				{
					_onAuthenticationSuccess();
				}
			}
			else
			{
				Logger.Error( "Authenticated, succeeded = {0}", succeeded );
				if(_onAuthenticationFail!=null)
				{
					_onAuthenticationFail();
				}
			}
			// Clearing after each result means each stored callback runs at most once per
			// Authenticate call.
			_onAuthenticationSuccess = null;
			_onAuthenticationFail = null;
		}

		#endregion
	}
}
