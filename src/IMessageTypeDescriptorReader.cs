/*
 * Reads a message type descriptor's XML and selects its nodes by XPath.
 */
namespace Sage.Messaging
{
	public interface IMessageTypeDescriptorReader : IMessageTypeDescriptor
	{
		string Xml { get; set; }
		IMessageTypeDescriptorIterator Select(string xpathExpr);
	}
}
