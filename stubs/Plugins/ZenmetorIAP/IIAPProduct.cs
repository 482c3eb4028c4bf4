// Stand-in for the Zenmetor.IAP store SDK: the store product a store answers with.

namespace Zenmetor.IAP
{
	public interface IIAPProduct
	{
		string productIdentifier { get; }
	}
}
