/*
 * Store category button. Awake resolves the category from the serialized CategoryRefId. OnActivate
 * makes the visual open the store screen on that category, shows the badge and plays the appear
 * animation. The badge uses the store item returned by GetStoreItemWithCategoryBadgeInCategory and
 * is cleared when none is returned. While the plate is locked, taps are ignored.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    [RequireComponent(typeof(CategoryPlateVisual))]
    public class CategoryPlate : MonoBehaviour
    {
		public CategoryRef Category { get; private set; }
		public string CategoryId { get { return Category.id; } }
		public string CategoryRefId;

	    private bool _locked;
	    private CategoryPlateVisual _visual;

		void Awake()
		{
			Category = Env.play.reference.Get<CategoryRef>(CategoryRefId);
			_visual = GetComponent<CategoryPlateVisual>();
		}

        public void RefreshBadge()
        {
            StoreItemRef item =  Env.play.GetStoreItemWithCategoryBadgeInCategory(Category);
            if(item != null)
            {
                _visual.RefreshBadge(item.Get_lid_category_badge_text(), item.Get_category_badge_color(), item.Get_category_badge_text_color());
            }
            else
            {
                _visual.RefreshBadge(null, null, null);
            }
        }

        public void OnActivate()
        {
            _visual.Init(SwitchToStore, Category.lid);
            RefreshBadge();
            _visual.PlayAppearAnimation();
            // Activating always unlocks the plate, so SetLocked(true) only takes effect if it is
            // called after OnActivate.
            SetLocked(false);
        }

		public void SetLocked(bool locked)
        {
            _locked = locked;
        }

        public void OnOverrideChanged()
        {
            RefreshBadge();
        }

        private void SwitchToStore()
        {
            if (_locked)
            {
                return;
            }

			// The switch callback receives the new screen and passes it the category id.
			ScreensManager.Instance.SwitchTo<StoreScreen>(_=>
			                                              {
															(_ as StoreScreen).Init(Category.id);
			                                              });
			
        }
    }
}
