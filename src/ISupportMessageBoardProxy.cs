/*
 * Marks a class that a SupportedProxies configuration file names as a message board proxy.
 */
namespace Sage.Messaging
{
	public interface ISupportMessageBoardProxy
	{
	}
}
