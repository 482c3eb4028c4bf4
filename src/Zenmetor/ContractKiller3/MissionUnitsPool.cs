/*
 * Keeps ready-made guard and sentry gun units for each reference id, so a mission can hand units
 * out and take them back without creating or destroying them. CacheUnits runs first: it creates
 * the needed copies through the base pool and parks them hidden. GetUnit hands out the first free
 * copy, or falls back to creating one and counts a miss. ReturnUnit frees a cached copy and sends
 * other units to the base pool, which destroys them.
 */
using System.Collections.Generic;
using System;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class MissionUnitsPool : UnitsPoolSimple
	{
		/// <summary>
		/// Pairs a pooled unit with its busy flag: the unit is hidden while free and shown while
		/// handed out.
		/// </summary>
		private class CachedUnit
		{
			public Unit unit{ get; private set; }
			public bool isBusy { get; private set;}

			public CachedUnit(Unit u)
			{
				isBusy = false;
				unit = u;
				unit.gameObject.SetActive(false);
			}

			public Unit GetUnit()
			{
				isBusy = true;
				unit.gameObject.SetActive(true);
				return unit;
			}

			public void ReturnUnit()
			{
				isBusy = false;
				unit.Deactivate();
				unit.gameObject.SetActive(false);
				// Detaching the unit takes it out of whatever hierarchy it was placed in while in
				// use.
				unit.transform.parent = null;
			}
		}

		public int _cacheMisses;
		Dictionary<string, List<CachedUnit>> _units;

		/// <summary>
		/// This field is static, so every pool instance shares it. Each parked unit moves it 0.5 to
		/// the left, so parked units sit in a row at height 500 instead of stacking.
		/// </summary>
		static Vector3 _nextDreamPosition = new Vector3(0.0f, 500.0f, 0.0f);

		public override void CacheUnits(List<string> unitIds)
		{
			if (_units == null)
				_units = new Dictionary<string, List<CachedUnit>>(4);

            Dictionary<string, int> keys = CalculateKeysList(unitIds);
			var keysIter = keys.Keys.GetEnumerator();
			while(keysIter.MoveNext())
			{
				string id = keysIter.Current;
				List<CachedUnit> currentCachedUnits = null;
				if(!_units.TryGetValue(id, out currentCachedUnits))
				{
					currentCachedUnits = new List<CachedUnit>();
					_units.Add(id, currentCachedUnits);
				}

				// The cache is only topped up. If 3 copies are needed and 2 exist, one is created;
				// if more exist than needed, none are removed.
				int addCount = keys[id] - currentCachedUnits.Count;
				for(int i = 0; i < addCount; i++)
				{
					var u = base.GetUnit(id);
					u.transform.position = _nextDreamPosition;
					_nextDreamPosition += Vector3.left*0.5f;
					currentCachedUnits.Add(new CachedUnit(u));
				}
			}
		}

		public override void ReturnUnit(Unit unit)
		{
			if(_units != null)
			foreach(var allUnits in _units.Values)
			{
				// Matches the unit by reference across every id's list.
				var cachedUnit = allUnits.Find((u)=>{ return u.unit == unit; });
				if(cachedUnit!=null)
				{
					cachedUnit.unit.transform.position = _nextDreamPosition;
					_nextDreamPosition += Vector3.left * 0.5f;
					cachedUnit.ReturnUnit();
					return;
				}
			}

			base.ReturnUnit(unit);
		}

		public override Unit GetUnit(string id)
		{
			List<CachedUnit> cachedUnits = null;
			if(_units != null)
			{
				if(_units.TryGetValue(id, out cachedUnits))
				{
					var cachedUnit = cachedUnits.Find((un)=>{ return !un.isBusy; });
					if(cachedUnit != null)
					{
						return cachedUnit.GetUnit();
					}
				}
			}
			// Counts every fallback, including ids that are never cached, such as drones.
			_cacheMisses++;
			return base.GetUnit(id);
		}

		public override void DebugOnGUI()
		{
			const int margin = 2;
			float width = Screen.width * 0.25f;
			Rect rect = new Rect(Screen.width * 0.27f, margin, width, Screen.height);
			GUILayout.BeginArea(rect);

			if(_units != null)
			{
				foreach(var allUnits in _units.Keys)
				{
					var cachedVersionsList = _units[allUnits];
					int freeUnitsCount = cachedVersionsList.FindAll((u)=>{return !u.isBusy;}).Count;
					GUILayout.Label(allUnits + " free: " + freeUnitsCount + " of " + cachedVersionsList.Count);
				}
			}
			else
				GUILayout.Label("no units cache at all!");
			GUILayout.Label("Cache misses: " + _cacheMisses);
			GUILayout.EndArea();
		}

		/// <summary>
		/// Counts how often each cacheable id appears. For example, guard, guard, drone gives a
		/// single entry: the guard id with count 2.
		/// </summary>
		Dictionary<string, int> CalculateKeysList(List<string> unitIds)
		{
            Dictionary<string, int> cacheables = new Dictionary<string, int>();
			foreach (var unitId in unitIds)
			{
				var unitRef = Env.play.reference.Get<DefensiveUnitRef>(unitId);
				if(!IsCacheable(unitRef))
					continue;
                if(!cacheables.ContainsKey(unitId))
					cacheables.Add(unitId, 1);
				else
					cacheables[unitId] += 1;
			}
			return cacheables;
		}

		bool IsCacheable(DefensiveUnitRef unitRef)
		{
			return unitRef is GuardRef || unitRef is SentryGunRef;
		}
	}
}
