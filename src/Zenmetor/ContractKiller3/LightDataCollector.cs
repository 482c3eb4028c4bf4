/*
 * Keeps a subclass-supplied list of lights ordered by how far this object is from the edge of each
 * light's range, and re-sorts it every frame. LightDistStruct pairs a light with its cached
 * transform and that distance. Subclasses override GetLights, GetAmbient and GetGlobalLight; the
 * base versions return an empty list, black and null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
    public class LightDistStruct {
        public Light Key;
        public Transform KeyTransform;        
        public float Value;

        public LightDistStruct(Light key, float val) {
            this.Key = key;
            this.KeyTransform = key.transform;
            this.Value = val;
        }
    }
    
    
    public abstract class LightDataCollector : MonoBehaviour {
        
        private Transform _transform;
        
        
        /// <summary>
        /// Removes itself at shader LOD 100 or lower. _transform is still cached, because Destroy
        /// only takes effect later in the frame.
        /// </summary>
        void Awake() {
            if (Env.qualitySettings.Quality.currentQuality.shadersLod <= 100) {
                Destroy(this);
            }

            _transform = base.transform;
        }


        protected void SortLights() {
            var lights = GetLights();

            var pos = _transform.position;
            for (var i = 0; i < lights.Count; i++)
            {
                var ld = lights[i];
                var diff = ld.KeyTransform.position;
                diff.x -= pos.x;
                diff.y -= pos.y;
                diff.z -= pos.z;
                ld.Value = diff.x*diff.x + diff.y*diff.y + diff.z*diff.z;
                // Value is distance minus range, so it is negative inside the light's reach; 3
                // units from a light of range 5 gives -2.
                ld.Value = Mathf.Sqrt(ld.Value) - ld.Key.range;
            }

            // Bubble sort by ascending Value, repeated until a pass makes no swap. It reorders the
            // list GetLights returns, so the order persists only if an override returns a stored
            // list.
            bool bCompareFailunre = false;
            while (!bCompareFailunre)
            {
                bCompareFailunre = true;

                for (int i = 0; i < lights.Count - 1; i++)
                {
                    if (lights[i + 1].Value < lights[i].Value)
                    {
                        var e = lights[i + 1];
                        lights[i + 1] = lights[i];
                        lights[i] = e;
                        bCompareFailunre = false;
                    }
                }
            }
        }

        public virtual List<LightDistStruct> GetLights()
        {
            return new List<LightDistStruct>();
        }
        
        public virtual Color GetAmbient()
        {
            return Color.black;
        }

        public virtual Light GetGlobalLight()
        {
            return null;
        }

        protected virtual void Update()
        {
            SortLights();
        }
    }
}
