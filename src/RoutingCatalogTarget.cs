using System;
using System.Runtime.InteropServices;
using System.Xml;
using System.Collections.Specialized;
using Sage.Activation;
using System.Text;

namespace Sage.Messaging
{
	/// <summary>
	/// RoutingCatalogTarget is a component that is defined within the runtime Message Broker 
	/// catalog. RoutingCatalogTarget encapsulates the information 
	/// needed by the Message Broker to create a message target.
	/// 
	/// IXmlExtender allows RoutingCatalogTarget to have user-defined attributes and inner xml
	/// beyond the attributes defined by the catalog schema.
	/// </summary>
	[Guid("65A3CFF9-2B70-46ae-86B0-1DCBC667AC1D")]
	[ClassInterface(ClassInterfaceType.None)]
	[ProgId("Sage.LS1.Messaging.RoutingCatalogTarget.1.0")]
	public class RoutingCatalogTarget : MarshalByRefObject, IRoutingCatalogTarget, IXmlExtender
	{
		/// <summary>
		/// Initializes a new instance of this object. This constructor generates
		/// a simple TargetId with the hash code of this instance.
		/// </summary>
		public RoutingCatalogTarget()
		{
			this.TargetId = Convert.ToString(this.GetHashCode());
		}

		/// <summary>
		/// Initializes a new instance of this object with an XmlElement that represents
		/// target section of catalog xml.
		/// </summary>
		/// <param name="msgTargetNode">
		/// An XmlElement containing a TargetComponent element.
		/// </param>
		public RoutingCatalogTarget(XmlElement msgTargetNode)
		{
			TargetId = msgTargetNode.GetAttribute("TargetId");
			ExecutionEnvironment = msgTargetNode.GetAttribute("ExecutionEnvironment");
			QualifiedTypeName = msgTargetNode.GetAttribute("QualifiedTypeName");
			Assembly = msgTargetNode.GetAttribute("Assembly");
			if (msgTargetNode.HasAttribute("Location"))
				Location = msgTargetNode.GetAttribute("Location");
			URI = msgTargetNode.GetAttribute("URI");
			if (msgTargetNode.HasAttribute("HasReturnParams"))
				HasReturnParams = msgTargetNode.GetAttribute("HasReturnParams");
			XPathExpression = msgTargetNode.GetAttribute("XPathExpression");
			if (msgTargetNode.HasAttribute("CacheTarget"))
				CacheTarget = msgTargetNode.GetAttribute("CacheTarget");
			FactoryId = msgTargetNode.GetAttribute("FactoryId");
			CodebaseKey = msgTargetNode.GetAttribute("Codebase");

			// Initialize XmlExtender properties: attributes not defined by the schema
			// and the inner xml of the target element
			InitUserDefinedAttributes(msgTargetNode);
			InitUserDefinedInnerXml(msgTargetNode);
		}

		/// <summary>
		/// Keeps the remoted instance alive indefinitely.
		/// </summary>
		public override object InitializeLifetimeService()
		{
			return null;
		}

		#region IRoutingCatalogTarget Members

		/// <summary>
		/// Gets or sets target's unique id.
		/// </summary>
		public string TargetId
		{
			get
			{
				if (!IsValidString(_TargetId))
					throw new RoutingCatalogParseException(Strings.TargetIdIsNullOrEmptyInRoutingCatalogTarget);
				return _TargetId;
			}
			set
			{
				if (!IsValidString(value))
					throw new RoutingCatalogParseException(Strings.TargetIdIsNullOrEmptyInRoutingCatalogTarget);
				_TargetId = Sage.Xml.XmlStringEscape.Escape(value);
			}
		}

