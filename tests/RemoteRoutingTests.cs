/*
 * Tests routing across process boundaries: catalog targets marked remote and reached over .NET
 * Remoting TCP, unmanaged targets that end in error responses, and a whole board published over
 * Remoting and called through a client proxy. Each test writes its catalog to a temp folder and
 * disposes the server and the folder when it finishes.
 */
using System;
using Sage.Remoting;
using Xunit;

namespace Sage.Messaging.Tests
{
	public class RemoteRoutingTests
	{
		/// <summary>
		/// HasReturnParams selects which interface method runs on the remote object: 'true' reaches
		/// the returning ReceiveMessage ("answered"), 'false' the void one ("received").
		/// </summary>
		[Theory]
		[InlineData("true", "answered")]
		[InlineData("false", "received")]
		public void RemoteManagedTargetIsReachedOverRemoting(string hasReturnParams, string calledThrough)
		{
			using (RemotingServer server = new RemotingServer())
			using (TempFolder folder = new TempFolder())
			{
				RemoteTarget target = new RemoteTarget();
				string uri = server.Publish(target, "RemoteTarget");
				Assert.StartsWith("tcp://127.0.0.1:", uri);
				IMessageBoard board = MessageBoardFactory.CreateMessageBoardFromCatalogFile(folder.Write("catalog.xml", Catalogs.Message("RemoteCall",
					string.Format("<TargetComponent TargetId='Remote' ExecutionEnvironment='managed' Location='remote' URI='{0}' QualifiedTypeName='{1}' Assembly='{2}' HasReturnParams='{3}' CacheTarget='false' />",
						uri, typeof(RemoteTarget).FullName, Catalogs.TestAssembly, hasReturnParams))));

				IMessageResponses responses = new MessageResponseCollection(board.SendMessage(Catalogs.Descriptor("RemoteCall"), "x"));

				// The void path still yields a SuccessResponse for "Remote".
				Assert.True(responses.Find("Remote") is SuccessResponse);
				Assert.Equal(calledThrough, target.CalledThrough);
			}
		}

		[Theory]
		[InlineData("local", "Cannot create unamanged target")]
		[InlineData("remote", "over DCOM")]
		public void UnmanagedTargetEndsInItsErrorResponse(string location, string message)
		{
			using (TempFolder folder = new TempFolder())
			{
				IMessageBoard board = MessageBoardFactory.CreateMessageBoardFromCatalogFile(folder.Write("catalog.xml", Catalogs.Message("ComCall",
					"<TargetComponent TargetId='Com' ExecutionEnvironment='unmanaged' Location='" + location + "' QualifiedTypeName='Some.ProgId' Assembly='none' HasReturnParams='false' CacheTarget='false' />")));

				IMessageResponses responses = new MessageResponseCollection(board.SendMessage(Catalogs.Descriptor("ComCall"), null));

				Assert.Contains(message, ((IErrorResponse)responses.Find("Com")).Message);
			}
		}

		[Fact]
		public void BoardPublishedOverRemotingAnswersAClientProxy()
		{
			using (RemotingServer server = new RemotingServer())
			using (TempFolder folder = new TempFolder())
			{
				IRemoteObject published = (IRemoteObject)MessageBoardFactory.CreateMessageBoardFromCatalogFile(
					folder.Write("catalog.xml", Catalogs.Message("OverTheWire", Catalogs.Target("Echo", typeof(EchoTarget)))));
				// The board provides its MarshalByRefObject and ObjectUri through IRemoteObject. A
				// client channel is registered for the URI before the proxy is made and is
				// unregistered in finally.
				string uri = server.Publish(published.MarshalByRefObject, published.ObjectUri);
				CountedChannelRegistrar.RegisterClient(uri);
				try
				{
					IMessageBoard proxy = (IMessageBoard)Activator.GetObject(typeof(IMessageBoard), uri);

					IMessageResponses responses = new MessageResponseCollection(proxy.SendMessage(Catalogs.Descriptor("OverTheWire"), "over the wire"));

					Assert.Equal("over the wire", EchoTarget.EchoedBy(responses, "Echo"));
				}
				finally
				{
					CountedChannelRegistrar.UnregisterClient(uri);
				}
			}
		}
	}

	/// <summary>
	/// Deriving from MarshalByRefObject makes Remoting calls run on the published instance itself,
	/// so the test can read CalledThrough afterwards.
	/// </summary>
	public class RemoteTarget : MarshalByRefObject, IMessageTarget, IMessageTargetWithReturn
	{
		public string CalledThrough;

		void IMessageTarget.ReceiveMessage(string xmlTypeDescriptor, object arg)
		{
			CalledThrough = "received";
		}

		string IMessageTargetWithReturn.ReceiveMessage(string xmlTypeDescriptor, object arg)
		{
			CalledThrough = "answered";
			return "<MessageResponse TargetId='Remote' Status='succeeded' />";
		}
	}
}
