/*
 * A routing catalog: its messages, its XML, and merging another catalog into it.
 */
namespace Sage.Messaging
{
	public interface IRoutingCatalog
	{
		IRoutingCatalogMessages RoutingCatalogMessages { get; set; }
		void MergeCatalog(IRoutingCatalog routingCatalog);
		string Xml { get; }
	}
}
