/*
 * Makes a renderer quad follow a UIWidget: Start scales it once to the widget's width and height,
 * Update copies the widget colour into the first material every frame, and SetTexture swaps that
 * material's texture.
 */
using UnityEngine;

namespace Zenmetor.UIAnimation
{
	public class QuadWidget : MonoBehaviour
	{
		private Material _mat;
		private Renderer _rend;
		public UIWidget Widget;
		
		private void Awake() {
			_rend = GetComponent<Renderer>();
			_mat = _rend.materials[0];
		}
		
		private void Start ()
		{
			var size = Vector3.one;
			size.y = this.Widget.height;
			size.x = this.Widget.width;
			this.transform.localScale = size;
		}
		
		private void Update ()
		{
			this._mat.SetColor("_Color",Widget.color);
		}
		
		public void SetTexture(Texture texture)
		{
			this._mat.mainTexture = texture;
		}
	}
}
