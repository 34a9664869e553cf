/*
 * An object that can be published over .NET Remoting under its own object URI.
 */
namespace Sage.Messaging
{
	public interface IRemoteObject
	{
		string ObjectUri { get; }
		System.MarshalByRefObject MarshalByRefObject { get; }
	}
}
