/*
 * Gives the callback signature for incoming messages that need no reply, and hides it from COM.
 */
using System.Runtime.InteropServices;

namespace Sage.Messaging
{
	[ComVisible(false)]
	public delegate void MessageHandler(string xmlTypeDescriptor, object arg);
}
