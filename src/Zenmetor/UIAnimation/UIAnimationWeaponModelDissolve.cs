/*
 * Dissolves every renderer under this object. OnPlay collects each renderer's material, including
 * inactive children, into a set. OnUpdate blends DissolveThreshold from dissolveFrom to dissolveTo
 * and writes the fixed border width and color to each material.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Zenmetor.UIAnimation
{
    public class UIAnimationWeaponModelDissolve : UIAnimation
    {
        public float dissolveFrom;
        public float dissolveTo = 1;

        public float dissolveBorder = 0.01f;
        public Color dissolveBorderColor;

        private HashSet<Material> _materials = new HashSet<Material>();

        protected override void OnPlay()
        {
            _materials.Clear();
            var renderers = GetComponentsInChildren<Renderer>(true);
            
            foreach (var renderer in renderers)
            {
                // Renderer.material returns the renderer's own material instance, so the shared
                // material stays untouched; the set drops repeats.
                _materials.Add(renderer.material);
            }
        }

        protected override void OnUpdate(float factor)
        {
            // This blend is not clamped; from 0 to 1 at a factor of 0.3 it gives 0.3.
            var dissolveThreshold = dissolveFrom * (1 - factor) + dissolveTo * factor;

            foreach (var material in _materials)
            {
                material.SetFloat("DissolveThreshold", dissolveThreshold);
                material.SetFloat("DissolveBorder", dissolveBorder);
                material.SetColor("DissolveBorderColor", dissolveBorderColor);
            }
        }
    }
}
