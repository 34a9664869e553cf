/*
 * A collection of failed message responses.
 */
namespace Sage.Messaging
{
	public interface IErrorResponses
	{
		System.Collections.IEnumerator GetEnumerator();
		IErrorResponse Item(int index);
		IErrorResponse Find(string targetId);
		int Count { get; }
		string FormattedErrorString { get; }
		string Xml { get; }
	}
}
