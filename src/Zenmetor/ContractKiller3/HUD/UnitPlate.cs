/*
 * World-anchored plate floating above a destructible host, holding one part per PlateType that
 * Awake finds among its children by component type. Init binds a host and resets all parts, and
 * Reset unbinds it. DrawPart and HidePart then toggle single parts by type. Each late update
 * follows the host's aim point raised by a fixed shift and collapses the plate when the host is
 * behind a near obstacle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
	using Actor;
	using Model;

	[RequireComponent(typeof (HUDElementVisibility))]
	public class UnitPlate : WorldPlate
	{
		public enum PlateType
		{
			Alert = 0,
			Target = 1,
			FragGenade = 2,
			EMPGrenade = 3,
			Knife = 4,
			LawRocket = 5,
			Unit = 6,
			Tutorial = 7,
			StickyGrenade = 8,
		}

		/// <summary>
		/// Height in world units added above the host's aim point.
		/// </summary>
		private const float TAG_UP_SHIFT = 0.6f;

		public HUDElementVisibility Visibility;

		public UnitActionButtonController ActionButtonController;
		private Dictionary<PlateType, UnitPlatePart> _parts = new Dictionary<PlateType, UnitPlatePart>();
		private float _collisionRadius;

		
		public DestructibleActor Host { get; private set; }

		#region Unity lifecycle

		protected override void Awake()
		{
			base.Awake();

			// Radius used by the obstacle test in OnLateUpdate, read from the play reference
			// config.
			_collisionRadius = Env.play.reference.GetFloat("unit_plate_collision_radius");

			FindAndRegisterPart(typeof(AlertIcon), PlateType.Alert );
			FindAndRegisterPart(typeof(FragGrenadePlatePart), PlateType.FragGenade);
			FindAndRegisterPart(typeof(EMPGrenadePlatePart), PlateType.EMPGrenade);
			FindAndRegisterPart(typeof(StickyGrenadePlatePart), PlateType.StickyGrenade);
			FindAndRegisterPart(typeof(KnifePlatePart), PlateType.Knife);
			FindAndRegisterPart(typeof(UnitTag), PlateType.Unit);
			FindAndRegisterPart(typeof(TargetUnitTag), PlateType.Target);
			FindAndRegisterPart(typeof(TutorialIcon), PlateType.Tutorial);

			// Include-inactive search, so labels on hidden parts are covered too.
			var labelCaches = gameObject.GetComponentsInChildren<LabelTextCacher>(true).ToList();

			// Requests each cached string's characters in the dynamic font at the label's size, so
			// the glyphs are already in the font texture before labels display them.
			labelCaches.ForEach(cache => NGUIText.dynamicFont.RequestCharactersInTexture(cache.GetCache(),
				cache.gameObject.GetComponent<UILabel>().fontSize));
		}


		protected override void OnLateUpdate(bool visible)
		{
			if (visible && Utils.IsActorBehindNearObstacle(Host, _collisionRadius))
			{
				// An occluded host collapses the plate to zero scale, while visibility is still
				// set from the flag below.
				transform.localScale = Vector3.zero;
			}

			Visibility.SetVisibility(visible);
		}

		#endregion


		#region Public API
		
		public void Init (DestructibleActor host)
		{
			Host = host;
			// Parts are reset before base Init so none keeps state from a previous host.
			ResetAllParts();
			base.Init();			
		}


		public override void Reset ()
		{
			Host = null;
			ResetAllParts();
			base.Reset();
		}
		

		public void DrawPart (PlateType plateType)
		{
			// Only types registered in Awake are valid; LawRocket, for instance, has no part and
			// throws.
			_parts [plateType].Show();
		}

		public void HidePart (PlateType plateType)
		{
			_parts [plateType].Hide();
		}

        #endregion

		#region Support methods

		private void FindAndRegisterPart (Type componentType, PlateType plateType)
		{
			var part = gameObject.GetComponentInChildren (componentType) as UnitPlatePart;
			Assertion.Check (part != null, "Cannot find plate part of type {0", componentType.ToString());
			// Dictionary.Add throws if the same plate type is registered twice.
			_parts.Add (plateType, part);
		}


		private void ResetAllParts ()
		{
			foreach (var part in _parts.Values)
				part.Reset();
		}


		protected override Vector3? GetWorldPosition ()
		{
			// Null when no host is bound; example: aimPoint (0, 1.5, 0) yields (0, 2.1, 0).
			return Host != null ? Host.aimPoint + TAG_UP_SHIFT * Vector3.up : (Vector3?) null;
		}

		#endregion
	}
}
