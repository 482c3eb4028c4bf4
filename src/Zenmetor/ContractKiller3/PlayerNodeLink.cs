/*
 * Serializable link between player nodes. It carries a jump flag, a leaving side, a crouching side
 * and a crouch-type bit mask. Awake expands the mask into the list of crouch variants.
 * GetArriveSide returns one of those variants at random, as an int.
 */
using System;

using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	[Serializable]
	public class PlayerNodeLink : UnitNodeLink
	{
		[SerializeField]
		public bool jumpOver;

		public enum SideType
		{
			Left,
			Forward,
			Right
		}

		public enum LeavingSideEnum
		{
			Forward,
			Left,
			Right
		}

		public enum CrouchTypesEnum
		{
			Forward = 1 << 0,
			Slide = 1 << 1,
			Flip = 1 << 2
		}

		public enum CrouchingSideEnum
		{
			Left,
			Right,
		}

		public LeavingSideEnum	leavingSide = LeavingSideEnum.Left;
		public CrouchingSideEnum crouchingSide;

		/// <summary>
		/// The default mask allows only Forward (value 1).
		/// </summary>
		[SerializeField]
		private int _crouchMask = (int)CrouchTypesEnum.Forward;//Default

		private BetterList<CrouchTypesEnum> _crouchVaiants = new BetterList<CrouchTypesEnum>();
		public CrouchTypesEnum[] crouchVariants {
			get { return _crouchVaiants.ToArray(); }
		}

		public int crouchTypes { 
			get	{ return _crouchMask; }
			set { _crouchMask = value; }
		}

		void Awake()
		{
			foreach(CrouchTypesEnum val in Enum.GetValues(typeof(CrouchTypesEnum)))
			{
				if (((int) val & crouchTypes) > 0)
				{
					_crouchVaiants.Add(val);
				}
			}
		}

		public int GetArriveSide()
		{
			// With a mask of 6 this returns 2 (Slide) or 4 (Flip) at random. With no variants it
			// returns 0, which matches none of the enum members.
			return (int)(_crouchVaiants.size > 0 ? _crouchVaiants[UnityEngine.Random.Range(0, _crouchVaiants.size)] : (CrouchTypesEnum)0);
		}
	}
}
