/*
 * Waits for a WaveKilled script message while displaying the text passed to the constructor.
 */
namespace Zenmetor.ContractKiller3
{
    public class TutorialStep_WaitForWaveKilled : TutorialStep_WaitForScriptMessage
    {
		readonly string _message;

		public TutorialStep_WaitForWaveKilled(string message)
			: base(MessageScript.Type.WaveKilled)
		{
			_message = message;
		}

		protected override string Text()
		{
			return _message;
		}
	}
}
