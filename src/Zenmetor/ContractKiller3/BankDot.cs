/*
 * Gives ProgressDot<Transform> a non-generic type that Unity can attach as a component.
 */
using NGUIControlsLibrary;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class BankDot : ProgressDot<Transform>
	{
	}
}
