/*
 * Service whose TutorialComplete call has an empty body and does nothing.
 */
namespace Services
{
	public class AdX : Service
	{
		public void TutorialComplete()
		{
		}
	}
}
