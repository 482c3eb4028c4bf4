/*
 * Tints the throwing crosshair sprites every frame. TargetedColor is used when the main camera's
 * forward ray, limited to the current consumable weapon's range, hits a KnifeArea collider
 * belonging to an AI unit. NormalColor is used otherwise. Start caches the player controller that
 * Update relies on.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
    public class PlayerThrowingCrosshair : MonoBehaviour 
    {
        public Color NormalColor = Color.white;
        public Color TargetedColor = Color.red;
        [SerializeField] private List<UISprite> _sprites;
        
        private Color _targetColor;
        private PlayerController _playerController;

        private int KNIFE_AREA_MASK;

        private void Awake()
        {
            // The layer index is turned into a single-bit mask for Physics.Raycast.
            KNIFE_AREA_MASK = 1 << LayerMask.NameToLayer("KnifeArea");
        }

        private void Start()
        {
            _playerController = GameplayController.PlayerController;
        }

        private void OnDestroy()
        {
        }

        private void Update()
        {
            // Without a current weapon, the sprites keep whatever color they had last.
            if (_playerController.ConsumableWeaponController.GetCurrentWeapon() == null)
                return;
            float range = _playerController.ConsumableWeaponController.GetCurrentWeaponRange();

            RaycastHit hit;
            if (Physics.Raycast(Camera.main.transform.position, Camera.main.transform.forward, out hit, range, KNIFE_AREA_MASK))
            {
                // Looks for a Unit on the hit collider or its parents; only a BaseAIUnit counts as
                // a target.
                if (NGUITools.FindInParents<Unit>(hit.collider.transform) is BaseAIUnit)
                    _targetColor = TargetedColor;
                else
                    _targetColor = NormalColor;
            }
            else
            {
                _targetColor = NormalColor;
            }

            UpdateColor();
        }

        private void UpdateColor()
        {
            foreach (UISprite sprite in _sprites)
            {
                sprite.color = _targetColor;
            }
        }
    }
}
