using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;

namespace Sage.Messaging
{
	/// <summary>
	/// COM wrapper for Routing catalog RoutingCatalogMessage.
	/// Contains a message id that corresponds to a message, and a list of 
	/// RoutingCatalogTargets that correspond to the message recipients.
	/// </summary>
	[Guid("8189BD01-8E7D-4782-84EA-7E17D26D89B2")]
	[ClassInterface(ClassInterfaceType.None)]
	[ProgId("Sage.LS1.Messaging.RoutingCatalogMessage.1.0")]
	public class RoutingCatalogMessage : MarshalByRefObject, IRoutingCatalogMessage
	{
		/// <summary>
		/// Constructs an empty instance of this object.
		/// </summary>
		public RoutingCatalogMessage()
		{
		}

		/// <summary>
		/// Constructs an instance of this object based on xml in XmlNode object.
		/// </summary>
		/// <param name="msgNode">
		/// XmlNode object covering a MessageTarget element.
		/// </param>
		public RoutingCatalogMessage(XmlNode msgNode)
		{
			XmlAttribute id = msgNode.Attributes["MessageId"];
			if (id != null)
			{
				_messageId = id.Value;
				StringBuilder sb = new StringBuilder();
				sb.AppendFormat("//MessageTarget[@MessageId='{0}']/*/TargetComponent", _messageId);
				XmlNodeList targetNodes = msgNode.SelectNodes(sb.ToString());
				if (targetNodes != null)
				{
					foreach (XmlNode node in targetNodes)
						_targets.Add(new RoutingCatalogTarget(node as XmlElement));
				}
			}
		}

		/// <summary>
		/// Keeps the remoted instance alive indefinitely.
		/// </summary>
		public override object InitializeLifetimeService()
		{
			return null;
		}

		#region IRoutingCatalogMessage Members

		/// <summary>
		/// Gets or sets message id is the message identifier (i.e. LocateOperation) that
		/// corresponds to a specific message type.
		/// </summary>
		string IRoutingCatalogMessage.MessageId
		{
			get { return _messageId; }
			set
			{
				_messageId = Sage.Xml.XmlStringEscape.Escape(value);
			}
		}

		/// <summary>
		/// Gets or sets a IRoutingCatalogTargets object.
		/// </summary>
		IRoutingCatalogTargets IRoutingCatalogMessage.RoutingCatalogTargets
		{
			get { return this._targets; }
			set { this._targets = value; }
		}

		/// <summary>
		/// Gets generated Xml based on this object.
		/// </summary>
		string IRoutingCatalogMessage.Xml
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendFormat("<MessageTarget MessageId='{0}'>{1}</MessageTarget>", _messageId, _targets.Xml);
				return sb.ToString();
			}
		}
		#endregion

		// message identifier
		private string _messageId;
		// array of RoutingCatalogTargets which expose all message targets
		// for the particular message type
		private IRoutingCatalogTargets _targets = new RoutingCatalogTargets();
	}
}
