/*
 * Checks that the permutations of three distinct values are six lists, all different, each holding
 * the same three values.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class CombUtilsTests
{
	[Fact]
	public void PermutationsListsEveryOrderOnce()
	{
		List<List<int>> all = CombUtils.Permutations(new List<int> { 1, 2, 3 }).ToList();

		Assert.Equal(6, all.Count);
		// Lists are joined to strings so that Distinct compares them by content.
		Assert.Equal(6, all.Select(p => string.Join(",", p)).Distinct().Count());
		Assert.All(all, p => Assert.Equal(new[] { 1, 2, 3 }, p.OrderBy(x => x)));
	}
}
