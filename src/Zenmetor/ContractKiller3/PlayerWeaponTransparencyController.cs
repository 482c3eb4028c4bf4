/*
 * Makes the weapon follow the player's fade, copying the body controller's Alpha in third-person
 * view and the hands controller's otherwise. At start, materials whose Queue tag contains
 * Transparent are set aside and left alone. The rest switch shaders and take _Alpha every frame.
 */
using System;
using System.Collections.Generic;
using Zenmetor.GameplayUtils;
using UnityEngine;

namespace Zenmetor.ContractKiller3 
{
	public class PlayerWeaponTransparencyController : MonoBehaviour {

		private PlayerTransparencyController _player;
		private PlayerHandsTransparencyController _hands;
		private PlayerWeaponBehaviour _weaponBehaviour;
		
		public Shader shaderOpaque;
		public Shader shaderTransparent;

		private List<Material> _clonedMaterials = new List<Material>();
		private List<Material> _alwaysTransparentMaterials = new List<Material>();
		
		public void Start()
		{
			if (shaderOpaque == null)
				shaderOpaque = Shader.Find ("CK3/Bumped Specular with RealLights");
			if (shaderTransparent == null)
				shaderTransparent = Shader.Find ("CK3/Bumped Specular Transparent with RealLights");

			CloneMaterials();
			
			// The player, its camera rig and a PlayerWeaponBehaviour must exist at Start, because
			// Update reads these references without null checks.
			_player = GameplayController.PlayerController.Protagonist.transform.GetComponent<PlayerTransparencyController>();
			_hands = GameplayController.PlayerController.PlayerCameraController.GetComponentInChildren<PlayerHandsTransparencyController>();
			_weaponBehaviour = GameplayController.PlayerController.Protagonist.weaponBehaviour as PlayerWeaponBehaviour;
		}

		private void CloneMaterials()
		{
            // Includes inactive children; materials yields this renderer's own instances, so the
            // shared assets keep their settings.
            var meshRenderers = gameObject.GetComponentsInChildren<MeshRenderer>(true);
			foreach (var meshRenderer in meshRenderers)
			{
			    for (int ii = 0; ii < meshRenderer.materials.Length; ii++)
			    {
			        // With searchFallbacks false, GetTag reads only the shader's own Queue tag.
			        if (meshRenderer.materials[ii].GetTag("Queue", false).Contains("Transparent"))
			        {
			            _alwaysTransparentMaterials.Add(meshRenderer.materials[ii]);
			        }
			        else
			        {
			            _clonedMaterials.Add(meshRenderer.materials[ii]);
			        }
			    }
			}
		}

		public void ClearEffect()
		{
			SetupMaterial(1);
		}

		private void SetupMaterial(float alpha)
		{
			foreach(Material cloned in _clonedMaterials)
			{
				// Uses the same 0.99 threshold as the player controllers, so the weapon's shader
				// choice stays in step with theirs.
				if(alpha > 0.99f && cloned.shader != shaderOpaque)
					cloned.shader = shaderOpaque;
				
				if(alpha < 0.99f && cloned.shader != shaderTransparent)
					cloned.shader = shaderTransparent;

				cloned.SetFloat("_Alpha", alpha);
			}
		}

		private void Update()
		{
			var alpha = _weaponBehaviour.ViewState == PlayerWeaponBehaviour.WeaponViewState.ThirdPerson ? _player.Alpha : _hands.Alpha;            
			SetupMaterial(alpha);
		}
	}
}
