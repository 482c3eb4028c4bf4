/*
 * Sends the configured MessageScript type through the game messenger when performed.
 */
using Zenmetor.ContractKiller3;

namespace SS
{
	public class Action_Message : Action
	{
        public MessageScript.Type Type;

        public override void Perform()
        {
            GameMessenger.Get<MessageScript>().Send(Type);
        }
    }
}
