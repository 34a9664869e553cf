/*
 * Replacement for the maker's Sage.Configuration library: resolves a special path URL that starts
 * with the shared configuration location into a file system path.
 */
using System;

namespace Sage.Configuration
{
	public static class PathRegistrar
	{
		private const string SharedConfigLocationUrl = "specialpath://librarymanager.SharedConfigLocation";

		public static string ResolveUrl(string url)
		{
			if (url != null && url.StartsWith(SharedConfigLocationUrl, StringComparison.OrdinalIgnoreCase))
				return LibraryManager.SharedConfigLocation + url.Substring(SharedConfigLocationUrl.Length);
			return url;
		}
	}
}
