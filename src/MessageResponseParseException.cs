/*
 * Thrown when a message response lacks an element or attribute it must have.
 */
namespace Sage.Messaging
{
	public class MessageResponseParseException : MessagingBaseException
	{
		public MessageResponseParseException(string message) : base(message)
		{
		}
	}
}
