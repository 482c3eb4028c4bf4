/*
 * Drives the player's crosshair from messenger events. Accuracy changes spread the four bars
 * apart, and crosshair visibility toggles the main cross. View changes switch between the
 * first-person bars and center and the third-person image. Awake starts in the non-first-person
 * layout, Start subscribes, and OnDestroy unsubscribes from every message.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.HUD
{
    public class PlayerFiringCrosshair : MonoBehaviour, MessagePlayerAccuracyChanged.ISubscriber, MessageCrosshairVisibility.ISubscriber,
                                                        MessageViewChangeImmediately.ISubscriber, MessageViewChangeStarted.ISubscriber
    {
		public GameObject MainCross;     
		public GameObject LeftBar;
		public GameObject RightBar;
		public GameObject TopBar;
		public GameObject BottomBar;
		public GameObject Center;
		
        //3rd person stuff
		public GameObject ThirdViewImage;
        
        public void OnAccuracyChanged(float dispersion)
        {
            float FOV = GameplayController.PlayerController.PlayerCameraController.Camera.fieldOfView;
            float spreadAngle = AmmoWeapon.DispersionToSpreadAngle(dispersion);
            // Turns the spread angle into an offset proportional to the part of the screen height
            // it covers at the current field of view. Example: a height of 720, a spread of 3 and
            // a FOV of 60 put each bar 36 units from the center.
            float targetOffset = Utils.GetHeight() * spreadAngle / FOV;

            LeftBar.transform.localPosition = Vector3.left * targetOffset;
            RightBar.transform.localPosition = Vector3.right * targetOffset;
            TopBar.transform.localPosition = Vector3.up * targetOffset;
            BottomBar.transform.localPosition = Vector3.down * targetOffset;

            //hack to force reload bars textures
            if (TopBar.activeSelf)
            {
                // The toggle runs only while the bars are active, so bars hidden by the
                // third-person layout stay hidden.
                SetBarsVisibility(false);
                SetBarsVisibility(true);
            }
        }

        public void OnCrosshairVisibilityChanged(bool visible)
        {
            MainCross.SetActive(visible);
        }

        public void OnViewChangeImmediately(ViewType viewType)
        {
            SwitchView(viewType == ViewType.FirstPerson);
        }

        public void OnViewChangeStarted(ViewType viewType)
        {
            // The started and the immediate view change both switch the layout at once.
            SwitchView(viewType == ViewType.FirstPerson);
        }

        private void Awake()
        {
            SwitchView(false);
        }

        private void Start()
        {
            GameMessenger.Get<MessagePlayerAccuracyChanged>().Subscribe(this);
            GameMessenger.Get<MessageCrosshairVisibility>().Subscribe(this);
            GameMessenger.Get<MessageViewChangeStarted>().Subscribe(this);
            GameMessenger.Get<MessageViewChangeImmediately>().Subscribe(this);

        }
        
        private void OnDestroy()
        {
	    GameMessenger.UnsubscribeFromAll(this);
        }

        private void SwitchView(bool firstView)
        {
            //3rd person stuff
            if (ThirdViewImage != null) ThirdViewImage.SetActive(!firstView);
            // The bars and center show only in first-person view; ThirdViewImage is optional and
            // shows in any other view.
            SetBarsVisibility(firstView);
            Center.SetActive(firstView);
        }

        private void SetBarsVisibility(bool visivle)
        {
            LeftBar.SetActive(visivle);
            RightBar.SetActive(visivle);
            TopBar.SetActive(visivle);
            BottomBar.SetActive(visivle);
        }
    }
}
