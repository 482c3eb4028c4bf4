/*
 * A Unity component with no members of its own, so it adds nothing beyond MonoBehaviour.
 */
using UnityEngine;

namespace Zenmetor.Localization
{
	public class FontProvider : MonoBehaviour
	{
	}
}
