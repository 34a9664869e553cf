/*
 * A collection of message responses.
 */
namespace Sage.Messaging
{
	public interface IMessageResponses
	{
		System.Collections.IEnumerator GetEnumerator();
		IMessageResponse Item(int index);
		IMessageResponse Find(string targetId);
	}
}
