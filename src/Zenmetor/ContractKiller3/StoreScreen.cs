/*
 * Shows a horizontally scrolling grid of store item plates, filtered by category or by craft
 * rules, and drives the detail content panels for the selected plate. Init rebuilds the plates and
 * their tab buttons; it is reached through Init(categoryId), InitAsDrones, InitAsCraft or Reopen.
 * Selection then flows from the TabControl's OnSelected event into Select(TabButton), which passes
 * the chosen item and its pack status to every content panel and to the DLC download manager. Game
 * messages only set a flag, and Update performs the refresh and any deferred selection on the
 * following frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.UIAnimation;
using NGUIControlsLibrary;
using UnityEngine;
using Action = System.Action;

namespace Zenmetor.ContractKiller3
{
	public class StoreScreen : BaseScreen,
		IPurchaisingScreen,
		Message.ISubscriber,
		MessageCountableAmountChanged.ISubscriber,
		MessageIAPPurchaised.ISubscriber,
		MessageItemEquipped.ISubscriber,
		MessageOverrideChanged.ISubscriber,
		MessageWeaponAdded.ISubscriber
	{
		public UIScrollView ScrollView;
		public UIGrid Grid;
		public UIScrollBar ScrollBar;
		public GameObject LeftArrow;
		public GameObject RightArrow;
		public LabelLocalization NothingAvailableLabel;
		public StoreScreenContent[] Contents;
		public DLCDownloadManager DownloadManager;
		public GameObject[] Backgrounds;

		/// <summary>
		/// When false, Select(TabButton) ignores every selection; each Init sets it back to true.
		/// </summary>
		private bool _selectionAllowed;
		private bool _refreshOnNextUpdate;
		/// <summary>
		/// The predicate from the last Init, kept so Reopen can rebuild with the same filter;
		/// OnDeactivate clears it.
		/// </summary>
		private Func<StoreItemRef, bool> _filter;
		private string _screenName;
		
		/// <summary>
		/// The last selected item. OnDeactivate does not clear it, so a later Init reselects it if
		/// it passes the new filter.
		/// </summary>
		private StoreItemRef _itemRef;
		private BaseItemPlate _selectedItem;
		private TabButton _selectedButton;
		private TabControl _tabControl;
		private List<BaseItemPlate> _plates;
		
		private BottomBoard.Category _bottomBoardCategory;
		private UIAnimationMoveHere _bottomAnimation;
		/// <summary>
		/// Item id to select on the next Update; an empty or null value means no selection is
		/// pending.
		/// </summary>
		private string _selectOnNextUpdate;
		private string _screenTitleLid;
		private ScrollViewAutoScroll _autoScroll;
		
		public void SetSCBuyOverride(System.Action scBuyOverride)
		{
			Array.ForEach(Contents, c => c.SetSCBuyOverride(scBuyOverride));
		}

		/// <summary>
		/// Only drone content panels receive the override; the other panels are left untouched.
		/// </summary>
		public void SetCraftOverrideForDrone(System.Action<StoreScreenContent> craftOverride)
		{
			foreach (var content in Contents)
			{
				if (content is StoreScreenContentDrone)
				{
					content.SetCraftOverride(craftOverride);
				}
			}
		}

		public void SetEquipOverrideForDrone(System.Action<StoreScreenContent> equipOverride)
		{
			foreach (var content in Contents)
			{
				if (content is StoreScreenContentDrone)
				{
					content.SetEquipOverride(equipOverride);
				}
			}
		}
		
		public override string TopPanelTitle
		{
			get { return _screenTitleLid; }
		}
		
		public override BottomBoard.Category BottomBoardCategory
		{
			get { return _bottomBoardCategory; }
		}

		public override bool HasBottomBoard
		{
			get
			{
				return false;
			}
		}

		public override bool IsCached() { return true; }
		
		protected override void OnActivate()
		{
			Env.playhaven.StoreLaunch();
		}
			
		protected override void OnDeactivate()
		{
			Array.ForEach(Contents, c => c.Deactivate());
			if (_selectedItem)
			{
				_selectedItem.Selected(false);
			}
			// Clearing _selectedButton means the first selection after reactivation plays no
			// sound.
			_selectedItem = null;
			_selectedButton = null;
			_filter = null;
			
			// unload pack when user exits store
			Env.dlc.dlc.TryUnloadPacks();
		}

		public override string GetScreenName()
		{
			return _screenName;
		}

		private void Awake()
		{
			{
				var panel = ScrollView.GetComponent<UIPanel>();
				var clipRegion = panel.baseClipRegion;
				// Widens the scroll panel's clip region to the full width reported by
				// Utils.GetWidth.
				clipRegion.z = Utils.GetWidth();
				panel.baseClipRegion = clipRegion;
			}

			{
				var gridTransform = Grid.transform;
				var localPosition = gridTransform.localPosition;
				// Uses the grid's cell width as set before Init overwrites it. With width 1024 and
				// cell width 200, x = -412, which is half a cell to the right of -512, the left
				// bound of a 1024-wide region centred on zero.
				localPosition.x = (Grid.cellWidth - Utils.GetWidth())/2;
				gridTransform.localPosition = localPosition;
			}
			
			
			_tabControl = Grid.GetComponent<TabControl>();
			// Every tab selection, including those made from code through the TabControl, is
			// routed into Select(TabButton).
			_tabControl.OnSelected += Select;
			_autoScroll = ScrollView.GetComponent<ScrollViewAutoScroll>();
		}
		
		private void Update()
		{
			// Because messages only set this flag, several messages arriving in one frame produce
			// a single refresh.
			if (_refreshOnNextUpdate)
			{
				Refresh();
				_refreshOnNextUpdate = false;
			}
			if (!string.IsNullOrEmpty(_selectOnNextUpdate))
			{
				// The scroll position is reset before selecting, so the auto-scroll inside
				// Select(TabButton) starts from the grid's reset position.
				ScrollView.ResetPosition();
				Select(_selectOnNextUpdate);
				_selectOnNextUpdate = string.Empty;
			}
		}

		private void Start()
		{
			// These subscriptions last from Start until OnDestroy, not per activation. A message
			// can therefore set the refresh flag while the screen is inactive, and Update acts on
			// it once the object runs again.
			GameMessenger.Get<MessageOverrideChanged>().Subscribe(this);
			GameMessenger.Get<MessageIAPPurchaised>().Subscribe(this);
			GameMessenger.Get<MessageItemEquipped>().Subscribe(this);
			GameMessenger.Get<MessageWeaponAdded>().Subscribe(this);
			GameMessenger.Get<MessageCountableAmountChanged>().Subscribe(this);
		}

		private void OnDestroy()
		{
			GameMessenger.UnsubscribeFromAll(this);
		}

		public void Init(string categoryId)
		{
			_screenName = categoryId;
			var category = Env.play.reference.Get<CategoryRef>(categoryId);
			_screenTitleLid = category.lid;
			_bottomBoardCategory = BottomBoard.Category.None;
			// Keeps only store items whose category id matches exactly.
			Init(s => s.Get_category_id() == categoryId);
		}

		public void InitAsDrones()
		{
			Init("drones");
		}

		public void InitAsCraft()
		{
			_screenName = "Craft";
			_screenTitleLid = "LID_CRAFT_SCREEN_TITLE";
			_bottomBoardCategory = BottomBoard.Category.Craft;
			Init(Env.play.GetCraftCategoryFilter());
		}
		
		private void SortCraftedItems(List<StoreItemRef> input)
		{
			// Orders items by these rules in turn: available items before coming-soon ones, then
			// items with auto-sorting disabled, then items craftable now, then items with enough
			// ingredients, then the higher ingredient amount, then the higher power, and finally
			// ascending order. For example, two craftable items with enough ingredients and
			// amounts 5 and 3 are placed 5 first.
			input.Sort((a, b) =>
			{
				var playRules = Env.play.rules;
				if (!a.coming_soon && b.coming_soon)
					return -1;
				if (!b.coming_soon && a.coming_soon)
					return 1;
				if (a.disable_auto_sorting && !b.disable_auto_sorting)
					return -1;
				if (!a.disable_auto_sorting && b.disable_auto_sorting)
					return 1;
				if (playRules.CanBeCraftedNow(a)&& !playRules.CanBeCraftedNow(b))
					return -1;
				if (!playRules.CanBeCraftedNow(a)&& playRules.CanBeCraftedNow(b))
					return 1;
				if (playRules.IsEnoughIngredients(a.craftRecipe) && !playRules.IsEnoughIngredients(b.craftRecipe))
					return -1;
				if (!playRules.IsEnoughIngredients(a.craftRecipe) && playRules.IsEnoughIngredients(b.craftRecipe))
					return 1;
				if (playRules.GetAmountOfIngredients(a.craftRecipe) > playRules.GetAmountOfIngredients(b.craftRecipe))
					return -1;
				if (playRules.GetAmountOfIngredients(a.craftRecipe) < playRules.GetAmountOfIngredients(b.craftRecipe))
					return 1;
				if (playRules.GetPower(a.id, a as IPowerRef) > playRules.GetPower(b.id, b as IPowerRef))
					return -1;
				if (playRules.GetPower(a.id, a as IPowerRef) < playRules.GetPower(b.id, b as IPowerRef))
					return 1;
				if (a.order > b.order)
					return 1;
				if (a.order < b.order)
					return -1;
				return 0;
			});
		}

		private void Init(Func<StoreItemRef, bool> filter)
		{
			_filter = filter;

			_selectionAllowed = true;

			int num = Env.play.rules.GetPlayerLevel();

			var storeItems = Env.play.reference.GetAll<StoreItemRef>();
			// This order is the base for every screen; FindAll keeps it, and only the craft screen
			// re-sorts afterwards.
			storeItems.Sort(Env.play.CompareItemsByOrder);
			
			// Old plates and buttons are removed first, so repeated Init or Reopen calls do not
			// duplicate them.
			UnityExtensions.DestroyChilds(Grid.transform);
			_tabControl.RemoveAllButtons();
			
			int maxWidth = 0;
			_plates = new List<BaseItemPlate>();

			var inputItems = storeItems.FindAll(it => filter(it));

			if (_bottomBoardCategory == BottomBoard.Category.Craft)
			{
				SortCraftedItems(inputItems);
			}
				
			foreach (var item in inputItems)
			{
				// Hidden items are skipped after filtering, so they get neither a plate nor a tab
				// button.
				if (Env.play.IsHiddenInStore(item))
					continue;

				var plate = CreateItemPlate(item);

				GameObject obj = plate.gameObject;
				Utils.PlaceUnderAndApplyLayer(obj, Grid.transform);
				_plates.Add(plate);
				plate.Init(item, num);
				plate.GetComponent<UIDragScrollView>().scrollView = ScrollView;
				// The widest plate sets a uniform cell width; plates 180 and 240 wide make every
				// cell 240 wide.
				maxWidth = Mathf.Max(plate.CellWidth, maxWidth);

				var button = obj.GetComponent<TabButton>();
				_tabControl.AddButton(button);
			}
			
			Grid.cellWidth = maxWidth;
			Grid.Reposition();
			ScrollView.ResetPosition();
			
			// The previous item is reselected only if it passes the new filter, and that selection
			// waits for Update. Otherwise the first tab is selected at once; with no plates,
			// FirstOrDefault yields null.
			if (_itemRef != null && filter(_itemRef))
			{
				SelectAfterUpdate(_itemRef.Get_item_id());
			}
			else
			{
				_tabControl.SelectItem(_tabControl.Items.FirstOrDefault(), true);
			}
			
			// An empty tab list shows the "nothing available" label and switches to background 0.
			var thereIsNoWeapons = _tabControl.Items.Count == 0;
			NothingAvailableLabel.gameObject.SetActive(thereIsNoWeapons);
			if (thereIsNoWeapons)
			{
				SetBackground(0);
			}
			
			// The slide animation component is added and played only at UI animation quality
			// levels above zero.
			if (Env.qualitySettings.Quality.currentQuality.uiAnimationsLod > 0)
			{
				_bottomAnimation = NGUITools.AddMissingComponent<UIAnimationMoveHere>(ScrollView.transform.parent.gameObject);
				_bottomAnimation
					.Setup(0, -300, 0, 0.5f, Interpolators.EasingType.CircularOut)
					.SetSkipFrame(2)
					.Play();
			}
		}

		public void SetSelectionAllowed(bool allowed)
		{
			_selectionAllowed = allowed;
		}
		
		public void SelectAfterUpdate(string itemId)
		{
			_selectOnNextUpdate = itemId;
		}
		
		/// <summary>
		/// Performs a linear search by item id; an id matching no plate is silently ignored.
		/// </summary>
		public void Select(string itemId)
		{
			TabButton button = null;
			foreach (var item in _tabControl.Items)
			{
				if (item.GetComponent<BaseItemPlate>().Item.Get_item_id() == itemId)
				{
					button = item;
					break;	
				}
			}
			if (button == null)
				return;

			_tabControl.SelectItem(button, true, true);
		}
		
		public void Select(TabButton button)
		{
			if (!_selectionAllowed || button == null)
			{
				return;
			}

			if (_selectedButton != null)
			{
				// play sound only if selecting another item (not on first selection and not on update)
				UIButtonSound.PlaySound(UIButtonSound.ButtonSound.Store);
			}
			
			_selectedButton = button;
			if (_selectedItem != null)
			{
				_selectedItem.Selected(false);
			}
			
			// The previous plate was deselected above, so only the new plate ends up marked as
			// selected.
			_selectedItem = _selectedButton.GetComponent<BaseItemPlate>();
			_itemRef = _selectedItem.Item;
			SetProperBackground();
			var entity = Env.play.reference.Get<EntityRef>(_itemRef.Get_item_id());
			var status = DLCDownloadManager.GetItemPackStatus(entity);

			// Every content panel gets the item, its DLC pack status, and Refresh and Reopen as
			// callbacks, so a panel can trigger either action itself.
			Array.ForEach(Contents, c => c.Init(_itemRef, status, Refresh, Reopen));
			// Only pack references pass a pack id; for all other items the download manager
			// receives null.
			DownloadManager.Init(OnDLCStateChanged, entity is IPackRef ? (entity as IPackRef).pack_id : null );
			_autoScroll.ScrollTo(_selectedItem.transform);
			_selectedItem.Selected(true);
		}

		public void OnOverrideChanged()
		{
			RefreshOnNextUpdate();
		}
		
		public void OnIAPPurchaised()
		{
			RefreshOnNextUpdate();
		}
		
		public void OnWeaponAdded(string itemId)
		{
			RefreshOnNextUpdate();
		}
		
		public void OnItemEquipped(string itemId)
		{
			RefreshOnNextUpdate();
		}
		
		public void OnCountableAmountChanged(string id, int amount)
		{
			RefreshOnNextUpdate();
		}

		public void Reopen()
		{
			Init(_filter);
		}

		public void OnScrolled()
		{
			// The left arrow hides at scroll value 0 and the right arrow hides at 1; both show in
			// between.
			LeftArrow.SetActive(ScrollBar.value > 0);
			RightArrow.SetActive(ScrollBar.value < 1);
		}
		
		private void OnDLCStateChanged()
		{
			// Re-running selection on the current button reinitialises every panel with the
			// changed pack status.
			Select(_selectedButton);
		}

		private BaseItemPlate CreateItemPlate(StoreItemRef storeItem)
		{
			// Find may return null. In that case none of the type checks below match, and an item
			// that is neither coming soon nor a box or pack gets a weapon plate.
			var item = Env.play.reference.Find<EntityRef>(storeItem.Get_item_id());

			// The checks are tried in order, so a coming-soon item gets that plate even if it is
			// also a box or a craftable weapon.
			if (storeItem.Get_coming_soon()) 
			{
				return ComingSoonItemPlate.Create();
			}
			
			if (storeItem is MysteryBoxRef || storeItem is ItemPackRef)
			{
				return MysteryBoxItemPlate.Create();
			}

			if (item is PlayerWeaponRef && Env.play.rules.CanBeCrafted(storeItem))
			{
				return CraftableItemPlate.Create();
			}

			if (item is InventoryDroneRef)
			{
				return DroneItemPlate.Create();
			}
			
			return WeaponItemPlate.Create();

		}
		

		private void RefreshOnNextUpdate()
		{
			_refreshOnNextUpdate = true;
		}

		private void Refresh()
		{
			Array.ForEach(Contents, c => c.Refresh());
			if (_selectedItem != null)
			{
				_selectedItem.Refresh();
			}
			// The selected plate is also in _plates, so it is refreshed here again.
			foreach (var plate in _plates)
			{
				plate.Refresh();
			}
		}
		
		private PlayerWeaponDescriptor GetDescriptor()
		{
			return Env.player.GetWeapon(_itemRef.Get_item_id());
		}

		private void SetProperBackground()
		{
			int bg;
			// Background 1 is used when nothing is selected, for craftable items and for drones;
			// all other items use background 0.
			if (_itemRef == null || Env.play.rules.CanBeCrafted(_itemRef) ||
			    _itemRef.item is InventoryDroneRef)
			{
				bg = 1;
			}
			else
			{
				bg = 0;
			}
			SetBackground(bg);
		}

		private void SetBackground(int num)
		{
			for (int i = 0; i < Backgrounds.Length; i++)
			{
				var bg = Backgrounds[i];
				bg.SetActive(i == num);
				// On one specific device model, the background named StoreBackground2 is moved to
				// z = 1.
				if (SystemInfo.deviceModel.Equals("Amazon KFTT") && bg.name.Equals("StoreBackground2"))
				{
					bg.transform.position = new Vector3(bg.transform.position.x, bg.transform.position.y, 1);
				}
			}
		}
	}
}
