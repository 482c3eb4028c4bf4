// Stand-in for Unity Test Tools (shipped with the engine's editor packages): the result state of a test.
namespace UnityTest
{
	public enum TestResultState : byte
	{
	}
}
