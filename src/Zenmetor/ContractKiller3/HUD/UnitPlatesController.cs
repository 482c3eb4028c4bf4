/*
 * Keeps a fixed pool of 30 unit plates, created under the HUD root in Awake, and hands them to
 * actors in response to messenger events. The first message that makes a part visible assigns a
 * free plate to the actor, then draws the part. Hiding a part leaves the plate assigned. Plates
 * return to the free stack only on a remove message or a HUD reset, which releases all of them.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3;
using Zenmetor.Actor;
using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
    public class UnitPlatesController : MonoBehaviour, Message.ISubscriber, MessageHUDReset.ISubscriber, MessageUnitPlatePart.ISubscriber, MessageUnitPlateRemove.ISubscriber
    {
        private const int       MAX_PLATES          = 30;
        private const string    PLATE_PREFAB_PATH   = "GUI/HUD/Prefabs/UnitPlate";

        /// <summary>
        /// Free plates; its size bounds how many actors can hold a plate at the same time.
        /// </summary>
        private Stack<UnitPlate>                            _freePlates     = new Stack<UnitPlate>(MAX_PLATES);
        /// <summary>
        /// Plates in this map are off the free stack; AssignPlate and ReleasePlate move a plate
        /// between the two.
        /// </summary>
        private Dictionary<DestructibleActor, UnitPlate>    _activePlates   = new Dictionary<DestructibleActor,UnitPlate>();

        private void Awake()
        {
            // Plates are parented to the UI root, not to this controller.
            var hudRoot = NGUITools.FindInParents<UIRoot>(gameObject).transform;
            var prefab  = Utils.Load(PLATE_PREFAB_PATH);

            for (int i = 0; i < MAX_PLATES; ++i)
            {
                var plate = InstantiatePlate(prefab, hudRoot);
                _freePlates.Push(plate);
            }

            SubscribeToEvents();
        }

        private void OnDestroy()
        {
            UnsubscribeFromEvents();
        }

        private UnitPlate InstantiatePlate(UnityEngine.Object prefab, Transform hudRoot)
        {
            var go = Utils.Instantiate(prefab);
            Utils.PlaceUnderAndApplyLayer(go, hudRoot);

            var plate = go.GetComponent<UnitPlate>();
            Assertion.Check(plate != null);

            // Plates are reset before pooling, which is the same state ReleasePlate returns them
            // to.
            plate.Reset();

            return plate;
        }

        private UnitPlate AssignPlate(DestructibleActor actor)
        {
            Assertion.Check(!_activePlates.ContainsKey(actor), "A plate is already assigned for this actor!");
            // A 31st actor holding a plate at the same time fails this check, because the stack is
            // empty.
            Assertion.Check(_freePlates.Count > 0, string.Format("Can't spawn more than {0} plates!", MAX_PLATES));

            var plate = _freePlates.Pop();
            plate.Init(actor);
            _activePlates.Add(actor, plate);
			return plate;
        }

        private void ReleasePlate(DestructibleActor actor)
        {
            Assertion.Check(_activePlates.ContainsKey(actor), string.Format("No plate is assigned for this unit!"));

            var plate = _activePlates[actor];
            plate.Reset();
            _freePlates.Push(plate);
            _activePlates.Remove(actor);
        }

        private void SubscribeToEvents()
        {
            GameMessenger.Get<MessageUnitPlateRemove>().Subscribe(this);
            GameMessenger.Get<MessageUnitPlatePart>().Subscribe(this);
            GameMessenger.Get<MessageHUDReset>().Subscribe(this);
        }

        private void UnsubscribeFromEvents()
        {
            GameMessenger.Get<MessageUnitPlateRemove>().Unsubscribe(this);
            GameMessenger.Get<MessageUnitPlatePart>().Unsubscribe(this);
            GameMessenger.Get<MessageHUDReset>().Unsubscribe(this);
        }

        public void OnUnitPlatePartUpdated(UnitPlate.PlateType plateType, bool visible, DestructibleActor actor)
        {
			UnitPlate goPlate = null;
			_activePlates.TryGetValue(actor, out goPlate);
			
            // When visible and no plate is held, one is assigned. When hidden and no plate is
            // held, nothing happens, so hide messages never take a plate from the pool.
            if (visible)
            {
				if(goPlate == null)
				{
					goPlate = AssignPlate(actor);
				}
				goPlate.DrawPart(plateType);
            }
            else if (goPlate != null)
            {
				goPlate.HidePart(plateType);
            }
        }

        public void OnUnitPlateRemove(DestructibleActor actor)
        {
            if (_activePlates.ContainsKey(actor))
            {
                ReleasePlate(actor);
            }
        }

        public void OnHUDReset()
        {
            // The keys are copied first because ReleasePlate removes entries, and removing from a
            // Dictionary while enumerating it throws.
            foreach (DestructibleActor actor in new List<DestructibleActor>(_activePlates.Keys))
            {
                ReleasePlate(actor);
            }
        }
    }
}
