/*
 * Shows store items for one category as big plates under a grid, with animated transitions between
 * categories. Activation slides the category tabs in and starts a category change; tapping a tab
 * records its category id and starts another change. Each change plays out any running animations,
 * rebuilds the plates through ShowCategory, then animates the new plates from the centre into
 * their grid slots. _isChanging marks a change in progress and is reset on deactivation, when the
 * plates are removed.
 */
using System.Collections;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Zenmetor.UIAnimation;
using NGUIControlsLibrary;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class BigPlatesStoreScreen : BaseScreen, IPurchaisingScreen
    {
        public TabControl CategoriesControl;
        public UIGrid ItemsCenterer;
        public LabelLocalization CategoryDescription;

        /// <summary>
        /// Holds the plate animations of the current category so a later change can stop them, play
        /// them out and clear them together.
        /// </summary>
        private UIAnimationList _animations = new UIAnimationList(16);
        
        /// <summary>
        /// Set once in Awake to the equipment category, so the title stays the same whichever tab
        /// is selected.
        /// </summary>
        private CategoryRef _category;
        private List<BigItemPlate> _plates = new List<BigItemPlate>(4);
        private string _selectedCategoryId;
        private bool _isChanging = false;

        public override string TopPanelTitle
        {
            get { return _category.lid; }
        }

        public override bool HasBottomBoard
        {
            get { return false; }
        }

        public override BottomBoard.Category BottomBoardCategory
        {
            get { return BottomBoard.Category.None; }
        }

        public override bool IsCached()
        {
            return true;
        }

        protected override void OnActivate()
        {
            Assertion.Check(CategoriesControl.Items != null);
            // Each tab starts 400 units below its resting height and rises into place, staggered
            // by index: tab 0 starts after 0.1s, tab 2 after 0.3s, each taking 0.3s.
            for (int i = 0; i < CategoriesControl.Items.Count; i++)
            {
                GameObject item = CategoriesControl.Items[i].gameObject;
                // Only x is kept from the current position, so every tab rests at y = 0 and z = 0.
                Vector3 position = Vector3.zero;
                position.x = item.transform.localPosition.x;
                NGUITools.AddMissingComponent<UIAnimationMoveAbsolute>(item)
                    .Setup(position - new Vector3(0, 400, 0), position, 0.1f * i + 0.1f, 0.3f)
                    .SetSkipFrame(5)
                    .ForcePlay();
            }

            // Skipped while a change is running, so reactivation does not start a second coroutine
            // over the same plates.
            if (!_isChanging)
            {
                StartCoroutine(CategoryChange());
            }
            Env.playhaven.StoreLaunch();
        }

        protected override void OnDeactivate()
        {
            _isChanging = false;
            RemovePlates();
        }

        public void Select(TabButton button)
        {
            EquipmentCategoryPlate eqPlate = button.GetComponent<EquipmentCategoryPlate>();
            string id = eqPlate.CategoryRefId;
            // The id is stored in a field so CategoryChange, which takes no arguments, reads the
            // latest selection.
            _selectedCategoryId = id;
            StartCoroutine(CategoryChange());
        }

        IEnumerator CategoryChange()
        {
            _isChanging = true;

            // Any running animations are stopped, cleared, and the list is played, and the loop
            // yields a frame at a time until it reports nothing playing.
            _animations.StopAndClear();
            _animations.ForcePlay();
            while (_animations.IsPlaying())
            {
                yield return new WaitForEndOfFrame();
            }

            ShowCategory(_selectedCategoryId);
            // One frame passes before each plate's localPosition is read below and used as the end
            // point of its move.
            yield return new WaitForEndOfFrame();

            _animations.Clear();
            foreach (Transform plate in ItemsCenterer.transform)
            {
                _animations.Add(
                    NGUITools.AddMissingComponent<UIAnimationMoveAbsolute>(plate.gameObject)
                        .Setup(new Vector2(0, 0), plate.localPosition, 0, 0.3f)
                );
                _animations.Add(
                    NGUITools.AddMissingComponent<UIAnimationScaleAbsolute>(plate.gameObject)
                        .Setup(0.001f, 1.0f, 0, 0.1f)
                );
            }

            _animations.ForcePlay();
            while (_animations.IsPlaying())
            {
                yield return new WaitForEndOfFrame();
            }

            _isChanging = false;
        }

        void ShowCategory(string id)
        {
            List<StoreItemRef> items = Env.play.reference.GetAll<StoreItemRef>();
            // Filters through ShouldShowItemForCategory, then sorts with the play environment's
            // item order before the old plates are replaced.
            items = items.FindAll(i => ShouldShowItemForCategory(i, id));
            items.Sort(Env.play.CompareItemsByOrder);
            RemovePlates();
            foreach (StoreItemRef item in items)
            {
                BigItemPlate plate = BigItemPlate.Create();
                Utils.PlaceUnder(plate.gameObject, ItemsCenterer.transform);
                _plates.Add(plate);
                plate.Init(item);
            }
            ItemsCenterer.Reposition();

            CategoryRef categ = Env.play.reference.Get<CategoryRef>(id);
            // The medkits description is a format string filled with the health of the first
            // MedkitRef; every other category uses its plain localized description.
            if (categ.id == "medkits")
            {
                float heal = Env.play.reference.GetAll<MedkitRef>()[0].health;
                CategoryDescription.nonLocalizedText = Strings.GetStringFormat(categ.lid_description, heal);
            }
            else
            {
                CategoryDescription.nonLocalizedText = Strings.GetString(categ.lid_description);
            }
        }

        private bool ShouldShowItemForCategory(StoreItemRef item, string categoryId)
        {
            if (item.Get_category_id() != categoryId)
            {
                return false;
            }
            // A hidden item is listed only once the player's inventory already holds it; visible
            // items need only the matching category.
            if (item.Get_hidden())
            {
                if (!Env.play.rules.gameState.Inventory.HasItem(item.Get_item_id()))
                {
                    return false;
                }
            }
            return true;
        }
        
        void RemovePlates()
        {
            // Animations are stopped first, since they run on the plates about to be removed.
            _animations.StopAndClear();
            _plates.ForEach(p => p.Remove());
            _plates.Clear();
        }

        void Awake()
        {
            _category = Env.play.reference.Get<CategoryRef>(Config.EQUIPMENT_CATEGORY_ID);
            CategoriesControl.OnSelected += Select;
        }
    }
}
