/*
 * User-defined attributes and inner XML beyond those an element's schema defines.
 */
namespace Sage.Messaging
{
	public interface IXmlExtender
	{
		string this[string attrName] { get; set; }
		string InnerXml { get; set; }
	}
}
