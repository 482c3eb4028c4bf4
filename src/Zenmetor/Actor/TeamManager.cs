/*
 * Lazily created singleton that maps teams to physics layers. GetOppositeTeam swaps Player and
 * Enemy and gives Unknown for any other team.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.Actor
{
	public class TeamManager
	{
		private static TeamManager _instance;

		private readonly Dictionary<Team, string> _teamLayers = new Dictionary<Team, string>
		{
			{ Team.Player, "Ally" },
			{ Team.Enemy, "Enemy" },
		};

		public static TeamManager Instance
		{
			get { return _instance ?? (_instance = new TeamManager()); }
		}

		public static Team GetOppositeTeam(Team team)
		{
			switch (team)
			{
				case Team.Player: return Team.Enemy;
				case Team.Enemy: return Team.Player;
				default: return Team.Unknown;
			}
		}

		public LayerMask GetTeamMask(Team team)
		{
			string layerName;
			if (!_teamLayers.TryGetValue(team, out layerName))
			{
				return 0;
			}
			int layer = LayerMask.NameToLayer(layerName);
			// A team with no layer name, or a name the project lacks, gets an empty mask. For
			// example, layer 9 gives 1 << 9 = 512.
			return layer < 0 ? 0 : 1 << layer;
		}
	}
}
