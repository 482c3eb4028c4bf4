/*
 * Builds one defense entry for the battle log from a defense mail. It shows the outcome, the
 * stolen currency, the drone used and a revenge button, and it keeps the mail so brags can be
 * matched to it. Plates start compact; SetBragText switches them to full mode, which doubles the
 * height the page layout reads through GetHeight.
 */
using zenmetor.Telbeto;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.JSON;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class DefenseLogPlate : BaseLogPlate
	{
		public UnityEngine.Transform InfoPlate;
		public UnityEngine.GameObject BragPlate;
		public UISprite Border;
		public UnityEngine.GameObject RevengeButton;
		public LabelLocalization BragText;
		public UnityEngine.GameObject DronesBlock;
		public UIPositionsSwitcher DronesPosition;
		public StoreItemIcon DroneIcon;
		public LabelLocalization DronesCount;
		public UnityEngine.Color BragTitleColor;

		/// <summary>
		/// The defense mail this plate shows; brag matching compares against its id.
		/// </summary>
		public MailMessage Message { get; private set; }
		public bool DefenseWon { get; private set; }

		System.Action<MailMessage> _onRevenge;
		bool _fullMode = true;

		public static DefenseLogPlate Create(UnityEngine.Transform parent, MailMessage message, System.Collections.Generic.List<RevengedMailData> revengedMails, System.Action<MailMessage> onRevenge, UIScrollView scrollView)
		{
			UnityEngine.GameObject go = Utils.LoadAndInstantiate("GUI/Menu/Prefabs/Social/DefenseLogPlate");
			Utils.PlaceUnderAndApplyLayer(go, parent);
			DefenseLogPlate plate = go.GetComponent<DefenseLogPlate>();

			DefenseBody body = JSONCodec.Decode<DefenseBody>(message.body);

			plate.Message = message;
			// The shown currency is the sum of supply and vault stolen.
			plate.InitCommon(message.fromPlayerInfo.nickName, message.createDate.ToUniversalTime(), body.hadWin, body.vp, body.tcSupplyStolen + body.tcVaultStolen, scrollView);

			bool canRevenge = !body.hadWin;
			if (canRevenge)
			{
				// Revenge is offered only after a lost defense whose mail id is not among the
				// revenged mails. A null list counts as revenged and hides the button.
				bool isRevenged = revengedMails == null 
					|| revengedMails.Find(mail => { return mail.Id.Equals(message.id); }) != null;
				
				canRevenge = !isRevenged;
			}

			plate.DefenseWon = body.hadWin;
			plate.RevengeButton.SetActive(canRevenge);
			plate.SetupDrone(body.hadWin, body.drone);

			plate._onRevenge = onRevenge;
			plate.ToggleFullMode(false);

			return plate;
		}

		public void SetBragText(string text)
		{
			BragText.nonLocalizedText = Zenmetor.Localization.Strings.GetStringFormat("{0}{1} SAYS:{2} {3}", UIUtil.ToNGUIString(BragTitleColor), Name.nonLocalizedText, UIUtil.ToNGUIString(UnityEngine.Color.white), text);

			ToggleFullMode(true);
		}
		
		public void OnRevengeTapped()
		{
			LangUtils.InvokeEvent(_onRevenge, Message);
		}

		public override float GetHeight()
		{
			// Returns 80 while compact and 160 with the brag section shown.
			return base.GetHeight() * (_fullMode ? 2 : 1);
		}

		void SetupDrone(bool win, string droneId)
		{
			StoreItemRef item = Env.play.GetStoreItemForDrone(droneId);

			DronesBlock.SetActive(item != null);
			if (item != null)
			{
				// Uses position 0 for a won defense and 1 for a lost one. If no drone store item
				// is found, the whole block is hidden.
				DronesPosition.SetPositionNumber(win ? 0 : 1);
				DroneIcon.Init(item);
				DronesCount.nonLocalizedText = "-1";
			}
		}

		void ToggleFullMode(bool full)
		{
			_fullMode = full;
			// In compact mode the border is 76, the widget 96 and the info sits at y 0. In full
			// mode the border is 152, the widget 172 and the info is raised to y 36.
			int height = 76 * (full ? 2 : 1);

			gameObject.GetComponent<UIWidget>().height = height + 20;
			Border.height = height;
			InfoPlate.SetLocalY(full ? 36 : 0);

			BragPlate.SetActive(full);
		}
	}
}
