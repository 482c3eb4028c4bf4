using System.Collections.Generic;

namespace Zenmetor.ABTesting
{
	/// <summary>
	/// Resolve result: the chosen variant id and its string data.
	/// </summary>
	public class ABTestingResolution
	{
		public string VariantId;
		public Dictionary<string, string> Data = new Dictionary<string, string>();
	}
}
