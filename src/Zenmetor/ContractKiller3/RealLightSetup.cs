/*
 * Feeds up to three lights and an ambient colour from a LightDataCollector into per-renderer
 * copies of selected materials every frame. Awake removes the component at the lowest shader LOD;
 * otherwise it copies each child material whose name contains the name of an entry in
 * RealLightsMaterials. Update writes the global light to slot 0 when there is one, then the
 * collected lights, then blanks the unused slots. SetupMaterial keeps a cache per slot and per
 * material so that a shader parameter is set only when its value changes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class RealLightSetup : MonoBehaviour
	{
		/// <summary>
		/// Last position and colour written for one slot of one material. A new cache holds zero
		/// and black, so writing exactly those values to a fresh material is skipped.
		/// </summary>
		class LightParamCache
		{
			public Vector4 position;
			public Color color;
		};

		private const bool ENABLE_CACHING = true;
		private const int MAX_LIGHTS_COUNT = 3;
		public List<Material> RealLightsMaterials = new List<Material>();
		public LightDataCollector LightsCollector;

		private List<Material> _clonedMaterials = new List<Material>();
		
        /// <summary>
        /// Only the first MAX_LIGHTS_COUNT names of each array are used.
        /// </summary>
        private static readonly string[] LIGHT_POS_PARAM_NAMES = new string[]{"LightPos1", "LightPos2", "LightPos3", "LightPos4", "LightPos5", "LightPos6", "LightPos7", "LightPos8" };
        private static readonly string[] LIGHT_COLOR_PARAM_NAMES = new string[]{"LightColor1", "LightColor2", "LightColor3", "LightColor4", "LightColor5", "LightColor6", "LightColor7", "LightColor8" };
        
        private bool _forceUpdate = false;
        private Color _cachedAmbientColor;
        private List<LightParamCache>[] _cachedLightParams;
        
        protected virtual void Awake()
        {
        	//disable Real Light setup on Very Low quality
        	if (Env.qualitySettings.Quality.currentQuality.shadersLod <= 100)
        	{
        		Destroy(this);
        		return;
        	}
        	
        	CloneMaterials();
        }
		
		protected void CloneMaterials()
		{
			// Indexed as [slot][material], running parallel to _clonedMaterials.
			_cachedLightParams = new List<LightParamCache>[MAX_LIGHTS_COUNT];
			for (int i = 0; i < MAX_LIGHTS_COUNT; ++i)
			{
				_cachedLightParams[i] = new List<LightParamCache>();
			}
			Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
			for (int i = 0; i < renderers.Length; ++i)
			{
				for (int j = 0; j < renderers[i].sharedMaterials.Length; ++j)
				{
					// Materials are matched by name substring, not by reference.
					if (RealLightsMaterials.Find(mat => mat != null && renderers[i].sharedMaterials[j].name.Contains(mat.name)))
					{
						// Reading renderer.materials gives this renderer its own material
						// instances, so these writes do not affect other objects.
						_clonedMaterials.Add(renderers[i].materials[j]);
						for (int k = 0; k < MAX_LIGHTS_COUNT; ++k)
						{
							_cachedLightParams[k].Add(new LightParamCache());
						}
					}
				}
			}
			// Forces the first Update to write the ambient colour even if it equals the default
			// cache value.
			_forceUpdate = true;
		}

		private void SetupMaterial(int index, ref Vector4 lightPos, Color color)
		{
			int count = _clonedMaterials.Count;
			for (int i = 0; i < count; ++i)
			{
				Material mat = _clonedMaterials[i];
				LightParamCache cachedParam = _cachedLightParams[index][i];
				if (cachedParam.position.x != lightPos.x || cachedParam.position.y != lightPos.y ||
					cachedParam.position.z != lightPos.z || cachedParam.position.w != lightPos.w)
				{
					cachedParam.position = lightPos;
					mat.SetVector(LIGHT_POS_PARAM_NAMES[index], lightPos);
				}
				// Alpha is not compared, so a change only in alpha is not written.
				if (cachedParam.color.r != color.r || cachedParam.color.g != color.g ||
					cachedParam.color.b != color.b)
				{
					cachedParam.color = color;
					mat.SetColor(LIGHT_COLOR_PARAM_NAMES[index], color);
				}
			}
		}

		void Update()
		{
			List<LightDistStruct> lights = LightsCollector.GetLights();
			Light globalLight = LightsCollector.GetGlobalLight();
			// Until the collector returns at least one light with a non-null first light, no
			// parameter is written.
			if (lights.Count == 0 || lights[0].Key == null)
			{
				return;
			}
			Color newAmbient = LightsCollector.GetAmbient();
			int count = _clonedMaterials.Count;

			if (!ENABLE_CACHING || _cachedAmbientColor.r != newAmbient.r || _cachedAmbientColor.g != newAmbient.g ||
				_cachedAmbientColor.b != newAmbient.b || _forceUpdate)
			{
				_cachedAmbientColor = newAmbient;
				for (int i = 0; i < count; ++i)
				{
					_clonedMaterials[i].SetColor("_AmbientColor", newAmbient);
				}
			}

			int currentLightIndex = 0;
			Vector4 lightPos = Vector4.zero;
			if (globalLight != null)
			{
				Vector3 newLightPos = globalLight.transform.position;
				lightPos.x = newLightPos.x;
				lightPos.y = newLightPos.y;
				lightPos.z = newLightPos.z;
				lightPos.w = 1;

				SetupMaterial(currentLightIndex, ref lightPos, globalLight.color);
				++currentLightIndex;
			}
			// Below three lights, every light is used; otherwise the count fills the slots left
			// after the global light. With a global light and five lights this gives 3 - 1 = 2,
			// using slots 1 and 2.
			int lightCount = lights.Count < MAX_LIGHTS_COUNT ? lights.Count : MAX_LIGHTS_COUNT - currentLightIndex;
			
			for (int i = 0; i < lightCount; ++i)
			{
				LightDistStruct item = lights[i];
				
				Vector3 newLightPos = item.KeyTransform.position;
				lightPos.x = newLightPos.x;
				lightPos.y = newLightPos.y;
				lightPos.z = newLightPos.z;
				
				if (item.Value >= 0)
				{
					lightPos.w = 0;
				}
				else
				{
					// A negative value scales by three over the light's range and is clamped to
					// [0, 1]; for example, a value of -2 with a range of 10 gives 0.6.
					lightPos.w = -item.Value * 3 / item.Key.range;
					if (lightPos.w < 0)
					{
						lightPos.w = 0;
					}
					else if (lightPos.w > 1)
					{
						lightPos.w = 1;
					}
				}

				SetupMaterial(currentLightIndex, ref lightPos, item.Key.color);
				++currentLightIndex;
			}
			// turn off not-used RealLights
			if (currentLightIndex < MAX_LIGHTS_COUNT)
			{
				lightPos.x = 0;
				lightPos.y = 0;
				lightPos.z = 0;
				lightPos.w = 0;

				for (int i = currentLightIndex; i < MAX_LIGHTS_COUNT; ++i)
				{
					SetupMaterial(i, ref lightPos, Color.black);
				}
			}

			_forceUpdate = false;
		}
	}
}
