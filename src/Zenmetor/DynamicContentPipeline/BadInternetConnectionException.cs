/*
 * An exception type that adds only its name and a constructor taking a message to Exception.
 */
using System;

namespace Zenmetor.DynamicContentPipeline
{
	public class BadInternetConnectionException : Exception
	{
		public BadInternetConnectionException(string message) : base(message)
		{
		}
	}
}
