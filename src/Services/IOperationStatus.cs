/*
 * Declares an operation status that is created, destroyed and given write-only text.
 */
namespace Services
{
	public interface IOperationStatus
	{
		void Create();
		void Destroy();
		string text { set; }
	}
}
