/*
 * Sender that never authenticates: Authenticate calls only onFail, IsAuthenticated is always
 * false, and reporting, reset and showing do nothing.
 */
using UnityEngine;
using System;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class AchievementsSender_Editor : IAchievementsSender
	{
		public AchievementsSender_Editor()
		{
		}
		
		public void Authenticate(Action onSuccess, Action onFail)
		{
			if(onFail!=null)
			{
				onFail();
			}
		}
		
		public bool IsAuthenticated
		{
			get
			{
				return false;
			}
		}
		
		public void ReportProgress(AchievementRef achievementRef, float percentage)
		{
		}
		
		public void Reset()
		{
		}

		public void Show()
		{
		}
	}
}
