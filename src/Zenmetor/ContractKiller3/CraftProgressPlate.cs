/*
 * Shows how many craft ingredients of a store item are found out of the recipe total, as text and
 * as a slider. When parts were just added, both animate from the old count to the new one. Items
 * that cannot be crafted hide the plate.
 */
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Zenmetor.UIAnimation;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
	public class CraftProgressPlate : MonoBehaviour {
		public const string PREFAB_PATH = "GUI/Menu/Prefabs/CraftProgressPlate";

		public LabelLocalization Label;
		public UISlider Slider;

		StoreItemRef _item;

		public static CraftProgressPlate Create(Transform parent) {
			var go = Utils.LoadAndInstantiate(PREFAB_PATH);
			Utils.PlaceUnderAndApplyLayer(go, parent);
			return go.GetComponent<CraftProgressPlate>();
		}

		public void Init(StoreItemRef item) {
			Init(item, 0);
		}

		/// <summary>
		/// addedParts is how many of the found ingredients are new; 0 shows the current state with
		/// no animation.
		/// </summary>
		public void Init(StoreItemRef item, int addedParts) {
			_item = item;

			var canBeCrafted = Env.play.rules.CanBeCrafted(item);
			gameObject.SetActive(canBeCrafted);
			if (canBeCrafted) {
				Fill(addedParts);
			}
		}

		void Fill(int addedParts) {
			var found = Env.play.GetAvailableIngredientsCount(_item.craftRecipe);
			var ingredientsTotal = Env.play.GetSumIngedientsCount(_item.craftRecipe);

			addedParts = Mathf.Min(addedParts, found); // we can not offer more than found
			// Parts found beyond the recipe total are taken from the added ones first. For
			// example, found 7, total 5 and added 3: added becomes 3 - 2 = 1 and found becomes 5,
			// so the display runs from 4/5 to 5/5.
			addedParts = Mathf.Max(0, addedParts - Mathf.Max(found - ingredientsTotal, 0)); // extra hard to consume rule
			found = Mathf.Min(found, ingredientsTotal);

			float delay = 0.3f;
			float duration = 1.2f;

			// animated fragments count
			var text = Strings.GetString("LID_CRAFT_PARTS_FOUND");
			// The text starts at the count before the addition; the animation then counts up to
			// the new one after the delay.
			Label.nonLocalizedText = string.Format(text, found - addedParts, ingredientsTotal);
			if (addedParts > 0) {
				var anim = Label.gameObject.AddComponent<UIAnimationCountText>();
				anim.Setup(found - addedParts, found, delay, duration, Interpolators.EasingType.Linear, (f) => {
					return string.Format(text, Mathf.RoundToInt(f), ingredientsTotal);
				});
				// The text and slider animations share the same delay, duration and three skipped
				// frames, so they move together.
				anim.SetSkipFrame(3);
				anim.ForcePlay();
			}

			var oldValue = (float)(found - addedParts) / ingredientsTotal;
			var newValue = (float)found / ingredientsTotal;
			Slider.value = oldValue;

			// The fill is hidden entirely when nothing is found.
			Slider.foregroundWidget.gameObject.SetActive(found > 0);
			if (addedParts > 0) {
				var animProgress = NGUITools.AddMissingComponent<UIAnimationCustomFieldFloat>(Slider.gameObject);
				animProgress.from = oldValue;
				animProgress.to = newValue;
				animProgress.component = Slider;
				animProgress.field = "value";
				animProgress.easingType = Interpolators.EasingType.Linear;
				animProgress.duration = duration;
				animProgress.delayAfterStart = delay;
				animProgress.skipFramesAfterStart = 3;
				animProgress.Play();
			}
		}
	}
}
