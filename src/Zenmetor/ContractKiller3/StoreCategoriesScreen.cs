/*
 * Runs the store's category hub screen. Child category plates are collected once in Awake. On each
 * activation every plate is reactivated, the separate equipment plate is wired to open the
 * equipment store, the title animations replay, an override subscription is made and a store
 * launch is reported. The equipment badge is recomputed on each activation and again on every
 * override change, alongside each plate's own badge.
 */
using System;
using System.Linq;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.UIAnimation;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class StoreCategoriesScreen : BaseScreen, 
		IPurchaisingScreen,
		Message.ISubscriber,
		MessageOverrideChanged.ISubscriber
	{
		public UILabel[] TitleLabels;
		public CategoryPlateVisual EquipmentPlate;
		public GameObject Background;
		
		private CategoryPlate[] _plates;
		private CategoryRef _equipmentCategory;
		
		
		public override string TopPanelTitle
		{
			get { return "LID_STORE_CATEGORIES_SCREEN_TITLE"; }
		}
		
		public override BottomBoard.Category BottomBoardCategory
		{
			get { return BottomBoard.Category.Store; }
		}

		public override bool IsCached() { return true; }
		
		protected override void OnActivate()
		{
			foreach(var plate in _plates)
			{
				plate.OnActivate();
			}

			InitEquipmentPlate();
			
			foreach (var label in TitleLabels)
			{
				label.ForEachUIAnimation(a => a.ForcePlay());
			}

			GameMessenger.Get<MessageOverrideChanged>().Subscribe(this);
			
			Env.playhaven.StoreLaunch();
			
			// Disabling and then re-enabling the background fires Unity's OnDisable and OnEnable
			// callbacks on it every time the screen activates.
			Background.SetActive(false);
			Background.SetActive(true);
		}
		
		protected override void OnDeactivate()
		{
			// Drops the override subscription made in OnActivate, so each activation is paired
			// with one unsubscribe.
			GameMessenger.UnsubscribeFromAll(this);
		}

		public CategoryPlate GetPlateForCategory(string categoryId)
		{
			foreach (var plate in _plates)
			{
				if (plate.CategoryId == categoryId)
				{
					return plate;
				}
			}
			// Returns null when no collected plate carries the given id.
			return null;
		}
		
		public void OnOverrideChanged()
		{
			foreach (var plate in _plates)
			{
				plate.RefreshBadge();
			}
			RefreshEquipmentBadge();
		}
		
		private void InitEquipmentPlate()
		{
			EquipmentPlate.Init(
				() => ScreensManager.Instance.SwitchTo<EquipmentStoreScreen>(), 
				_equipmentCategory.lid);
			RefreshEquipmentBadge();
			EquipmentPlate.PlayAppearAnimation();
		}
		
		private void RefreshEquipmentBadge()
		{
			var equipmentIds = new[]
			{
				Config.KNIVES_CATEGORY_ID,
				Config.GRENADES_CATEGORY_ID,
				Config.ROCKETS_CATEGORY_ID,
				Config.MEDKITS_CATEGORY_ID,
				Config.ARMOR_CATEGORY_ID
			};

			// Picks the badged item with the lowest sale order across the five equipment
			// categories, skipping categories that yield null. For example, a knives item with
			// sale order 3 and an armor item with sale order 1 give the armor badge.
			var item = equipmentIds
				.Select(c => Env.play.GetStoreItemWithCategoryBadgeInCategory(Env.play.reference.Get<CategoryRef>(c)))
				.Where(i => i != null)
				.OrderBy(i => i.Get_sale_order())
				.FirstOrDefault();
			
			if (item != null)
			{
				EquipmentPlate.RefreshBadge(
					item.Get_lid_category_badge_text(), 
					item.Get_category_badge_color(), 
					item.Get_category_badge_text_color());
			}
			else
			{
				// With no badged item in any equipment category, the badge is cleared with nulls.
				EquipmentPlate.RefreshBadge(null, null, null);
			}
		}
		
		private void Awake()
		{
			// Plates are gathered only here, so plates added under the screen later are neither
			// activated nor refreshed.
			_plates = GetComponentsInChildren<CategoryPlate>();
			_equipmentCategory = Env.play.reference.Get<CategoryRef>(Config.EQUIPMENT_CATEGORY_ID);
		}
	}
}
