/*
 * Fades and toggles NGUI widgets. HUDElementVisibility tracks four states. During Appearing and
 * Disappearing, Update moves the UIRect alpha by real-time delta over FadeTime, then settles into
 * Visible or Invisible, which pin the alpha and activate or deactivate the GameObject.
 * SetVisibility is an instant path that changes alpha and active state without touching Status.
 * HUDElementVisibilityController listens for HUD state messages and uses that instant path. It
 * shows its element only in the listed states, and only while no TutorialElement on the same
 * object hides it.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
    [RequireComponent(typeof(UIRect))]
    public class HUDElementVisibility : MonoBehaviour
    {
        #region Attributes
        #region PublicVariables

        /// <summary>
        /// Set only through SetStatus, so calls to SetVisibility leave it unchanged.
        /// </summary>
        public VisibilityStatus Status { get; private set; }
        /// <summary>
        /// Seconds for a full fade. A value of zero makes SetStatus turn Appearing and Disappearing
        /// into an immediate Visible or Invisible.
        /// </summary>
        public float FadeTime = 0.5f;

        public VisibilityStatus InitialStatus = VisibilityStatus.Visible;

        #endregion

        #region PrivateVariables

        UIRect _uiRect;
        float _alpha;

        /// <summary>
        /// Every write is mirrored to the UIRect, so the widget redraws at the new alpha.
        /// </summary>
        float Alpha
        {
            get
            {
                return _alpha;
            }
            set
            {
                _alpha = value;
                _uiRect.alpha = _alpha;
            }
        }

        #endregion
        #endregion

        #region Methods
        #region PublicMethods

        public void SetVisibility(bool visible)
        {
            Alpha = visible ? 1.0f : 0.0f;

            gameObject.SetActive(visible);
        }

        /// <summary>
        /// Starts a fade only when the element is not already at the requested end state. A
        /// reversal mid-fade continues from the current alpha. For example, Disappearing at 0.4
        /// followed by visible=true fades up from 0.4.
        /// </summary>
        public void SetVisibilityViaAlpha(bool visible)
        {
            if (visible)
            {
                if (Status != VisibilityStatus.Visible)
                    SetStatus(VisibilityStatus.Appearing);
            }
            else
            {
                if (Status != VisibilityStatus.Invisible)
                    SetStatus(VisibilityStatus.Disappearing);
            }
        }

        public void SetStatus(VisibilityStatus status)
        {
            // Send Invisible/Visible status instead of Disappearing/Appearing if FadeTime == 0.
            if (FadeTime == 0)
            {
                switch(status)
                {
                    case VisibilityStatus.Appearing:
                        SetStatus(VisibilityStatus.Visible);
                        return;
                    case VisibilityStatus.Disappearing:
                        SetStatus(VisibilityStatus.Invisible);
                        return;
                }
            }

            Status = status;
            switch (Status)
            {
                // The fading states keep the object active so Update keeps stepping the alpha. The
                // alpha itself is left where it is.
                case VisibilityStatus.Appearing:
                    gameObject.SetActive(true);
                    break;
                case VisibilityStatus.Disappearing:
                    gameObject.SetActive(true);
                    break;
                case VisibilityStatus.Visible:
                    Alpha = 1.0f;
                    gameObject.SetActive(true);
                    break;
                // Deactivating stops Update, so nothing further happens until SetStatus or
                // SetVisibility activates the object again.
                case VisibilityStatus.Invisible:
                    Alpha = 0.0f;
                    gameObject.SetActive(false);
                    break;
            }
        }


        #endregion
        #region UnityMethods

        protected void Awake()
        {
            _uiRect = GetComponent<UIRect>();
            // Start only runs on an active object, and InitialStatus is applied there. A hidden
            // start is therefore expressed through InitialStatus, not by leaving the object
            // inactive.
            Assertion.Check(gameObject.activeSelf, "Use Initial Status for this!");
        }

        void Start()
        {
            SetStatus(InitialStatus);
        }

        void Update()
        {
            float delta = Env.realTime.Delta;

            // alpha chages
            switch (Status)
            {
                case VisibilityStatus.Appearing:
                    // With FadeTime 0.5 and a 0.02 s frame, each frame adds 0.04, so a full fade
                    // takes about 25 frames. Any overshoot past 1 is pinned back by
                    // SetStatus(Visible).
                    Alpha += delta / FadeTime;
                    if (Alpha >= 1.0f)
                        SetStatus(VisibilityStatus.Visible);
                    break;
                case VisibilityStatus.Disappearing:
                    Alpha -= delta / FadeTime;
                    if (Alpha <= 0.0f)
                        SetStatus(VisibilityStatus.Invisible);
                    break;
            }
        }
        #endregion
        #endregion

        public enum VisibilityStatus
        {
            Appearing,
            Disappearing,
            Visible,
            Invisible,
        }
    }

    [RequireComponent(typeof(HUDElementVisibility))]
    public class HUDElementVisibilityController : MonoBehaviour,
        MessageHUDState.ISubscriber
    {
        #region Attributes
        #region PublicVariables

        /// <summary>
        /// An empty array keeps the element hidden in every state.
        /// </summary>
        public HUDState[] VisibleInStates;

        #endregion

        #region PrivateVariables

        HUDElementVisibility _hudElementVisibility;

        #endregion
        #endregion

        #region Methods
        #region UnityMethods

        void Awake()
        {
            _hudElementVisibility = GetComponent<HUDElementVisibility>();
        }

        void Start()
        {
            GameMessenger.Get<MessageHUDState>().Subscribe(this);
        }

        void OnDestroy()
        {
            GameMessenger.UnsubscribeFromAll(this);
        }

        #endregion

        #region Interface MessageHUDState.ISubscriber
        /// <summary>
        /// Uses the instant SetVisibility, so HUD state changes never fade.
        /// </summary>
        public void OnHUDStateChanged(HUDState state)
        {
            bool shouldBeVisible = VisibleInState(state) && !HiddenByTutorial();
            _hudElementVisibility.SetVisibility(shouldBeVisible);
        }
        #endregion

        #region Private methods

        bool VisibleInState(HUDState state)
        {
            foreach (HUDState visibleState in VisibleInStates)
                if (state == visibleState)
                    return true;

            return false;
        }

        bool HiddenByTutorial()
        {
            // Looked up on every state change rather than cached, so a TutorialElement added later
            // is still taken into account.
            var tutorialElement = GetComponent<TutorialElement>();
            if (tutorialElement != null && !tutorialElement.Visible)
                return true;

            return false;
        }

        #endregion
        #endregion
    }
}
