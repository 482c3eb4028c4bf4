/*
 * Builds the player unit from two prefabs whose paths come from reference data. The renderer's
 * bones are rebound onto the carcass skeleton. The carcass's light and transparency components
 * then collect the materials of every skinned mesh under the carcass, inactive ones included.
 * Finally the renderer object is destroyed and the carcass's PlayerUnit is returned.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
	public static class PlayerLoader {
		public static PlayerUnit LoadPlayer() {
			string carcassPath = Zenmetor.ContractKiller3.Model.PlayerRef.GetString(Env.play.reference, "player_carcass");
			string rendererPath = Zenmetor.ContractKiller3.Model.PlayerRef.GetString(Env.play.reference, "player_renderer");
			GameObject carcassGO = Utils.LoadAndInstantiate(carcassPath);
			GameObject rendererGO = Utils.LoadAndInstantiate(rendererPath);
			
			BonesReplacer.ReplaceBones(rendererGO, carcassGO, BonesReplacer.GetBonesMap(carcassGO));

            CharacterRealLightSetup relights = carcassGO.GetComponent<CharacterRealLightSetup>();
            PlayerTransparencyController transparencyController = carcassGO.GetComponent<PlayerTransparencyController>();

            // The renderer scan is skipped when the carcass has neither component, and each
            // component is initialized only after all materials have been added.
            if (relights != null || transparencyController != null)
            {
                foreach (SkinnedMeshRenderer renderer in carcassGO.GetComponentsInChildren<SkinnedMeshRenderer>(true))
                {
                    if (relights != null)
                    {
                        LangUtils.AddArray(relights.RealLightsMaterials, renderer.sharedMaterials);
                    }

                    if (transparencyController != null)
                    {
                        LangUtils.AddArray(transparencyController.Materials, renderer.sharedMaterials);
                    }
                }

                if (relights != null)
                {
                    relights.Init();
                }

                if(transparencyController != null)
                {
                    transparencyController.Init();
                }
            }		
			
			// Object.Destroy removes the renderer object at the end of the frame, after the bone
			// rebinding.
			Object.Destroy(rendererGO);
			return carcassGO.GetComponent<PlayerUnit>();
		}
	}
}
