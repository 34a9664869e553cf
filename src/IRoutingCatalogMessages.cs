/*
 * The messages of a routing catalog.
 */
namespace Sage.Messaging
{
	public interface IRoutingCatalogMessages
	{
		System.Collections.IEnumerator GetEnumerator();
		void Add(IRoutingCatalogMessage catMsg);
		void Remove(string messageId);
		int Count { get; }
		/// <summary>
		/// Item takes a zero-based position, as the tests read message B at index 1; Find returns
		/// null for an id that is absent.
		/// </summary>
		IRoutingCatalogMessage Find(string messageId);
		IRoutingCatalogMessage Item(int index);
		string Xml { get; }
	}
}
