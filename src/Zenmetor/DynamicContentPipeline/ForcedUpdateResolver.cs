namespace Zenmetor.DynamicContentPipeline
{
	public class ForcedUpdateResolver
	{
		public readonly string updateURL;

		public bool stopped { get; private set; }

		public ForcedUpdateResolver(string updateURL)
		{
			this.updateURL = updateURL;
		}

		public void StopPipeline()
		{
			stopped = true;
		}

		public void Continue()
		{
			stopped = false;
		}
	}
}
