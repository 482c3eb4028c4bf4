/*
 * Contract for an object that produces an A/B testing resolution on request.
 */
namespace Zenmetor.ABTesting
{
	public interface IABTestingResolver
	{
		ABTestingResolution Resolve();
	}
}
