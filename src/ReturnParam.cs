/*
 * Holds one return parameter as a name, value and type, and converts it to and from a single
 * ReturnParam XML element. Name and Type pass through XmlStringEscape.Escape whenever set, while
 * Value is stored and emitted as raw inner XML. The Xml setter reads the first ReturnParam element
 * found anywhere in a fragment, and Text reparses the Xml getter's output to return that element's
 * inner text.
 */
using System;
using System.Text;
using System.Xml;
using System.IO;
using System.Xml.XPath;
using System.Runtime.InteropServices;
using Sage.Diagnostics;
using Sage.Xml;

namespace Sage.Messaging
{
	/// <summary>
	/// Encapsulates a return value.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
		[Guid("5D006D76-D0DF-4393-93EF-C4F71FD77F91")]
		[ProgId("Sage.LS1.Messaging.ReturnParam.1.0")]

	public class ReturnParam:IReturnParam
	{
		/////////////////////////////////////////////////////////////////////////////
		/// 
		private string _value;
		private string _name;
		private string _type;

		/////////////////////////////////////////////////////////////////////////////
		/// 
		public ReturnParam()
		{
		}

		/////////////////////////////////////////////////////////////////////////////
		/// 	
		public ReturnParam(string name, string val, string type)
		{
			// Assigns through the properties so that Name and Type are escaped here as well.
			Name = name;
			Value = val;
			Type = type;
		}

		/////////////////////////////////////////////////////////////////////////////
		/// 
		public string Value
		{
			get{return _value;}
			set{_value = value;}
		}

		/////////////////////////////////////////////////////////////////////////////
		/// 
		public string Text
		{
			get
			{
				string innerText = string.Empty;

				try
				{
					XmlDocument xml = new XmlDocument();
					// Any parse failure, such as a Value that is not well-formed markup, is
					// swallowed by the empty catch, and Text then returns an empty string.
					xml.Load(new StringReader(this.Xml));
					XmlNode node = xml.SelectSingleNode("//ReturnParam");
					if(node != null)
						innerText = node.InnerText;

				}
				catch(Exception)
				{}

				return innerText;
			}
		}

		/////////////////////////////////////////////////////////////////////////////
		/// 
		public string Name
		{
			get{return _name;}
			set{_name = XmlStringEscape.Escape(value);}
		}

		/////////////////////////////////////////////////////////////////////////////
		/// 
		public string Type
		{
			get{return _type;}
			set{_type = XmlStringEscape.Escape(value);}
		}

		/////////////////////////////////////////////////////////////////////////////
		/// 
		public string Xml
		{
			get
			{
				StringBuilder xmlRetParam = new StringBuilder();

				// The format indexes put Type second among the attributes and Value as element
				// content; for example, name a, value 5 and type int give <ReturnParam Name="a"
				// Type="int">5</ReturnParam>.
				xmlRetParam.AppendFormat("<ReturnParam Name=\"{0}\" Type=\"{2}\">{1}</ReturnParam>", Name, Value, Type);
				return xmlRetParam.ToString();
			}
			set
			{
				// value is an xml fragment
				// <ReturnParam Name="ReturnParams" Type="string">data</ReturnParam>
				StringReader rdr = new StringReader(value);
				XPathDocument doc = new XPathDocument(rdr);
				XPathNavigator nav = doc.CreateNavigator();
				XPathNodeIterator it = nav.Select("//ReturnParam");
				// Ill-formed input already throws from XPathDocument, so this check covers
				// well-formed input that has no ReturnParam element.
				if(false == it.MoveNext())
				{
					throw new Sage.Messaging.MessageResponseParseException( Strings.IllFormedMessageResponseCannotFindReturnParam);
				}
				else
				{
					// A missing attribute yields an empty string rather than null.
					Name = it.Current.GetAttribute("Name", string.Empty);
					Value = it.Current.InnerXml;
					Type = it.Current.GetAttribute("Type", string.Empty);
				}
			}
		}
	}
}
