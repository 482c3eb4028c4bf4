/*
 * Draws a two-point LineRenderer segment between two positions. Awake fetches the renderer, sets
 * its vertex count from the virtual GetVertexCount, then calls the DoAwake hook. Blink shows the
 * line and fades its alpha linearly to zero over m_trailTime, then deactivates it. That fade only
 * advances when an outside caller runs DoUpdate each frame. Show keeps the line fully opaque until
 * Hide is called.
 */
using UnityEngine;
using Zenmetor.ContractKiller3;

public class BulletTrail : MonoBehaviour
{
	public float m_trailTime;
	
	protected LineRenderer _lineRenderer;
	
	protected float _trailTimeLeft;

	protected Color _alphaColor = Color.white;

	public void Blink( Vector3 firstPoint, Vector3 lastPoint )
	{
		DoBlink(firstPoint,lastPoint);
		_trailTimeLeft = m_trailTime;
		gameObject.SetActive( true );
	}
	
	public void Show( Vector3 posFrom, Vector3 posTo )
	{
		DoBlink(posFrom,posTo);
		// A negative time makes DoUpdate return at once, so the fade never starts.
		_trailTimeLeft = -1;
		gameObject.SetActive( true );
	}

	public void SetPos( Vector3 posFrom, Vector3 posTo )
	{
		_lineRenderer.SetPosition(0, posFrom);
		_lineRenderer.SetPosition(1, posTo);
	}
	
	protected void SetAlpha( float alpha )
	{
		_alphaColor.a = alpha;
		UpdateAlpha();
	}
	
	protected virtual void DoAwake(){}
	
	protected virtual void DoBlink( Vector3 firstPoint, Vector3 lastPoint )
	{
		SetPos( firstPoint, lastPoint);
		SetAlpha( 1f );
	}
	
	protected virtual int GetVertexCount() { return 2; }
	
	protected virtual void UpdateAlpha()
	{
		_lineRenderer.SetColors( _alphaColor, _alphaColor );
	}
	public virtual void DoUpdate()
	{
		// A trail started with Blink and a zero m_trailTime also stops here. It therefore stays
		// shown, and the division below never sees zero.
		if(_trailTimeLeft <= 0)
			return;

		_trailTimeLeft -= Time.deltaTime;
		if( _trailTimeLeft <= 0)
		{
			Hide();
			return;
		}
		
		// Alpha is the fraction of time left. For example, with m_trailTime 0.2, 0.15 seconds left
		// gives alpha 0.75.
		SetAlpha( _trailTimeLeft / m_trailTime);
	}
	void Awake()
	{
		_lineRenderer = gameObject.GetComponent<LineRenderer>();
		_lineRenderer.SetVertexCount( GetVertexCount() );
		
		DoAwake();
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

}
