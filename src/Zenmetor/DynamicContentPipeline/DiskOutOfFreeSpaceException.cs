/*
 * An exception type that adds only its name and a constructor taking a message to Exception.
 */
using System;

namespace Zenmetor.DynamicContentPipeline
{
	public class DiskOutOfFreeSpaceException : Exception
	{
		public DiskOutOfFreeSpaceException(string message) : base(message)
		{
		}
	}
}
