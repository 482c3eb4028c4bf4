/*
 * Fades the player's hand materials out when the HUD enters zoom and back in when it leaves, over
 * ChangeTime seconds. Matching materials are cloned per renderer in Awake. Each fade step swaps
 * them between the opaque and transparent shaders, sets _Alpha, and exposes the value through
 * Alpha. Enabling the component subscribes to HUD state messages and restarts the fade-in from
 * zero.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
    
    public class PlayerHandsTransparencyController : MonoBehaviour, Message.ISubscriber, MessageHUDState.ISubscriber
    {
        public Shader shaderOpaque;
        public Shader shaderTransparent;
        public List<Material> Materials = new List<Material>();
        public float ChangeTime = 0.15f;

        private List<Material> _clonedMaterials = new List<Material>();
        public float Alpha { get; private set; }
        private float _alpha = 1;
        private float _direction = 1;
        private bool _zoomed;
        private float _timeLeft;

        private void Awake()
        {
            if (shaderOpaque == null)
                shaderOpaque = Shader.Find ("CK3/Bumped Specular with RealLights");
            if (shaderTransparent == null)
                shaderTransparent = Shader.Find ("CK3/Bumped Specular Transparent with RealLights");

            CloneMaterials();
        }

        private void OnEnable()
        {
            GameMessenger.Get<MessageHUDState>().Subscribe(this);
            StartAppearance();
        }

        private void OnDisable()
        {
            GameMessenger.Get<MessageHUDState>().Unsubscribe(this);
        }

        private void CloneMaterials()
        {
            var renderers = gameObject.GetComponentsInChildren<Renderer>();
            for (int ii = 0; ii < renderers.Length; ii++)
            {
                for (int jj = 0; jj < renderers[ii].sharedMaterials.Length; jj++)
                {
                    // Selects materials whose shared name contains any listed material's name;
                    // Find's match converts to true when non-null. Reading materials gives this
                    // renderer's own instances, so the shared assets are left unchanged.
                    if (Materials.Find(mat => renderers[ii].sharedMaterials[jj].name.Contains(mat.name)))
                        _clonedMaterials.Add(renderers[ii].materials[jj]);
                }
            }
        }

        private void SetupMaterial(float alpha)
        {
	        Alpha = alpha;
            foreach (var cloneMaterial in _clonedMaterials)
            {
                // Alpha above 0.99 uses the opaque shader and below 0.99 the transparent one;
                // exactly 0.99 keeps whichever shader is already set.
                if (alpha > 0.99f && cloneMaterial.shader != shaderOpaque)
                    cloneMaterial.shader = shaderOpaque;

                if (alpha < 0.99f && cloneMaterial.shader != shaderTransparent)
                    cloneMaterial.shader = shaderTransparent;

                cloneMaterial.SetFloat("_Alpha", alpha);
            }
        }

        private void StartAppearance()
        {
            _zoomed = false;
            _alpha = 0;
            _direction = 1;
            _timeLeft = ChangeTime;
        }

        private void StartDisappearance()
        {
            _zoomed = true;
            _alpha = 1;
            _direction = -1;
            _timeLeft = ChangeTime;
        }

        private void Update()
        {
            // The fade runs until _timeLeft is spent. With ChangeTime 0.15, a 0.05 step moves
            // alpha by a third, and clamping keeps it within 0..1 if the last step overshoots.
            if (_timeLeft > 0)
            {
                var dt = Env.realTime.Delta;
                _timeLeft -= dt;
                _alpha = Mathf.Clamp01(_alpha + _direction * dt / ChangeTime);
                SetupMaterial(_alpha);
            }
        }

        public void OnHUDStateChanged(HUDState state)
        {
            // Only a move into or out of zoom restarts a fade, so repeated identical states do
            // nothing.
            if (state == HUDState.Zoomed && !_zoomed)
            {
                StartDisappearance();
            }
            else if (state != HUDState.Zoomed && _zoomed)
            {
                StartAppearance();
            }

            _zoomed = state == HUDState.Zoomed;
        }
    }
}
