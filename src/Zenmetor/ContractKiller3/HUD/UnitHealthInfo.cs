/*
 * Shows one actor's hit points as a fraction bar. It listens for MessageUnitHealthChanged from
 * Start until OnDestroy and refreshes only when the message names its own actor. Init binds the
 * actor, fills the bar, then resets it.
 */
using Zenmetor.Actor;
using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
    public class UnitHealthInfo : FractionBar, MessageUnitHealthChanged.ISubscriber
    {
        protected DestructibleActor _actor;

        //  Behaviour implementation
        //   ||                   ||
        //  \||/                 \||/
        //   \/                   \/
        private void Start()
        {
            GameMessenger.Get<MessageUnitHealthChanged>().Subscribe(this);
        }
        private void OnDestroy()
        {
            GameMessenger.Get<MessageUnitHealthChanged>().Unsubscribe(this);
        }

        //  Messages
        //   ||    ||
        //  \||/  \||/
        //   \/    \/
        public virtual void OnUnitHealthChanged(DestructibleActor actor)
        {
            // Reference comparison; messages about other actors are ignored.
            if (actor == _actor)
                UpdateValue();
        }

        public virtual void Init(DestructibleActor actor)
        {
            _actor = actor;
            UpdateValue();
            Bar.Reset();
        }

        public virtual void UpdateValue()
        {
            // Without a bound actor or destructible, the bar keeps its previous value.
            if (_actor == null)
                return;

            var destructible = _actor.destructible;
            if (destructible == null)
                return;

            SetValue(destructible.hp, destructible.maxHP);
        }
    }
}
