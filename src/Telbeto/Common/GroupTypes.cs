/*
 * Empty Telbeto group types: GroupDescriptorWithStatus, GroupAttributes and GroupSummary derive
 * from GroupDescriptor, and JoinGroupRequestStatus has no members.
 */
namespace Telbeto.Common
{
	public class GroupDescriptor
	{
	}

	public class GroupDescriptorWithStatus : GroupDescriptor
	{
	}

	public class GroupAttribute
	{
	}

	public class GroupAttributes : GroupDescriptor
	{
	}

	public class GroupSummary : GroupDescriptor
	{
	}

	public class PlayerAttribute
	{
	}

	public enum JoinGroupRequestStatus
	{
	}
}
