/*
 * Creates message boards from the default catalog file, a named catalog file or a catalog object model.
 */
namespace Sage.Messaging
{
	public interface IMessageBoardFactory
	{
		IMessageBoard CreateMessageBoardFromDefaultCatalogFile();
		IMessageBoard CreateMessageBoardFromCatalogFile(string routingCatalogFileName);
		IMessageBoard CreateMessageBoardFromRoutingCatalogMessages(IRoutingCatalogMessages routingCatalogMsgs);
	}
}
