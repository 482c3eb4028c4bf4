/*
 * Tracks how much supply the equipped base has produced since the last collection and notifies
 * listeners when the amount changes. Outside active gameplay, Update asks the play rules for the
 * supply available at server time and sends MessageSupplyChanged when it differs. Checks happen
 * only once the timer passes the per-unit interval. UpdateBaseDescriptor reloads the capacities
 * and the interval. PauseServiceOnWaitingCollect and Collect stop and resume the checks around a
 * collection.
 */
namespace Services
{
    using Zenmetor.ContractKiller3;
    using UnityEngine;

    public class SupplyCollector : Service
    {
        public int collectedCount
        {
            get { return _suppliedCheckedCount; }
        }

        public float supplyPercent
        {
            // Fraction of the cap, e.g. 30 stored with a cap of 120 gives 0.25.
            get { return (float)_suppliedCheckedCount / (float)_baseDescriptor.supply_cap; }
        }

        public float supplyRestoreSpeed
        {
            get { return _baseDescriptor.tc_generation_per_hour; }
        }

        public int supplyCap
        {
            get { return _baseDescriptor.supply_cap; }
        }

        public int maxVaultForSupply
        {
            get { return _baseDescriptor.vault_cap; }
        }

        public bool full
        {
            get { return _suppliedCheckedCount >= _baseDescriptor.supply_cap; }
        }

        public bool canCollect
        {
            // Collecting needs at least one unit and a vault cap above the current ThirdCurrency
            // amount.
            get { return _suppliedCheckedCount > 0 && _baseDescriptor.vault_cap > Env.play.rules.gameState.Inventory.ThirdCurrency; }
        }

        private int _suppliedCheckedCount;
        private float _timeFromLastCheck;
        private float _timeBoard = 1.0f;

        private bool _waitCollect = false;

        private BaseDescriptor _baseDescriptor;

        public SupplyCollector()
        {
        }

        public override void StartUp()
        {
            base.StartUp();

            _suppliedCheckedCount = Env.play.rules.gameState.PlayerData.SupplyCount;

            UpdateBaseDescriptor();
        }

        public override void ShutDown()
        {
            base.ShutDown();
        }

        public override void Update()
        {
            // During active gameplay the service returns before base.Update and the timer does not
            // advance.
            if (GameplayController.isGameplayActive) 
                return;

            base.Update();

            if (!SkipUpdate())
            {
                UpdateSupply();
            }

            // The timer advances on every Update that gets this far, even when the check itself
            // was skipped.
            _timeFromLastCheck += Env.realTime.Delta;
        }

        public override void OnApplicationPause(bool pause)
        {
            base.OnApplicationPause(pause);

            if (!pause)
            {
                // MaxValue forces a check on the next Update that is not skipped.
                _timeFromLastCheck = float.MaxValue;
            }
        }

        private bool SkipUpdate()
        {
            if (_waitCollect) return true;
            if (Env.play.collectingSupplyInProcess) return true;
            if (GameplayController.Present) return true;
            if (full) return true;
            if (!Env.serverTime.HasValidServerTime) return true;

            return false;
        }

        private void UpdateSupply()
        {
            // _timeBoard is the number of seconds it takes to generate one unit of supply.
            if(_timeFromLastCheck > _timeBoard)
            {
                var suppliedNew = Env.play.rules.GetAvailableSupply(Env.serverTime.UtcNow);
                if (suppliedNew != _suppliedCheckedCount)
                {
                    _suppliedCheckedCount = suppliedNew;
                    GameMessenger.Get<MessageSupplyChanged>().Send();
                }

                // The timer is set to the seconds since the last collection rather than to zero,
                // so checks continue once that exceeds _timeBoard.
                _timeFromLastCheck = (float)(Env.serverTime.UtcNow - Env.play.rules.gameState.PlayerData.LastTimeOfCollectSupply).TotalSeconds;
            }
        }

        public void PauseServiceOnWaitingCollect()
        {
            // Stops further checks until Collect clears the flag.
            _waitCollect = true;
        }

        public void Collect()
        {
            _waitCollect = false;
            UpdateSupplyCount();
            GameMessenger.Get<MessageSupplyChanged>().Send();
        }

        public void UpdateBaseDescriptor()
        {
            _baseDescriptor = Env.play.GetEquippedBaseDescriptor();

            UpdateSupplyCount();

            // Example: 10 units per hour gives 3600 / 10 = 360 seconds between checks.
            _timeBoard = 3600 / _baseDescriptor.tc_generation_per_hour;

            // MessageBaseUpgraded is sent every time the descriptor is reloaded, including during
            // StartUp.
            GameMessenger.Get<MessageBaseUpgraded>().Send();
        }

        public void UpdateSupplyCount()
        {
            _suppliedCheckedCount = Env.play.rules.gameState.PlayerData.SupplyCount;
            // Besides reloading the stored count, this forces the next unskipped Update to check
            // supply.
            _timeFromLastCheck = float.MaxValue;
        }
    }
}
