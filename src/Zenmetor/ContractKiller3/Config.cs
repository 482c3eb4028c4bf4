/*
 * Shared constants: the store category ids for equipment kinds, and a mutable global drag
 * sensitivity that starts at one on both axes.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public static class Config
    {
        public const string EQUIPMENT_CATEGORY_ID = "equipment";
        public const string ARMOR_CATEGORY_ID = "armor";
        public const string KNIVES_CATEGORY_ID = "knives";
        public const string GRENADES_CATEGORY_ID = "grenades";
        public const string ROCKETS_CATEGORY_ID = "rockets";
        public const string MEDKITS_CATEGORY_ID = "medkits";

        public static Vector2 DragSensitivity = Vector2.one;
    }
}
