using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Xunit;

namespace Sage.Messaging.Tests
{
	public class LiveTargetTests
	{
		private static int Count(IMessageBoard board, string messageId)
		{
			return new MessageResponseCollection(board.SendMessage(Catalogs.Descriptor(messageId), null)).Count;
		}

		private static IMessageBoard EmptyBoard()
		{
			return MessageBoardFactory.CreateMessageBoardFromRoutingCatalogMessages(new RoutingCatalogMessages());
		}

		[Fact]
		public void RunningTargetReceivesItsMessageIdUntilRemoved()
		{
			IMessageBoard board = EmptyBoard();
			RecordingTarget first = new RecordingTarget(), second = new RecordingTarget();
			board.TargetCache.AddRunningTarget("Job12", first);
			board.TargetCache.AddRunningTarget("Job12", second);

			Assert.Equal(2, Count(board, "Job12"));
			Assert.Equal(0, Count(board, "Other"));
			Assert.Equal(1, first.Received);

			board.TargetCache.RemoveRunningTarget("Job12", first);
			Assert.Equal(1, Count(board, "Job12"));
			board.TargetCache.RemoveRunningTargets("Job12");
			Assert.Equal(0, Count(board, "Job12"));
			Assert.Equal(2, second.Received);

			Assert.Throws<InvalidCastException>(() => board.TargetCache.AddRunningTarget("Job12", "no target"));
		}

		[Fact]
		public void UniversalTargetReceivesEveryMessageUntilRemoved()
		{
			IMessageBoard board = EmptyBoard();
			RecordingTarget first = new RecordingTarget(), second = new RecordingTarget();
			board.TargetCache.AddUniversalTarget(first);
			board.TargetCache.AddUniversalTarget(second);

			Assert.Equal(2, Count(board, "Job13"));
			Assert.Equal(2, Count(board, "Other"));

			board.TargetCache.RemoveUniversalTarget(first);
			Assert.Equal(1, Count(board, "Job13"));
			board.TargetCache.RemoveUniversalTargets();
			Assert.Equal(0, Count(board, "Job13"));
			Assert.Equal(2, first.Received);
		}

		[Fact]
		public void DispatcherRoutesMessagesToRegisteredMethodsUntilUnregistered()
		{
			IMessageBoard board = EmptyBoard();
			Handler handler = new Handler();
			MessageTargetDispatcher dispatcher = new MessageTargetDispatcher(board);
			dispatcher.RegisterMessageTargetDelegate("Job14", handler, "OnMessage");
			dispatcher.RegisterMessageTargetWithReturnDelegate("Job14", handler, "OnMessageWithReturn");

			IMessageResponses responses = new MessageResponseCollection(board.SendMessage(Catalogs.Descriptor("Job14"), "arg"));
			Assert.Equal(new[] { "OnMessage arg" }, handler.Calls.ToArray());
			Assert.NotNull(responses.Find("Handler"));

			dispatcher.UnRegisterMessageTargetWithReturnDelegate("Job14", handler, "OnMessageWithReturn");
			dispatcher.UnRegisterMessageTargetDelegate("Job14", new Handler(), "OnMessage");
			Assert.Equal(1, Count(board, "Job14"));
			dispatcher.UnRegisterMessageTargetDelegate("Job14", handler, "OnMessage");
			Assert.Equal(0, Count(board, "Job14"));

			dispatcher.RegisterMessageTargetDelegate("Job14", handler, "OnMessage");
			dispatcher.RegisterMessageTargetWithReturnDelegate("Job14", handler, "OnMessageWithReturn");
			dispatcher.UnRegisterAll();
			Assert.Equal(0, Count(board, "Job14"));

			dispatcher.RegisterMessageTargetDelegate("Job14", handler, "OnMessage");
			dispatcher.Dispose();
			Assert.Equal(0, Count(board, "Job14"));

			MessageTargetDelegator delegator = new MessageTargetDelegator("Job14");
			delegator.MessageRecieved += handler.OnMessage;
			Assert.Throws<InvalidOperationException>(() => delegator.MessageRecieved += handler.OnMessage);
		}

		[Fact]
		public void DispatcherCollectionUnregistersOnRemoveAndLogsUnknownAndDuplicateNames()
		{
			IMessageBoard board = EmptyBoard();
			MessageTargetDispatcherCollection dispatchers = new MessageTargetDispatcherCollection();
			MessageTargetDispatcher first = new MessageTargetDispatcher(board), second = new MessageTargetDispatcher(board);
			first.RegisterMessageTargetDelegate("Job15", new Handler(), "OnMessage");
			second.RegisterMessageTargetDelegate("Job15", new Handler(), "OnMessage");
			dispatchers.Add("first", first);
			dispatchers.Add("second", second);

			Assert.True(dispatchers.Contains("first"));
			Assert.Same(second, dispatchers["second"]);
			dispatchers.Remove("first");
			Assert.False(dispatchers.Contains("first"));
			Assert.Equal(1, Count(board, "Job15"));
			dispatchers.RemoveAll();
			Assert.Equal(0, dispatchers.Count);
			Assert.Equal(0, Count(board, "Job15"));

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
				Trace.Listeners.Remove(listener);
			}
			Assert.Equal(2, log.FindAll(line => line.Contains("unknown") || line.Contains("already exists")).Count);
		}

		[Fact]
		public void PostMessageHandsTheResponsesToTheCallerFromAPoolThread()
		{
			IMessageBoard board = EmptyBoard();
			board.TargetCache.AddRunningTarget("Job16", new RecordingTarget());
			RecordingPostMessageReturn postReturn = new RecordingPostMessageReturn();

			board.PostMessage(Catalogs.Descriptor("Job16"), null, postReturn);

			Assert.True(postReturn.Done.WaitOne(TimeSpan.FromSeconds(10)));
			Assert.Equal(1, new MessageResponseCollection(postReturn.Response).SuccessCount);
			Assert.True(postReturn.OnPoolThread);
		}

		[Fact]
		public void PostMessageReturnImplThrowsForAnErrorResponse()
		{
			IPostMessageReturn postReturn = new PostMessageReturnImpl();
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
				IMessageBoard board = MessageBoardFactory.CreateMessageBoardFromCatalogFile(folder.Write("catalog.xml", Catalogs.Message("Job17",
					Catalogs.Target("Cached", typeof(DisposableTarget), "HasReturnParams='false' CacheTarget='true'"),
					"<TargetComponent TargetId='Made' ExecutionEnvironment='managed' Location='local' QualifiedTypeName='No.Such.Type' Assembly='none.dll' HasReturnParams='true' CacheTarget='false' FactoryId='TestTargetFactory' />")));
				DisposableTarget running = new DisposableTarget(), universal = new DisposableTarget();
				board.TargetCache.AddRunningTarget("Job17", running);
				board.TargetCache.AddUniversalTarget(universal);
				Assert.Equal(4, new MessageResponseCollection(board.SendMessage(Catalogs.Descriptor("Job17"), null)).SuccessCount);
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
		public readonly ManualResetEvent Done = new ManualResetEvent(false);
		public string Response;
		public bool OnPoolThread;

		public string MessageResponse
		{
			set
			{
				Response = value;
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
