/*
 * Shows energy as a row of slot objects, kept in sync through energy-change messages.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
	public class UIEnergyBar : MonoBehaviour, MessageEnergyChanged.ISubscriber
	{
		public GameObject[] Slots;
		
		public void OnEnergyChanged(int amount)
		{
			// With 5 slots and amount 3, the first three are active; 0 or a negative amount hides
			// them all.
			for(var i = 0; i < Slots.Length; i++)
				Slots[i].SetActive(i < amount);			
		}
		
		private void Start()
		{
			GameMessenger.Get <MessageEnergyChanged> ().Subscribe(this);
			OnEnergyChanged(Env.play.rules.GetEnergy());
		}
		
		private void OnDestroy()
		{			
			GameMessenger.UnsubscribeFromAll(this);
		}
	}

}
