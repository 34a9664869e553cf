/*
 * Thrown when a message type descriptor is ill-formed or read out of bounds.
 */
namespace Sage.Messaging
{
	public class MessageTypeDescriptorParseException : MessagingBaseException
	{
		public MessageTypeDescriptorParseException(string message) : base(message)
		{
		}
	}
}
