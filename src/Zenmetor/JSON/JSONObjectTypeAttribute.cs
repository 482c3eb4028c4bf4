/*
 * Marks a class for ObjectTypeConverter and names the two JSON keys: one for the class name and
 * one for the object holding its fields.
 */
using System;

namespace Zenmetor.JSON
{
	[AttributeUsage(AttributeTargets.Class, Inherited = true)]
	public class JSONObjectTypeAttribute : Attribute
	{
		public readonly string typeTableKey;
		public readonly string typeTableValue;

		public JSONObjectTypeAttribute(string typeTableKey, string typeTableValue)
		{
			this.typeTableKey = typeTableKey;
			this.typeTableValue = typeTableValue;
		}
	}
}
