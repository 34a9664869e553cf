/*
 * The base of every exception the messaging library throws; LogError writes a message to the
 * event log under the library's source.
 */
using System;
using Sage.Diagnostics;

namespace Sage.Messaging
{
	public class MessagingBaseException : Exception
	{
		public MessagingBaseException(string message) : base(message)
		{
		}

		public MessagingBaseException(string message, Exception innerException) : base(message, innerException)
		{
		}

		public static void LogError(string message)
		{
			EventLogger.WriteMessage("TSMessaging", message, MessageType.Error);
		}
	}
}
