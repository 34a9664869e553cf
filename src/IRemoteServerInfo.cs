/*
 * The server name that the URIs of a catalog's remote managed targets point at.
 */
namespace Sage.Messaging
{
	public interface IRemoteServerInfo
	{
		string ServerName { get; set; }
	}
}
