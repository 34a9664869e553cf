using System;
using System.Text ;
using System.Xml ;
using System.Xml.Schema ;
using System.Xml.Serialization ;
using System.Runtime.InteropServices;
using Sage.Diagnostics;

namespace Sage.Messaging
{
	/// <summary>
	/// Writes a message type descriptor and its argument as xml.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
		[Guid("B521960C-CDDC-405a-A28D-087F2EA30159")]
		[ProgId("Sage.LS1.Messaging.XmlMessageWriter.1.0")]
	
	public class XmlMessageWriter: IMessageWriter
	{

		public XmlMessageWriter()
		{
		}
		/// <summary>
		/// In case of an XmlMessageWriter, a XmlTextWriter is the expected storage 
		/// parameter. Since we may want to generalize this function for other implementations,
		/// it seems up to the underlying writer what type of storage should be supported.
		/// </summary>
		/// <param name="storage"></param>
		/// <param name="messageTypeDescriptor"></param>
		/// <param name="arguments"></param>
		public void SaveToStorage(object storage, string messageTypeDescriptor, object arguments)
		{
			XmlTextWriter xtw = storage as XmlTextWriter;
			if(xtw == null)
			{
				string except = Sage.Messaging.Strings.XmlMessageWriterExpectsToSaveToXmlTextWriter;
				throw new Sage.Messaging.MessagingBaseException(except, new InvalidCastException(except));
			}

			WriteMessage(xtw, messageTypeDescriptor, arguments);
		}
		/// <summary>
		/// Write the xml proloque, the paylod and the xml epilogue;
		/// before returning from this function it should Flush and Close the xml
		/// text stream.
		/// </summary>
		/// <param name="storageLocation"></param>
		/// <param name="messageTypeDescriptor"></param>
		/// <param name="arguments"></param>
		public void SaveToStorageLocation(string storageLocation, string messageTypeDescriptor, object arguments)
		{
			XmlTextWriter worker = 
				new XmlTextWriter(storageLocation, System.Text.Encoding.UTF8);
			worker.Formatting = System.Xml.Formatting.Indented;

			try
			{
				// write out the prolog
				worker.WriteStartDocument();

				// write the payload
				WriteMessage(worker, messageTypeDescriptor, arguments);

				// write out the epilogue
				worker.WriteEndDocument();
				worker.Flush();
			}
			finally
			{
				worker.Close();
			}
		}

		protected virtual void WriteMessage(
			System.Xml.XmlTextWriter tw, string xmlTypeDescriptor, object argument)
		{
			tw.WriteStartElement("Message");
			tw.WriteRaw(xmlTypeDescriptor);
			// create the <Argument></Argument> block
			// then in the block emit the  xmlObject raw

			if(argument is string)
			{
				tw.WriteStartElement("Argument");
				tw.WriteAttributeString("SourceType", "string");
				tw.WriteRaw((string)argument);
				tw.WriteEndElement();
			}
			else if(argument != null)
			{
				if(!argument.GetType().IsSerializable)
				{
					string except = Sage.Messaging.Strings.CannotSerializeMessageArgument;
					throw new Sage.Messaging.MessagingBaseException(except, new System.Runtime.Serialization.SerializationException(except));
				}

				tw.WriteStartElement("Argument");
				tw.WriteAttributeString("SourceType", "serialized");
				XmlSerializer ser = new XmlSerializer(argument.GetType());
				ser.Serialize(tw, argument);
				tw.WriteEndElement();
			}
			tw.WriteEndElement();
		}
    }
} 
