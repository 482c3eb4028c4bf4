namespace Services
{
	public class AdX : Service
	{
		public bool tutorialCompleted;

		public void TutorialComplete()
		{
			tutorialCompleted = true;
		}
	}
}
