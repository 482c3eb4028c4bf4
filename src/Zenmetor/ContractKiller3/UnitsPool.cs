/*
 * Creates game units from reference data and prefabs. UnitsPool defines the pool contract and the
 * shared helpers. The helpers load prefabs and build a unit either from one prefab or by grafting
 * separate model prefabs onto a carcass skeleton. They also register the models' materials with
 * the carcass's lighting setup. UnitsPoolSimple builds a new unit on every GetUnit call, choosing
 * prefabs by unit type, mission boss settings, appearance settings and quality level, and destroys
 * units when they are returned. Its Init sets up the appearance controller and loads the ragdoll
 * prefab.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public abstract class UnitsPool
	{
		protected EnemyAppearanceController _enemyAppearanceController = new EnemyAppearanceController();

		public virtual void Init(string navmesh_id, int differentAppearancesCount, IReference reference)
		{
            _enemyAppearanceController.Init(navmesh_id, differentAppearancesCount, reference);
		}
	    public abstract void CacheUnits(List<string> unitIds);

		public abstract Unit GetUnit(string id);

		public abstract void ReturnUnit(Unit unit);

		public abstract void DebugOnGUI();

		/// <summary>
		/// Loads through Utils.Load and asserts that the result exists, naming the path in the
		/// message.
		/// </summary>
		protected Object Load(string path)
		{
			Object res = Utils.Load(path);
			Assertion.Check(res != null, "Cannot load unit prefab from {0}", path);

			return res;
		}

		/// <summary>
		/// Clones the prefab and returns its Unit component; the cast yields null if the clone is
		/// not a GameObject.
		/// </summary>
		protected Unit Instantiate(Object prefab)
		{
			GameObject go = Object.Instantiate(prefab) as GameObject;
			Unit u = go.GetComponent<Unit>();
			Assertion.Check(u != null, "Unit instantiated from {0} have no DestructibleActor behaviour on it", go.ToString());

			return u;
		}

		/// <summary>
		/// Builds a unit from a carcass and one model. The model copy's bones are rebound to the
		/// carcass bone map, then the model copy is destroyed, so the carcass becomes the unit.
		/// </summary>
		protected Unit Instantiate(Object prefabCarcass, Object prefabModel)
		{
			GameObject goCarcass = Object.Instantiate(prefabCarcass) as GameObject;
			GameObject goModel = Object.Instantiate(prefabModel) as GameObject;
			BonesReplacer.ReplaceBones(goModel, goCarcass, BonesReplacer.GetBonesMap(goCarcass));

            CharacterRealLightSetup lightSetup = goCarcass.GetComponent<CharacterRealLightSetup>();

            // Every skinned renderer, inactive ones included, adds all its shared materials before
            // the light setup's Init runs, so Init sees the full material list.
            foreach (var skin in goCarcass.GetComponentsInChildren<SkinnedMeshRenderer>(true))
            {
                    if (lightSetup != null)
                    {
                        lightSetup.RealLightsMaterials.AddArray<Material>(skin.sharedMaterials);
                    }
            }

            if (lightSetup != null)
            {
                lightSetup.Init();
            }
			
			Object.Destroy(goModel);

			Unit u = goCarcass.GetComponent<Unit>();
			Assertion.Check(u != null, "attempting to create unit from prefabs that dp not have Unit component");
			return u;
		}
		/// <summary>
		/// Works like the two-prefab version, except that head, body and legs are optional separate
		/// prefabs and any null part is skipped. The bone map is read once from the carcass and
		/// reused for each part.
		/// </summary>
		protected Unit Instantiate(Object prefabCarcass, Object prefabHead, Object prefabBody, Object prefabLeg)
		{
			GameObject goCarcass = Object.Instantiate(prefabCarcass) as GameObject;

			Dictionary<string, Transform> bonesMap = BonesReplacer.GetBonesMap(goCarcass);

            if (prefabHead != null)
            {
                GameObject goHead = Object.Instantiate(prefabHead) as GameObject;
                BonesReplacer.ReplaceBones(goHead, goCarcass, bonesMap);
                Object.Destroy(goHead);
            }

            if (prefabBody != null)
            {
                GameObject goBody = Object.Instantiate(prefabBody) as GameObject;
                BonesReplacer.ReplaceBones(goBody, goCarcass, bonesMap);
                Object.Destroy(goBody);
            }

            if (prefabLeg != null)
            {
                GameObject goLeg = Object.Instantiate(prefabLeg) as GameObject;
                BonesReplacer.ReplaceBones(goLeg, goCarcass, bonesMap);
                Object.Destroy(goLeg);
            }

            CharacterRealLightSetup lightSetup = goCarcass.GetComponent<CharacterRealLightSetup>();

            if (lightSetup != null)
            {
                foreach (SkinnedMeshRenderer skin in goCarcass.GetComponentsInChildren<SkinnedMeshRenderer>(true))
                {
                    // A renderer whose first shared material is null adds nothing here, unlike in
                    // the two-prefab version.
                    if (skin.sharedMaterial != null)
                    {
                        lightSetup.RealLightsMaterials.AddArray<Material>(skin.sharedMaterials);
                    }
                }

                lightSetup.Init();
            }

			Unit u = goCarcass.GetComponent<Unit>();
			Assertion.Check(u != null, "Unit instantiated from {0} have no DestructibleActor behaviour on it", goCarcass.ToString());
			return u;
		}
	}

	public class UnitsPoolSimple : UnitsPool
	{
		GameObject _enemiesRagdollPrefab;
		
		public override void Init(string navmesh_id, int differentAppearancesCount, IReference reference)
		{
			base.Init(navmesh_id, differentAppearancesCount, reference);
			LoadEnemiesRagdollPrefab();
		}
		/// <summary>
		/// This pool keeps no cache; GetUnit always creates a new unit.
		/// </summary>
		public override void CacheUnits(List<string> unitIds) {}

		/// <summary>
		/// Units are destroyed, not reused.
		/// </summary>
		public override void ReturnUnit(Unit unit)
		{
			Object.Destroy(unit.gameObject);
		}

		public override void DebugOnGUI() { }

		public override Unit GetUnit(string id)
		{
			Object prefabCarcass = null;
			Object prefabHead = null;
			Object prefabBody = null;
			Object prefabLeg = null;

			DefensiveUnitRef unitRef = Env.play.reference.Get<DefensiveUnitRef>(id);
            // The nav mesh id comes from the room of the mission's first wave set. It selects the
            // setting-specific appearances and prefabs below.
            string navMesh = Env.play.reference.Get<RoomRef>(PrototypeGame.Mission.Ref.room_wave_sets[0].Room).nav_mesh;

            if(unitRef is GuardRef)
            {
                // Mission boss parts replace the appearance choice only for a guard typed "Boss"
                // that has at least one boss part path set. Any boss part without a path then
                // stays null.
                if (unitRef.type != null && unitRef.type.Equals("Boss") &&
                    (!string.IsNullOrEmpty(PrototypeGame.Mission.Ref.boss_body) || !string.IsNullOrEmpty(PrototypeGame.Mission.Ref.boss_head) || !string.IsNullOrEmpty(PrototypeGame.Mission.Ref.boss_legs)))
                {
                    prefabHead = !string.IsNullOrEmpty(PrototypeGame.Mission.Ref.boss_head) ? Load(PrototypeGame.Mission.Ref.boss_head) : null;
                    prefabBody = !string.IsNullOrEmpty(PrototypeGame.Mission.Ref.boss_body) ? Load(PrototypeGame.Mission.Ref.boss_body) : null;
                    prefabLeg = !string.IsNullOrEmpty(PrototypeGame.Mission.Ref.boss_legs) ? Load(PrototypeGame.Mission.Ref.boss_legs) : null;
                }
                else
                {
                    Bodyparts parts = _enemyAppearanceController.GetBodypartsForSetting(unitRef.enemy_appearance_tag, navMesh, Env.play.reference);
                    prefabHead = !string.IsNullOrEmpty(parts.Head) ? Load(parts.Head) : null;
                    prefabBody = !string.IsNullOrEmpty(parts.Body) ? Load(parts.Body) : null;
                    prefabLeg = !string.IsNullOrEmpty(parts.Legs) ? Load(parts.Legs) : null;
                }

                string path = ((GuardRef)unitRef).prefab_path;
                // At low-end quality the carcass path gains a "_lowend" suffix; for example, path
                // P loads P_lowend.
                if (Env.qualitySettings.Quality.currentQuality.simplifiedAICollision)
                {
                    path = path + "_lowend";
                }
                prefabCarcass = Load(path);

                // This only logs a warning; creation continues with whatever was loaded.
                if (prefabCarcass == null ||
                    (prefabHead == null && prefabBody == null && prefabLeg == null))
                {
                    Debug.LogWarning("No details for unit" + unitRef.id);
                }
            }
            else if (unitRef is SentryGunRef)
            {
                prefabCarcass = Load(RefUtils.GetSentryGunPrefabForSetting(unitRef.enemy_appearance_tag, navMesh, Env.play.reference));
            }
            else if (unitRef is DroneRef)
            {
                prefabCarcass = Load(RefUtils.GetDronePrefabForSetting(unitRef.enemy_appearance_tag, navMesh, Env.play.reference));
            }
	       
            // different loads for different enemy kinds
            Unit u;

            // Guards are assembled from a carcass plus parts, while sentry guns and drones come
            // from a single prefab.
            if (unitRef is GuardRef)
            {
                u = Instantiate(prefabCarcass, prefabHead, prefabBody, prefabLeg);
            }
            else
            {
                u = Instantiate(prefabCarcass);
            }

			u.InitByRef(unitRef);
			return u;
		}

		/// <summary>
		/// Returns null until Init has run.
		/// </summary>
		public GameObject GetEnemiesRagdollPrefab() { return _enemiesRagdollPrefab; }

		void LoadEnemiesRagdollPrefab()
		{
			_enemiesRagdollPrefab = Utils.Load("Units/Prefabs/RagDoll") as GameObject;
		}

		/// <summary>
		/// Loads a single prefab through Load's existence check and clones it into a unit.
		/// </summary>
		Unit LoadUnit(string path)
		{
			Object prefabCarcass = Load(path);
			return Instantiate(prefabCarcass);
		}
		
		/// <summary>
		/// Every path, the parts included, goes through Load's existence check. GetUnit, by
		/// contrast, skips empty part paths.
		/// </summary>
		Unit LoadUnit(string pathCarcass, string pathHead, string pathBody, string pathLegs)
		{
			Object prefabCarcass = Load(pathCarcass);
			Object prefabHead = Load(pathHead);
			Object prefabBody = Load(pathBody);
			Object prefabLeg = Load(pathLegs);
			return Instantiate(prefabCarcass, prefabHead, prefabBody, prefabLeg);
		}
	}
}
