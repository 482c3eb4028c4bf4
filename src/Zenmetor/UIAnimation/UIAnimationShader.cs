/*
 * Base for animations that put a named shader on the materials of IOverridableMaterial components.
 * OnPlay gives each such component on this object, or also on its active children when
 * animateChildren is set, a new override material with that shader, copied from its own material
 * when it has one; OnStop clears the overrides when revertMaterialAtTheEnd is set.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

namespace Zenmetor.UIAnimation
{
	public abstract class UIAnimationShader : UIAnimation
	{
		private Shader _cachedShader;
		public bool animateChildren;

		protected Shader shader
		{
			get
			{
				if (_cachedShader == null)
				{
					// Shader.Find runs again on each access while it fails; with no shader found,
					// OnPlay changes nothing.
					_cachedShader = Shader.Find(GetShaderName());
				}

				return _cachedShader;
			}
		}

		protected abstract string GetShaderName();

		/// <summary>
		/// The public GetEnumerator lets subclasses write foreach over this; it yields nothing
		/// before OnPlay or after OnStop.
		/// </summary>
		public IEnumerator<Material> GetEnumerator()
		{
			if (_changedObjects != null)
			{
				foreach (var o in _changedObjects)
				{
					if (o != null)
					{
						if (o.overrideMaterial != null)
						{
							yield return o.overrideMaterial;
						}
						if (o.dynamicMaterial != null)
						{
							yield return o.dynamicMaterial;
						}
					}
				}
			}
		}

		private List<IOverridableMaterial> _changedObjects;
		protected override void OnPlay()
		{
			if (shader != null)
			{
				var list = animateChildren
					           ? GetComponentsInChildren(typeof (IOverridableMaterial), false)
					           : GetComponents(typeof (IOverridableMaterial));
				_changedObjects = new List<IOverridableMaterial>(list.Length);
				foreach (IOverridableMaterial mat in list)
				{
					mat.overrideMaterial = mat.material == null ? new Material(shader) : new Material(mat.material);
					mat.overrideMaterial.shader = shader;

					_changedObjects.Add(mat);
				}
			}
		}

		public bool revertMaterialAtTheEnd = true;
		protected override void OnStop()
		{
			if (revertMaterialAtTheEnd && _changedObjects != null)
			{
				foreach (var mat in _changedObjects)
				{
					mat.overrideMaterial = null;
				}
			}

			_changedObjects = null;
		}

		protected override void OnUpdate(float factor) { }
	}
}
