/*
 * Carries input actions as a Type plus a pressed flag, so one subscriber method, OnInput, receives
 * both the press and the release of each action through SendAll.
 */
using System;

namespace Zenmetor.ContractKiller3
{
	public class MessageInput : Message
	{
		/// <summary>
		/// Numbers are explicit and not in source order, for example UseStickyGrenade is 18 yet
		/// listed before UseThrowingKnife at 12, and no member has 8; NotSet is 0 and so
		/// default(Type). Code that relies on the numbers needs new members to take unused values.
		/// </summary>
		public enum Type
		{
			NotSet = 0,
			Fire = 1,
			Reload = 2,
			Left = 3,
			Forward = 4,
			Right = 5,
			Pause = 6,
			Crouch = 7,
			UseMedkit = 9,
			UseEMPGrenade = 10,
			UseFragGrenade = 11,
			UseStickyGrenade = 18,
			UseThrowingKnife = 12,
			UseLawRocket = 17,
			ZoomingSwitch = 13,
			CheatsMenu = 14,
			Exit = 15,
			SwitchWeapon = 16,
			InterruptBombPlanting = 19
		}
		
		public interface ISubscriber : Message.ISubscriber
		{
			void OnInput(Type inputType, bool pressed);
		}
		
		public void Send(Type inputType, bool pressed)
		{
			SendAll((Message.ISubscriber m) => (m as ISubscriber).OnInput(inputType, pressed));
		}
	}
}
