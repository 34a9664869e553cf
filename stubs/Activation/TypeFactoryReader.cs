/*
 * Replacement for the maker's Sage.Activation library: reads an activation configuration file and
 * gives a TypeFactory for each type that it lists as implementing an interface.
 */
using System.Collections;
using System.Xml.XPath;

namespace Sage.Activation
{
	public class TypeFactoryReader
	{
		private readonly string _fileName;

		public TypeFactoryReader(string fileName)
		{
			_fileName = fileName;
		}

		public TypeFactory[] GetInterfaceImplementors(string interfaceName)
		{
			ArrayList factories = new ArrayList();
			XPathNodeIterator implementsIter = new XPathDocument(_fileName).CreateNavigator().Select("//Implements");
			while (implementsIter.MoveNext())
			{
				if (implementsIter.Current.GetAttribute("interface", string.Empty) != interfaceName)
					continue;
				XPathNodeIterator typeIter = implementsIter.Current.Select("TypeInstance");
				while (typeIter.MoveNext())
					factories.Add(new TypeFactory(new TypeReader(typeIter.Current)));
			}
			return (TypeFactory[])factories.ToArray(typeof(TypeFactory));
		}
	}
}
