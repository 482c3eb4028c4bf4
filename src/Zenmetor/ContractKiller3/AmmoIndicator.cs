/*
 * Shows ammo as "current/max" and turns on the reload notification when ammo runs low; a max of
 * zero means unlimited ammo.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class AmmoIndicator : MonoBehaviour
	{
		public LabelLocalization Label;
		public GameObject ReloadNotification;
		
		public void UpdateValue(int use, int max)
		{
			if (max != 0) 
			{
				Label.nonLocalizedText = string.Format("{0}/{1}", use, max);
				// Low means under 10% of capacity or one round or fewer. For example, 2 of 30
				// gives about 0.067, so the notification shows.
				ReloadNotification.SetActive((float) use / max < 0.1f || use <= 1);
			} 
			else 
			{
				Label.nonLocalizedText = "\u221E";
				ReloadNotification.SetActive(false);
			}
		}
	}
}
