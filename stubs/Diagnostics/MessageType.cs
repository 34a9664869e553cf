/*
 * Replacement for the maker's Sage.Diagnostics library: the kind of an event log entry.
 */
namespace Sage.Diagnostics
{
	public enum MessageType
	{
		Error
	}
}
