/*
 * Colours the health bar's fill and lagging bar by actor kind before running the base Init.
 * Explosives get one pair of colours, and units get the human or machine pair. Any other actor
 * keeps the bar's current colours.
 */
using Zenmetor.Actor;
using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
	public class EnemyHealthInfo : UnitHealthInfo
	{
		public Color HumanColor;
		public Color MachineColor;
		public Color ExplosiveColor;

		public Color HumanLaggingColor;
		public Color MachineLaggingColor;
		public Color ExplosiveLaggingColor;

		public override void Init(DestructibleActor actor)
		{
			// The explosive check comes first, so it decides the colours before the Unit check is
			// tried.
			if (actor is ExplosiveActor)
			{
				InitAsExplosive();
			}
			else if (actor is Unit)
			{
				InitAsUnit(actor as Unit);
			}

			base.Init(actor);
		}

		private void InitAsExplosive()
		{
			Bar.slider.foregroundWidget.color = ExplosiveColor;
			Bar.laggingBar.color = ExplosiveLaggingColor;
		}

		private void InitAsUnit(Unit unit)
		{
			Bar.slider.foregroundWidget.color = unit.IsHuman ? HumanColor : MachineColor;
			Bar.laggingBar.color = unit.IsHuman ? HumanLaggingColor : MachineLaggingColor;
		}
	}
}
