/*
 * Property attribute with no members, used only to tag serialized fields.
 */
using UnityEngine;

namespace Zenmetor.UIAnimation
{
	public class CompactAttribute : PropertyAttribute
	{
		
	}
}
