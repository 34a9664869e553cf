/*
 * A message target that answers each message with a message response.
 */
namespace Sage.Messaging
{
	public interface IMessageTargetWithReturn
	{
		string ReceiveMessage(string xmlTypeDescriptor, object arg);
	}
}
