/*
 * Exercises the message type descriptor in both directions: building one from fixed properties,
 * custom attributes and extended XML and comparing the XML it produces, then parsing XML back into
 * attribute values. It also reads a descriptor through the reader interface and walks XPath
 * selections with the iterator. The failure cases are overwriting MessageId through the indexer, a
 * descriptor without MessageId, and using a reader before its XML is set.
 */
using Xunit;

namespace Sage.Messaging.Tests
{
	public class DescriptorTests
	{
		[Fact]
		public void DescriptorPropertiesCustomAttributesAndExtendedXmlMakeItsXml()
		{
			// The ampersand in the id checks escaping: the expected Xml carries it as &amp;.
			MessageTypeDescriptor mtd = new MessageTypeDescriptor("Save&Close");
			mtd.LastSender = "editor";
			mtd.Originator = "user";
			mtd.MustHaveTarget = true;
			mtd.OriginationTime = "t1";
			mtd.SentTime = "t2";
			mtd["Kind"] = "a";
			((IXmlExtender)mtd).InnerXml = "<Item>1</Item>";

			// The expected string fixes the attribute order (MessageId, the fixed properties, then
			// custom attributes), single quotes, lowercase 'true', and the extended XML as child
			// content.
			Assert.Equal("<MessageTypeDescriptor MessageId='Save&amp;Close' LastSender='editor' Originator='user' MustHaveTarget='true' OriginationTime='t1' SentTime='t2' Kind='a' ><Item>1</Item></MessageTypeDescriptor>", mtd.Xml);
			Assert.Equal("<Item>1</Item>", mtd.ExtendedXml);
			// MessageId is reserved, so setting it through the indexer is expected to throw rather
			// than change the id.
			Assert.Throws<MessageTypeDescriptorParseException>(() => mtd["MessageId"] = "other");

			mtd.Xml = "<MessageTypeDescriptor MessageId='M' Kind='b' />";
			// The second assignment replaces the first. Entities are decoded on read ("<c's & d>")
			// and re-encoded on output, &apos; included.
			mtd.Xml = "<MessageTypeDescriptor MessageId='M' Kind='&lt;c&apos;s &amp; d&gt;' />";
			Assert.Equal("<c's & d>", mtd["Kind"]);
			Assert.Contains(" Kind='&lt;c&apos;s &amp; d&gt;' />", mtd.Xml);
		}

		[Fact]
		public void ReaderGivesPropertiesAndIteratesXPathSelections()
		{
			IMessageTypeDescriptorReader reader = new MessageTypeDescriptorReader(
				"<MessageTypeDescriptor MessageId='M' Originator='user' MustHaveTarget='true' Kind='a'><Item Id='1'>one</Item><Item Id='2'><b>two</b></Item></MessageTypeDescriptor>");

			Assert.Equal("M", reader.MessageId);
			Assert.Equal("user", reader.Originator);
			Assert.True(reader.MustHaveTarget);
			Assert.Equal("a", reader["Kind"]);
			IMessageTypeDescriptorIterator items = reader.Select("//Item");
			// Before the first MoveNext the iterator has no current node, so OuterXml throws.
			// After MoveNext has returned false, InnerText throws the same way.
			Assert.Throws<MessageTypeDescriptorParseException>(() => items.OuterXml);
			Assert.True(items.MoveNext());
			Assert.Equal("1", items.GetAttribute("Id"));
			// Iterator output uses double quotes, unlike the descriptor's own Xml.
			Assert.Equal("<Item Id=\"1\">one</Item>", items.OuterXml);
			Assert.True(items.MoveNext());
			// For the second Item, Value and InnerText give only the text "two", while InnerXml
			// keeps the <b> markup.
			Assert.Equal("two", items.Value);
			Assert.Equal("<b>two</b>", items.InnerXml);
			Assert.Equal("two", items.InnerText);
			Assert.False(items.MoveNext());
			Assert.Throws<MessageTypeDescriptorParseException>(() => items.InnerText);
		}

		[Fact]
		public void ReaderRejectsDescriptorWithoutMessageIdAndUseBeforeXmlIsSet()
		{
			Assert.Throws<MessageTypeDescriptorParseException>(() => new MessageTypeDescriptorReader("<MessageTypeDescriptor Kind='a' />"));
			// A reader made without XML throws on Select and on Xml until Xml is assigned.
			MessageTypeDescriptorReader reader = new MessageTypeDescriptorReader();
			Assert.Throws<MessageTypeDescriptorParseException>(() => reader.Select("//Item"));
			Assert.Throws<MessageTypeDescriptorParseException>(() => reader.Xml);
			reader.Xml = "<MessageTypeDescriptor MessageId='M' />";
			Assert.Equal("M", reader.MessageId);
		}
	}
}
