/*
 * The targets of one routing catalog message.
 */
namespace Sage.Messaging
{
	public interface IRoutingCatalogTargets
	{
		System.Collections.IEnumerator GetEnumerator();
		void Add(IRoutingCatalogTarget target);
		void Remove(string targetId);
		int Count { get; }
		IRoutingCatalogTarget Find(string targetId);
		IRoutingCatalogTarget Item(int index);
		string Xml { get; }
	}
}
