/*
 * Completes a kill-all objective when the last counted enemy in the level's last room is about to
 * die. This only works after a script message has allowed it, and moving to another room withdraws
 * that permission until the script allows it again. Separately, it counts every unit death the
 * messenger reports.
 */
using Zenmetor.ContractKiller3.SentryGun;

namespace Zenmetor.ContractKiller3
{
    public class ObjectiveKillAll : Objective,
                    MessagePlayerChangedRoom.ISubscriber,
                    MessageUnitDied.ISubscriber,
                    MessageScript.ISubscriber
    {
        #region Internal data
        public int EnemiesKilled { get;  private set;}

        private bool _allowObjective = false;

        #endregion

        #region Methods

        protected override void Awake()
        {
            base.Awake();
            _allowObjective = false;
            GameMessenger.Get<MessageScript>().Subscribe(this);
            GameMessenger.Get<MessagePlayerChangedRoom>().Subscribe(this);
            GameMessenger.Get<MessageUnitDied>().Subscribe(this);
            EnemiesKilled = 0;
        }

        protected override void OnDestroy()
        {
            GameMessenger.UnsubscribeFromAll(this);
            base.OnDestroy();
        }

        /// <summary>
        /// The base handling runs first, then the result is recorded as all enemies killed.
        /// </summary>
        protected override void OnObjectiveUnitReadyToDie(Unit unit, Destructible.IWeapon weapon, Destructible.Hitable hitable, System.Action onDeath)
        {
            base.OnObjectiveUnitReadyToDie(unit, weapon, hitable, onDeath);
            SetObjectiveResult(ObjectiveResult.AllEnemiesKilled);
        }

        protected override bool IsObjectiveKill(Unit unit, Destructible.IWeapon weapon, Destructible.Hitable hitable)
        {
            if (_allowObjective)
            {
                Room room = unit.roomBehaviour.CurrentRoom;
                
                if (IsLastSigificantUnit(room) && Level.Instance.IsLastRoom(room))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Counts the units in the room, counting sentry guns only once they are alerted, and stops
        /// as soon as the count passes 1. It is true only for exactly one: a soldier plus an idle
        /// sentry gun gives 1, two soldiers give 2 and false, and an empty room gives 0 and false.
        /// </summary>
        private bool IsLastSigificantUnit(Room room)
        {
            int totalUnitsCount = 0;
            foreach (var u in room.UnitController.Units)
            {
                if (u is SentryGun.SentryGun)
                {
                    if ((u as SentryGun.SentryGun).WasAlerted)
                        totalUnitsCount += 1;
                    else
                        continue;
                }
                else
                {
                    totalUnitsCount += 1;
                }

                if (totalUnitsCount > 1)
                    break;
            }

            return totalUnitsCount == 1;
        }

        public void OnScriptMessage(MessageScript.Type messageType)
        {
            switch (messageType)
            {
                case MessageScript.Type.AllowKillAllObjective:
                    _allowObjective = true;
                    UnityEngine.Debug.Log("Trololo");
                    break;
            }
        }

        public void OnPlayerChangedRoom(Room newRoom)
        {
            _allowObjective = false;
        }

        /// <summary>
        /// Every death message counts, with no check of who died or what killed them.
        /// </summary>
        public void OnUnitDied(Unit unit, Destructible.IWeapon weapon, Destructible.Hitable hitable)
        {
            EnemiesKilled++;
        }

        #endregion
    }
}
