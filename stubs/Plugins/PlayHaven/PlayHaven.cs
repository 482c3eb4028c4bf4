// Stand-in for the PlayHaven SDK: purchase resolutions sent back for virtual-goods promotions.

namespace PlayHaven
{
	public enum PurchaseResolution
	{
		Bought,
		Cancelled,
		Error
	}
}
