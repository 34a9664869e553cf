/*
 * Tests targets that are added to a board while it runs rather than listed in a catalog. These are
 * running targets keyed by message id, universal targets that receive every message, and
 * dispatchers that wrap handler methods by name. Each test starts from a board built on an empty
 * routing catalog, so only the targets it adds answer, and counts responses by sending a
 * descriptor through SendMessage. The file also covers PostMessage handing back responses on a
 * pool thread, PostMessageReturnImpl throwing for an error response, and board Dispose reaching
 * target factories and cached targets. The helper classes at the end record deliveries, disposals
 * and trace output.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Xunit;

namespace Sage.Messaging.Tests
{
	public class LiveTargetTests
	{
		/// <summary>
		/// Sends the message with a null argument and returns how many responses came back, one for
		/// each target that answered.
		/// </summary>
		private static int Count(IMessageBoard board, string messageId)
		{
			return new MessageResponseCollection(board.SendMessage(Catalogs.Descriptor(messageId), null)).Count;
		}

		private static IMessageBoard EmptyBoard()
		{
			// With an empty catalog, every response in a test comes from targets that test
			// registered itself.
			return MessageBoardFactory.CreateMessageBoardFromRoutingCatalogMessages(new RoutingCatalogMessages());
		}

		[Fact]
		public void RunningTargetReceivesItsMessageIdUntilRemoved()
		{
			IMessageBoard board = EmptyBoard();
			RecordingTarget first = new RecordingTarget(), second = new RecordingTarget();
			board.TargetCache.AddRunningTarget("Running", first);
			board.TargetCache.AddRunningTarget("Running", second);

			// Both targets under "Running" answer and an unrelated id gets none. So far only one
			// "Running" send has happened, so first has received it once.
			Assert.Equal(2, Count(board, "Running"));
			Assert.Equal(0, Count(board, "Other"));
			Assert.Equal(1, first.Received);

			// Removing one instance leaves the other registered, and RemoveRunningTargets clears
			// the whole id. second reaches 2 because it received both sends made while it was
			// registered.
			board.TargetCache.RemoveRunningTarget("Running", first);
			Assert.Equal(1, Count(board, "Running"));
			board.TargetCache.RemoveRunningTargets("Running");
			Assert.Equal(0, Count(board, "Running"));
			Assert.Equal(2, second.Received);

			// Adding an object that is not a target is expected to fail at add time with
			// InvalidCastException.
			Assert.Throws<InvalidCastException>(() => board.TargetCache.AddRunningTarget("Running", "no target"));
		}

		[Fact]
		public void UniversalTargetReceivesEveryMessageUntilRemoved()
		{
			IMessageBoard board = EmptyBoard();
			RecordingTarget first = new RecordingTarget(), second = new RecordingTarget();
			board.TargetCache.AddUniversalTarget(first);
			board.TargetCache.AddUniversalTarget(second);

			// Universal targets answer any message id, so "Other" gets both responses even though
			// nothing is registered for it.
			Assert.Equal(2, Count(board, "Universal"));
			Assert.Equal(2, Count(board, "Other"));

			board.TargetCache.RemoveUniversalTarget(first);
			Assert.Equal(1, Count(board, "Universal"));
			board.TargetCache.RemoveUniversalTargets();
			Assert.Equal(0, Count(board, "Universal"));
			// first received the "Universal" and "Other" sends before it was removed: 2 in all.
			Assert.Equal(2, first.Received);
		}

		[Fact]
		public void DispatcherRoutesMessagesToRegisteredMethodsUntilUnregistered()
		{
			IMessageBoard board = EmptyBoard();
			Handler handler = new Handler();
			MessageTargetDispatcher dispatcher = new MessageTargetDispatcher(board);
			// The void handler and the returning handler are registered by method name under the
			// same id.
			dispatcher.RegisterMessageTargetDelegate("Dispatched", handler, "OnMessage");
			dispatcher.RegisterMessageTargetWithReturnDelegate("Dispatched", handler, "OnMessageWithReturn");

			IMessageResponses responses = new MessageResponseCollection(board.SendMessage(Catalogs.Descriptor("Dispatched"), "arg"));
			// Only OnMessage records calls. The returning method's response is found under
			// "Handler", the TargetId in the XML it returned.
			Assert.Equal(new[] { "OnMessage arg" }, handler.Calls.ToArray());
			Assert.NotNull(responses.Find("Handler"));

			dispatcher.UnRegisterMessageTargetWithReturnDelegate("Dispatched", handler, "OnMessageWithReturn");
			// Unregistering with a different Handler instance leaves the registration in place
			// (the count stays 1), so a match needs the same instance as well as the method name.
			dispatcher.UnRegisterMessageTargetDelegate("Dispatched", new Handler(), "OnMessage");
			Assert.Equal(1, Count(board, "Dispatched"));
			dispatcher.UnRegisterMessageTargetDelegate("Dispatched", handler, "OnMessage");
			Assert.Equal(0, Count(board, "Dispatched"));

			dispatcher.RegisterMessageTargetDelegate("Dispatched", handler, "OnMessage");
			dispatcher.RegisterMessageTargetWithReturnDelegate("Dispatched", handler, "OnMessageWithReturn");
			// UnRegisterAll, and later Dispose, remove every registration the dispatcher made.
			dispatcher.UnRegisterAll();
			Assert.Equal(0, Count(board, "Dispatched"));

			dispatcher.RegisterMessageTargetDelegate("Dispatched", handler, "OnMessage");
			dispatcher.Dispose();
			Assert.Equal(0, Count(board, "Dispatched"));

			MessageTargetDelegator delegator = new MessageTargetDelegator("Dispatched");
			delegator.MessageRecieved += handler.OnMessage;
			// A delegator takes a single MessageRecieved handler, and adding a second throws
			// InvalidOperationException.
			Assert.Throws<InvalidOperationException>(() => delegator.MessageRecieved += handler.OnMessage);
		}

		[Fact]
		public void DispatcherCollectionUnregistersOnRemoveAndLogsUnknownAndDuplicateNames()
		{
			IMessageBoard board = EmptyBoard();
			MessageTargetDispatcherCollection dispatchers = new MessageTargetDispatcherCollection();
			MessageTargetDispatcher first = new MessageTargetDispatcher(board), second = new MessageTargetDispatcher(board);
			first.RegisterMessageTargetDelegate("Collected", new Handler(), "OnMessage");
			second.RegisterMessageTargetDelegate("Collected", new Handler(), "OnMessage");
			dispatchers.Add("first", first);
			dispatchers.Add("second", second);

			Assert.True(dispatchers.Contains("first"));
			Assert.Same(second, dispatchers["second"]);
			// Removing a dispatcher from the collection also unregisters its delegates: the count
			// drops from 2 to 1, and RemoveAll clears the rest.
			dispatchers.Remove("first");
			Assert.False(dispatchers.Contains("first"));
			Assert.Equal(1, Count(board, "Collected"));
			dispatchers.RemoveAll();
			Assert.Equal(0, dispatchers.Count);
			Assert.Equal(0, Count(board, "Collected"));

			// The listener captures trace output while an unknown name is looked up and a name is
			// added twice. Both calls throw, and each is expected to leave one matching log line.
			List<string> log = new List<string>();
			TraceListener listener = new RecordingListener(log);
			Trace.Listeners.Add(listener);
			try
			{
				Assert.Throws<IndexOutOfRangeException>(() => dispatchers["unknown"]);
				dispatchers.Add("twice", first);
				Assert.Throws<InvalidOperationException>(() => dispatchers.Add("twice", second));
			}
			finally
			{
				// Removed in finally, so a failed assertion cannot leave the listener attached to
				// the process-wide Trace.Listeners for later tests.
				Trace.Listeners.Remove(listener);
			}
			Assert.Equal(2, log.FindAll(line => line.Contains("unknown") || line.Contains("already exists")).Count);
		}

		[Fact]
		public void PostMessageHandsTheResponsesToTheCallerFromAPoolThread()
		{
			IMessageBoard board = EmptyBoard();
			board.TargetCache.AddRunningTarget("Posted", new RecordingTarget());
			RecordingPostMessageReturn postReturn = new RecordingPostMessageReturn();

			board.PostMessage(Catalogs.Descriptor("Posted"), null, postReturn);

			// PostMessage returns before delivery is complete. The test waits up to ten seconds
			// for the callback, which records the response and the thread kind before signalling.
			Assert.True(postReturn.Done.WaitOne(TimeSpan.FromSeconds(10)));
			Assert.Equal(1, new MessageResponseCollection(postReturn.Response).SuccessCount);
			Assert.True(postReturn.OnPoolThread);
		}

		[Fact]
		public void PostMessageReturnImplThrowsForAnErrorResponse()
		{
			IPostMessageReturn postReturn = new PostMessageReturnImpl();
			// A success response is accepted without error, while the failed one throws. For this
			// Code='0' error the expected text has no Code part, unlike the Code 7 case in
			// ResponseTests.
			postReturn.MessageResponse = "<MessageResponses><MessageResponse TargetId='T' Status='succeeded' /></MessageResponses>";

			Exception e = Assert.Throws<MessageResponseErrorException>(() =>
				postReturn.MessageResponse = "<MessageResponses><MessageResponse TargetId='T' Status='failed'><Error Code='0' Message='broken' /></MessageResponse></MessageResponses>");
			Assert.Contains("Target Id: T has message: broken", e.Message);
		}

		[Fact]
		public void DisposeDisposesTargetFactoriesAndEveryCachedTarget()
		{
			using (TempFolder folder = new TempFolder())
			{
				// The catalog lists a cached DisposableTarget and a target with an unloadable type
				// whose FactoryId names TestTargetFactory. Together with the running and universal
				// targets, that makes four successes.
				IMessageBoard board = MessageBoardFactory.CreateMessageBoardFromCatalogFile(folder.Write("catalog.xml", Catalogs.Message("Disposed",
					Catalogs.Target("Cached", typeof(DisposableTarget), "HasReturnParams='false' CacheTarget='true'"),
					"<TargetComponent TargetId='Made' ExecutionEnvironment='managed' Location='local' QualifiedTypeName='No.Such.Type' Assembly='none.dll' HasReturnParams='true' CacheTarget='false' FactoryId='TestTargetFactory' />")));
				DisposableTarget running = new DisposableTarget(), universal = new DisposableTarget();
				board.TargetCache.AddRunningTarget("Disposed", running);
				board.TargetCache.AddUniversalTarget(universal);
				Assert.Equal(4, new MessageResponseCollection(board.SendMessage(Catalogs.Descriptor("Disposed"), null)).SuccessCount);
				// The counters are reset after the send, so only disposals caused by the board's
				// Dispose are counted: three DisposableTarget instances and one factory.
				DisposableTarget.Disposed = 0;
				TestTargetFactory.Disposed = 0;

				((IDisposable)board).Dispose();

				Assert.Equal(3, DisposableTarget.Disposed);
				Assert.Equal(1, TestTargetFactory.Disposed);
			}
		}
	}

	public class RecordingTarget : IMessageTarget
	{
		public int Received;

		public void ReceiveMessage(string xmlTypeDescriptor, object arg) { Received++; }
	}

	public class DisposableTarget : IMessageTarget, IDisposable
	{
		/// <summary>
		/// Static, so all instances share the count, and tests reset it before measuring.
		/// </summary>
		public static int Disposed;

		public void ReceiveMessage(string xmlTypeDescriptor, object arg) { }

		public void Dispose() { Disposed++; }
	}

	public class Handler
	{
		public readonly List<string> Calls = new List<string>();

		public void OnMessage(string xmlTypeDescriptor, object arg) { Calls.Add("OnMessage " + arg); }

		public string OnMessageWithReturn(string xmlTypeDescriptor, object arg)
		{
			return "<MessageResponse TargetId='Handler' Status='succeeded' />";
		}
	}

	public class RecordingPostMessageReturn : IPostMessageReturn
	{
		/// <summary>
		/// Signalled by the MessageResponse setter, so the test thread can wait for the
		/// asynchronous reply.
		/// </summary>
		public readonly ManualResetEvent Done = new ManualResetEvent(false);
		public string Response;
		public bool OnPoolThread;

		public string MessageResponse
		{
			set
			{
				Response = value;
				// Records whether the callback ran on a thread pool thread; PostMessage tests
				// assert that it did.
				OnPoolThread = Thread.CurrentThread.IsThreadPoolThread;
				Done.Set();
			}
		}
	}

	public class RecordingListener : TraceListener
	{
		private readonly List<string> _lines;

		public RecordingListener(List<string> lines) { _lines = lines; }

		public override void Write(string message) { _lines.Add(message); }

		public override void WriteLine(string message) { _lines.Add(message); }
	}
}
