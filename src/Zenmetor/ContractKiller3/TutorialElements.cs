/*
 * Indexes every TutorialElement under ElementsParent by ItemType and applies show, hide and lock
 * requests to them in bulk. The index is a snapshot: CollectElements rebuilds it on Activate and
 * on OnTutorialElementsUpdate, so elements created later are unseen until the next rebuild.
 * Lookups by type use the dictionary indexer and throw KeyNotFoundException when no element of
 * that type was collected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class TutorialElements : MonoBehaviour, ITutorialEntity
    {
        /// <summary>
        /// Unity serializes enum fields by their numeric value, so renumbering these would change
        /// the type of elements already set up in scenes and prefabs; the numbers 12 to 19 are
        /// unused.
        /// </summary>
        public enum ItemType
        {
            None                     = -1,
            ZoomButton               = 0,
            HealthBar                = 1,
            PauseButton              = 2,
            CoverButton              = 3,
            SwitchWeaponButton       = 4,
            MedkitButton             = 5,
            ThrowableButton          = 6,
            Weapon                   = 7,
            Fire                     = 8,
            Knives                   = 9,
            Frags                    = 10,
            EMPs                     = 11,

            ModelRotator             = 20,
            TCBuy                    = 21,
            SCBuy                    = 22,
            ManaBar                  = 23,
            Fight                    = 24,
            KnifeButon               = 25,
            LawRocketButton          = 26,
            StickyButon              = 27,
            ChangeCoverForward       = 28,
            ChangeCoverLeft          = 29,
            ChangeCoverRight         = 30,
            HealthManaBarsBackground = 31,
            FindMatch                = 32,
            Attack                   = 33,
            Collect                  = 34,
            HCBuy                    = 35,
            Base                     = 36,
            Drones                   = 37,
            Craft                    = 38,
            Equip                    = 39,
        };

        public GameObject ElementsParent;
        /// <summary>
        /// Several elements may share one ItemType; each type maps to all of them in collection
        /// order.
        /// </summary>
        private Dictionary<ItemType, List<TutorialElement>>    _data   = new Dictionary<ItemType, List<TutorialElement>>();

        public void SetAllVisible(bool visible) {
            ForAll(element =>
            {
                SetVisible(element, visible);
            });
        }

        public void SetAllLocked(bool locked) {
             ForAll(element =>
            {
                SetLocked(element, locked);
            });
        }

        public void SetVisible(ItemType itemType, bool visible)
        {
            ForEach(itemType, element =>
            {
                SetVisible(element, visible);
            });
        }

        public void SetLocked(ItemType itemType, bool locked)
        {
            ForEach(itemType, element =>
            {
                SetLocked(element, locked);
            });
        }

        /// <summary>
        /// Returns the first element collected for the type, whether or not it is visible.
        /// </summary>
        public TutorialElement GetFirst(ItemType itemType)
        {
            return _data[itemType][0];
        }

        public TutorialElement GetFirstVisible(ItemType itemType)
        {
            // Both checks are needed, because an element flagged visible can still sit under an
            // inactive parent; First throws InvalidOperationException when none qualifies.
            return _data[itemType].First(e => e.Visible && e.gameObject.activeInHierarchy);
        }

        /// <summary>
        /// Returns the index's own list, so changes made by the caller alter what later lookups
        /// see.
        /// </summary>
        public List<TutorialElement> GetAll(ItemType itemType)
        {
            return _data[itemType];
        }

        /// <summary>
        /// Scans every type; the result order follows dictionary enumeration.
        /// </summary>
        public List<TutorialElement> GetAllVisible()
        {
            List<TutorialElement> ret = new List<TutorialElement>();
            foreach (KeyValuePair<ItemType, List<TutorialElement>> item in _data)
            {
                foreach (TutorialElement element in item.Value)
                {
                    if (element.Visible && element.gameObject.activeInHierarchy)
                    {
                        ret.Add(element);
                    }
                }
            }
            return ret;
        }

        void OnDestroy()
        {
            // After this, CollectElements is the only member that copes with the null dictionary,
            // by recreating it.
            _data.Clear();
            _data = null;
        }

        public void Activate() {
            CollectElements();
        }

        public void Deactivate() {}

        public void OnTutorialElementsUpdate() {
            CollectElements();
        }

        private void CollectElements() {
            // Recreates the dictionary when OnDestroy has already nulled it.
            if (_data == null) {
                Services.Tutorial.Logger.Warn("TutorialElements._data == null, recreating");
                _data = new Dictionary<ItemType, List<TutorialElement>>();
            }

            _data.Clear();

            Assertion.Check(ElementsParent != null, "ElementsParent == null");

            // Inactive objects are included; without this, elements hidden through
            // SetActive(false) would drop out of the index on the next rebuild and could never be
            // shown again.
            var elements = ElementsParent.GetComponentsInChildren<TutorialElement>(true);

            foreach (var element in elements) {
                Assertion.Check(element != null, "element == null");

                // The first element of a type creates its list; later ones append to it.
                if (!_data.ContainsKey(element.ItemType)) {
                    _data.Add(element.ItemType, new List<TutorialElement>());
                }

                _data[element.ItemType].Add(element);
            }
        }

        void ForEach(ItemType itemType, Action<TutorialElement> action)
        {
            foreach (TutorialElement element in _data[itemType])
            {
                action(element);
            }
        }

        void ForAll(Action<TutorialElement> action)
        {
            foreach (KeyValuePair<ItemType, List<TutorialElement>> item in _data)
            {
                foreach (TutorialElement element in item.Value)
                {
                    action(element);
                }
            }
        }

        /// <summary>
        /// Destroyed Unity objects compare equal to null, so stale entries are logged and skipped
        /// instead of throwing.
        /// </summary>
        void SetVisible(TutorialElement element, bool visible)
        {
            if (element == null)
            {
                LoggerSingleton<AppLogger>.Error("Element is null");
                return;
            }

            element.SetVisible(visible);
        }

        void SetLocked(TutorialElement element, bool locked)
        {
            if (element == null)
            {
                LoggerSingleton<AppLogger>.Error("Element is null");
                return;
            }

            element.SetLocked(locked);
        }
    }
}
