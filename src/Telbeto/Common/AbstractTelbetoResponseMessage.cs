/*
 * Base for Telbeto responses that carries error type, description and passthrough. ToString puts
 * the runtime class name before StatusToString, and description starts empty rather than null.
 */
using zenmetor.Telbeto;

namespace Telbeto.Common
{
	public abstract class AbstractTelbetoResponseMessage
	{
		public ErrorType errorType { get; set; }
		public string description { get; set; } = string.Empty;
		public string passthrough { get; set; }

		public string StatusToString()
		{
			return "errorType: " + errorType + ", description: " + description + ", passthrough: " + passthrough;
		}

		public override string ToString()
		{
			return GetType().Name + ": " + StatusToString();
		}
	}
}
