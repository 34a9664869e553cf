/*
 * Creates message boards from the default catalog file or from a folder of catalog files.
 */
namespace Sage.Messaging
{
	public interface IMessageBoardFactory2
	{
		IMessageBoard Make();
		IMessageBoard CreateMessageBoardFromCatalogFolder(string pathToCatalogFolder);
	}
}
