/*
 * Replacement for the maker's Sage.Configuration library: the folder that holds the shared
 * configuration, from the SHARED_CONFIG_LOCATION environment variable, else the application's
 * base folder.
 */
using System;

namespace Sage.Configuration
{
	public static class LibraryManager
	{
		public static string SharedConfigLocation
		{
			get
			{
				string location = Environment.GetEnvironmentVariable("SHARED_CONFIG_LOCATION");
				return string.IsNullOrEmpty(location) ? AppDomain.CurrentDomain.BaseDirectory : location;
			}
		}
	}
}
