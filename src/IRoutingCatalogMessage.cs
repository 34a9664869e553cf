/*
 * A message id of a routing catalog and the targets that receive it.
 */
namespace Sage.Messaging
{
	public interface IRoutingCatalogMessage
	{
		string MessageId { get; set; }
		IRoutingCatalogTargets RoutingCatalogTargets { get; set; }
		string Xml { get; }
	}
}
