/*
 * Replacement for the maker's Sage.Activation library: creates, in this process, the type that a
 * TypeInstance entry of an activation configuration names.
 */
using System;
using System.Xml.XPath;

namespace Sage.Activation
{
	public class TypeFactory
	{
		private readonly TypeReader _reader;

		public TypeFactory(TypeReader reader)
		{
			_reader = reader;
		}

		public object GetLocalObject()
		{
			return GetLocalObject(null);
		}

		public object GetLocalObject(string typeLookup)
		{
			XPathNavigator typeInstance = _reader.FindTypeInstance(typeLookup);
			Type type = AssemblyLoader.Load(typeInstance.GetAttribute("Assembly", string.Empty), null)
				.GetType(typeInstance.GetAttribute("QualifiedTypeName", string.Empty), true);
			return Activator.CreateInstance(type);
		}
	}
}
