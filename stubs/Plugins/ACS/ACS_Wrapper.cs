// Stand-in for the ACS Android customer-support (HelpShift) plug-in: no support chat, no notifications.

public class ACS_Wrapper
{
	private static ACS_Wrapper _instance = new ACS_Wrapper();

	public int NotificationCount;

	public static ACS_Wrapper Instance
	{
		get { return _instance; }
	}

	public void LaunchCustomerCare()
	{
	}

	public void SetUserID()
	{
	}
}
