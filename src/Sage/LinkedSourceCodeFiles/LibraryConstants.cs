/*
 * Builds fixed identity strings for the library and joins them into one version-specific relative
 * path, which both the settings folder and the registry key name add to their own base.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace Sage.LinkedSourceCodeFiles
{
	internal static class LibraryConstants
	{
		public static string LibrarySetId => "LS1";
		public static string LibraryName => "Messaging";
		public static string LibraryVersion => "1.0";

		public static string LibraryApplicationDataFolder (string sharedConfigLocation) => Path.Combine (sharedConfigLocation, VersionSpecificLibraryRelativePath);
		public static string LibraryRegistryKeyName => Path.Combine ("SOFTWARE\\Sage", VersionSpecificLibraryRelativePath);

		/// <summary>
		/// The version is read from the executing assembly at run time, so the full name follows
		/// whichever assembly this code is built into.
		/// </summary>
		public static string LibraryAssemblyFullName (string assemblyDisplayName) => string.Format (CultureInfo.InvariantCulture, "{0},Version={1},Culture=neutral,PublicKeyToken=3e78b2cabf12f868", assemblyDisplayName, Assembly.GetExecutingAssembly ().GetName ().Version);

		/// <summary>
		/// With the values above this gives LS1\Messaging\1.0, and the invariant culture keeps the
		/// machine locale from changing the format.
		/// </summary>
		private static string VersionSpecificLibraryRelativePath => string.Format (CultureInfo.InvariantCulture, "{0}\\{1}\\{2}", LibrarySetId, LibraryName, LibraryVersion);
	}
}
