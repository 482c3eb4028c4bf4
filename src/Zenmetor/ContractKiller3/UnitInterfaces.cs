/*
 * Unit contracts: an aim point for targeting, boolean unit traits, and setting up from a
 * DefensiveUnitRef config and returning it.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public interface ITargetable
	{
		Vector3 aimPoint { get; }
	}

	public interface IUnit
	{
		bool IsHuman { get; }
		bool IsBoss { get; }
		bool IsCountedForFrontlinePopulation { get; }
		bool IsAcceptingStickyGrenade { get; }
	}

	public interface IUnitFromConfig
	{
		void InitByRef(DefensiveUnitRef unitRef);
		DefensiveUnitRef GetConfigRef();
	}
}
