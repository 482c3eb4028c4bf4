/*
 * Describes one store entry: what it sells, where it is listed, its badges, prices in SC, HC and
 * TC, visibility rules, pack and craft recipe. Almost every field has a Get_ accessor that asks
 * the reference for an override keyed by this id and the field name, falling back to the field, so
 * callers should read through Get_ rather than the raw field. Refresh resolves the item, checks
 * the category and pack, and picks up the recipe. It relies on reference, so CacheReference must
 * come first, and it must run again for the item and recipe to follow changed overrides.
 */
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3.Model
{
    public class StoreItemRef : EntityRef, ILocRef, IOverridableRef, IPackRef
    {
        public bool disable_auto_sorting;
        public string item_id;
        public string category_id;
        public int order;
        public int amount;

        /// <summary>
        /// The lid_ fields hold localization ids; none is resolved to text here.
        /// </summary>
        public string lid_amounts;
        public string lid_info;

        public string lid_badge_text;
        public string lid_category_badge_text;
        public string badge_color;
        public string badge_text_color;
        public string category_badge_color;
        public string category_badge_text_color;
        public string lid_store_badge_text, lid_craft_badge_text, lid_box_badge_text;

        public int sale_order;
        public int sale_percent;

        /// <summary>
        /// There are three currency columns per price kind, and each value has its own override
        /// key, such as "price_HC".
        /// </summary>
        public int price_SC, price_HC, price_TC;
        public int new_price_SC, new_price_HC, new_price_TC;
        public int level_lock_SC, level_lock_HC, level_lock_TC;

        public string icon_large_path, icon_small_path;

        /// <summary>
        /// hidden and its two mission fields are raw data; nothing in this class decides visibility
        /// from them.
        /// </summary>
        public bool hidden;
        public string hidden_before_mission;
        public string hidden_after_mission;

        public bool redirect_enabled;
        public bool redirect_to_campaign;

        public bool coming_soon;
        public string locked_by_chapter;

        public int timer;
        public string recipe_id;

        /// <summary>
        /// Set only by Refresh and null until it runs. It may be any EntityRef kind, so callers
        /// test its type, as CraftPartRef does with is.
        /// </summary>
        public EntityRef item { get; private set; }

        /// <summary>
        /// Null when the recipe id is null or empty; otherwise it is the CraftRecipeRef the
        /// reference returns for that id.
        /// </summary>
        public CraftRecipeRef craftRecipe { get; private set; }

        /// <summary>
        /// Each accessor passes the field name as the key: Get_order reads the override "order" for
        /// this id and returns order when none applies.
        /// </summary>
        public string Get_item_id() { return GetOverrideOrDefault("item_id", item_id); }
        public string Get_category_id() { return GetOverrideOrDefault("category_id", category_id); }
        public int Get_order() { return GetOverrideOrDefault("order", order); }
        public int Get_amount() { return GetOverrideOrDefault("amount", amount); }
        /// <summary>
        /// lid comes from ILocRef as a property, while Get_lid lets an override replace it.
        /// </summary>
        public string lid { get; set; }
        public string Get_lid() { return GetOverrideOrDefault("lid", lid); }
        public string Get_lid_amounts() { return GetOverrideOrDefault("lid_amounts", lid_amounts); }
        public string Get_lid_info() { return GetOverrideOrDefault("lid_info", lid_info); }
        public string Get_lid_badge_text() { return GetOverrideOrDefault("lid_badge_text", lid_badge_text); }
        public string Get_lid_category_badge_text() { return GetOverrideOrDefault("lid_category_badge_text", lid_category_badge_text); }
        public string Get_badge_color() { return GetOverrideOrDefault("badge_color", badge_color); }
        public string Get_badge_text_color() { return GetOverrideOrDefault("badge_text_color", badge_text_color); }
        public string Get_category_badge_color() { return GetOverrideOrDefault("category_badge_color", category_badge_color); }
        public string Get_category_badge_text_color() { return GetOverrideOrDefault("category_badge_text_color", category_badge_text_color); }

        public string Get_lid_store_badge_text() { return GetOverrideOrDefault("lid_store_badge_text", lid_store_badge_text); }
        public string Get_lid_craft_badge_text() { return GetOverrideOrDefault("lid_craft_badge_text", lid_craft_badge_text); }
        public string Get_lid_box_badge_text() { return GetOverrideOrDefault("lid_box_badge_text", lid_box_badge_text); }

        public int Get_sale_order() { return GetOverrideOrDefault("sale_order", sale_order); }
        public int Get_sale_percent() { return GetOverrideOrDefault("sale_percent", sale_percent); }

        public int Get_price_SC() { return GetOverrideOrDefault("price_SC", price_SC); }
        public int Get_price_HC() { return GetOverrideOrDefault("price_HC", price_HC); }
        public int Get_price_TC() { return GetOverrideOrDefault("price_TC", price_TC); }

        public int Get_new_price_SC() { return GetOverrideOrDefault("new_price_SC", new_price_SC); }
        public int Get_new_price_HC() { return GetOverrideOrDefault("new_price_HC", new_price_HC); }
        public int Get_new_price_TC() { return GetOverrideOrDefault("new_price_TC", new_price_TC); }

        public int Get_level_lock_SC() { return GetOverrideOrDefault("level_lock_SC", level_lock_SC); }
        public int Get_level_lock_HC() { return GetOverrideOrDefault("level_lock_HC", level_lock_HC); }
        public int Get_level_lock_TC() { return GetOverrideOrDefault("level_lock_TC", level_lock_TC); }

        public string Get_icon_large_path() { return GetOverrideOrDefault("icon_large_path", icon_large_path); }
        public string Get_icon_small_path() { return GetOverrideOrDefault("icon_small_path", icon_small_path); }

        /// <summary>
        /// Refresh checks the overridable pack id against the PackRefs, while icon_pack_id is not
        /// checked here.
        /// </summary>
        public string pack_id { get; set; }
        public string Get_pack_id() { return GetOverrideOrDefault("pack_id", pack_id); }

        public string icon_pack_id { get; set; }
        public string Get_icon_pack_id() { return GetOverrideOrDefault("icon_pack_id", icon_pack_id); }

        public bool Get_hidden() { return GetOverrideOrDefault("hidden", hidden); }
        public string Get_hidden_before_mission() { return GetOverrideOrDefault("hidden_before_mission", hidden_before_mission); }
        public string Get_hidden_after_mission() { return GetOverrideOrDefault("hidden_after_mission", hidden_after_mission); }
		public bool Get_redirect_enabled () { return GetOverrideOrDefault("redirect_enabled", redirect_enabled); }
        public bool Get_redirect_to_campaign() { return GetOverrideOrDefault("redirect_to_campaign", redirect_to_campaign); }
        public bool Get_coming_soon() { return GetOverrideOrDefault("coming_soon", coming_soon); }
        public string Get_locked_by_chapter() { return GetOverrideOrDefault("locked_by_chapter", locked_by_chapter); }
        public int Get_timer() { return GetOverrideOrDefault("timer", timer); }
        public string Get_recipe_id() { return GetOverrideOrDefault("recipe_id", recipe_id); }

        /// <summary>
        /// Only stores the reference; the lookups happen in Refresh.
        /// </summary>
        public override void CacheReference(IReference iReference)
        {
            base.CacheReference(iReference);
        }

        public virtual void Refresh()
        {
            // Each id below is read through its Get_ accessor, so an override changes what is
            // resolved.
            string itemId = Get_item_id();
            Assertion.Check(!string.IsNullOrEmpty(itemId), "StoreItem \"" + id + "\" has no item_id!");

            item = reference.Get<EntityRef>(itemId);
            Assertion.Check(item != null, "Can't find item for store item:(" + id + ") with id:(" + itemId + ")");

            // This local hides the category_id field for the rest of the method. The CategoryRef
            // is only checked, not kept.
            string category_id = Get_category_id();
            Assertion.Check(!string.IsNullOrEmpty(category_id), "Item:(" + id + ") has no category_id!");

            CategoryRef category = reference.Get<CategoryRef>(category_id);
            Assertion.Check(category != null, "Can't find ref for category:(" + category_id + ") in store item:(" + id + ")");

            string packId = Get_pack_id();
            // A store item need not belong to a pack; only a non-empty pack id is looked up.
            if (!string.IsNullOrEmpty(packId))
            {
                var pack = reference.Get<PackRef>(packId);
                Assertion.Check(pack != null, "Can't find pack for store item:(" + id + ") with id:(" + packId + ")");
            }

            string recipeId = Get_recipe_id();
            // Unlike item and category, a missing recipe is not asserted.
            craftRecipe = !string.IsNullOrEmpty(recipeId) ? reference.Get<CraftRecipeRef>(recipeId) : null;
        }
    }
}