		/// <summary>
		/// Gets or sets ExecutionEnvironment. It shoule contain either "managed" or "unmanaged"
		/// </summary>
		public string ExecutionEnvironment
		{
			get
			{
				if (_ExecutionEnvironment != "managed" && _ExecutionEnvironment != "unmanaged")
					throw new RoutingCatalogParseException(Strings.ExecutionEnvironmentMustBeManagedOrUnmanaged);
				return _ExecutionEnvironment;
			}
			set
			{
				if (value != "managed" && value != "unmanaged")
					throw new RoutingCatalogParseException(Strings.ExecutionEnvironmentMustBeManagedOrUnmanaged);
				_ExecutionEnvironment = value;
			}
		}

		/// <summary>
		/// Gets or sets qualified type name.
		/// </summary>
		public string QualifiedTypeName
		{
			get
			{
				if (!IsValidString(_QualifiedTypeName))
					throw new RoutingCatalogParseException(Strings.QualifiedTypeNameIsNullOrEmptyInRoutingCatalogTarget);
				return this._QualifiedTypeName;
			}
			set
			{
				if (!IsValidString(value))
					throw new RoutingCatalogParseException(Strings.QualifiedTypeNameIsNullOrEmptyInRoutingCatalogTarget);
				this._QualifiedTypeName = value;
			}
		}

		/// <summary>
		/// Gets or sets the assembly.
		/// </summary>
		public string Assembly
		{
			get
			{
				if (!IsValidString(_Assembly))
					throw new RoutingCatalogParseException(Strings.AssemblyIsNullOrEmptyInRoutingCatalogTarget);
				return this._Assembly;
			}
			set
			{
				if (!IsValidString(value))
					throw new RoutingCatalogParseException(Strings.AssemblyIsNullOrEmptyInRoutingCatalogTarget);
				this._Assembly = value;
			}
		}

		/// <summary>
		/// Gets or sets location, which indicates whether RoutingCatalogTarget is local
		/// or remote. Location is either "local" or "remote".
		/// </summary>
		public string Location
		{
			get
			{
				if (_Location != "local" && _Location != "remote")
					throw new RoutingCatalogParseException(Strings.LocationMustBeLocalOrRemoteInRoutingCatalogTarget);
				return _Location;
			}
			set
			{
				if (value != "local" && value != "remote")
					throw new RoutingCatalogParseException(Strings.LocationMustBeLocalOrRemoteInRoutingCatalogTarget);
				_Location = value;
			}
		}

		/// <summary>
		/// Gets or sets URI to the remote object if Location is remote.
		/// </summary>
		public string URI
		{
			get { return _URI; }
			set { _URI = value; }
		}

		/// <summary>
		/// Gets or sets flag indicating whether the target has return value.
		/// </summary>
		public string HasReturnParams
		{
			get
			{
				if (_HasReturnParams != "true" && _HasReturnParams != "false")
					throw new RoutingCatalogParseException(Strings.HasReturnParamsMustBeTrueOrFalseInRoutingCatalogTarget);
				return this._HasReturnParams;
			}
			set
			{
				if (value != "true" && value != "false")
					throw new RoutingCatalogParseException(Strings.HasReturnParamsMustBeTrueOrFalseInRoutingCatalogTarget);
				this._HasReturnParams = value;
			}
		}

		/// <summary>
		/// Gets or sets XPathExpression - empty or wildcard indicates default RoutingCatalogTarget.
		/// </summary>
		public string XPathExpression
		{
			get { return _XPathExpression; }
			set { _XPathExpression = value; }
		}

		/// <summary>
		/// Gets a flag indicating xpath is in use.
		/// </summary>
		public bool HasXPathExpression
		{
			get { return IsValidString(_XPathExpression); }
		}

		/// <summary>
		/// Gets or sets caching flag.
		/// </summary>
		public string CacheTarget
		{
			get
			{
				if (_CacheTarget != "false" && _CacheTarget != "true")
					throw new RoutingCatalogParseException(Strings.CacheTargetMustBeTrueOrFalseInRoutingCatalogTarget);
				return this._CacheTarget;
			}
			set
			{
				if (value != "false" && value != "true")
					throw new RoutingCatalogParseException(Strings.CacheTargetMustBeTrueOrFalseInRoutingCatalogTarget);
				this._CacheTarget = value;
			}
		}

