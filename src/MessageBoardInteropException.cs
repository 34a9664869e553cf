/*
 * Thrown when an unmanaged (COM) message target cannot be created.
 */
using System;

namespace Sage.Messaging
{
	public class MessageBoardInteropException : MessagingBaseException
	{
		public MessageBoardInteropException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
