/*
 * Reads XML text assets from Resources and pulls typed attributes and child "value" attributes out
 * of nodes, reporting failures through Assertion.
 */
using System;
using System.Xml;

namespace Zenmetor.ContractKiller3
{
    public static class XmlUtils
    {
        public static XmlDocument Load(string filename)
        {
            var textAsset = UnityEngine.Resources.Load(filename) as UnityEngine.TextAsset;

            if (textAsset == null)
            {
                // A missing or non-text asset gives null rather than an exception.
                return null;
            }

            var xmlDoc = new XmlDocument();
            // With no resolver, external references in the document are not fetched.
            xmlDoc.XmlResolver = null;
            // Trim drops whitespace before the XML declaration, which LoadXml would reject.
            xmlDoc.LoadXml(textAsset.text.Trim());

            return xmlDoc;
        }

        public static T GetAttributeAs<T>(XmlNode node, string name)
        {
            var xmlAttribute = default(T);

            try
            {
                var str = GetAttribute(node, name);
                // Any exception from lookup or conversion is caught below; if Assertion.Fail
                // returns, default(T) is returned.
                xmlAttribute = Utils.ChangeType<T>(str);
            }
            catch
            {
                Assertion.Fail("Cannot extract attribute \"{0}\" of type \"{1}\" from node \"{2}\"", name, typeof(T).ToString(), node.Name);
            }

            return xmlAttribute;
        }

        public static string GetAttribute(XmlNode node, string name)
        {
            var xmlAttribute = node.Attributes[name];
            
            Assertion.Check(xmlAttribute != null, "Cannot extract attribute \"{0}\" from \"{1}\"", name, node.Name);
        
            return xmlAttribute.Value;
        }

        public static T GetValueAs<T>(XmlNode node, string name)
        {
            var val = default(T);

            try
            {
                val = Utils.ChangeType<T>(GetValue(node, name));
            }
            catch
            {
                Assertion.Fail("Cannot extract value of \"{0}\" from node \"{1}\" as \"{2}\"", name, node.Name, typeof(T).ToString());
            }

            return val;
        }

        public static string GetValue(XmlNode node, string name)
        {
            // Reads the value attribute of the first matching child: for <speed value="3"/> and
            // name "speed" it returns "3".
            return GetAttribute(FindTag(node, name), "value");
        }

        public static XmlNode FindTag(XmlNode node, string name)
        {
            // name is an XPath expression evaluated relative to node.
            var xmlNodeList = node.SelectNodes(name);

            if (xmlNodeList != null && xmlNodeList.Count > 0)
            {
                return xmlNodeList[0];
            }

            return null;
        }
    }
}
