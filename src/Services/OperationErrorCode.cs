/*
 * Error code enum with a single member, NO_ERROR, equal to zero.
 */
namespace Services
{
	public enum OperationErrorCode
	{
		NO_ERROR
	}
}
