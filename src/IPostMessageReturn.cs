/*
 * Receives the message responses of a posted message.
 */
namespace Sage.Messaging
{
	public interface IPostMessageReturn
	{
		string MessageResponse { set; }
	}
}
