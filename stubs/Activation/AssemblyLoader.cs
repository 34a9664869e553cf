/*
 * Replacement for the maker's Sage.Activation library: loads an assembly file from a codebase
 * folder, else from the application's base folder, else by name, and expands codebase keys.
 */
using System;
using System.IO;
using System.Reflection;
using Sage.Configuration;

namespace Sage.Activation
{
	public static class AssemblyLoader
	{
		public static Assembly Load(string assembly, string codebasePath)
		{
			if (!string.IsNullOrEmpty(codebasePath))
				return Assembly.LoadFrom(Path.Combine(codebasePath, assembly));

			string localFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, assembly);
			if (File.Exists(localFile))
				return Assembly.LoadFrom(localFile);

			string name = assembly;
			if (name.EndsWith(".dll", StringComparison.OrdinalIgnoreCase) || name.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
				name = name.Substring(0, name.Length - 4);
			return Assembly.Load(name);
		}

		public static string ExpandCodebaseKey(string key)
		{
			if (string.IsNullOrEmpty(key))
				return string.Empty;
			return PathRegistrar.ResolveUrl(key);
		}
	}
}
