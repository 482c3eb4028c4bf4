/*
 * Runs the action for each integer from from up to to, exclusive; it runs nothing when to is less
 * than or equal to from.
 */
using System;

namespace Zenmetor.ContractKiller3
{
	public static class UnytilityExtensions
	{
		public static void For(int from, int to, Action<int> action)
		{
			for (int i = from; i < to; i++)
			{
				action(i);
			}
		}
	}
}
