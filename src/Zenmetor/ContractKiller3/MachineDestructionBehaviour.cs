/*
 * Replaces a destroyed DestructibleActor with a wreck object. While the actor is active, its
 * destructed event spawns the destroyed prefab, or the disabled one for stun damage, at the
 * actor's pose and under the same parent. It then plays the sound there, deactivates the actor and
 * returns it to the unit pool. Init fetches the sound effect and Cleanup disposes it.
 */
using System;
using Zenmetor.Actor;
using Zenmetor.Destructible;
using Zenmetor.SoundManager;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
  [Serializable]
  public class MachineDestructionBehaviour : Actor.Actor.Behaviour
  {
    public GameObject DestructedPrefab;

    public GameObject DisabledPrefab;

    public string DestructedSoundID;
    ISoundEffect _destructedSound;

    #region Behaviour members

    public override void Init(Actor.Actor actor)
    {
      base.Init(actor);

      // Later casts to DestructibleActor rely on this check.
      Assertion.Check(actor is DestructibleActor);

     _destructedSound = SoundManager.SoundManager.Instance.GetEffect(DestructedSoundID);
    }

    public override void OnUnitActivate()
    {
      base.OnUnitActivate();
      (actor as DestructibleActor).destructedEvent += OnDestruct;
    }

    public override void OnUnitDeactivate()
    {
      (actor as DestructibleActor).destructedEvent -= OnDestruct;
      base.OnUnitDeactivate();
    }

    public override void Cleanup()
    {
      _destructedSound.Dispose();
      base.Cleanup();
    }

    #endregion

    #region Utilitary

    protected virtual void OnDestruct(DestructibleActor actor, IWeapon weapon, DamageDescription damage, Hitable hitable)
    {
      var prefab = DestructedPrefab;
      if (damage.stun)
      {
        prefab = DisabledPrefab;
      }

      var go = UnityEngine.Object.Instantiate(prefab,
        actor.transform.position,
        actor.transform.rotation) as GameObject;

      // Parented like the actor, so the wreck stays in the same hierarchy after the actor is
      // pooled.
      go.transform.parent = actor.transform.parent;

      InitDestructedObject(go);

      _destructedSound.Play(actor.transform.position);

      actor.Deactivate();

      Level.Instance.UnitsPool.ReturnUnit(actor as Unit);
    }

    /// <summary>
    /// Empty hook for subclasses to set up the spawned object.
    /// </summary>
    protected virtual void InitDestructedObject(GameObject go)
    {
    }

    #endregion
  }
}
