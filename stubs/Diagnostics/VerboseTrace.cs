/*
 * Replacement for the maker's Sage.Diagnostics library: writes verbose trace lines, tagged with the
 * source's type name, only while the "VerboseTrace" switch of the application's configuration is
 * set to Verbose; the switch is off otherwise.
 */
using System.Diagnostics;

namespace Sage.Diagnostics
{
	public static class VerboseTrace
	{
		private static readonly TraceSwitch _switch = new TraceSwitch("VerboseTrace", "Verbose trace of the messaging library");

		public static void WriteLine(object source, string format, params object[] args)
		{
			if (_switch.TraceVerbose)
			{
				Trace.WriteLine(string.Format(format, args), source.GetType().Name);
			}
		}
	}
}
