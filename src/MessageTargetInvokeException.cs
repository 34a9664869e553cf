/*
 * Thrown when a message target cannot be created or invoked, or a required target is missing.
 */
using System;

namespace Sage.Messaging
{
	public class MessageTargetInvokeException : MessagingBaseException
	{
		public MessageTargetInvokeException(string message) : base(message)
		{
		}

		public MessageTargetInvokeException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
