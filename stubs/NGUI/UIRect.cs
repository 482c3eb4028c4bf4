// Stand-in for NGUI: UIRect, the base of widgets and panels (alpha, anchors, cached transform).
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public class AnchorPoint
	{
		public float relative;
		public int absolute;
	}

	public AnchorPoint bottomAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint();

	public abstract float alpha { get; set; }

	public Transform cachedTransform { get { return transform; } }

	public virtual void UpdateAnchors()
	{
	}
}
