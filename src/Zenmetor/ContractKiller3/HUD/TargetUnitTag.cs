/*
 * Target plate part that on Init fills the common tag part with the host's localized name, and
 * relays show and hide to it.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
	[RequireComponent (typeof (UnitTagCommonPart))]
	public class TargetUnitTag : UnitPlatePart
	{
		private UnitTagCommonPart _unitTagCommonPart;


		protected override void Awake()
		{
			base.Awake();
			_unitTagCommonPart = GetComponent<UnitTagCommonPart>();
		}


		public override void Init()
		{
			base.Init ();
			// The host must implement IActorWithName, or nameable is null here.
			var nameable = _plate.Host as IActorWithName;
			var name = Zenmetor.Localization.Strings.GetString (nameable.NameLid);
			_unitTagCommonPart.Init (_plate.Host, name);
		}


		protected override void OnShow()
		{
			base.OnShow();
			_unitTagCommonPart.Show();
		}


		public override void Hide()
		{
			base.Hide();
			_unitTagCommonPart.Hide();
		}
	}
}
