/*
 * Loading intro line with a tag, text id, speaker and order number.
 */
namespace Zenmetor.ContractKiller3.Model
{
	public class LoadingIntroRef : EntityRef
	{
		public enum Speaker
		{
			Girl,
			Man
		}

		public string tag;

		public string lid_text;

		public Speaker speaker;

		public int order;
	}
}
