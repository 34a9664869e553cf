/*
 * Thrown when a collection of message responses holds an error response.
 */
namespace Sage.Messaging
{
	public class MessageResponseErrorException : MessagingBaseException
	{
		public MessageResponseErrorException(string message) : base(message)
		{
		}
	}
}
