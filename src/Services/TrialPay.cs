/*
 * Service whose only member is a public offerEnabled flag.
 */
namespace Services
{
	public class TrialPay : Service
	{
		public bool offerEnabled;
	}
}
