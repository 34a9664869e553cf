/*
 * Walks the nodes an XPath expression selects in a message type descriptor.
 */
namespace Sage.Messaging
{
	public interface IMessageTypeDescriptorIterator
	{
		bool MoveNext();
		string Value { get; }
		string GetAttribute(string attrName);
		string OuterXml { get; }
		string InnerXml { get; }
		string InnerText { get; }
	}
}
