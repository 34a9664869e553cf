using System;
using Xunit;

namespace Sage.Messaging.Tests
{
	public class CatalogRoutingTests
	{
		[Fact]
		public void BoardFromCatalogFileRoutesToEachTargetAndGathersResponses()
		{
			using (TempFolder folder = new TempFolder())
			{
				string file = folder.Write("catalog.xml", Catalogs.Message("Job1",
					Catalogs.Target("Echo", typeof(EchoTarget)),
					Catalogs.Target("Thrower", typeof(ThrowingTarget), "HasReturnParams='false' CacheTarget='false'")));
				IMessageBoard board = MessageBoardFactory.CreateMessageBoardFromCatalogFile(file);

				MessageResponseCollection responses = new MessageResponseCollection(board.SendMessage(Catalogs.Descriptor("Job1"), "hello"));

				Assert.Equal(2, responses.Count);
				SuccessResponse echo = (SuccessResponse)responses.Successes.Find("Echo");
				Assert.Equal("hello", ((ReturnParam)((ReturnParams)echo.ReturnParams).Find("Echo")).Value);
				Assert.Contains("target failed", responses.Errors.Find("Thrower").Message);
			}
		}

		[Fact]
		public void SendMessageRejectsEmptyDescriptorAndMissingRequiredTarget()
		{
			using (TempFolder folder = new TempFolder())
			{
				IMessageBoard board = MessageBoardFactory.CreateMessageBoardFromCatalogFile(folder.Write("catalog.xml", "<MessageTargets />"));

				Assert.Throws<ArgumentNullException>(() => board.SendMessage("", null));
				Assert.Throws<MessageTargetInvokeException>(() => board.SendMessage(Catalogs.Descriptor("Nobody", "MustHaveTarget='true'"), null));
				Assert.Equal("<?xml version='1.0' encoding='utf-8'?><MessageResponses></MessageResponses>", board.SendMessage(Catalogs.Descriptor("Nobody"), null));
			}
		}
	}
}
