using System;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.IO;
using System.Runtime.InteropServices;
using Sage.Diagnostics;

namespace Sage.Messaging
{
	/// <summary>
	/// Captures a successful message response, with or without return parameters.
	/// Being able to receive return params makes the target is considered an enhanced one, because
	/// not all message targets have the ability to return message response information under the
	/// ReceiveMessage method signature.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
		[Guid("8D065CBB-6087-4dee-8853-175D94D51178")]
		[ProgId("Sage.LS1.Messaging.SuccessResponse.1.0")]
	
	public class SuccessResponse:MessageResponse, ISuccessResponse, IMessageResponse
	{	/////////////////////////////////////////////////////////////////////////////
		private const string _format = "<MessageResponse TargetId=\"{0}\" Status=\"succeeded\" />";
		private IReturnParams _returnParams = null;

		/////////////////////////////////////////////////////////////////////////////
		///
		public SuccessResponse()
		{	/////////////////////////////////////////////////////////////////////////////
		}
		/////////////////////////////////////////////////////////////////////////////
		///
		public SuccessResponse(string targetId):base(targetId)
		{	/////////////////////////////////////////////////////////////////////////////
		}
		/////////////////////////////////////////////////////////////////////////////
		///
		/// <summary>
		/// This constructor is used by MessageResponseParser to create a successful response
		/// with return params.
		/// </summary>
		/// <param name="targetId"></param>
		/// <param name="responseAsXml"></param>
		public SuccessResponse(string targetId, string responseAsXml):base(targetId)
		{	/////////////////////////////////////////////////////////////////////////////
			BuildReturnParamsCollection(responseAsXml);
		}

		/////////////////////////////////////////////////////////////////////////////
		///
		/// <summary>
		/// The list of parameters for a response.
		/// </summary>
		public IReturnParams ReturnParams
		{	/////////////////////////////////////////////////////////////////////////////
			get
			{
				if(null == _returnParams)
				{
					_returnParams = new ReturnParams();
				}

				return _returnParams;
			}

			set{_returnParams = value;}
		}

		/////////////////////////////////////////////////////////////////////////////
		///
		public override bool IsError
		{	/////////////////////////////////////////////////////////////////////////////
			// Response status is always Success event when parameters are returned.
			// If any parameter had to indicate an erroneous status it would be by returning a value
			// that represents the erroneous condition, for example, return false if you
			// call function IsDeleteOK and it returns false (to indicate it).
			get{return false;}
		}

		/////////////////////////////////////////////////////////////////////////////
		///
		public override string Xml
		{	/////////////////////////////////////////////////////////////////////////////
			get
			{
				if(null != _returnParams && _returnParams.Count > 0)
				{
					StringBuilder xmlResponse = new StringBuilder();

					xmlResponse.AppendFormat("<MessageResponse TargetId=\"{0}\" Status=\"succeeded\">",
													TargetId);

					xmlResponse.Append(_returnParams.Xml);
					xmlResponse.Append("</MessageResponse>");

					return xmlResponse.ToString();
				}

				return base.Xml;
			}

			set
			{	
				XPathNavigator nav = GetNavigator(value);
				SetTargetIdFromXml(nav);
				// This also builds the base XmlResponse
				BuildReturnParamsCollection(value);
			}
		}

		/////////////////////////////////////////////////////////////////////////////
		///
		protected override void FormatResponse() 
		{	/////////////////////////////////////////////////////////////////////////////
			StringBuilder xmlResponse = new StringBuilder();
			xmlResponse.AppendFormat( _format, TargetId);
			XmlResponse = xmlResponse.ToString();
		}

		/////////////////////////////////////////////////////////////////////////////
		///
		protected void BuildReturnParamsCollection(string responseAsXml)
		{	/////////////////////////////////////////////////////////////////////////////
			_returnParams = new ReturnParams();
			
			// Before any operation with XML pass param to base XmlResponse
			// because it wraps the text with a checker. If this is a valid SuccessResponse
			// it would support any action on it, for example, set return params
			XmlDocument doc = new XmlDocument();
			doc.Load(new StringReader(responseAsXml));
			XmlNodeList nodes = doc.SelectNodes("//ReturnParam");

			foreach(XmlNode n in nodes)
			{
				_returnParams.Add( new ReturnParam(
															n.Attributes.GetNamedItem("Name").Value, 
															n.InnerXml,
															n.Attributes.GetNamedItem("Type").Value));
			}			

			// This throws in case the xml is ill formed
			base.Xml = responseAsXml;
		}
	}
}
