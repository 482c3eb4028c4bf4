/*
 * NGUI sprite with a replaceable material: a non-null overrideMaterial takes precedence, and
 * setting a different one leaves the panel, marks the widget changed and creates the panel again.
 */
using UnityEngine;

namespace Zenmetor.UIAnimation
{
	public class UISpriteCustom : UISprite, IOverridableMaterial
	{
		Material _overrideMaterial;

		public override Material material
		{
			get { return _overrideMaterial != null ? _overrideMaterial : base.material; }
		}

		public Material overrideMaterial
		{
			get { return _overrideMaterial; }
			set
			{
				if (_overrideMaterial != value)
				{
					RemoveFromPanel();
					_overrideMaterial = value;
					MarkAsChanged();
					CreatePanel();
				}
			}
		}

		public Material dynamicMaterial
		{
			get { return (drawCall != null) ? drawCall.dynamicMaterial : material; }
		}
	}
}
