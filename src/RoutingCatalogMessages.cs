using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Xml;
using System.Text;

namespace Sage.Messaging
{
	/// <summary>
	/// Encapsulates a collection of RoutingCatalogMessages.
	/// </summary>
	[Guid("2E8B6534-0CA9-46ed-A185-EF08821447CE")]
	[ClassInterface(ClassInterfaceType.None)]
	[ProgId("Sage.LS1.Messaging.RoutingCatalogMessages.1.0")]
	public class RoutingCatalogMessages : MarshalByRefObject, IRoutingCatalogMessages
	{
		/// <summary>
		/// Default constructor that just creates this instance.
		/// </summary>
		public RoutingCatalogMessages()
		{
		}

		/// <summary>
		/// Constructs the instance with catalog xml.
		/// </summary>
		/// <param name="catalog">
		/// Catalog xml containing one or more MessageTarget elements (populated with
		/// RoutingCatalogMessage element).
		/// </param>
		public RoutingCatalogMessages(string catalog)
		{
			BuildCollection(catalog);
		}

		/// <summary>
		/// Keeps the remoted instance alive indefinitely.
		/// </summary>
		public override object InitializeLifetimeService()
		{
			return null;
		}

		#region IRoutingCatalogMessages Members

		/// <summary>
		/// Gets the IRoutingCatalogMessages enumerator.
		/// </summary>
		System.Collections.IEnumerator IRoutingCatalogMessages.GetEnumerator()
		{
			return _messages.GetEnumerator();
		}

		/// <summary>
		/// Adds a RoutingCatalogMessage instance.
		/// </summary>
		void IRoutingCatalogMessages.Add(IRoutingCatalogMessage catMsg)
		{
			_messages.Add(catMsg);
		}

		/// <summary>
		/// Removes a RoutingCatalogMessage by its message id.
		/// </summary>
		/// <param name="messageId">Message id of the RoutingCatalogMessage to be removed.</param>
		void IRoutingCatalogMessages.Remove(string messageId)
		{
			ArrayList toBeRemoved = null;
			foreach (IRoutingCatalogMessage catMsg in _messages)
			{
				if (catMsg.MessageId == messageId)
				{
					if (toBeRemoved == null)
						toBeRemoved = new ArrayList();
					toBeRemoved.Add(catMsg);
				}
			}

			if (toBeRemoved != null && toBeRemoved.Count > 0)
			{
				foreach (object o in toBeRemoved)
					_messages.Remove(o);
				toBeRemoved.Clear();
			}
		}

		/// <summary>
		/// Gets the collection size.
		/// </summary>
		int IRoutingCatalogMessages.Count
		{
			get { return this._messages.Count; }
		}

		/// <summary>
		/// Finds a RoutingCatalogMessage by its message id, if it exists.
		/// </summary>
		/// <param name="messageId">Message id of the RoutingCatalogMessage to be found.</param>
		/// <returns>
		/// A RoutingCatalogMessage object if found, null otherwise.
		/// </returns>
		IRoutingCatalogMessage IRoutingCatalogMessages.Find(string messageId)
		{
			foreach (IRoutingCatalogMessage msg in this._messages)
				if (msg.MessageId == messageId)
					return msg;
			return null;
		}

		/// <summary>
		/// Gets the collection item in the specified index.
		/// </summary>
		IRoutingCatalogMessage IRoutingCatalogMessages.Item(int index)
		{
			return (IRoutingCatalogMessage)_messages[index];
		}

		/// <summary>
		/// Gets generated Xml representing this collection.
		/// </summary>
		string IRoutingCatalogMessages.Xml
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				sb.Append("<MessageTargets>");
				foreach (IRoutingCatalogMessage msg in _messages)
					sb.Append(msg.Xml);
				sb.Append("</MessageTargets>");
				return sb.ToString();
			}
		}
		#endregion

		/// <summary>
		/// Buils this collection's contents with catalog xml. This method
		/// represents a major part of catalog parsing process.
		/// </summary>
		/// <param name="catalog">
		/// A string containing valid catalog xml.
		/// </param>
		private void BuildCollection(string catalog)
		{
			XmlDocument msgCatalogDoc = new XmlDocument();
			msgCatalogDoc.LoadXml(catalog);
			XmlNodeList msgNodes = msgCatalogDoc.SelectNodes("//MessageTarget");
			if (msgNodes != null)
			{
				foreach (XmlNode node in msgNodes)
				{
					RoutingCatalogMessage msg = new RoutingCatalogMessage(node);
					_messages.Add(msg);
				}
			}
		}

		
		/// <summary>
		/// A collection container that holds one or more RoutingCatalogMessages (and its corresponding
		/// RoutingCatalogTargets) representing the information from runtime MessageBroker catalog xml.
		/// </summary>
		private ArrayList _messages = new ArrayList();
	}
}
