/*
 * Regular unit plate part that on Init fills the common tag part with a localized description of
 * the host's name and config level, and relays show and hide to it.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
	[RequireComponent (typeof (UnitTagCommonPart))]
	public class UnitTag : UnitPlatePart
	{
		private UnitTagCommonPart _unitTagCommonPart;


		protected override void Awake()
		{
			base.Awake();
			_unitTagCommonPart = GetComponent<UnitTagCommonPart>();
		}


		public override void Init()
		{
			base.Init();
			// The host must implement IActorWithName and be a Unit; the casts below are used
			// without null checks.
			var nameable = _plate.Host as IActorWithName;
			var name = Zenmetor.Localization.Strings.GetString(nameable.NameLid);
			var actor = _plate.Host as Unit;
			var level = actor.GetConfigRef().level;
			// A configured level of 0 is displayed as 1; any other level is displayed unchanged.
			if(level == 0) {
				level = 1;
			}
			_unitTagCommonPart.Init (actor, Zenmetor.Localization.Strings.GetStringFormat ("LID_UNIT_DESCRIPTION", name, level));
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
