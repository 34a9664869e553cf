/*
 * A collection of successful message responses.
 */
namespace Sage.Messaging
{
	public interface ISuccessResponses
	{
		System.Collections.IEnumerator GetEnumerator();
		ISuccessResponse Item(int index);
		ISuccessResponse Find(string targetId);
	}
}
