/*
 * Latches to true when a bomb is planted while the protagonist stands on the configured player
 * node. Init subscribes and clears the flag; Release unsubscribes.
 */
using System;
using Zenmetor.ContractKiller3;

namespace SS
{
	public class Condition_BombPlantedAtNode : Condition, Zenmetor.ContractKiller3.Message.ISubscriber, MessageBombPlanted.ISubscriber
	{
		public PlayerNode Node;

		private bool _bombPlanted;

		public override void Init()
		{
			base.Init();
			GameMessenger.Get <MessageBombPlanted>().Subscribe(this);
			_bombPlanted = false;
		}

		public override void Release()
		{
			GameMessenger.Get <MessageBombPlanted>().Unsubscribe(this);
			base.Release();
		}


        public void OnBombPlanted()
		{
            // A bomb planted on any other node leaves the flag unchanged.
            if (Node == GameplayController.PlayerController.Protagonist.travelingBehaviour.CurrentNode)
                _bombPlanted = true;
		}

		public override bool Succeeded()
		{
			return _bombPlanted;
		}
	}
}