		/// <summary>
		/// Gets FactoryId (InterfaceFactory only) if any
		/// </summary>
		public string FactoryId
		{
			get { return _FactoryId; }
			set { _FactoryId = value; }
		}

		/// <summary>
		/// Gets or sets Codebase. If present, expand it.
		/// </summary>
		public string CodebaseKey
		{
			get { return _Codebase; }
			set
			{
				_Codebase = value;
				_ExpandedCodebase = AssemblyLoader.ExpandCodebaseKey(value);
			}
		}

		/// <summary>
		/// Gets expanded codebase path.
		/// </summary>
		public string ExpandedCodebasePath
		{
			get { return _ExpandedCodebase; }
		}

		/// <summary>
		/// Gets generated Xml text adhering to MessageBroker.CatalogParsing spec.
		/// </summary>
		public string Xml
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendFormat("<TargetComponent TargetId='{0}' ExecutionEnvironment='{1}' QualifiedTypeName='{2}' Assembly='{3}' ",
					_TargetId, _ExecutionEnvironment, _QualifiedTypeName, _Assembly);
				FormatIfValid("Location='{0}' ", _Location, ref sb);
				FormatIfValid("URI='{0}' ", _URI, ref sb);
				FormatIfValid("HasReturnParams='{0}' ", _HasReturnParams, ref sb);
				FormatIfValid("XPathExpression='{0}' ", Sage.Xml.XmlStringEscape.Escape(_XPathExpression), ref sb);
				FormatIfValid("CacheTarget='{0}' ", _CacheTarget, ref sb);
				FormatIfValid("FactoryId='{0}' ", _FactoryId, ref sb);
				FormatIfValid("Codebase='{0}' ", _Codebase, ref sb);
				FormatUserDefinedXmlExtensions(ref sb);
				return sb.ToString();
			}
		}
		#endregion

		#region IXmlExtender Members

		/// <summary>
		/// Gets or sets an attribute that's not defined within RoutingCatalogMessage xml.
		/// </summary>
		public string this[string attrName]
		{
			get { return _xmlExtender[attrName]; }
			set
			{
				ValidateUserAttribute(attrName);
				this._xmlExtender[attrName] = value;
			}
		}

		/// <summary>
		/// Gets or sets an inner Xml element.
		/// </summary>
		public string InnerXml
		{
			get { return _xmlExtender.InnerXml; }
			set { _xmlExtender.InnerXml = value; }
		}
		#endregion

		/// <summary>
		/// Initializes user-set attributes as defined within MessageBrokerCatalog.dtd.
		/// which allows anyAttribute within RoutingCatalogTarget element.
		/// </summary>
		/// <param name="targetNode">XmlElement containing RoutingCatalogTarget.</param>
		private void InitUserDefinedAttributes(XmlElement targetNode)
		{
			foreach (XmlAttribute attr in targetNode.Attributes)
			{
				if (!IsSchemaAttribute(attr.Name))
					_xmlExtender[attr.Name] = attr.Value;
			}
		}

		/// <summary>
		/// Assigns inner Xml.
		/// </summary>
		/// <param name="targetNode"></param>
		private void InitUserDefinedInnerXml(XmlElement targetNode)
		{
			_xmlExtender.InnerXml = targetNode.InnerXml;
		}

		/// <summary>
		/// Determines whether attribute is within Schema (MessageBrokerCatalog.dtd).
		/// </summary>
		/// <param name="attrName">
		/// Attribute name found in Xml input. This should be one defined via MessageBrokerCatalog.dtd.
		/// </param>
		/// <returns>
		/// true if attribute name is defined within the schema.
		/// </returns>
		private bool IsSchemaAttribute(string attrName)
		{
            switch (attrName)
            {
                case "TargetId":
                case "ExecutionEnvironment":
                case "QualifiedTypeName":
                case "Assembly":
                case "Location":
                case "URI":
                case "HasReturnParams":
                case "XPathExpression":
                case "CacheTarget":
                case "FactoryId":
                case "Codebase":
				    return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Determines whether attribute name is defined within the schema. When an attribute
		/// is to be added to this RoutingCatalogTarget instance (i.e. target["MyAttr"]),
		/// attribute name can not be the one defined in MessageBrokerCatalog.dtd.
		/// </summary>
		/// <param name="attrName">
		/// Attribute name to verify.
		/// </param>
		private void ValidateUserAttribute(string attrName)
		{
			if (IsSchemaAttribute(attrName))
				throw new RoutingCatalogParseException(string.Format(Strings.CannotUsePreDefinedAttributeAsUserDefinedFormat, attrName));
		}

		/// <summary>
		/// Formats string if value is valid.
		/// </summary>
		/// <param name="format">String.Format pattern</param>
		/// <param name="s">Value to validate</param>
		/// <param name="sb">StringBuilder object.</param>
		private void FormatIfValid(string format, string s, ref System.Text.StringBuilder sb)
		{
			if (IsValidString(s))
				sb.AppendFormat(format, s);
		}

		/// <summary>
		/// Determines whether a string contains valid value.
		/// </summary>
		/// <param name="s">String to test.</param>
		/// <returns>
		/// True if string contains valid value, false otherwise.
		/// </returns>
		private bool IsValidString(string s)
		{
			return (s != null && s.Length > 0);
		}

		/// <summary>
		/// Inserts string contents into StringBuilder for both attributes and inner Xml.
		/// This comes later in string assembly.
		/// </summary>
		/// <param name="sb">String builder.</param>
		private void FormatUserDefinedXmlExtensions(ref StringBuilder sb)
		{
			if (!_xmlExtender.HasAttributes && !_xmlExtender.HasInnerXml)
			{
				sb.Append("/>");
				return;
			}
			if (_xmlExtender.HasAttributes && !_xmlExtender.HasInnerXml)
			{
				FormatUserDefinedAttributes(ref sb);
				sb.Append("/>");
				return;
			}
			if (!_xmlExtender.HasAttributes && _xmlExtender.HasInnerXml)
			{
				sb.AppendFormat(">{0}</TargetComponent>", _xmlExtender.InnerXml);
				return;
			}
			if (_xmlExtender.HasAttributes && _xmlExtender.HasInnerXml)
			{
				FormatUserDefinedAttributes(ref sb);
				sb.AppendFormat(">{0}</TargetComponent>", _xmlExtender.InnerXml);
			}
		}

		/// <summary>
		/// Formats atributes for output (occurs before inner xml, therefore, immediately
		/// follows end of RoutingCatalogTarget native member names' output).
		/// </summary>
		/// <param name="sb">StringBuilder object.</param>
		private void FormatUserDefinedAttributes(ref StringBuilder sb)
		{
			StringCollection keys = new StringCollection();
			foreach (string key in _xmlExtender.Attributes.Keys)
				keys.Add(key);
			for (int i = keys.Count - 1; i >= 0; i--)
			{
				string k = keys[i];
				string v = _xmlExtender.Attributes[k];
				sb.AppendFormat("{0}='{1}' ", k, Sage.Xml.XmlStringEscape.Escape(v));
			}
		}

		private string _TargetId;
		private string _ExecutionEnvironment;
		private string _QualifiedTypeName;
		private string _Assembly;
		private string _XPathExpression;
		private string _FactoryId;
		private string _Codebase;
		private string _ExpandedCodebase;
		private string _Location = "local";
		private string _URI = "none";
		private string _HasReturnParams = "false";
		private string _CacheTarget = "false";
		private XmlExtenderImpl _xmlExtender = new XmlExtenderImpl();
	}

}
