/*
 * Replacement for the maker's Sage.Diagnostics library: writes event log entries to
 * System.Diagnostics.Trace as errors.
 */
using System;
using System.Diagnostics;

namespace Sage.Diagnostics
{
	public static class EventLogger
	{
		public static void LogException(Exception e)
		{
			Trace.TraceError(e.ToString());
		}

		public static void WriteMessage(string source, string message, MessageType type)
		{
			Trace.TraceError("{0}: {1}", source, message);
		}
	}
}
