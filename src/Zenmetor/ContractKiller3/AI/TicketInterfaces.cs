/*
 * Declares numbered, returnable tickets and a pool that issues them or checks availability by
 * priority.
 */
namespace Zenmetor.ContractKiller3.AI
{
	public interface ITicket
	{
		int number { get; }
		void Return();
	}

	public interface ITicketPool
	{
		ITicket GetTicket();
		ITicket GetTicket(float priority01);
		bool CheckTicket(float priority01);
	}
}
