/*
 * Latches to true once any unit's alert state activates after Init, and stays true until the next
 * Init resets it. Init subscribes to the alert message and Release unsubscribes, so the flag only
 * changes between those two calls.
 */
using System;
using Zenmetor.ContractKiller3;

namespace SS
{
    public class Condition_AlertStateActive : Condition, Zenmetor.ContractKiller3.Message.ISubscriber, Zenmetor.ContractKiller3.MessageUnitAlertStateActivated.ISubscriber
    {
        private bool _alertStateActive;

        public override void Init()
        {
            base.Init();
            GameMessenger.Get<MessageUnitAlertStateActivated>().Subscribe(this);
            _alertStateActive = false;
        }

        public override void Release()
        {
            GameMessenger.Get<MessageUnitAlertStateActivated>().Unsubscribe(this);
            base.Release();
        }

        public void OnUnitAlertStateActivated(Zenmetor.ContractKiller3.Unit unit)
        {
            _alertStateActive = true;
        }

        public override bool Succeeded()
        {
            return _alertStateActive;
        }
    }
}
