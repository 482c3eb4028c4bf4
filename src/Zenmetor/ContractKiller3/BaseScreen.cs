/*
 * Base type for full UI screens: it supplies what a screen manager reads (top panel title, bottom
 * board category, back button visibility) and the open/close hooks that toggle an optional
 * tutorial overlay and raise a static notification.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public abstract class BaseScreen : UIElement
    {
        /// <summary>
        /// Static, so one subscriber hears about every screen of every subclass; it is raised at
        /// the end of OnOpened.
        /// </summary>
        static public event Action<BaseScreen> OnScreenOpened;

        public TutorialHUD TutorialHUD;
        
        public abstract string TopPanelTitle { get; }
        public abstract BottomBoard.Category BottomBoardCategory { get; }

        override public bool IsCached()
        {
            return false;
        }

        public virtual void OnOpened()
        {
            Env.playhaven.NextPlayhavenOnGUI();

            if (TutorialHUD != null)
            {
                TutorialHUD.Activate();
            }

            if (OnScreenOpened != null)
            {
                OnScreenOpened(this);
            }
        }

        public virtual void OnClosed()
        {
            if (TutorialHUD != null)
            {
                TutorialHUD.Deactivate();
            }
        }

        public virtual string GetScreenName()
        {
            // Strips the namespace, then every "Screen" substring:
            // "Zenmetor.ContractKiller3.LandingScreen" gives "Landing".
            return GetType().ToString().Replace("Zenmetor.ContractKiller3.", string.Empty).Replace("Screen", string.Empty);
        }

        public virtual Action Play
        {
            get
            {
                return null;
            }
        }

        public virtual bool HasBottomBoard
        {
            get { return true; }
        }

        public virtual bool HasBackButton
        {
            // A back button appears when the screen has no bottom board, or has one whose category
            // is None.
            get { return !HasBottomBoard || BottomBoardCategory == BottomBoard.Category.None; }
        }
    }
}
