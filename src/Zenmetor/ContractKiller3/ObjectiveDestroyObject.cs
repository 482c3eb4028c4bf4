/*
 * Tracks a destroy-objects objective in one of two modes chosen by the mission parameter. In count
 * mode the player must blow up a number of objective explosives; in price mode, set by a '$'
 * prefix, the player must reach a total value built up from damage dealt to them. Damage messages
 * and explosion messages both update the progress values and both run the completion check. When
 * the check passes, the objective either queues a bullet camera or destroys the object at once,
 * then queues an intel cutscene or the end sequence, and records the result. Until then, frontline
 * changes are blocked at the nearest unexploded objective explosive in the current room.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.Localization;
using Zenmetor.Destructible;
using Zenmetor.Actor;

namespace Zenmetor.ContractKiller3
{
    public class ObjectiveDestroyObject : Objective,
                    Message.ISubscriber,
                    MessageLastUnitDied.ISubscriber,
                    MessageTargetExplosionOccured.ISubscriber,
                    MessageUnitHealthChanged.ISubscriber
    {
        #region Properties
        
        public bool NeedCalculatePrice
        {
            get;
            private set;
        }

        public int ObjectsTotalCount
        {
            get;
            private set;
        }

        public int ObjectsDestroyed
        {
            get;
            private set;
        }

        public float ObjectsDestroyedPrice
        {
            get;
            private set;
        }

        #endregion

        #region Calculate Price

        /// <summary>
        /// True only for a non-empty string whose first character is '$'.
        /// </summary>
        public static bool IsPrice(string param)
        {
            return !string.IsNullOrEmpty(param) && param[0] == '$';
        }

        /// <summary>
        /// Drops the first character unconditionally, so the '$' prefix must be present. A number
        /// that fails to parse trips the assertion and returns 0.
        /// </summary>
        public static int ParcePrice(string param)
        {
            param = param.Substring(1);
            int outValue = 0;
            bool isRight = int.TryParse(param, out outValue);
            Assertion.Check(isRight, "Can't parce price \"{0}\" to int!", param);
            return outValue;
        }

        /// <summary>
        /// Formats a price parameter with group separators and no decimals, e.g. "$15000" becomes
        /// "15,000" under a culture that groups with commas. A non-price parameter gives an empty
        /// string.
        /// </summary>
        public static string GetSeparatedPrice(string param)
        {
            if (IsPrice(param))
            {
                return ParcePrice(param).ToString("n0");
            }
            return string.Empty;
        }

        #endregion

        #region Subscribe

        protected override void Awake()
        {
            base.Awake();
            GameMessenger.Get<MessageUnitHealthChanged>().Subscribe(this);
            GameMessenger.Get<MessageTargetExplosionOccured>().Subscribe(this);
            GameMessenger.Get<MessageLastUnitDied>().Subscribe(this);
        }

        protected override void OnDestroy()
        {
            GameMessenger.UnsubscribeFromAll(this);
            base.OnDestroy();
        }

        #endregion

        #region Interfaces

        /// <summary>
        /// Frontline of the nearest objective explosive still standing, or -1 when none is left, in
        /// which case the player may always move on.
        /// </summary>
        private const int UNEXISTING_FRONTLINE = -1;
        private int _nextExplosiveFrontline = UNEXISTING_FRONTLINE;

        /// <summary>
        /// Sum of the full prices of exploded objective explosives, used to raise the damage-based
        /// total once an object is gone.
        /// </summary>
        private int _accurateDestroyedPrice;
        private List<string> _availableExplosions = new List<string>();

        /// <summary>
        /// The player may advance only while standing in front of the marked explosive's frontline.
        /// For example, with the mark at 2, a player at frontline 1 may move, but at 2 may not
        /// until the mark moves on.
        /// </summary>
        public override bool CanChangeFrontline
        {
            get
            {
                return _nextExplosiveFrontline == UNEXISTING_FRONTLINE || Protagonist.travelingBehaviour.CurrentNode.Frontline < _nextExplosiveFrontline;
            }
        }

        public override void ChooseObjectiveNodes()
        {
            FindAndMarkNextExplosive();
        }

        public override void Init(Model.MissionRef missionRef)
        {
            var objectiveParameter = missionRef.objective_parameter;

            // In price mode the count parse of "$20000" fails and leaves 0. ParcePrice supplies
            // the target instead, so ObjectsTotalCount then holds a price rather than a count.
            NeedCalculatePrice = IsPrice(objectiveParameter);
            int parsedCount;
            int.TryParse(objectiveParameter, out parsedCount);
            ObjectsTotalCount = NeedCalculatePrice ? ParcePrice(objectiveParameter) : parsedCount;

            _availableExplosions = new List<string>();
            // The second parameter is a comma-separated list of the explosive types that count.
            // Entries are compared exactly, with no trimming of spaces, and an empty parameter
            // lets every explosive count.
            if (!string.IsNullOrEmpty(missionRef.objective_parameter2))
            {
                string[] explosions = missionRef.objective_parameter2.Split(',');
                _availableExplosions.AddRange(explosions);
            }
        }

        /// <summary>
        /// Kills never complete this objective; progress comes only from explosives.
        /// </summary>
        protected override bool IsObjectiveKill(Unit unit, IWeapon weapon, Hitable hitable)
        {
            return false;
        }

        /// <summary>
        /// Runs only in price mode. Each hit adds the share of the price that matches the share of
        /// health lost: with price 1000 and max HP 200, a hit of 50 adds 250. The explosive's own
        /// MakeExplosion is passed to the check as the action to run if this hit meets the target.
        /// </summary>
        public void OnUnitHealthChanged(DestructibleActor actor)
        {
            if (!NeedCalculatePrice)
            {
                return;
            }

            var explosive = actor as ExplosiveActor;
            if (!IsObjectiveExplosive(explosive))
            {
                return;
            }

            float deltaHP = explosive.destructible.lastDeltaHP;
            float maxHP = explosive.destructible.maxHP;
            ObjectsDestroyedPrice += explosive.Price * deltaHP / maxHP;

            CheckObjectiveCondition(actor.destructible.lastHitPoint, explosive.MakeExplosion, explosive.killedWithPlayerBullet);
        }

        /// <summary>
        /// Shown only while the player is blocked. The message's relevance check reads
        /// CanChangeFrontline again each time, so it stops counting as relevant once the block
        /// lifts.
        /// </summary>
        public void OnLastUnitDied()
        {
            if (!CanChangeFrontline)
            {
                GUIMessage.Message message = new GUIMessage.Message();
                message.message = Strings.GetString("LID_DESTROY_OBJECTS_TO_MOVE_FORWARD");
                message.lifeTime = Model.RefUtils.GetFloat(Env.play.reference, "objective_destroy_message_lifetime");
                message.priority = 3;
                message.isActual = delegate { return !CanChangeFrontline; };

                GameMessenger.Get<MessageShowHUDMessage>().Send(message);
            }
        }

        /// <summary>
        /// For an objective explosive, the count and the full price are added, and the damage total
        /// is raised to the full-price sum if hits fell short of it. If the objective is still
        /// unmet, the next blocking explosive is marked and this one explodes at once. If it is
        /// met, the explosion is left to the bullet camera or has already run inside the check.
        /// Other explosives simply explode.
        /// </summary>
        public void OnTargetExplosionOccured(ExplosiveActor actor)
        {
            if (IsObjectiveExplosive(actor))
            {
                ObjectsDestroyed++;
                _accurateDestroyedPrice += actor.Price;

                if (ObjectsDestroyedPrice < _accurateDestroyedPrice)
                    ObjectsDestroyedPrice = _accurateDestroyedPrice;

                if (!CheckObjectiveCondition(actor.destructible.lastHitPoint, actor.MakeExplosion, actor.killedWithPlayerBullet))
                {
                    FindAndMarkNextExplosive();
                    actor.MakeExplosion();
                }
                
            }
            else
            {
                actor.MakeExplosion();
            }
        }

        public bool IsObjectiveExplosive(ExplosiveActor actor)
        {
            if (actor == null)
            {
                return false;
            }

            // An empty type list means no filter, so any non-null explosive is an objective one.
            if (_availableExplosions.Count == 0)
            {
                return true;
            }

            return _availableExplosions.Contains(actor.Type);
        }

        /// <summary>
        /// Scans the protagonist's current room for unexploded objective explosives and keeps the
        /// lowest frontline; frontlines 3, 1 and 2 give 1. With none, the mark stays -1.
        /// </summary>
        private void FindAndMarkNextExplosive()
        {
            _nextExplosiveFrontline = UNEXISTING_FRONTLINE;
            List<ExplosiveActor> explosives = Protagonist.roomBehaviour.CurrentRoom.UnitController.Explosives;

            foreach (var explosive in explosives)
            {
                if (explosive == null || explosive.Exploded || !IsObjectiveExplosive(explosive))
                    continue; 

                if (_nextExplosiveFrontline == UNEXISTING_FRONTLINE)
                {
                    _nextExplosiveFrontline = explosive.Frontline;
                }

                if (_nextExplosiveFrontline > explosive.Frontline)
                {
                    _nextExplosiveFrontline = explosive.Frontline;
                }
            }
        }

        /// <summary>
        /// Both branches do the same work and differ only in the test (price against target, or
        /// count against total) and in the result they record. A player bullet gets a bullet camera
        /// that runs destroyAction later; otherwise destroyAction runs at once, and null is
        /// allowed. Then an intel cutscene or the end sequence is queued after it.
        /// </summary>
        private bool CheckObjectiveCondition(Vector3 hitPoint, System.Action destroyAction, bool lastBulletFromPlayer)
        {
            if (NeedCalculatePrice)
            {
                if (ObjectsDestroyedPrice >= ObjectsTotalCount)
                {
                    ResetFinalSequence(); // Clearing is here because not only this type objective has this function

                    if (lastBulletFromPlayer)
                    {
                        CreateBulletCamera(hitPoint, destroyAction);
                    }
                    else
                    {
                        if (destroyAction != null)
                            destroyAction();
                    }

                    if (CanStartIntelCutscene())
                    {
                        AddFinalSequence(this.GetFinalSequence<IntelCutsceneSequence>());
                    }
                    else
                    {
                        AddFinalSequence(this.GetFinalSequence<EndSequence>());
                    }

                    SetObjectiveResult(ObjectiveResult.ObjectsDestroyedWithTotalPrice);
                    return true;
                }
            }
            else
            {
                if (ObjectsDestroyed >= ObjectsTotalCount)
                {
                    ResetFinalSequence(); // Clearing is here because not only this type objective has this function
                    if (lastBulletFromPlayer)
                    {
                        CreateBulletCamera(hitPoint, destroyAction);
                    }
                    else
                    {
                        if (destroyAction != null)
                            destroyAction();
                    }

                    if (CanStartIntelCutscene())
                    {
                        AddFinalSequence(this.GetFinalSequence<IntelCutsceneSequence>());
                    }
                    else
                    {
                        AddFinalSequence(this.GetFinalSequence<EndSequence>());
                    }

                    SetObjectiveResult(ObjectiveResult.AllObjectsDestroyed);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A bare GameObject with a Hitable, placed at the last hit point, serves as the camera's
        /// target. The bullet camera receives destroyAction, so the object is destroyed as part of
        /// that sequence.
        /// </summary>
        private void CreateBulletCamera(Vector3 hitPoint, System.Action destroyAction)
        {
            //*** Create bullet camera and sequence ***
            Hitable hitable = new GameObject("bullet_cam_end_hit").AddComponent<Hitable>(); 
            hitable.transform.position = hitPoint;
            BulletCamera finalSequence = this.GetFinalSequence<BulletCamera>();
            finalSequence.Init(hitable, destroyAction);
            AddFinalSequence(finalSequence);
        }

        #endregion
    }
}
