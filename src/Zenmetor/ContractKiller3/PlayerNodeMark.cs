/*
 * Draws a world marker for a player cover node that fades in and out. Setup binds the node and
 * places the mark at the first non-transitional node reached through first links. SetState maps
 * Blocked to Hide and other cover states to Show. A small state machine fades the material alpha
 * over FadeTime each Update and deactivates the object once fully faded out. Start collects the
 * child materials and ends Invisible, so the mark stays inactive until Show.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
    public class PlayerNodeMark : MonoBehaviour
    {
        private enum VisualState
        {
            Appearing,
            Disappearing,
            Visible,
            Invisible,
        }

        public enum CoverState
        {
            Safe,
            Danger,
            Blocked,
        }

        private VisualState _visualState = VisualState.Invisible;
        private float _timeLeft;
        private List<Material> _materials = new List<Material>();
        public PlayerNode Node
        {
            get; private set;
        }
        public float FadeTime = 0.5f;

        public void SetState(CoverState state)
        {
            if (state == CoverState.Blocked)
                Hide();
            else
                Show();
        }

        public void Setup(PlayerNode node)
        {
            Node = node;

            // The active state follows the node's IsVisible flag at setup time.
            gameObject.SetActive(Node.IsVisible);

            PlayerNode pn = node;
            // Follows the first link of each transitional node; the chain must end at a
            // non-transitional PlayerNode.
            while (pn.IsTransitional)
            {
                pn = pn.Links[0].LinkedNode as PlayerNode;
            }

            transform.position = pn.transform.position;
        }

        public void Hide()
        {
            SetState(VisualState.Disappearing);
        }

        public void Show()
        {
            SetState(VisualState.Appearing);
        }

        public void Clear()
        {
            Node = null;
            Hide();
        }

        private void OnDestroy()
        {
            Node = null;
        }

        private void Start()
        {
            Renderer[] renderers = transform.GetComponentsInChildren<Renderer>();
            foreach (Renderer renderer in renderers)
            {
                // Renderer.material gives each renderer its own material instance, so fading one
                // mark does not change others sharing the material.
                _materials.Add(renderer.material);
            }
            SetState(VisualState.Invisible);
        }

        private void Update()
        {
            UpdateVisualState();
        }

        private void SetAlpha(float alpha)
        {
            foreach (Material material in _materials)
            {
                Color color = material.GetColor("_Color");
                color.a = alpha;
                material.SetColor("_Color", color);
            }
        }

        private void SetState(VisualState state)
        {
            switch (state)
            {
                case VisualState.Visible:
                    _timeLeft = 0;
                    SetAlpha(1);
                    break;

                case VisualState.Invisible:
                    _timeLeft = 0;
                    gameObject.SetActive(false);
                    break;

                case VisualState.Appearing:
                    // Restarts the fade from alpha 0 only when coming from Disappearing or
                    // Invisible; from Visible or Appearing, only the state changes.
                    if (_visualState == VisualState.Disappearing || _visualState == VisualState.Invisible)
                    {
                        _timeLeft = FadeTime;
                        SetAlpha(0);
                        gameObject.SetActive(true);
                    }
                    break;

                case VisualState.Disappearing:
                    // A full fade from alpha 1 starts only when coming from Visible or Appearing,
                    // so a half-done appearance jumps to opaque first; otherwise only the state
                    // changes.
                    if (_visualState == VisualState.Disappearing || _visualState == VisualState.Invisible)
                    {
                    }
                    else
                    {
                        _timeLeft = FadeTime;
                        SetAlpha(1);
                    }
                    break;
            }
            _visualState = state;
        }

        private void UpdateVisualState()
        {
            if (_visualState == VisualState.Appearing)
            {
                // Alpha rises as 1 − time left / FadeTime, so with FadeTime 0.5 and 0.3 left it is
                // 0.4. At the end, SetState(Visible) zeroes _timeLeft first, so the SetAlpha below
                // writes exactly 1.
                _timeLeft -= Env.realTime.Delta;
                if (_timeLeft <= 0)
                    SetState(VisualState.Visible);
                SetAlpha(1 - _timeLeft / FadeTime);
            }
            else if (_visualState == VisualState.Disappearing)
            {
                _timeLeft -= Env.realTime.Delta;
                // On completion, SetState(Invisible) zeroes _timeLeft and deactivates the object,
                // and alpha ends at 0.
                if (_timeLeft <= 0)
                    SetState(VisualState.Invisible);
                SetAlpha(_timeLeft / FadeTime);
            }
        }
    }
}
