// Stand-in for the Telbeto A/B-testing service: answers the variant held in ABTesting.xml of the content server folder.
using System.Collections.Generic;
using System.IO;
using System.Xml;

public static class ABTestingServer
{
	public const string FILE_NAME = "ABTesting.xml";

	public static bool Resolve(string cgsCode, IDictionary<string, object> parameters, out string variantId, out Dictionary<string, string> data)
	{
		variantId = null;
		data = new Dictionary<string, string>();
		string path = Path.Combine(ContentServer.root, FILE_NAME);
		UnityEngine.Debug.Log("ABTestingServer resolve for " + cgsCode + (File.Exists(path) ? "" : ": no " + path));
		if (!File.Exists(path))
		{
			return false;
		}
		var doc = new XmlDocument();
		doc.Load(path);
		variantId = doc.DocumentElement.GetAttribute("VariantId");
		foreach (XmlNode node in doc.DocumentElement.ChildNodes)
		{
			var element = node as XmlElement;
			if (element != null)
			{
				data[element.GetAttribute("key")] = element.GetAttribute("value");
			}
		}
		if (!data.ContainsKey("VariantId"))
		{
			data["VariantId"] = variantId;
		}
		return true;
	}
}
