/*
 * Loading screen hint entry with a text id, a weight, and mission type, distance type and
 * objective values.
 */
using System;

namespace Zenmetor.ContractKiller3.Model
{
	public class LoadingHintRef : EntityRef
	{
		public enum MissionType
		{
			Any,
			PVE,
			PVP
		}

		public enum MissionDistanceType
		{
			Any,
			Assault,
			Sniper
		}

		public string lid_hint;

		public float weight;

		public MissionType mission_type;

		public MissionDistanceType mission_distance_type;

		public string mission_objective;

		public ObjectiveType? mission_objective_parsed
		{
			get;
			private set;
		}

		/// <summary>
		/// mission_objective must be an exact ObjectiveType name or Enum.Parse throws; null or
		/// empty leaves mission_objective_parsed null.
		/// </summary>
		public override void CacheReference(IReference reference)
		{
			base.CacheReference(reference);
			mission_objective_parsed = ((!string.IsNullOrEmpty(mission_objective)) ? new ObjectiveType?((ObjectiveType)Enum.Parse(typeof(ObjectiveType), mission_objective)) : null);
		}
	}
}
