/////////////////////////////////////////////////////////////////////////////
///
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Xml;
using System.Xml.XPath;
using Sage.Diagnostics;
using System.Runtime.InteropServices;

namespace Sage.Messaging
{
	[ClassInterface(ClassInterfaceType.None)]
		[Guid("07777462-85C9-43e3-AD19-44D6A05C44E0")]
		[ProgId("Sage.LS1.Messaging.ReturnParams.1.0")]

	public class ReturnParams:IReturnParams
	{
		//////////////////////////////////////////////////////////////////////////
		//
		private ArrayList _returnParams = new ArrayList();

		//////////////////////////////////////////////////////////////////////////
		//
		public IEnumerator GetEnumerator()
		{
			// The ArrayList enumerator throws if Add or the Xml setter changes the list during
			// enumeration.
			return _returnParams.GetEnumerator();
		}

		//////////////////////////////////////////////////////////////////////////
		//
		public IReturnParam Item(int index)
		{
			// The index is zero-based in insertion order; out-of-range values throw
			// ArgumentOutOfRangeException.
			return (IReturnParam)_returnParams[index];
		}

		//////////////////////////////////////////////////////////////////////////
		//
		public IReturnParam Find(string name)
		{
			IReturnParam retParam = null;
			// A linear scan returns the first match, so with duplicate names the earliest added
			// wins, and null means no match; the comparison is ordinal and uses Name as stored
			// after escaping.
			foreach(IReturnParam ret in _returnParams)
			{
				if(ret.Name  == name)
				{
					retParam = ret;
					break;
				}
			}

			return retParam;
		}

		//////////////////////////////////////////////////////////////////////////
		//
		public void Add(IReturnParam retParam)
		{
			_returnParams.Add(retParam);
		}

		//////////////////////////////////////////////////////////////////////////
		//
		public int Count
		{
			get{return _returnParams.Count;}
		}

		//////////////////////////////////////////////////////////////////////////
		//
		public string Xml
		{
			get
			{
				string xmlResp = string.Empty;
				// An empty collection yields an empty string rather than an empty ReturnParams
				// wrapper.
				if(Count > 0)
				{
					StringBuilder xmlRetParam = new StringBuilder("<ReturnParams>");
					foreach( IReturnParam ret in _returnParams)
					{
						xmlRetParam.Append(ret.Xml);
					}
					xmlRetParam.Append("</ReturnParams>");
					xmlResp = xmlRetParam.ToString();
				}
				return xmlResp;
			}
			set
			{
				// Clearing first makes the setter replace the contents; if parsing then throws,
				// the collection is left empty.
				_returnParams.Clear();
				StringReader rdr = new StringReader(value);
				XPathDocument doc = new XPathDocument(rdr);
				XPathNavigator nav = doc.CreateNavigator();
				// The descendant path collects ReturnParam elements at any depth and in document
				// order, whatever the root element is.
				XPathNodeIterator it = nav.Select("//ReturnParam");

				while(it.MoveNext())
				{
					// Missing Name or Type attributes become empty strings.
					_returnParams.Add(
								new ReturnParam(
											it.Current.GetAttribute("Name", string.Empty), 
											it.Current.InnerXml, 
											it.Current.GetAttribute("Type", string.Empty)));
				}
			}
		}
	}
}
