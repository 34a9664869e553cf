/*
 * Replacement for the maker's Sage.Activation library: reads the TypeInstance entries of an
 * activation configuration, from the given node down.
 */
using System;
using System.Xml.XPath;

namespace Sage.Activation
{
	public class TypeReader
	{
		private readonly XPathNavigator _navigator;

		public TypeReader(XPathNavigator navigator)
		{
			_navigator = navigator.Clone();
		}

		/// <summary>
		/// The TypeInstance whose TypeLookup is the given one; with no TypeLookup, the first.
		/// </summary>
		internal XPathNavigator FindTypeInstance(string typeLookup)
		{
			XPathNodeIterator iter = _navigator.Select("descendant-or-self::TypeInstance");
			while (iter.MoveNext())
			{
				if (typeLookup == null || iter.Current.GetAttribute("TypeLookup", string.Empty) == typeLookup)
					return iter.Current;
			}
			throw new ArgumentException(string.Format("No TypeInstance with TypeLookup '{0}'.", typeLookup));
		}
	}
}
