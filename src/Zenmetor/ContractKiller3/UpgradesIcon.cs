/*
 * Gives an icon one arrow sprite for each child of ArrowsPositions, created in Awake. Callers can
 * highlight the arrow whose position has a given name, or show and hide all the arrows together.
 * Select and ToggleArrows depend on Awake having filled _arrows. In the editor, each position is
 * also drawn as a yellow arrowhead gizmo.
 */
using System.Collections.Generic;
using Zenmetor.UIAnimation;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class UpgradesIcon : MonoBehaviour
	{
		private const string ARROW_RESOURCE_PATH = "GUI/Menu/Prefabs/ParameterArrow";
		private const float GIZMO_LINE_LENGTH = 0.14f;

		/// <summary>
		/// Distance, along the arrow's direction, from the position to the gizmo tip.
		/// </summary>
		public float FROM_ORIGIN = 0.01f;

		public Transform ArrowsPositions;
		private List<UISprite> _arrows;
		private int _unselectedArrowWidth;
		private int _unselectedArrowHeight;
		private float _unselectedArrowAlpha;

		public void Select(string name)
		{
			foreach (UISprite arrow in _arrows)
			{
				// Each arrow sits under its position transform, so the parent's name identifies
				// it. If no name matches, every arrow shrinks to the unselected scale.
				SetSelection(arrow, arrow.transform.parent.name == name);
			}
		}

		public void ToggleArrows(bool enabled)
		{
			_arrows.ForEach(s => s.gameObject.SetActive(enabled));
		}

		#region Privates

		private void Awake()
		{
			_arrows = new List<UISprite>(8);

			Object arrowTemplate = Utils.Load(ARROW_RESOURCE_PATH);

			if (ArrowsPositions != null)
			{
				// If ArrowsPositions is null, _arrows stays empty, and Select and ToggleArrows do
				// nothing.
				foreach (Transform pos in ArrowsPositions)
				{
					GameObject newArrow = Utils.Instantiate(arrowTemplate);

					Utils.PlaceUnder(newArrow, pos);
					_arrows.Add(newArrow.GetComponent<UISprite>());
				}
			}
		}

		private void OnDrawGizmos()
		{
			Gizmos.color = Color.yellow;

			if (ArrowsPositions != null)
			{
				foreach (Transform arrowPos in ArrowsPositions)
				{
					var origin = arrowPos.position;
					var rotation = arrowPos.localRotation;
					var angle = rotation.eulerAngles.z;
					DrawGizmoArrow(origin, angle);
				}
			}
		}

		private void SetSelection(UISprite arrow, bool selected)
		{
			// Adds the animation component if it is missing, then animates from the current x
			// scale to 0.9 when selected or 0.3 otherwise.
			NGUITools.AddMissingComponent<UIAnimationScaleAbsolute>(arrow.gameObject)
					.Setup(arrow.transform.localScale.x, selected ? 0.9f : 0.3f, 0f, 0.5f, Interpolators.EasingType.CircularOut)
					.ForcePlay();
		}

		/// <summary>
		/// The tip is moved along (sin a, −cos a), so an angle of 0 points down. The wings lie at
		/// ±30°, 0.14 away. At angle 0 the tip is at (0, −0.01) and the wings are at about (±0.07,
		/// −0.131) from the origin.
		/// </summary>
		private void DrawGizmoArrow(Vector3 origin, float angle)
		{
			Vector3 point = origin;
			Vector3 wing1, wing2;

			point.x += FROM_ORIGIN * Mathf.Sin(angle*Mathf.Deg2Rad);
			point.y -= FROM_ORIGIN * Mathf.Cos(angle*Mathf.Deg2Rad);

			wing1 = wing2 = point;

			wing1.x += GIZMO_LINE_LENGTH * Mathf.Sin((angle + 30) * Mathf.Deg2Rad);
			wing1.y -= GIZMO_LINE_LENGTH * Mathf.Cos((angle + 30) * Mathf.Deg2Rad);

			wing2.x += GIZMO_LINE_LENGTH * Mathf.Sin((angle - 30) * Mathf.Deg2Rad);
			wing2.y -= GIZMO_LINE_LENGTH * Mathf.Cos((angle - 30) * Mathf.Deg2Rad);

			Gizmos.DrawLine(wing1, point);
			Gizmos.DrawLine(wing2, point);
			Gizmos.DrawLine(wing1, wing2);
		}
		#endregion //Privates
	}

}
