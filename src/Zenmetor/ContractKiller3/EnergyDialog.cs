/*
 * Modal dialog that shows energy state. It shows a restore timer while energy is below the
 * maximum, and a PVP shortcut while any energy remains. Start subscribes to the energy messages
 * and then seeds the view with the current values. OnDestroy drops all subscriptions.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class EnergyDialog : ModalDialogContent, Message.ISubscriber, MessageEnergyChanged.ISubscriber, MessageEnergyRestoreTimeRemaining.ISubscriber
	{
		private const string RESOURCE_PATH = "GUI/Menu/Prefabs/EnergyDialog";

        public GameObject TimerGroup;
        public UITimerLabel Timer;
        
        public GameObject GoToPVPButton;

		public static EnergyDialog Create()
		{
			var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as EnergyDialog;
		    dialog.Init();
		    return dialog;
		}

		public void OnGoToPvpClicked()
		{
		    Destroy();
            Utils.FindObjectOfType<ScreensManager>().SwitchTo<PVPLandingScreen>();
		}

		public void OnOKClicked()
		{
			Destroy();
		}

        public void OnEnergyChanged(int amount)
        {
            // The timer is shown only when energy is below the rules' maximum. The PVP button is
            // shown only when energy is above zero.
            TimerGroup.SetActive(amount < Env.play.rules.GetMaxEnergy());
            GoToPVPButton.SetActive(amount > 0);
        }

        public void OnEnergyRestoreTimeRemaining(int time)
        {
            // Negative remaining times are ignored, so the timer keeps its last value.
            if (time >= 0)
            {
                Timer.UpdateTimer(time);
            }
        }

        private void Start()
        {
            GameMessenger.Get<MessageEnergyChanged>().Subscribe(this);
            GameMessenger.Get<MessageEnergyRestoreTimeRemaining>().Subscribe(this);
            // Subscriptions do not deliver the current state, so both handlers are called once by
            // hand with the current values.
            OnEnergyChanged(Env.play.rules.GetEnergy());
            OnEnergyRestoreTimeRemaining(Env.energy.SecondsBeforeRestoring);
        }

        private void OnDestroy()
        {
            GameMessenger.UnsubscribeFromAll(this);
        }
    }
}
