/*
 * A target's response to a message.
 */
namespace Sage.Messaging
{
	public interface IMessageResponse
	{
		string TargetId { get; }
	}
}
