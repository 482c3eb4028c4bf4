/*
 * Shows a countdown on the PVP event button for the more important current event: the regular PVP
 * event if one exists, otherwise the bracket event. It refreshes on every OnNewSecond tick from
 * leaderboards and once on enable. Each refresh also asks the events system to try showing the
 * new-event popup.
 */
using System;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class PVPEventButtonInfo : MonoBehaviour
	{
		public GameObject EventState;
		public LabelLocalization TimerLabel;
		
		void Start()
		{
			Env.leaderboards.OnNewSecond += UpdateView;
		}

		void OnDestroy()
		{
			Env.leaderboards.OnNewSecond -= UpdateView;
		}

		void OnEnable()
		{
			PVPEventRef.EventType evtType = GetMoreImportantCurrentEventType();
			UpdateView(Env.leaderboards.GetCurrentEventRemainingTime(evtType), evtType);
		}

		void UpdateView(TimeSpan? timeRemaining, PVPEventRef.EventType evtType)
		{
			// Ticks for the event type that is not currently preferred are ignored.
			if (evtType != GetMoreImportantCurrentEventType())
				return;

			EventState.SetActive(timeRemaining != null);
			if (timeRemaining != null)
			{
				// Hours include whole days, so 1 day 2 h 3 m 4 s is shown as "26:03:04".
				TimerLabel.nonLocalizedText = string.Format("{0:D2}:{1:D2}:{2:D2}", timeRemaining.Value.Days * 24 + timeRemaining.Value.Hours, timeRemaining.Value.Minutes, timeRemaining.Value.Seconds);
			}

			Env.events.TryShowNewPVPEventPopup();
		}
		
		PVPEventRef.EventType GetMoreImportantCurrentEventType()
		{
			return Env.leaderboards.GetCurrentEventRef(PVPEventRef.EventType.PVPEvent) != null 
				? PVPEventRef.EventType.PVPEvent 
					: PVPEventRef.EventType.PVPBracketEvent;
		}
	}
}
