/*
 * Overlay whose material receives a rectangle, given in 0 to 1 coordinates of the overlay texture,
 * through _Vector. PointAt converts a widget's rect into those coordinates and shows the overlay.
 * For example, a widget spanning x 100 to 200 on an 800-wide texture starting at 0 becomes 0.125
 * to 0.25. Awake sizes the texture from Utils.GetWidth and GetHeight and sets _Aspect to their
 * ratio.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class TutorialBlockScreen : MonoBehaviour
	{
		public UITexture texture;
		
		public void PointAt(TutorialElement element)
		{
			PointAt(element.GetSprite());
		}
		
		public void PointAt(UIWidget widget)
		{
			var widgetRect = Utils.GetWidgetRect(widget);
			var textureRect = Utils.GetWidgetRect(texture);
			
			var leftDown = new Vector2((widgetRect.xMin - textureRect.xMin) / textureRect.width,
		              		           (widgetRect.yMin - textureRect.yMin) / textureRect.height);
			
			var rightUp = new Vector2((widgetRect.xMax - textureRect.xMin) / textureRect.width,
		              		          (widgetRect.yMax - textureRect.yMin) / textureRect.height);
			
			PointAt(leftDown, rightUp);
		}
		
		public void PointAt(Vector2 leftDown, Vector2 rightUp)
		{
			texture.material.SetVector("_Vector", new Vector4(leftDown.x, leftDown.y, rightUp.x, rightUp.y));
			texture.MarkAsChanged();
			
			gameObject.SetActive(true);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}
		
		void Awake()
		{
			texture.width = Utils.GetWidth();
			texture.height = Utils.GetHeight();
			
			texture.material.SetFloat("_Aspect", texture.width / (float)texture.height);
			texture.MarkAsChanged();
		}
	} 
}
