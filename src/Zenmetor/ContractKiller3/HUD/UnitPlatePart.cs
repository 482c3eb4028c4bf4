/*
 * Base for parts of a UnitPlate. Each part finds its plate two levels up the hierarchy,
 * initialises lazily on its first Show after a Reset, and shows or hides by toggling its own
 * GameObject.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
	public abstract class UnitPlatePart : MonoBehaviour
	{
		protected UnitPlate _plate;
		private bool _initialized;
		
		
		#region Unity's lifecycle

		protected virtual void Awake ()
		{
			// Assumes the part sits exactly two transforms below the UnitPlate.
			_plate = transform.parent.parent.GetComponent<UnitPlate>();
			_initialized = false;
		}

		#endregion

		#region Public API
		
		public virtual void Init()
		{
			_initialized = true;
		}


		public void Show()
		{
			// Init runs once per Reset cycle, so host-dependent setup in subclasses sees the host
			// bound at that time.
			if (!_initialized)
				Init();

            OnShow();
        }


		public virtual void Hide()
		{
			if (gameObject.activeSelf)
				gameObject.SetActive (false);
		}


		public void Reset()
		{
			// Forces the next Show to run Init again.
			_initialized = false;
			if (gameObject.activeSelf)
				gameObject.SetActive (false);
		}
		
		
		#endregion
		
		#region Virtual methods
		
		protected virtual void OnShow()
		{
			if (!gameObject.activeSelf)
				gameObject.SetActive (true);
		}
		#endregion
	}
}
