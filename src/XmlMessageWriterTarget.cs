using System;
using System.IO;
using System.Xml ;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace Sage.Messaging
{
	/// <summary>
	/// Message target that writes each received message to an xml file
	/// in the application's base directory.
	/// </summary>
	[ComVisible(false)]
		public class XmlMessageWriterTarget : IMessageTargetWithReturn
	{
		//======================================================================
		//
		/// <summary>
		/// As an IMessageTargetWithReturn async execution is best.
		/// However, a generic IMessageTarget can also accept an invocation
		/// request.
		/// </summary>
		/// <param name="xmlTypeDescriptor"></param>
		/// <param name="argument"></param>
		public string ReceiveMessage(string xmlTypeDescriptor, object argument)
		{
			try
			{
				MessageTypeDescriptorReader rdr = new MessageTypeDescriptorReader(xmlTypeDescriptor);

				string baseDirectory = Path.GetFullPath(System.AppDomain.CurrentDomain.BaseDirectory);
				if(!baseDirectory.EndsWith(Path.DirectorySeparatorChar.ToString()))
				{
					baseDirectory += Path.DirectorySeparatorChar;
				}

				string pathAndFileName = Path.GetFullPath(baseDirectory
					+ rdr.MessageId  + "_" + DateTime.Now.ToString("MM-dd-yy-HH-mm-ss") + ".xml");
				if(!pathAndFileName.StartsWith(baseDirectory, StringComparison.OrdinalIgnoreCase))
				{
					throw new ArgumentException(string.Format(Strings.CouldNotCreateFormat, pathAndFileName));
				}
				IMessageWriter writer = new XmlMessageWriter();
				writer.SaveToStorageLocation(pathAndFileName, xmlTypeDescriptor, argument);
				SuccessResponse resp = new SuccessResponse();
				return resp.Xml;
			}
			catch(Exception ex)
			{
				ErrorResponse resp = new ErrorResponse(ex);
				return resp.Xml;
			}
		}
	}
}
