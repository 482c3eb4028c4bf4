/*
 * Fills the cacher's extra text in Awake with the localized unit-description string. For a boss,
 * the string is formatted once with either the PVP opponent's name or the mission's boss name.
 * Otherwise it is formatted once for every enemy class name reference, and the results are
 * appended one after another.
 */
using Zenmetor.ContractKiller3.Model;
using ZenmetorStrings = Zenmetor.Localization.Strings;

namespace Zenmetor.ContractKiller3
{
	public class EnemyNamesCacher : LabelTextCacher
	{
		public bool IsBoss;
		public void Awake()
		{
			string result = string.Empty;
			if (IsBoss)
			{
				string bossNameLid = null;
				if (PrototypeGame.Mission.IsPVP)
				{
					bossNameLid = Env.staticData.OpponentName;
				}
				else
				{
					bossNameLid = PrototypeGame.Mission.Ref.lid_boss_name;
				}

				// The second format argument is always 0 here.
				result += ZenmetorStrings.GetStringFormat("LID_UNIT_DESCRIPTION", new object[]{ZenmetorStrings.GetString(bossNameLid), 0});
			}
			else
			{
				Env.play.reference.GetAll<EnemyClassNameRef>().ForEach(nameRef => result += ZenmetorStrings.GetStringFormat("LID_UNIT_DESCRIPTION", new object[] { ZenmetorStrings.GetString(nameRef.lid), 0 }));
			}
			AdditionalCacheText = result;
		}
	}
}
