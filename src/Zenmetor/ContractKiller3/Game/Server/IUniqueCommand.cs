/*
 * Declares what a command exposes for uniqueness: its domain object and a time-critical flag.
 */
namespace Zenmetor.ContractKiller3.Game.Server
{
	public interface IUniqueCommand
	{
		object UniquenessDomain { get; }
		bool IsTimeCritical { get; }
	}
}
