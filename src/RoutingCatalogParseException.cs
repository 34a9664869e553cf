/*
 * Thrown when a routing catalog, or a catalog folder, cannot be read.
 */
using System;

namespace Sage.Messaging
{
	public class RoutingCatalogParseException : MessagingBaseException
	{
		public RoutingCatalogParseException(string message) : base(message)
		{
		}

		public RoutingCatalogParseException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
