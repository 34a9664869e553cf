/*
 * A message target that receives messages without answering.
 */
namespace Sage.Messaging
{
	public interface IMessageTarget
	{
		void ReceiveMessage(string xmlTypeDescriptor, object arg);
	}
}
