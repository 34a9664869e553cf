/*
 * Merges another collection of message responses into this one.
 */
namespace Sage.Messaging
{
	public interface IMessageResponses2
	{
		void Merge(IMessageResponses responses);
	}
}
