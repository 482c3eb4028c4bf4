/*
 * Holds a one-way flag: StopPipeline sets stopped, and nothing here clears it again.
 */
namespace Zenmetor.DynamicContentPipeline
{
	public class ForcedUpdateResolver
	{
		public bool stopped { get; private set; }

		public void StopPipeline()
		{
			stopped = true;
		}
	}
}
