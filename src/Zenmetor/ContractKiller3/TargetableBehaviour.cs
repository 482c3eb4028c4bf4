/*
 * Provides the point others aim at on an actor, which falls back to the actor's own transform when
 * none is assigned.
 */
using System;
using Zenmetor.Actor;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
  [Serializable]
  public class TargetableBehaviour : Actor.Actor.Behaviour
  {
    public Transform AimPointTransform;

    public override void Init(Actor.Actor actor)
    {
      base.Init(actor);
      if (AimPointTransform == null)
      {
        AimPointTransform = actor.transform;
      }
    }

    public override void Cleanup()
    {
      AimPointTransform = null;
      base.Cleanup();
    }
  }
}
