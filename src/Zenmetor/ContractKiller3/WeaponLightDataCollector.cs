/*
 * Supplies lighting data for a weapon. In Start, when ParentWeapon is set, it looks up the
 * CharacterLightDataCollector on the owning Unit and forwards every query to it. Without a parent
 * weapon it fills its own list with every active scene light. Until Start runs, or when no parent
 * collector is found, queries return that list, black ambient and no global light.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class WeaponLightDataCollector : LightDataCollector
	{
		public AmmoWeapon ParentWeapon;
		private LightDataCollector _parentLightDataCollector;
		private List<LightDistStruct> _lights = new List<LightDistStruct> ();
		
		public override List<LightDistStruct> GetLights()
		{
			if (_parentLightDataCollector)
			{
				return _parentLightDataCollector.GetLights();
			}
			return _lights;
		}

		public override Color GetAmbient()
		{
			if (_parentLightDataCollector)
			{
				return _parentLightDataCollector.GetAmbient();
			}
			return Color.black;
		}
		
		public override Light GetGlobalLight()
		{
			if (_parentLightDataCollector)
			{
				return _parentLightDataCollector.GetGlobalLight();
			}
			return null;
		}
		
		private void CollectLights()
		{
			List<Light> sceneLights = new List<Light>(NGUITools.FindActive<Light>());
			// Each light is stored with a second value of 0.
			sceneLights.ForEach(l => _lights.Add(new LightDistStruct(l, 0)));	
		}
		
		public void Start()
		{
			
			if (ParentWeapon != null)
			{
				Unit parentUnit = ParentWeapon.owner as Unit;
				Assertion.Check(parentUnit != null);
				if (parentUnit != null)
				{
					_parentLightDataCollector = parentUnit.GetComponent<CharacterLightDataCollector>();
				}
			}
			else
			{
				//this part need if component used non from weapon component
				CollectLights();
			}
		}
	}
}
