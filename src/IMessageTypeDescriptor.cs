/*
 * The properties and custom attributes of a message type descriptor.
 */
namespace Sage.Messaging
{
	public interface IMessageTypeDescriptor
	{
		string MessageId { get; }
		string LastSender { get; }
		string Originator { get; }
		bool MustHaveTarget { get; }
		string OriginationTime { get; }
		string SentTime { get; }
		string ExtendedXml { get; }
		string this[string attrName] { get; }
	}
}
