/*
 * Rebuilds its ingredient list from convertedList each time Refresh runs, honouring any override
 * for that property, and asserts that the list is not empty.
 */
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
    public class CraftRecipeRef : EntityRef, IOverridableRef
    {
        public string convertedList;
        public List<Ingredient> ingredients = new List<Ingredient>();

        public void Refresh()
        {
            // Ingredients stay empty until Refresh runs, and Refresh needs reference to be set
            // first.
            ingredients = RefUtils.ReadAll<Ingredient>(Get_convertedList());
            Assertion.Check(ingredients.Count > 0, string.Format("Empty CraftRecipeRef: {0}, no ingredients, WTF?", id));

            ingredients.ForEach(i => reference.Get<CraftPartRef>(i.craftPartId));
        }

        public class Ingredient
        {
            public string craftPartId;
            public int amount;
        }

        public string Get_convertedList()
        {
            return GetOverrideOrDefault("convertedList", convertedList);
        }
    }
}
