/*
 * Replacement for the maker's Sage.Configuration library: the version of the assembly that asks,
 * which names its configuration folder.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Sage.Configuration
{
	public static class AssemblyConfigurationFileVersion
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Version GetVersion()
		{
			return Assembly.GetCallingAssembly().GetName().Version;
		}
	}
}
