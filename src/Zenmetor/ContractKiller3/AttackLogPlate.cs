/*
 * Builds one attack entry for the battle log. It instantiates the attack plate prefab under the
 * given parent and decodes the mail body as an attack result. It then hands the name, time,
 * outcome, points and summed currency to the shared base setup.
 */
using Zenmetor.ContractKiller3.Game.Server;
using zenmetor.Telbeto;
using Zenmetor.JSON;

namespace Zenmetor.ContractKiller3
{
	public class AttackLogPlate : BaseLogPlate
	{
		public static AttackLogPlate Create(UnityEngine.Transform parent, MailMessage message, UIScrollView scrollView)
		{
			UnityEngine.GameObject go = Utils.LoadAndInstantiate("GUI/Menu/Prefabs/Social/AttackLogPlate");
			Utils.PlaceUnderAndApplyLayer(go, parent);
			AttackLogPlate plate = go.GetComponent<AttackLogPlate>();

			AttackBody body = JSONCodec.Decode<AttackBody>(message.body);

			string playerName = message.fromPlayerInfo.nickName;
			// When the body carries a bot id, the bot's name replaces the sender's nickname.
			if (body.botId != null)
			{				
				Model.PVPWalledGardenBotRef botRef = Env.play.reference.Get<Model.PVPWalledGardenBotRef>(body.botId);
				playerName = Env.play.GetPVPWalledGardenBotName(botRef);
			}

			// The three currency fields are summed into one shown total, so 100 + 20 + 5 shows
			// +125.
			plate.InitCommon(playerName, message.createDate.ToUniversalTime(), body.data.Win, body.data.VictoryPoints, body.data.ThirdCurrency + body.data.ThirdCurrencyVault + body.data.ThirdCurrencySupply, scrollView);

			return plate;
		}
	}
}
