/*
 * End-to-end routing tests. Each builds a board from a catalog file, the default catalog, a plain
 * or DES-encrypted catalog folder, or an object model, then sends descriptors and parses the
 * response XML with MessageResponseCollection. They cover error responses from throwing targets,
 * the MustHaveTarget rule, XPath filtering, target caching and creation through a caller's
 * factory. CountingTarget and TestTargetFactory are helper targets for the last two.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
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
				// Thrower returns no params, but its exception still yields an error response, so
				// two responses come back for two targets.
				string file = folder.Write("catalog.xml", Catalogs.Message("Greet",
					Catalogs.Target("Echo", typeof(EchoTarget)),
					Catalogs.Target("Thrower", typeof(ThrowingTarget), "HasReturnParams='false' CacheTarget='false'")));
				IMessageBoard board = MessageBoardFactory.CreateMessageBoardFromCatalogFile(file);

				MessageResponseCollection responses = new MessageResponseCollection(board.SendMessage(Catalogs.Descriptor("Greet"), "hello"));

				Assert.Equal(2, responses.Count);
				Assert.NotNull(responses.Successes.Find("Echo"));
				// EchoTarget returns the argument it received, and EchoedBy reads that value back
				// for the given target id.
				Assert.Equal("hello", EchoTarget.EchoedBy(responses, "Echo"));
				Assert.Contains("target failed", responses.Errors.Find("Thrower").Message);
			}
		}

		[Fact]
		public void SendMessageRejectsEmptyDescriptorAndMissingRequiredTarget()
		{
			using (TempFolder folder = new TempFolder())
			{
				IMessageBoard board = MessageBoardFactory.CreateMessageBoardFromCatalogFile(folder.Write("catalog.xml", "<MessageTargets />"));

				// An empty descriptor throws ArgumentNullException rather than a parse exception.
				Assert.Throws<ArgumentNullException>(() => board.SendMessage("", null));
				// With MustHaveTarget='true', a message that no catalog entry routes throws.
				// Without it, the same message returns an empty MessageResponses document in
				// exactly this form.
				Assert.Throws<MessageTargetInvokeException>(() => board.SendMessage(Catalogs.Descriptor("Nobody", "MustHaveTarget='true'"), null));
				Assert.Equal("<?xml version='1.0' encoding='utf-8'?><MessageResponses></MessageResponses>", board.SendMessage(Catalogs.Descriptor("Nobody"), null));
			}
		}
	
		[Fact]
		public void DefaultCatalogIsCreatedEmptyWhenMissingThenRoutes()
		{
			// The file is deleted first, so Make must create the default catalog at this path
			// under the base folder.
			string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LS1", "Messaging", "1.0", "mrc.xml");
			File.Delete(file);
			try
			{
				Assert.Equal(0, new MessageResponseCollection(MessageBoardFactory.Make().SendMessage(Catalogs.Descriptor("DefaultCatalogMessage"), null)).Count);
				// Only the root element is compared, so any XML declaration in the created file
				// does not matter.
				Assert.Equal("<MessageTargets />", XmlRoot(File.ReadAllText(file)));

				// Overwriting the file shows that CreateMessageBoardFromDefaultCatalogFile reads
				// the current contents of this path.
				File.WriteAllText(file, Catalogs.Message("DefaultCatalogMessage", Catalogs.Target("Echo", typeof(EchoTarget))));
				IMessageBoard board = MessageBoardFactory.CreateMessageBoardFromDefaultCatalogFile();
				Assert.Equal(1, new MessageResponseCollection(board.SendMessage(Catalogs.Descriptor("DefaultCatalogMessage"), "x")).SuccessCount);
			}
			finally
			{
				// Deleting the file in finally leaves later runs starting without a default
				// catalog.
				File.Delete(file);
			}
		}

		[Fact]
		public void CatalogFolderMergesFilesAndKeepsTheFirstTargetOfAnId()
		{
			using (TempFolder folder = new TempFolder())
			{
				// a.xml and b.xml both define Merged/T1. The merged board routes T1 once plus T2,
				// for 2 responses. T4 is in a .txt file, which the folder scan skips.
				folder.Write("a.xml", Catalogs.Message("Merged", Catalogs.Target("T1", typeof(EchoTarget))));
				folder.Write("b.xml", Catalogs.Message("Merged", Catalogs.Target("T1", typeof(EchoTarget)), Catalogs.Target("T2", typeof(EchoTarget))));
				folder.Write("c.xml", Catalogs.Message("Other", Catalogs.Target("T3", typeof(EchoTarget))));
				folder.Write("ignored.txt", Catalogs.Message("Merged", Catalogs.Target("T4", typeof(EchoTarget))));
				IMessageBoard board = MessageBoardFactory.CreateMessageBoardFromCatalogFolder(folder.Path);

				IMessageResponses responses = new MessageResponseCollection(board.SendMessage(Catalogs.Descriptor("Merged"), "x"));
				Assert.Equal(2, ((MessageResponseCollection)responses).Count);
				Assert.NotNull(responses.Find("T1"));
				Assert.NotNull(responses.Find("T2"));
				Assert.Equal(1, new MessageResponseCollection(board.SendMessage(Catalogs.Descriptor("Other"), "x")).Count);
			}
			// A folder that does not exist throws RoutingCatalogParseException.
			Assert.Throws<RoutingCatalogParseException>(() => MessageBoardFactory.CreateMessageBoardFromCatalogFolder("/no/such/folder"));
		}

		[Fact]
		public void EncryptedCatalogFolderIsDecryptedWithTheKey()
		{
			byte[] key = { 1, 2, 3, 4, 5, 6, 7, 8 };
			// The IV is read by reflection from the library's internal CryptoConstants, so the
			// test encrypts with the same IV the board decrypts with.
			byte[] iv = (byte[])typeof(MessageBoardFactory).Assembly.GetType("Sage.Messaging.CryptoConstants").GetProperty("IV").GetValue(null);
			using (TempFolder folder = new TempFolder())
			using (DES des = DES.Create())
			{
				byte[] plain = Encoding.UTF8.GetBytes(Catalogs.Message("Encrypted", Catalogs.Target("Echo", typeof(EchoTarget))));
				File.WriteAllBytes(Path.Combine(folder.Path, "catalog.enc"), des.CreateEncryptor(key, iv).TransformFinalBlock(plain, 0, plain.Length));
				// This overload takes a file pattern and a key; only the *.enc files are read,
				// decrypted and parsed as UTF-8.
				IMessageBoard board = MessageBoardFactory.CreateMessageBoardFromCatalogFolder(folder.Path, "*.enc", key);

				Assert.Equal(1, new MessageResponseCollection(board.SendMessage(Catalogs.Descriptor("Encrypted"), "x")).SuccessCount);
			}
		}

		[Fact]
		public void BoardFromCatalogObjectModelRoutes()
		{
			// The catalog is built in code; Location and CacheTarget are left to their defaults.
			IRoutingCatalogTarget target = new RoutingCatalogTarget();
			target.TargetId = "Echo";
			target.ExecutionEnvironment = "managed";
			target.QualifiedTypeName = typeof(EchoTarget).FullName;
			target.Assembly = Catalogs.TestAssembly;
			target.HasReturnParams = "true";
			IRoutingCatalogMessage message = new RoutingCatalogMessage();
			message.MessageId = "FromModel";
			message.RoutingCatalogTargets.Add(target);
			IRoutingCatalogMessages messages = new RoutingCatalogMessages();
			messages.Add(message);

			IMessageBoard board = MessageBoardFactory.CreateMessageBoardFromRoutingCatalogMessages(messages);

			Assert.NotNull(((IMessageResponses)new MessageResponseCollection(board.SendMessage(Catalogs.Descriptor("FromModel"), "x"))).Find("Echo"));
		}

		[Fact]
		public void XPathExpressionSelectsTheDescriptorsATargetReceives()
		{
			using (TempFolder folder = new TempFolder())
			{
				// Filtered receives a descriptor only when its XPath selects the root with Kind
				// "a". The kind-b send therefore reaches All but not Filtered.
				IMessageBoard board = MessageBoardFactory.CreateMessageBoardFromCatalogFile(folder.Write("catalog.xml", Catalogs.Message("Kinds",
					Catalogs.Target("Filtered", typeof(EchoTarget), "HasReturnParams='true' CacheTarget='false' XPathExpression='/MessageTypeDescriptor[@Kind=\"a\"]'"),
					Catalogs.Target("All", typeof(EchoTarget)))));

				IMessageResponses kindA = new MessageResponseCollection(board.SendMessage(Catalogs.Descriptor("Kinds", "Kind='a'"), "x"));
				IMessageResponses kindB = new MessageResponseCollection(board.SendMessage(Catalogs.Descriptor("Kinds", "Kind='b'"), "x"));

				Assert.NotNull(kindA.Find("Filtered"));
				Assert.Null(kindB.Find("Filtered"));
				Assert.NotNull(kindB.Find("All"));
			}
		}

		/// <summary>
		/// With CacheTarget true, both sends share one instance (1); with false, each send creates
		/// a new one (2).
		/// </summary>
		[Theory]
		[InlineData("true", 1)]
		[InlineData("false", 2)]
		public void CacheTargetKeepsOneInstanceOrCreatesOnePerSend(string cacheTarget, int instances)
		{
			using (TempFolder folder = new TempFolder())
			{
				IMessageBoard board = MessageBoardFactory.CreateMessageBoardFromCatalogFile(folder.Write("catalog.xml",
					Catalogs.Message("Counted", Catalogs.Target("Counter", typeof(CountingTarget), "HasReturnParams='false' CacheTarget='" + cacheTarget + "'"))));
				// Instances is a static counter shared by every case, so it is reset before the
				// two sends.
				CountingTarget.Instances = 0;

				board.SendMessage(Catalogs.Descriptor("Counted"), null);
				board.SendMessage(Catalogs.Descriptor("Counted"), null);

				Assert.Equal(instances, CountingTarget.Instances);
			}
		}

		[Fact]
		public void FactoryIdCreatesTheTargetThroughTheCallersFactory()
		{
			using (TempFolder folder = new TempFolder())
			{
				// The type and assembly named here do not exist, so the argument can only be
				// echoed if the target was made through the FactoryId factory.
				IMessageBoard board = MessageBoardFactory.CreateMessageBoardFromCatalogFile(folder.Write("catalog.xml", Catalogs.Message("Made",
					"<TargetComponent TargetId='Made' ExecutionEnvironment='managed' Location='local' QualifiedTypeName='No.Such.Type' Assembly='none.dll' HasReturnParams='true' CacheTarget='false' FactoryId='TestTargetFactory' />")));

				IMessageResponses responses = new MessageResponseCollection(board.SendMessage(Catalogs.Descriptor("Made"), "made"));

				Assert.Equal("made", EchoTarget.EchoedBy(responses, "Made"));
			}
		}

		/// <summary>
		/// Parses the text and returns the root element's outer XML, dropping any declaration.
		/// </summary>
		private static string XmlRoot(string xml)
		{
			System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
			doc.LoadXml(xml);
			return doc.DocumentElement.OuterXml;
		}
	}

	/// <summary>
	/// Counts constructions in a static field and ignores every message, so it needs no return
	/// params.
	/// </summary>
	public class CountingTarget : IMessageTarget
	{
		public static int Instances;

		public CountingTarget() { Instances++; }

		public void ReceiveMessage(string xmlTypeDescriptor, object arg) { }
	}

	/// <summary>The caller's target factory that TargetFactories/TestTargetFactories.xml names.</summary>
	public class TestTargetFactory : IMessageTargetFactory, IDisposable
	{
		public static int Disposed;

		public void Dispose() { Disposed++; }

		/// <summary>
		/// Ignores the catalog target, descriptor and argument and always returns a new EchoTarget,
		/// which the FactoryId test relies on to echo its argument.
		/// </summary>
		public object Create(IRoutingCatalogTarget catTarget, string msgTypeDescriptor, object arg)
		{
			return new EchoTarget();
		}
	}
}
