using System;
using System.Runtime.InteropServices;

namespace Sage.Messaging
{
	/// <summary>
	/// Summary description for PostMessageReturnImpl.
	/// </summary>
	[Guid("7ADF6EFA-1254-42ba-BFD3-85AF053174CB")]
	[ClassInterface(ClassInterfaceType.None)]
	[ProgId("Sage.LS1.Messaging.PostMessageReturnImpl.1.0")]
	public class PostMessageReturnImpl : MarshalByRefObject, IPostMessageReturn
	{
		/// <summary>
		/// Sets the message response and throws if it contains an error.
		/// </summary>
		public string MessageResponse
		{
			set
			{
				MessageResponseCollection msgRespCol = new MessageResponseCollection(value);
				msgRespCol.ThrowExceptionIfErrorExists();
			}
		}

		/// <summary>
		/// Keeps the remoted instance alive indefinitely.
		/// </summary>
		public override object InitializeLifetimeService()
		{
			return null;
		}
	}
}
