/*
 * Lists three kinds of command flow: directive, question and exchange.
 */
namespace Zenmetor.ContractKiller3.Game.Server
{
	public enum CmdFlow
	{
		Directive,
		Question,
		Exchange
	}
}
