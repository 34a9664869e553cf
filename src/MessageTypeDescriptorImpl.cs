using System;
using System.Collections.Specialized;
using System.Xml;
using System.Runtime.InteropServices;

namespace Sage.Messaging
{
	/// <summary>
	/// Represents the message type descriptor.
	/// </summary>
	[ComVisible(false)]
	internal class MessageTypeDescriptorImpl
	{
		#region COM Interface

		/// <summary>
		/// Indexor that returns the value for the attribute name
		/// </summary>
		internal string this[string attrName]
		{
			get { return _extendedAttributes[attrName]; }
			set
			{
				VerifyAttributeName(attrName);
				this._extendedAttributes[attrName] = value;
			}
		}

		/// <summary>
		/// Specifies the identity of the message type
		/// </summary>
		internal string MessageId
		{
			get
			{
				if (_msgId == null || string.Empty == _msgId)
					throw new MessageTypeDescriptorParseException(Strings.CannotFindMessageIdInMessageTypeDescriptor);
				return _msgId;
			}
			set
			{
				_msgId = Sage.Xml.XmlStringEscape.Escape(value);
			}
		}

		/// <summary>
		/// The last message component to send this message
		/// </summary>
		internal string LastSender
		{
			get { return _sender; }
			set
			{
				_sender = Sage.Xml.XmlStringEscape.Escape(value);
			}
		}

		/// <summary>
		/// The initial message component to send this message
		/// </summary>
		internal string Originator
		{
			get { return _orig; }
			set
			{
				_orig = Sage.Xml.XmlStringEscape.Escape(value);
			}
		}

		/// <summary>
		/// Tells the message broker that this message can not be sent unless
		/// there is a valid message target to receive it.
		/// </summary>
		internal bool MustHaveTarget
		{
			get
			{
				if (_mustHave == "true")
					return true;
				else
					return false;
			}
			set
			{
				this._mustHave = (value == true) ? "true" : "false";
			}
		}

		/// <summary>
		/// OriginationTime specifies the original time of origination of the message.
		/// </summary>
		internal string OriginationTime
		{
			get { return _origTime; }
			set
			{
				_origTime = Sage.Xml.XmlStringEscape.Escape(value);
			}
		}

		/// <summary>
		/// SentTime is time when the message was sent by the message broker to the message target.
		/// </summary>
		internal string SentTime
		{
			get { return _sentTime; }
			set
			{
				_sentTime = Sage.Xml.XmlStringEscape.Escape(value);
			}
		}

		/// <summary>
		/// ExtendedXml is an arbitrary set of xml that makes this message type
		/// descriptor extensible. It is written as the inner xml of the
		/// MessageTypeDescriptor element.
		/// </summary>
		internal string ExtendedXml
		{
			get { return _extendedXml; }
			set { _extendedXml = value; }
		}

		/// <summary>
		/// Contains the message.
		/// </summary>
		internal string Xml
		{
			get
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				sb.AppendFormat("<MessageTypeDescriptor MessageId='{0}' ", MessageId);
				FormatXml("LastSender='{0}' ", LastSender, ref sb);
				FormatXml("Originator='{0}' ", Originator, ref sb);
				FormatXml("MustHaveTarget='{0}' ", this._mustHave, ref sb);
				FormatXml("OriginationTime='{0}' ", OriginationTime, ref sb);
				FormatXml("SentTime='{0}' ", SentTime, ref sb);
				foreach (string key in _extendedAttributes.Keys)
					FormatXml(string.Format("{0}='{{0}}' ", key), Sage.Xml.XmlStringEscape.Escape(_extendedAttributes[key]), ref sb);
				if (ExtendedXml == null || ExtendedXml == string.Empty)
					sb.Append("/>");
				else
				{
					sb.Append(">");
					sb.Append(ExtendedXml);
					sb.Append("</MessageTypeDescriptor>");
				}
				return sb.ToString();
			}
			set
			{
				ParseXml(value);
			}
		}

		#endregion COM Interface

		/// <summary>
		/// Populate data from xml.
		/// </summary>
		/// <param name="xml">Xml string as specified via MessageTypeDescriptor spec.</param>
		/// <exception cref="Exception">
		/// ParseXml throws an exception if xml is invalid.
		/// </exception>
		internal void ParseXml(string xml)
		{
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.LoadXml(xml);
			XmlNode node = xmlDoc.SelectSingleNode("//MessageTypeDescriptor");
			bool gotMessageId = false;
			for (int i = 0; i < node.Attributes.Count; i++)
			{
				XmlAttribute attr = node.Attributes[i];
				switch (attr.Name)
				{
					case "MessageId":
						this.MessageId = attr.Value;
						gotMessageId = true;
						break;
					case "LastSender":
						this.LastSender = attr.Value;
						break;
					case "Originator":
						this.Originator = attr.Value;
						break;
					case "MustHaveTarget":
						this._mustHave = attr.Value;
						break;
					case "OriginationTime":
						this.OriginationTime = attr.Value;
						break;
					case "SentTime":
						this.SentTime = attr.Value;
						break;
					default:
						_extendedAttributes[attr.Name] = attr.Value;
						break;
				}
			}
			if (!gotMessageId)
				throw new MessageTypeDescriptorParseException(Strings.MessageTypeDescriptorMustHaveMessageIdAttribute);
			ExtendedXml = node.InnerXml;
		}

		/// <summary>
		/// Formats xml if value is valid.
		/// </summary>
		/// <param name="format">
		/// Format used for building xml. Must have only one substitute.
		/// </param>
		/// <param name="prop">
		/// Value for the format substitute. Format is built only if this is valid.
		/// </param>
		/// <param name="dest">
		/// StringBuilder for appending formatted Xml.
		/// </param>
		private void FormatXml(string format, string prop, ref System.Text.StringBuilder dest)
		{
			if (prop != null && prop != string.Empty)
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				sb.AppendFormat(format, prop);
				dest.Append(sb);
			}
		}

		/// <summary>
		/// Keeps track of extended attributes.
		/// </summary>
		private NameValueCollection _extendedAttributes = new NameValueCollection();

		// the following are property members
		private string _msgId;
		private string _mustHave;
		private string _sender;
		private string _orig;
		private string _origTime;
		private string _sentTime;
		private string _extendedXml;

		/// <summary>
		/// Guards against the access to the property names of this class.
		/// Called when a custom attribute is added.
		/// </summary>
		/// <param name="attrName"></param>
		private void VerifyAttributeName(string attrName)
		{
			if (attrName == "MessageId" || attrName == "LastSender" || attrName == "Originator" ||
				attrName == "MustHaveTarget" || attrName == "OriginationTime" || attrName == "SentTime")
			{
				throw new MessageTypeDescriptorParseException(string.Format(Strings.ErrorWithCustomAttributeAttributeAlreadyExistsFormat, attrName));
			}
		}
	}
}
