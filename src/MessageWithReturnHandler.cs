/*
 * Gives the callback signature for incoming messages whose handler returns a string reply, and
 * hides it from COM.
 */
using System.Runtime.InteropServices;

namespace Sage.Messaging
{
	[ComVisible(false)]
	public delegate string MessageWithReturnHandler(string xmlTypeDescriptor, object arg);
}
