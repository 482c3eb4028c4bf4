/*
 * Holds fog, ambient light and skybox settings and writes them into RenderSettings, either at once
 * or by blending from the current values over two seconds. A blend snapshots the current settings
 * into a helper RenderParams on a new GameObject. Update then lerps toward this component's values
 * and destroys the helper when the time runs out.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class RenderParams : MonoBehaviour
    {
        // cache for previous parameters of the scene
        RenderParams _prev;
        float _timeLeft;
        const float _interpolationTime = 2.0f;
        
        public bool     Fog;
        public Color    FogColor;
        public FogMode  FogMode;
        public float    FogDensity;
        public float    LinearFogStart;
        public float    LinearFogEnd;
        public Color    AmbientColor;
        public Material SkyboxMaterial;
    
        public void ApplyInstant()
        {
            RenderSettings.fog =            Fog;
            RenderSettings.fogColor =       FogColor;
            RenderSettings.fogMode =        FogMode;
            RenderSettings.fogDensity =     FogDensity;
            RenderSettings.fogStartDistance = LinearFogStart;
            RenderSettings.fogEndDistance =   LinearFogEnd;
            RenderSettings.skybox =           SkyboxMaterial;
            RenderSettings.ambientLight =   AmbientColor;

            // Without a ShadowLight below this object, the global shadow colour and strength
            // vector is set to all ones.
            if (GetComponentInChildren<ShadowLight>() == null)
                Shader.SetGlobalVector ("_GlobalShadowColorAndStrength", new Vector4(1f,1f,1f,1f));
        }

        // start new interpolation. old params saved in helper object
        public void Interpolate()
        {
            // Only the blended values are copied into the helper; fog on/off, mode and skybox
            // switch immediately below and are not blended.
            _prev = new GameObject().AddComponent<RenderParams>();

            _prev.FogColor = RenderSettings.fogColor;
            _prev.FogDensity = RenderSettings.fogDensity;
            _prev.LinearFogStart = RenderSettings.fogStartDistance;
            _prev.LinearFogEnd = RenderSettings.fogEndDistance;
            _prev.AmbientColor = RenderSettings.ambientLight;

            RenderSettings.fog =        Fog;
            RenderSettings.fogMode =    FogMode;
            RenderSettings.skybox =     SkyboxMaterial;

            _timeLeft = _interpolationTime;
        }

        // active while interpolating. just updates scene
        void Update()
        {
            if (_prev != null && _timeLeft > 0)
            {
                _timeLeft = Mathf.Clamp(_timeLeft - Time.deltaTime, 0, _interpolationTime);
                // alpha runs from 1 down to 0, and each Lerp weights the saved value by alpha;
                // e.g. 0.5 s in, alpha is 1.5 / 2 = 0.75, so the result is three quarters old
                // settings.
                float alpha = _timeLeft / _interpolationTime;

                RenderSettings.fogColor = Color.Lerp(FogColor, _prev.FogColor, alpha);
                RenderSettings.fogDensity = Mathf.Lerp(FogDensity, _prev.FogDensity, alpha);
                RenderSettings.fogStartDistance = Mathf.Lerp(LinearFogStart, _prev.LinearFogStart, alpha);
                RenderSettings.fogEndDistance = Mathf.Lerp(LinearFogEnd, _prev.LinearFogEnd, alpha);
                RenderSettings.ambientLight = Color.Lerp(AmbientColor, _prev.AmbientColor, alpha);

                // The clamp makes the final step land exactly on 0, so this test is reached and
                // the helper is destroyed; the _timeLeft > 0 check then stops further blending.
                if (_timeLeft == 0)
                {
                    Destroy(_prev.gameObject);
                }
            }
        }
    }
}
