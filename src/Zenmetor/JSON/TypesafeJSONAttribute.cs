/*
 * Marks an id-list member for TypesafeIdListConverter and gives the JSON keys for the type name
 * and the id, plus the type each id must name.
 */
using System;

namespace Zenmetor.JSON
{
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class TypesafeJSONAttribute : Attribute
	{
		public readonly string key;
		public readonly string value;
		public readonly Type elementType;

		public TypesafeJSONAttribute(string key, string value, Type elementType)
		{
			this.key = key;
			this.value = value;
			this.elementType = elementType;
		}
	}
}
