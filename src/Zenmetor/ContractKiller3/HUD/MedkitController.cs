/*
 * Uses a medkit when the UseMedkit input is pressed. On the first press, it caches the protagonist
 * and the play rules. A medkit is consumed only if the cooldown has run out, at least one is in
 * stock, and the player is below max HP. The heal is a percentage of max HP taken from the
 * MedkitRef loaded in Start. A health-changed message and a sound follow, and the cooldown
 * restarts.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3.HUD
{
    public class MedkitController : MonoBehaviour, 
        MessageInput.ISubscriber
    {
        #region Attributes
        #region PublicVariables

        public ConsumableAmountLabel MedkitsAmountLabel;

        #endregion

        #region PrivateVariables

        PlayerUnit _player;
        PlayRules _rules;
        MedkitRef _ref;
        /// <summary>
        /// Remaining cooldown in seconds. It starts at 0, so the first use is allowed.
        /// </summary>
        float _timer;

        #endregion
        #endregion

        #region IMessageHandler.ISubscriber
        #region MessageInput.ISubscriber

        public void OnInput(MessageInput.Type inputType, bool pressed)
        {
            if (pressed && inputType == MessageInput.Type.UseMedkit)
            {
                if (_player == null)
                {
                    _player = GameplayController.PlayerController.Protagonist;
                }
                if (_rules == null)
                {
                    _rules = Env.play.rules;

                }
                UseMedkit();
            }
        }

        #endregion
        #endregion

        #region Methods
        #region Private

        void UseMedkit()
        {
            int medkitsAmount = _rules.GetAmount(CountableItem.Type.medkit);

            if (_timer <= 0f && medkitsAmount > 0 && _player.destructible.hp < _player.destructible.maxHP)
            {
                _timer = _ref.cooldown;
                GameplayController.ConsumeItem(CountableItem.id(CountableItem.Type.medkit));
                // health is a percentage of max HP: a maxHP of 200 with a health of 30 heals 60.
                float healAmount = _player.destructible.maxHP * _ref.health / 100;
                _player.destructible.Heal(healAmount);
                GameMessenger.Get<MessageUnitHealthChanged>().Send(_player);
                GameplayController.PlayerController.PlaySound(PlayerSounds.Sound.UseMedkit);
            }
        }

        #endregion

        #region UnityMethods

        void UpdateAmount()
        {
            MedkitsAmountLabel.UpdateLabel(Env.play.rules.GetAmount(CountableItem.Type.medkit));
        }


        void Start()
        {
            _ref = Env.play.reference.Get<MedkitRef>(CountableItem.id(CountableItem.Type.medkit));

            GameMessenger.Get<MessageInput>().Subscribe(this);
            UpdateAmount();
        }

        void OnDestroy()
        {
            // Unsubscribe
            GameMessenger.Get<MessageInput>().Unsubscribe(this);
        }

        void Update()
        {
            // Only an exact 0 stops the countdown. After a use, the timer keeps falling below
            // zero, which still satisfies the _timer <= 0 check in UseMedkit.
            if (_timer == 0) return;

            _timer -= Time.deltaTime;
        }
        #endregion
        #endregion
    }
}
