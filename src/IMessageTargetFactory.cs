/*
 * Creates the message target that a routing catalog target describes.
 */
namespace Sage.Messaging
{
	public interface IMessageTargetFactory
	{
		object Create(IRoutingCatalogTarget catTarget, string msgTypeDescriptor, object arg);
	}
}
