using System.Collections.Generic;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3.Game.Server
{
    /// <summary>
    /// Данные об инвентаре одного из видов сущностей
    /// </summary>
    [System.Serializable]
    public class InventoryData
    {
        [SerializeField]
        string _equippedArmorId;

        [SerializeField]
        string _equippedDrone;

        [SerializeField]
        string _equippedBaseUnitSet;

        [SerializeField]
        string _baseRoomSet;

        /// <summary>
        /// Several weapons can be equipped at once. EquipWeapon keeps these ids unique and limited
        /// to owned weapons.
        /// </summary>
        [SerializeField]
        List<string> _equippedWeaponIds = new List<string>();

        [SerializeField]
        List<string> _weapons = new List<string>();

        [SerializeField]
        List<string> _weaponUpgrades = new List<string>();

        [SerializeField]
        List<string> _baseUnitSets = new List<string>();

        [SerializeField]
        List<string> _baseUnitSetsUpgrades = new List<string>();

        [SerializeField]
        List<string> _earlyUnlockItems = new List<string>();

        /// <summary>
        /// Maps item id to count. ClearCountable and ConsumeItem can leave entries at 0, and only
        /// RemoveCountableItem deletes a key once it reaches zero or below.
        /// </summary>
        [SerializeField]
        Dictionary<string, int> _countableItems = new Dictionary<string, int>();

        /// <summary>
        /// At most one entry per Id, because AddArmor resets an existing entry instead of adding a
        /// second one.
        /// </summary>
        [SerializeField]
        List<ArmorData> _armors = new List<ArmorData>();

        [SerializeField]
        int _hardCurrency;
        [SerializeField]
        int _softCurrency;
        [SerializeField]
        int _thirdCurrency;


        /// <summary>
        /// Returns the internal list. Equipping or unequipping while enumerating the result throws.
        /// </summary>
        public IEnumerable<string> GetEquippedWeaponIds()
        {
            return _equippedWeaponIds;
        }

        public IEnumerable<string> GetAllWeapons()
        {
            return _weapons;
        }

        /// <summary>
        /// Returns false both for a weapon that is already equipped and for one that is not owned.
        /// </summary>
        public bool CanWeaponBeEquipped( string id )
        {
            if(_equippedWeaponIds.Contains(id))
            {
                return false;
            }

            return HasWeapon(id);
        }

        /// <summary>
        /// Надеть оружие
        /// </summary>
        /// <param name="id">Id оружия</param>
        public void EquipWeapon( string id )
        {
            // Equipping an unowned or already equipped weapon is silently ignored.
            if( CanWeaponBeEquipped(id) )
            {
                _equippedWeaponIds.Add(id);
            }
        }

        /// <summary>
        /// Снять оружие
        /// </summary>
        /// <param name="id">Id оружия</param>
        public void UnequipWeapon( string id )
        {
            // Removing an id that is not equipped does nothing. The weapon stays owned either way.
            _equippedWeaponIds.Remove(id);
        }

        /// <summary>
        /// Проверить наличие указанного оружия в инвентаре. Доступно оружие,
        /// которое одето или было одето в прошлом
        /// </summary>
        /// <param name="id">Id оружия</param>
        /// <returns>true - оружие есть, иначе false</returns>
        public bool HasWeapon( string id )
        {
            return _weapons.Contains(id);
        }

        /// <summary>
        /// Добавить оружие, не надевая его
        /// </summary>
        /// <param name="id">Id оружия</param>
        public void AddWeapon( string id )
        {
            // Duplicates are not checked here. CanWeaponBeAdded tells whether the id is already
            // owned.
            _weapons.Add(id);
        }

        public void ClearWeaponUpgrades()
        {
            _weaponUpgrades.Clear();
        }

        public void ClearBaseUpgrades()
        {
            _baseUnitSetsUpgrades.Clear();
        }

        /// <summary>
        /// Добавить улучшение оружия
        /// </summary>
        /// <param name="id">Id улучшения оружия</param>
        public void AddWeaponUpgrade( string id )
        {
            // Duplicates are allowed, and RemoveWeaponUpgrade then removes only one copy.
            _weaponUpgrades.Add(id);
        }

        /// <summary>
        /// Получить список идентификаторов всех улучшений
        /// </summary>
        /// <returns>Идентификаторы улучшений</returns>
        public List<string> GetWeaponUpgrades()
        {
            // Returns the internal list itself, so changing it changes the inventory.
            return _weaponUpgrades;
        }

        /// <summary>
        /// Убрать улучшение оружия из инвентаря
        /// </summary>
        /// <param name="id">Id улучшения оружия</param>
        public void RemoveWeaponUpgrade( string id )
        {
            _weaponUpgrades.Remove(id);
        }

        /// <summary>
        /// Builds a new list on every call, with weapon upgrades first and then base upgrades.
        /// HasUpgrade pays this cost each time.
        /// </summary>
        public List<string> GetAllUpgrades()
        {
            List<string> allUpgrades = new List<string>(_weaponUpgrades);
            allUpgrades.AddRange(_baseUnitSetsUpgrades);
            return allUpgrades;
        }

        /// <summary>
        /// Проверить добавление оружия в инвентарь на возможность добавления повторного
        /// добавления 
        /// </summary>
        /// <param name="id">Id оружия</param>
        /// <returns>true - оружие не добавлено в инвентарь, false - оружие уже есть в инвентаре</returns>
        public bool CanWeaponBeAdded( string id )
        {
            return HasWeapon(id) == false;
        }

        public bool CanBaseUnitSetBeEquipped( string id )
        {
            // Returns false when the set is already equipped, so re-equipping it is a no-op.
            if(_equippedBaseUnitSet == id)
            {
                return false;
            }

            return HasUnitSet(id);
        }

        /// <summary>
        /// Надеть набор юнитов
        /// </summary>
        /// <param name="id">Id набор юнитов</param>
        public void EquipBaseUnitSet( string id )
        {
            if(CanBaseUnitSetBeEquipped(id))
            {
                _equippedBaseUnitSet = id;
            }
        }

        /// <summary>
        /// Добавить набор юнитов, не надевая его
        /// </summary>
        /// <param name="id">Id набор юнитов</param>
        public void AddBaseUnitSet( string id )
        {
            _baseUnitSets.Add(id);
        }
        
        /// <summary>
        /// Replaces ownership rather than adding to it: afterwards the only owned set is id. The
        /// add must come before the equip because EquipBaseUnitSet requires ownership.
        /// </summary>
        public void SetAndEquipBaseUnitSet( string id )
        {
            _baseUnitSets.Clear();
            AddBaseUnitSet(id);
            EquipBaseUnitSet(id);
        }

        /// <summary>
        /// Добавить улучшение юнита
        /// </summary>
        /// <param name="id">Id улучшения юнита</param>
        public void AddBaseUpgrade( string id )
        {
            _baseUnitSetsUpgrades.Add(id);
        }

        public void SetBaseRoomSet(string id)
        {
            // The id is not checked against owned or reference data.
            _baseRoomSet = id;
        }

        /// <summary>
        /// Получить список идентификаторов всех базовых улучшений
        /// </summary>
        /// <returns>Идентификаторы улучшений</returns>
        public List<string> GetBaseUpgrades()
        {
            return _baseUnitSetsUpgrades;
        }

        /// <summary>
        /// Убрать улучшение юнита из инвентаря
        /// </summary>
        /// <param name="id">Id улучшения юнита</param>
        public void RemoveBaseUpgrade( string id )
        {
            _baseUnitSetsUpgrades.Remove(id);
        }

        /// <summary>
        /// Проверить добавление набора юнитов в инвентарь на возможность повторного добавления 
        /// </summary>
        /// <param name="id">Id набора юнитов</param>
        /// <returns>true - набор не добавлен в инвентарь, false - набор уже есть в инвентаре</returns>
        public bool CanBaseUnitSetBeAdded( string id )
        {
            return HasUnitSet(id) == false;
        }

        public void AddEarlyUnlockItem(string id)
        {
            _earlyUnlockItems.Add(id);
        }

        public bool CanBeEarlyUnlockItemAdded(string id)
        {
            return HasEarlyUnlockItem(id) == false;
        }

        /// <summary>
        /// Очистить количественные предметы, обнулив их поштучно
        /// (нужно для того, чтобы отследить появление новых предметов
        /// при входе в инвентарь после обновления состояния игрока
        /// </summary>
        public void ClearCountable()
        {
            // Keys are copied first because writing to a Dictionary while enumerating its Keys
            // throws. Entries are set to zero, not removed, as the summary requires.
            List<string> ids = new List<string>(_countableItems.Keys);
            foreach(string id in ids)
            {
                _countableItems[id] = 0;
            }
        }

        /// <summary>
        /// Добавить количественный предмет
        /// </summary>
        /// <param name="itemType">Тип предмета</param>
        /// <param name="amount">Количество предметов, которое нужно добавить</param>
        public void AddCountableItem( CountableItem.Type itemType, int amount )
        {
            string id = CountableItem.id(itemType);
            AddCountableItem(id, amount);
        }

        /// <summary>
        /// Добавить количественный предмет
        /// </summary>
        /// <param name="id">Id типа предмета</param>
        /// <param name="amount">Количество предметов, которое нужно добавить</param>
        public void AddCountableItem( string id, int amount )
        {
            // Negative or overflowing amounts are not checked. A count can drop below zero here
            // and the entry is kept.
            if( _countableItems.ContainsKey(id))
            {
                 _countableItems[id] += amount;
            }
            else
            {
                _countableItems.Add(id, amount);
            }
        }

        /// <summary>
        /// Убрать количественный предмет из инвентаря
        /// </summary>
        /// <param name="id">Id типа предмета</param>
        /// <param name="amount">Количество предметов, которое нужно убрать</param>
        public void RemoveCountableItem( string id, int amount )
        {
            // Unknown ids are ignored. For example, a count of 3 with 5 removed deletes the entry
            // instead of storing -2.
            if( _countableItems.ContainsKey(id))
            {
                 _countableItems[id] -= amount;
                 if(_countableItems[id] <= 0)
                 {
                    _countableItems.Remove(id);
                 }
            }
        }

        /// <summary>
        /// Удалить экипированную броню из инвентаря
        /// </summary>
        public void RemoveEquippedArmor()
        {
            // If the equipped id matches no armor, nothing changes.
            RemoveArmor(_equippedArmorId);
        }

        /// <summary>
        /// Удалить броню из инвентаря игрока
        /// </summary>
        /// <param name="id">Идентификатор брони</param>
        public void RemoveArmor(string id)
        {
            ArmorData data = GetArmor(id);
            if (data != null)
            {
                _armors.Remove(data);
                // The equipped id is cleared only when the removed armor was the equipped one.
                if( id == _equippedArmorId )
                {
                    _equippedArmorId = string.Empty;
                }
            }
        }

        /// <summary>
        /// Добавить броню в инвентарь
        /// </summary>
        /// <param name="data">Информация о новой броне</param>
        public void AddArmor( ArmorData data )
        {
            // Re-adding an existing id resets the stored object and discards the passed data. The
            // list never holds two entries with the same Id.
            ArmorData armor = GetArmor(data.Id);
            if(armor != null)
            { 
                armor.Reset();
            }
            else
            {
                _armors.Add(data);
            }
        }

        public void ClearCurrency()
        {
            _softCurrency = 0;
            _hardCurrency = 0;
            _thirdCurrency = 0;
        }

        /// <summary>
        /// The setters are empty, so balances change only through the Add, Consume and Clear
        /// methods.
        /// </summary>
        public int SoftCurrency { get { return _softCurrency; } private set{} }

        public int HardCurrency { get { return _hardCurrency; } private set{} }

        public int ThirdCurrency { get { return _thirdCurrency; } private set{} }

        /// <summary>
        /// Добавить игровую валюту в инвентарь
        /// </summary>
        public void AddSoftCurrency(int amount)
        {
            // None of the Add or Consume methods check the sign or overflow, so Consume can take a
            // balance below zero.
            _softCurrency+=amount;
        }

        /// <summary>
        /// Добавить игровую валюту в инвентарь
        /// </summary>
        public void AddHardCurrency(int amount)
        {
            _hardCurrency+=amount;
        }

        /// <summary>
        /// Добавить игровую валюту в инвентарь
        /// </summary>
        public void AddThirdCurrency(int amount)
        {
            _thirdCurrency+=amount;
        }

        /// <summary>
        /// Потратить игровую валюту в инвентаре
        /// </summary>
        public void ConsumeThirdCurrency(int amount)
        {
            _thirdCurrency-=amount;
        }

        /// <summary>
        /// Потратить игровую валюту в инвентаре
        /// </summary>
        public void ConsumeSoftCurrency(int amount)
        {
            _softCurrency-=amount;
        }

        /// <summary>
        /// Потратить игровую валюту в инвентаре
        /// </summary>
        public void ConsumeHardCurrency(int amount)
        {
            _hardCurrency-=amount;
        }

        /// <summary>
        /// Получить количество количественного предмета
        /// </summary>
        /// <param name="id">Идентификатор типа предмета</param>
        /// <returns>количество предметов или 0 если их нет</returns>
        public int GetCountableItemCount( string id )
        {
            // TryGetValue leaves 0 when the id is missing, so a missing id and a stored 0 return
            // the same result.
            int count = 0;
            _countableItems.TryGetValue(id, out count);
            return count;
        }

        /// <summary>
        /// Получить информацию о броне
        /// </summary>
        /// <param name="id">Id брони</param>
        /// <returns>Информация о броне</returns>
        public ArmorData GetArmor( string id )
        {
            // Returns the first armor with a matching Id, or null when there is none.
            return _armors.Find( a => a.Id == id );
        }

        /// <summary>
        /// Получить информацию об экипированной броне
        /// </summary>
        /// <returns>Информация об экипированной броне</returns>
        public ArmorData GetEquippedArmor()
        {
            return GetArmor(_equippedArmorId);
        }

        /// <summary>
        /// Returns the same value as GetEquippedDroneId.
        /// </summary>
        public string GetUquippedDrone()
        {
            return _equippedDrone;
        }


        /// <summary>
        /// Countable items, drones included, are not counted here. Only armor, weapons, unit sets
        /// and early-unlock items are checked.
        /// </summary>
        public bool HasItem( string id )
        {
            return HasArmor(id) ||
                   HasWeapon(id) ||
                   HasUnitSet(id) || 
                   HasEarlyUnlockItem(id);
        }

        public bool HasUpgrade( string id )
        {
            return GetAllUpgrades().Contains(id);
        }


        /// <summary>
        /// Проверить экипирован ли предмет
        /// </summary>
        /// <param name="id">ID предмета</param>
        /// <returns>true если предмет экипирован, иначе false</returns>
        public bool IsItemEquipped( string id )
        {
            // The base unit set is not checked, so an equipped unit set reports false.
            if( _equippedArmorId == id )
            {
                return true;
            }
            if(_equippedWeaponIds.Contains(id))
            {
                return true;
            }
            if(_equippedDrone == id)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Проверить надетие брони, наличие брони в инвентаре
        /// </summary>
        /// <param name="id">Id брони</param>
        /// <returns>true - броня есть, иначе false</returns>
        public bool CanArmorBeEquipped( string id )
        {
            // Unlike weapons, armor that is already equipped still returns true, and equipping it
            // again changes nothing.
            return HasArmor(id);
        }

        /// <summary>
        /// Надеть броню
        /// </summary>
        /// <param name="id">Id брони</param>
        public void EquipArmor( string id )
        {
            if( CanArmorBeEquipped(id) )
            {
                _equippedArmorId = id;
            }
        }

        public bool CanDroneBeEquipped( string id )
        {
            // Drones are countable items and can be equipped while their count is above zero.
            // Equipping does not consume one.
            return GetCountableItemCount(id) > 0;
        }

        public void EquipDrone( string id )
        {
            if(CanDroneBeEquipped(id))
            {
                _equippedDrone = id;
            }
        }

        public void UnequipDrone()
        {
            // Empty string marks no drone, the same value Clear uses.
            _equippedDrone = string.Empty;
        }

        public void RemoveAllCountableItemsOfType<T>(IReference reference) where T : EntityRef
        {
            // Removes every id of type T found in the reference data, whether or not it is held.
            List<string> ids = reference.GetAllIds<T>();
            foreach( string id in ids )
            {
                _countableItems.Remove(id);
            }
        }

        public Dictionary<T, int> GetAllCountableItemsOfType<T>(IReference reference, System.Func<T,bool> condition) where T : EntityRef
        {
            Dictionary<T, int> foundItems = new Dictionary<T, int>();
            // Keys that do not resolve to a T are skipped, and a null condition accepts
            // everything. Entries with a count of zero are still returned.
            foreach(KeyValuePair<string, int> pair in _countableItems)
            {
                T item = reference.Get<EntityRef>(pair.Key) as T;
                if(item != null)
                {
                    if(condition != null && !condition(item))
                    {
                        continue;
                    }
                    foundItems.Add(item, pair.Value);
                }
            }

            return foundItems;
        }

        public void ConsumeItem( string id, int count )
        {
            // Unlike RemoveCountableItem, the key is kept at zero. For example, consuming 2 of 2
            // leaves the entry with a count of 0.
            Assertion.Check(_countableItems.ContainsKey(id), "Countable items do not contain key \"{0}\"", id);
            Assertion.Check((_countableItems[id] >= count), "Cannot consume {0} \"{1}\" items because it's count = {2}", count, id, _countableItems[id]);

            _countableItems[id] -= count;
        }

        /// <summary>
        /// Очистить информацию об оружии
        /// Используется при извлечении состояния игрока из SavedGames
        /// </summary>
        public void ClearWeapons()
        {
            _equippedWeaponIds.Clear();
            _weapons.Clear();
            _weaponUpgrades.Clear();
        }

        public string GetBaseRoomSet()
        {
            return _baseRoomSet;
        }

        public string GetEquippedBaseUnitSet()
        {
            return _equippedBaseUnitSet;
        }

        public string GetEquippedDroneId()
        {
            return _equippedDrone;
        }

        /// <summary>
        /// Resets everything to empty: lists are cleared, ids become the empty string and
        /// currencies become zero.
        /// </summary>
        public void Clear()
        {
            _equippedWeaponIds.Clear();
            _weapons.Clear();
            _weaponUpgrades.Clear();
            _baseRoomSet = string.Empty;
            _baseUnitSets.Clear();
            _baseUnitSetsUpgrades.Clear();
            _hardCurrency = 0;
            _softCurrency = 0;
            _thirdCurrency = 0;
            _countableItems.Clear();
            _armors.Clear();
            _equippedArmorId = string.Empty;
            _equippedBaseUnitSet = string.Empty;
            _equippedDrone = string.Empty;
            _earlyUnlockItems.Clear();
        }

        /// <summary>
        /// Uses the default culture-aware string compare, the same one the id lists use in Sort.
        /// </summary>
        private int CompareArmorData( ArmorData x, ArmorData y )
        {
            return x.Id.CompareTo(y.Id);
        }

        private bool HasUnitSet( string id )
        {
            return _baseUnitSets.Contains(id);
        }

        private bool HasEarlyUnlockItem(string id)
        {
            return _earlyUnlockItems.Contains(id);
        }

        /// <summary>
        /// Проверить, что предмет есть в инвентаре 
        /// </summary>
        /// <param name="id">Идентификатор брони</param>
        /// <returns>true если броня есть, иначе false</returns>
        public bool HasArmor( string id )
        {
            return GetArmor(id) != null;
        }

        /// <summary>
        /// Puts the inventory in a fixed order so that equal contents encode the same way, which
        /// StateComparator depends on. Early-unlock items and countable items are left in their
        /// existing order.
        /// </summary>
        public void SortById()
        {
            _equippedWeaponIds.Sort();
            _weapons.Sort();
            _weaponUpgrades.Sort();
            _baseUnitSets.Sort();
            _baseUnitSetsUpgrades.Sort();
            _armors.Sort(CompareArmorData);
        }

        public class Logger : LoggerSingleton<Logger>
        {
            public Logger()
            {
                SetLoggerName("GlobalLogger.GameState.Inventory");
            }
        }
    }
}
