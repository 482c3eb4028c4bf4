/*
 * Play state model holding only the player's nickname.
 */
using Zenmetor.ContractKiller3.Game;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.JSON;
using UnityEngine;
using Random = System.Random;
	
namespace Zenmetor.ContractKiller3
{
	public class PlayState
	{
		public string nickname;
	}
}
