/*
 * Enemy node that holds two serialized bit masks, one for firing types and one for cover types,
 * and turns them into arrays of pose enums. A pose whose enum value is n counts as supported when
 * bit 1 << n is set in the matching mask. Each list is built on its first read and then cached, so
 * changes made later through FiringTypes or CoverTypes do not reach ShootingPosesSupported or
 * CoverPosesSupported. isCover is true when any cover bit is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	using AI.Humanoid;

	public class EnemyFiringNode : EnemyNode
	{
		private List<ShootingPoses>		_shootingPosesSupported;
		private List<CoveredPoses>		_coverPosesSupported;

		public enum FiringTypesEnum
		{
			OpenSpaceStanding		= 1 << 0,
			OpenSpaceCrouch			= 1 << 1,
			CoverCrouchInPlace		= 1 << 2,
			CoverCrouchStepOutLeft	= 1 << 3,
			CoverCrouchStepOutRight	= 1 << 4,

			CoverStandingStepOutRight = 1 << 5,
			CoverStandingStepOutLeft = 1 << 6,
		}

		public enum CoverTypesEnum
		{
			CoverCrouch			= 1 << 0,
			CoverStandRight		= 1 << 1,
			CoverStandLeft		= 1 << 2,
		}

		[SerializeField]
		private int _coverTypes;
		/// <summary>
		/// The default mask of 1 sets only bit 0.
		/// </summary>
		[SerializeField]
		private int _firingTypes_reset = (1 << 0);//Default

		public ShootingPoses[]		ShootingPosesSupported
		{
			get
			{
				if(null == _shootingPosesSupported)
				{
					_shootingPosesSupported = new List<ShootingPoses>();
					foreach (ShootingPoses shootingType in Enum.GetValues(typeof(ShootingPoses)))
					{
						// For example, a pose whose enum value is 2 is tested against bit 4 of
						// FiringTypes.
						var val = 1 << (int)shootingType;
						if ((val & FiringTypes) > 0)
						{
							_shootingPosesSupported.Add(shootingType);
						}
					}
				}
				// ToArray gives the caller a new array on each call, so the cached list cannot be
				// changed from outside.
				return _shootingPosesSupported.ToArray();
			}
		}

		public CoveredPoses[]		CoverPosesSupported
		{
			get
			{
				if(null == _coverPosesSupported)
				{
					_coverPosesSupported = new List<CoveredPoses>();
					foreach (CoveredPoses shootingType in Enum.GetValues(typeof(CoveredPoses)))
					{
						var val = 1 << (int)shootingType;
						if ((val & CoverTypes) > 0)
						{
							_coverPosesSupported.Add(shootingType);
						}
					}
				}
				return _coverPosesSupported.ToArray();
			}
		}
		
		public override bool isCover  
		{
			get
			{ 
				return 0 != CoverTypes;
			}
		}

		public int FiringTypes	
		{ 
			get
			{ 
				return _firingTypes_reset;
			}
			set
			{
				_firingTypes_reset = value;
			}
		}

		public int CoverTypes	
		{
			get
			{ 
				return _coverTypes;
			}
			set
			{
				_coverTypes = value;
			}
		}
	}
}
