using System.Collections.Specialized;

namespace Sage.Messaging
{
	/// <summary>
	/// Describes spec for IXmlExtender -- when xml tags and attributes are encapsulated
	/// apart from its containing object's role.
	/// </summary>
	internal class XmlExtenderImpl
	{
		/// <summary>
		/// Defines inner xml part that extends xml output.
		/// </summary>
		internal bool HasInnerXml
		{
			get { return _innerXml != null && _innerXml.Length > 0; }
		}
		internal string InnerXml
		{
			get { return _innerXml; }
			set { _innerXml = value; }
		}

		/// <summary>
		/// Defines attributes that extend xml output.
		/// </summary>
		internal bool HasAttributes
		{
			get { return _attributes != null && _attributes.Count > 0; }
		}
		internal string this[string attrName]
		{
			get { return Attributes[attrName]; }
			set { Attributes[attrName] = value; }
		}
		internal NameValueCollection Attributes
		{
			get
			{
				if (_attributes == null)
					_attributes = new NameValueCollection();
				return _attributes;
			}
		}
		#region Private 

		private NameValueCollection _attributes;
		private string _innerXml;

		#endregion
	}
}
