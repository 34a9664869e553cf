/*
 * Tests writing messages to storage and locating messaging configuration. The writer embeds a
 * string argument as XML, serializes other arguments, and rejects null or non-serializable ones.
 * As a catalog target, it saves one file per message into the base directory. The config locator
 * is checked for the version folder under the base directory, target factory lookup, and
 * redirection through SHARED_CONFIG_LOCATION when loading supported proxies.
 */
using System;
using System.IO;
using System.Xml;
using Xunit;

namespace Sage.Messaging.Tests
{
	public class WriterAndConfigTests
	{
		[Fact]
		public void MessageWriterWritesDescriptorAndStringOrSerializedArgument()
		{
			using (TempFolder folder = new TempFolder())
			{
				IMessageWriter writer = new XmlMessageWriter();
				StringWriter text = new StringWriter();
				XmlTextWriter xtw = new XmlTextWriter(text);
				// The descriptor is written as given, and the string argument is placed inside
				// Argument SourceType="string" as markup, not escaped text.
				writer.SaveToStorage(xtw, "<MessageTypeDescriptor MessageId='M' />", "<Data />");
				xtw.Flush();
				Assert.Equal("<Message><MessageTypeDescriptor MessageId='M' /><Argument SourceType=\"string\"><Data /></Argument></Message>", text.ToString());

				string file = Path.Combine(folder.Path, "message.xml");
				// A non-string argument goes under SourceType='serialized' as an element named
				// after its class.
				writer.SaveToStorageLocation(file, "<MessageTypeDescriptor MessageId='M' />", new SerializableArgument { Name = "n" });
				XmlDocument doc = new XmlDocument();
				doc.Load(file);
				Assert.Equal("n", doc.SelectSingleNode("/Message/Argument[@SourceType='serialized']/SerializableArgument/Name").InnerText);

				// A null argument and an argument whose class is not marked Serializable are both
				// expected to raise MessagingBaseException.
				Assert.Throws<MessagingBaseException>(() => writer.SaveToStorage(text, "<MessageTypeDescriptor MessageId='M' />", null));
				Assert.Throws<MessagingBaseException>(() => writer.SaveToStorage(new XmlTextWriter(new StringWriter()), "<MessageTypeDescriptor MessageId='M' />", new TestProxy()));
			}
		}

		[Fact]
		public void WriterTargetSavesEachMessageToTheBaseFolderAndAnswers()
		{
			using (TempFolder folder = new TempFolder())
			{
				IMessageBoard board = MessageBoardFactory.CreateMessageBoardFromCatalogFile(folder.Write("catalog.xml",
					Catalogs.Message("Written", Catalogs.Target("Writer", typeof(XmlMessageWriterTarget)).Replace(Catalogs.TestAssembly, "Sage.LS1.Messaging.dll"))));
				string[] before = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "Written_*.xml");
				// Leftover files are deleted first, so the single-file check sees only this send.
				Array.ForEach(before, File.Delete);

				MessageResponseCollection responses = new MessageResponseCollection(board.SendMessage(Catalogs.Descriptor("Written"), "<Data />"));

				Assert.Equal(1, responses.SuccessCount);
				string[] written = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "Written_*.xml");
				Assert.Single(written);
				Assert.Contains("<Argument SourceType=\"string\"><Data /></Argument>", File.ReadAllText(written[0]));
				File.Delete(written[0]);
				// A MessageId containing a parent-folder path is expected to produce a failed
				// response instead of a file.
				Assert.Contains("Status='failed'", new XmlMessageWriterTarget().ReceiveMessage("<MessageTypeDescriptor MessageId='../Written' />", null));
			}
		}

		[Fact]
		public void ConfigLocatorFindsFoldersTargetFactoriesAndSupportedProxies()
		{
			string versionFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LS1", "Messaging", "1.0");
			Assert.True(Directory.Exists(MessagingConfigLocator.VersionFolderPath));
			// The PathName form uses backslashes, so they are turned into slashes and both sides
			// made full before comparing with BaseDirectory/LS1/Messaging/1.0.
			Assert.Equal(Path.GetFullPath(versionFolder), Path.GetFullPath(MessagingConfigLocator.VersionFolderPathName.Replace('\\', '/')));
			Assert.EndsWith("RoutingCatalogFolders", MessagingConfigLocator.RoutingCatalogFoldersPathName);
			Assert.Throws<MessagingBaseException>(() => MessagingConfigLocator.RoutingCatalogFoldersPath);
			Assert.IsType<TestTargetFactory>(MessagingConfigLocator.CreateMessageTargetFactory("TestTargetFactory"));
			// An unknown factory id gives null, not an exception.
			Assert.Null(MessagingConfigLocator.CreateMessageTargetFactory("Unknown"));

			using (TempFolder shared = new TempFolder())
			{
				Environment.SetEnvironmentVariable("SHARED_CONFIG_LOCATION", shared.Path);
				try
				{
					// With the variable set, the version folder under the shared root does not
					// exist yet, so this throws. Once it exists, the proxy lookup still throws
					// because SupportedProxies is missing.
					Assert.Throws<MessagingBaseException>(() => MessagingConfigLocator.VersionFolderPath);
					string proxies = Path.Combine(shared.Path, "LS1", "Messaging", "1.0", "SupportedProxies");
					Directory.CreateDirectory(Path.Combine(shared.Path, "LS1", "Messaging", "1.0"));
					Assert.Throws<MessagingBaseException>(() => MessagingConfigLocator.GetSupportedMessageBoardProxies());

					Directory.CreateDirectory(proxies);
					File.WriteAllText(Path.Combine(proxies, "proxies.xml"),
						"<TypeFactories><Implements interface='ISupportMessageBoardProxy'>" +
						"<TypeInstance TypeLookup='Test' Assembly='Sage.LS1.Messaging.Tests.dll' QualifiedTypeName='Sage.Messaging.Tests.TestProxy' />" +
						"</Implements></TypeFactories>");
					// The proxies file lists one TypeInstance for the interface, so exactly one
					// TestProxy is created.
					ISupportMessageBoardProxy[] found = MessagingConfigLocator.GetSupportedMessageBoardProxies();
					Assert.IsType<TestProxy>(Assert.Single(found));
				}
				finally
				{
					// Cleared in finally, so later tests resolve configuration from the base
					// directory again.
					Environment.SetEnvironmentVariable("SHARED_CONFIG_LOCATION", null);
				}
			}
		}
	}

	/// <summary>
	/// Required for the serialized-argument path.
	/// </summary>
	[Serializable]
	public class SerializableArgument
	{
		public string Name;
	}

	/// <summary>
	/// Has no Serializable attribute, so it serves as a rejected argument, and it is also the type
	/// the proxies file names.
	/// </summary>
	public class TestProxy : ISupportMessageBoardProxy
	{
	}
}
