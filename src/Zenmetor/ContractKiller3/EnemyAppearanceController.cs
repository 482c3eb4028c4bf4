/*
 * Chooses body, legs and head prefab names for enemies so that the prefabs in each body-parts set
 * get used evenly. Init finds every appearance entry for a navmesh id and registers each set it
 * references. Registration trims the set to at most appearancesCount prefabs by removing random
 * entries from the set's own parts_prefabs list, then gives the set a zero-filled usage counter
 * keyed by its id. GetBodypartsForSetting looks up one appearance by tag and navmesh, then picks a
 * random prefab among the least-used ones in each set and counts the pick. Init must have run for
 * that navmesh first, because the pick indexes the usage dictionary directly by set id.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3 
{
	public class EnemyAppearanceController 
	{
		/// <summary>
		/// Maps a set id to the set and its per-prefab pick counts; index i of the count list
		/// matches index i of parts_prefabs after trimming.
		/// </summary>
		Dictionary<string, KeyValuePair<BodyPartsSetRef, List<int>>> _bodyPartsSetsUsage =
			new Dictionary<string, KeyValuePair<BodyPartsSetRef, List<int>>>();

		public void Init(string navmesh_id, int appearancesCount, IReference iReference)
		{
			var emas = iReference.GetAll<EnemyAppearanceRef>().FindAll(app => app.navmesh_id == navmesh_id);

			foreach (var ema in emas) 
			{
				// A set shared by several appearances is registered only once, because
				// AddAppearances returns early for a known id.
				AddAppearances(iReference.Get<BodyPartsSetRef>(ema.bodies_set_id), appearancesCount);
				AddAppearances(iReference.Get<BodyPartsSetRef>(ema.legs_set_id), appearancesCount);
				AddAppearances(iReference.Get<BodyPartsSetRef>(ema.heads_set_id), appearancesCount);
			}
		}

		public Bodyparts GetBodypartsForSetting(string enemy_tag, string navmesh_id, IReference iReference)
		{
			var output = new Bodyparts();

			var emas = iReference.GetAll<EnemyAppearanceRef>();
			var emaWithThatTag = emas.Find(app => app.navmesh_id == navmesh_id && app.enemy_appearance_tag == enemy_tag);
			Assertion.Check(emaWithThatTag != null, "No AppearanceRef for enemy: "
			                + enemy_tag + " and setting: " + navmesh_id);

			// An empty or null set id gives an empty part name and no dictionary lookup; a
			// non-empty id that Init never registered makes the indexer in GetRandomPartPrefab
			// throw.
			output.Body = string.IsNullOrEmpty(emaWithThatTag.bodies_set_id) ?
				string.Empty : GetRandomPartPrefab(emaWithThatTag.bodies_set_id);

			output.Legs = string.IsNullOrEmpty(emaWithThatTag.legs_set_id) ?
				string.Empty : GetRandomPartPrefab(emaWithThatTag.legs_set_id);

			output.Head = string.IsNullOrEmpty(emaWithThatTag.heads_set_id) ?
				string.Empty : GetRandomPartPrefab(emaWithThatTag.heads_set_id);

			return output;
		}

		private List<int> GetListFilledZeroes(int count)
		{
			var output = new List<int>(count);

			for (int i = 0; i < count; i++) 
			{
				output.Add(0);
			}

			return output;
		}

		/// <summary>
		/// Returns every index that holds the smallest value, so ties are kept: for [1, 0, 2, 0]
		/// the minimum is 0 and the result is [1, 3]. The list must not be empty, since the first
		/// element is read before any loop.
		/// </summary>
		private List<int> GetIndexesOfMin(List<int> inputList)
		{
			var min = inputList[0];

			foreach(var val in inputList)
			{
				if(val < min) min = val;
			}

			var outputList = new List<int>();

			for(int i=0;i<inputList.Count;i++)
			{
				if(inputList[i] == min)
				{
					outputList.Add(i);
				}
			}

			return outputList;
		}

		private void AddAppearances(BodyPartsSetRef setRef, int count)
		{
			// Returns early so a second call neither trims the set again nor resets its counts.
			if (_bodyPartsSetsUsage.ContainsKey(setRef.id)) return;

			// Random.Range with int arguments excludes the upper bound, so every removal picks a
			// valid index. For 5 prefabs and a count of 3, two random entries are removed; a set
			// with 3 or fewer prefabs is left as it is.
			while(setRef.parts_prefabs.Count > count)
			{
				setRef.parts_prefabs.RemoveAt(UnityEngine.Random.Range(0, setRef.parts_prefabs.Count));
			}

			_bodyPartsSetsUsage.Add(setRef.id, 
			                        new KeyValuePair<BodyPartsSetRef, List<int>>
				(setRef, GetListFilledZeroes(setRef.parts_prefabs.Count)));
		}

		private string GetRandomPartPrefab(string bodypart_id)
		{
			var set = _bodyPartsSetsUsage[bodypart_id];
			var indexes = GetIndexesOfMin(set.Value);

			// Breaks ties at random. With counts [1, 0, 0], index 1 or 2 is chosen.
			var index = indexes[UnityEngine.Random.Range(0, indexes.Count)];

			// Raising the count makes the other prefabs preferred next time, so every prefab is
			// picked once before any prefab is picked a second time.
			set.Value[index]++;

			return set.Key.parts_prefabs[index];
		}
	}
}
