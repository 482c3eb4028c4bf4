/*
 * Base for tagging strategies. Each instance owns one plate type and a set of actors it tagged,
 * and reaches the HUD only through the Tag and Untag delegates, which its owner must assign before
 * any event arrives. Subclasses decide which actors qualify and which events tag or untag them. An
 * actor joins the set only if Tag reports success. The final sequence untags everything and
 * disables tagging permanently, while a HUD reset only forgets the set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Zenmetor.Actor;
using Zenmetor.ContractKiller3.HUD;

namespace Zenmetor.ContractKiller3
{
	public abstract class TaggingStrategy
	{
		/// <summary>
		/// Returns whether the tag was applied; false keeps the actor out of the set so a later
		/// event can retry.
		/// </summary>
		public Func<DestructibleActor, UnitPlate.PlateType, bool> Tag;
		public Action<DestructibleActor, UnitPlate.PlateType> Untag;
		private readonly UnitPlate.PlateType _plateType;
		/// <summary>
		/// Cleared only by OnFinalSequence and never set back.
		/// </summary>
		private bool _enabled;
		
		public TaggingStrategy (UnitPlate.PlateType plateType)
		{
			_plateType = plateType;
			_enabled = true;
		}


		public virtual void Start ()
		{
			//do nothing
		}


		public virtual void Update ()
		{
			//do nothing
		}


		public virtual void Finish ()
		{
			//do nothing
		}
		
		
		public bool IsTagged (Actor.DestructibleActor actor)
		{
			return _targets.Contains (actor);
		}


		public abstract void OnShooted (Unit unit);
		public abstract void OnAimingTo (DestructibleActor actor);
		public abstract void OnHealthChanged (DestructibleActor actor);
		//------------------------------------------------------------------------------
		#region Messages processing

		public virtual void OnDied (DestructibleActor actor)
		{
			UntagAndRemove (actor);
		}


		public void OnHUDReset ()
		{
			// Forgets all targets without calling Untag.
			Clear ();
		}


		public void OnFinalSequence ()
		{
			UntagAll ();
			Clear ();
			_enabled = false;
		}

		#endregion

		//------------------------------------------------------------------------------
		#region Support methods

		private readonly HashSet<DestructibleActor> _targets = new HashSet<DestructibleActor> ();
		protected abstract bool ShouldBeTargetted (DestructibleActor actor);


		protected virtual void TagAndAdd (DestructibleActor actor)
		{
			if (!_enabled)
				return;

			if (!ShouldBeTargetted (actor))
				return;

			// IsTagged is checked first so Tag is never called again for an actor already in the
			// set.
			if (!IsTagged (actor) && Tag (actor, _plateType))
				_targets.Add (actor);
		}


		protected void UntagAndRemove (DestructibleActor actor)
		{
			// Untag runs for any qualifying actor, even one not in the set, and ignores the
			// enabled flag.
			if (!ShouldBeTargetted (actor))
				return;

			Untag (actor, _plateType);
			_targets.Remove (actor);
		}


		protected void UntagAll ()
		{
			foreach (var actor in _targets)
				Untag (actor, _plateType);
		}


		protected void Clear ()
		{
			_targets.Clear ();
			// Also releases the set's spare capacity.
			_targets.TrimExcess ();
		}

		#endregion
	}
}
