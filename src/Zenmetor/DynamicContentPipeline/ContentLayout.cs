/*
 * Holds a mutable, process-wide platform directory name, which is "android" until some code
 * assigns another value.
 */
namespace Zenmetor.DynamicContentPipeline
{
	public static class ContentLayout
	{
		public static string platformDirectory = "android";
	}
}
