/*
 * Records a completed mission by its id; the repeatable variant also stores the completion time
 * passed to its constructor.
 */
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
	[Serializable]
	public class CompletedMissionData
	{
		public string Id;

		public CompletedMissionData(string id)
		{
			Id = id;
		}
	}

	[Serializable]
	public class CompletedRepeatableMissionData : CompletedMissionData
	{
		public DateTime CompletionTime;
		
		public CompletedRepeatableMissionData(string id, DateTime completionTime)
			: base(id)
		{
			CompletionTime = completionTime;
		}
	}
}
