/*
 * Exposes a base material, a settable override and a dynamic one.
 */
using UnityEngine;

namespace Zenmetor.UIAnimation
{
	public interface IOverridableMaterial
	{
		Material material { get; }
		Material overrideMaterial { get; set; }
		Material dynamicMaterial { get; }
	}
}
