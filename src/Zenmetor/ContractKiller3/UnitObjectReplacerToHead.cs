/*
 * Moves this object onto the head of the AI unit it belongs to. It reacts to every unit-born
 * message, not just its own unit's, and repeats the same placement each time. The owning unit is
 * found once up the parent chain and cached.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
  public class UnitObjectReplacerToHead : MonoBehaviour, Message.ISubscriber, MessageUnitBorn.ISubscriber
  {
    public Vector3 localPos;
    public Vector3 localRot;

    Unit currentUnit;

    void Awake()
    {
      GameMessenger.Get<MessageUnitBorn>().Subscribe(this);
    }

    void OnDestroy()
    {
      GameMessenger.Get<MessageUnitBorn>().Unsubscribe(this);
    }

    public void OnUnitBorn(Unit unit, bool isWarState)
    {
      if (currentUnit == null)
      {
        currentUnit = NGUITools.FindInParents<Unit>(transform);
        Assertion.Check(currentUnit != null, "Can't find unit in parents.");
      }

      // Only AI destructibles have a head; other units leave the object where it is.
      if (currentUnit.destructible is AIDestructible)
      {
        transform.parent = ((AIDestructible) currentUnit.destructible).HeadHitable.transform;
        transform.localPosition = localPos;
        // Local offsets are applied after reparenting, so they are relative to the head.
        transform.localRotation = Quaternion.Euler(localRot);
      }
    }
  }
}
