/*
 * Latches to true when any unit dies while subscribed, whatever weapon or hit caused it. Init
 * subscribes and clears the flag, Release unsubscribes, and the flag stays set until the next
 * Init.
 */
using System;
using Zenmetor.ContractKiller3;

namespace SS
{
    public class Condition_AnyUnitDied : Condition, Zenmetor.ContractKiller3.Message.ISubscriber, Zenmetor.ContractKiller3.MessageUnitDied.ISubscriber
    {
        private bool _unitDied;

        public override void Init()
        {
            base.Init();
            GameMessenger.Get<MessageUnitDied>().Subscribe(this);
            _unitDied = false;
        }

        public override void Release()
        {
            GameMessenger.Get<MessageUnitDied>().Unsubscribe(this);
            base.Release();
        }

        public void OnUnitDied(Unit unit, Zenmetor.Destructible.IWeapon weapon, Zenmetor.Destructible.Hitable hitable)
        {
            _unitDied = true;
        }

        public override bool Succeeded()
        {
            return _unitDied;
        }
    }
}
