// Stand-in for the GWH store-recommendation plug-in: recommends nothing, product ids pass unchanged.

public class GWH_Wrapper
{
	private static GWH_Wrapper _instance;

	public static GWH_Wrapper Instance
	{
		get { return _instance ?? (_instance = new GWH_Wrapper()); }
	}

	public static void Init(string playerId)
	{
	}

	public bool IsRecommended(string sku)
	{
		return false;
	}

	public bool IsCoorespondingIAPSubRecommended(string productId)
	{
		return false;
	}

	public string GetFullProductId(string productId)
	{
		return productId;
	}
}
