/*
 * The values returned in a successful message response.
 */
namespace Sage.Messaging
{
	public interface IReturnParams
	{
		void Add(IReturnParam retParam);
		int Count { get; }
		string Xml { get; }
	}
}
