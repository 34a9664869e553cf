/*
 * Replacement for the maker's Sage.Xml library: escapes and restores the five characters that XML
 * reserves, so a value can stand inside an attribute or element.
 */
namespace Sage.Xml
{
	public static class XmlStringEscape
	{
		public static string Escape(string s)
		{
			if (s == null)
				return null;
			return s.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;").Replace("'", "&apos;");
		}

		public static string UnEscape(string s)
		{
			if (s == null)
				return null;
			return s.Replace("&apos;", "'").Replace("&quot;", "\"").Replace("&gt;", ">").Replace("&lt;", "<").Replace("&amp;", "&");
		}
	}
}
