/*
 * Fades the player body's selected materials by the squared distance from Head to the main camera.
 * Alpha is 0 inside MinDistance, 1 beyond MaxDistance, and linear in squared distance between
 * them. Init must run to clone the materials before any fade has an effect, and Alpha exposes the
 * last value for other controllers.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3 
{	
	public class PlayerTransparencyController : MonoBehaviour
	{
		public Shader shaderOpaque;
		public Shader shaderTransparent;
		public Transform Head;
		public List<Material> Materials = new List<Material>();

        private Camera _camera;
	    public float Alpha { get; private set; }
        
		private List<Material> _clonedMaterials = new List<Material>();

		public float MinDistance;
		public float MaxDistance = 1;
		private float _minDistanceSqr;
		private float _maxDistanceSqr;

		public void ClearEffect()
		{
			SetupMaterial(1);
		}

		private void CloneMaterials()
		{
			var renderers = gameObject.GetComponentsInChildren<Renderer>();
			for(int ii = 0; ii < renderers.Length; ii++ )
			{
				for(int jj = 0; jj < renderers[ii].sharedMaterials.Length; jj++ )
				{
					if(Materials.Find(mat => renderers[ii].sharedMaterials[jj].name.Contains(mat.name)))
						_clonedMaterials.Add(renderers[ii].materials[jj]);
				}
			}
		}

		public void Init()
		{
			CloneMaterials();
			ClearEffect();
		}

		private void Awake()
		{
			if (shaderOpaque == null)
				shaderOpaque = Shader.Find ("CK3/Bumped Specular with RealLights");
			if (shaderTransparent == null)
				shaderTransparent = Shader.Find ("CK3/Bumped Specular Transparent with RealLights");
		}

		/// <summary>
		/// The squares are computed once because the fade compares against sqrMagnitude, so later
		/// edits to the distances are ignored.
		/// </summary>
		private void Start()
		{
			_minDistanceSqr = MinDistance * MinDistance;
			_maxDistanceSqr = MaxDistance * MaxDistance;
		}

		private void SetupMaterial (float alpha)
		{
		    Alpha = alpha;
			foreach(Material cloned in _clonedMaterials)
			{
				if(alpha > 0.99f && cloned.shader != shaderOpaque)
					cloned.shader = shaderOpaque;
				
				if(alpha < 0.99f && cloned.shader != shaderTransparent)
					cloned.shader = shaderTransparent;

				cloned.SetFloat("_Alpha", alpha);
			}
		}

        private void Update()
        {
	        // Camera.main is looked up until one exists, and the frame in which it is found is
	        // skipped.
	        if (_camera == null)
	        {
		        _camera = Camera.main;
		        return;
	        }
	        
            var distanceSqr = (Head.position - _camera.transform.position).sqrMagnitude;
            
            float alpha = 1;
			if(distanceSqr < _minDistanceSqr)
			{
                alpha = 0;
			}
			else if (distanceSqr < _maxDistanceSqr)
			{
                // The fade is linear in squared distance, not distance: with Min 0 and Max 1, a
                // distance of 0.5 gives alpha 0.25.
                alpha = (distanceSqr - _minDistanceSqr) / (_maxDistanceSqr - _minDistanceSqr);
			}
            
			SetupMaterial(alpha);
        }
	}
}
