/*
 * Routes message type descriptors to the targets of its routing catalog and to live targets, and gathers their responses.
 */
namespace Sage.Messaging
{
	public interface IMessageBoard
	{
		IRoutingCatalog RoutingCatalog { get; set; }
		IRoutingCatalogPersist RoutingCatalogPersist { get; }
		IRemoteServerInfo RemoteServerInfo { get; }
		ITargetCache TargetCache { get; }
		string SendMessage(string xmlMsgTypeDescriptor, object argForTarget);
		void PostMessage(string xmlMsgTypeDescriptor, object argForTarget, IPostMessageReturn postMsgReturn);
	}
}
