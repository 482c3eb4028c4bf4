/*
 * Highlights all elements of one ItemType by activating their sprites and making them blink, and
 * remembers those sprites so ClearFocus can undo it. FocusOn clears any earlier focus first, so
 * only one type is focused at a time. SetElements must be called before FocusOn.
 */
using System.Collections.Generic;
using Zenmetor.UIAnimation;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class TutorialFocus : MonoBehaviour, ITutorialEntity
    {
        TutorialElements _elements;
        List<UIWidget> _focusedOn = new List<UIWidget>();

        public void SetElements(TutorialElements elements)
        {
            _elements = elements;
        }

        public void FocusOn(TutorialElements.ItemType itemType)
        {
            ClearFocus();

            foreach (TutorialElement element in _elements.GetAll(itemType))
            {
                // GetSprite falls back to a child UISprite when no sprite is assigned.
                UIWidget sprite = element.GetSprite();
                FocusOnSprite(sprite);
                _focusedOn.Add(sprite);
            }
        }

        public void ClearFocus()
        {
            foreach (UIWidget sprite in _focusedOn)
            {
                ClearFocusOnSprite(sprite);
            }

            _focusedOn.Clear();
        }

        void OnDestroy()
        {
            _elements = null;
            _focusedOn.Clear();
            _focusedOn = null;
        }

        public void Activate() {}

        public void Deactivate() {}

        private void FocusOnSprite(UIWidget sprite)
        {
            sprite.gameObject.SetActive(true);
            UIAnimationPresets.StartTutorialBlinking(sprite);
        }

        private void ClearFocusOnSprite(UIWidget sprite)
        {
            // Skips sprites destroyed since they were focused; a cleared sprite is left inactive
            // even if it was active before focusing.
            if (sprite != null)
            {
                UIAnimationPresets.StopTutorialBlinking(sprite);

                sprite.gameObject.SetActive(false);
            }
        }
    }
}
