/*
 * Base class for Telbeto messages, carrying one passthrough string.
 */
namespace Telbeto.Common
{
	public abstract class AbstractTelbetoMessage
	{
		public string passthrough { get; set; }
	}
}
