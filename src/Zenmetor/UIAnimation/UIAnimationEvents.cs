/*
 * Fires registered callbacks once the progress factor reaches each callback's moment, each at most
 * once per play.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenmetor.UIAnimation
{
	public class UIAnimationEvents : UIAnimation
	{
		private class EventData
		{
			public Action action;
			public float moment;

			public void Fire()
			{
				if(action != null)
				{
					action();
				}
			}
		}

		
		private List<EventData> _events = new List<EventData>();
		private List<EventData> _eventQueue;

		public UIAnimationEvents AddEvent(float moment, System.Action action)
		{
			_events.Add(new EventData
			{
				action = action,
				moment = moment,
			});

			return this;
		}

		public UIAnimationEvents ClearEvents()
		{
			_events.Clear();
			return this;
		}

		protected override void OnPlay()
		{
			// OrderBy is stable, so equal moments fire in the order they were added; the queue is
			// a copy, leaving _events intact for the next play.
			_eventQueue = _events.OrderBy(e => e.moment).ToList();
		}

		protected override void OnUpdate(float factor)
		{
			while(_eventQueue.Count > 0)
			{
				// Only the head is checked because the queue is sorted; every reached event fires
				// in one update even if several were passed.
				var first = _eventQueue.First();
				if(factor >= first.moment)
				{
					first.Fire();
					_eventQueue.RemoveAt(0);
				}
				else
				{
					break;
				}
			}
		}
	}
}
