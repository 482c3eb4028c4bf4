using System.Collections.Generic;

namespace Telbeto.Common
{
	public class GroupDescriptor
	{
		public string groupName { get; set; }
		public string groupType { get; set; }
	}

	public class GroupDescriptorWithStatus : GroupDescriptor
	{
		public string status { get; set; }
	}

	public class GroupAttribute
	{
		public string name { get; set; }
		public string value { get; set; }
	}

	public class GroupAttributes : GroupDescriptor
	{
		public List<GroupAttribute> attributes { get; set; }
	}

	public class GroupSummary : GroupDescriptor
	{
	}

	public class PlayerAttribute
	{
		public string name { get; set; }
		public string value { get; set; }
	}

	public enum JoinGroupRequestStatus
	{
		PENDING,
		ACCEPTED,
		REJECTED,
	}
}
