/*
 * When the environment is running and lens flare quality is above the minimum, gathers the
 * distinct effect prefabs used by this room's lens lights. It then adds one LensEffectsContainer
 * per prefab, each initialised with the shared config.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3 
{
    public class LensEffectsManager : MonoBehaviour 
    {
        [SerializeField] private LensEffectConfig _lensEffectConfig;

        private void Start()
        {

            if (!Env.flags.Has(EnvFlags.EnvRunning)) return;
            
            if (Env.qualitySettings.Quality.currentQuality.lensFlareFX == GraphicsQuality.LvlLensFlareFx.MinLensFlareFx)
            {
                return;
            }

            List<GameObject> effectsPrefab = new List<GameObject>();
            var lensLights = gameObject.GetComponent<Room>().LensLights;
            foreach (Light lensLight in lensLights)
            {
                var le = lensLight.GetComponent<LensEffect>();
                // Lights that share a prefab get only one container between them.
                if(!effectsPrefab.Contains(le.EffectPrefab))
                    effectsPrefab.Add(le.EffectPrefab);
            }

            foreach (GameObject go in effectsPrefab)
            {
                var lensEffectContainer = gameObject.AddComponent<LensEffectsContainer>();
                lensEffectContainer.Init(_lensEffectConfig, go);
            }
        }
    }
}
