/*
 * Tests for the routing catalog object model. They parse catalog XML into messages and targets,
 * fill in default values and keep user-defined attributes and inner XML through IXmlExtender. They
 * also check that invalid values are rejected, that catalogs persist to files and merge by message
 * and target id, and that setting a server name rewrites the URIs of remote targets.
 */
using System.IO;
using Xunit;

namespace Sage.Messaging.Tests
{
	public class CatalogModelTests
	{
		/// <summary>
		/// Message A has one local target with a user attribute Owner and a child Setting element.
		/// Message B has remote targets with tcp and pipe URIs, plus a local target whose URI is
		/// also tcp, so the server-name test can show that only remote targets are rewritten.
		/// </summary>
		private const string TwoMessages =
			"<MessageTargets>" +
			"<MessageTarget MessageId='A'><TargetComponents>" +
			"<TargetComponent TargetId='T1' ExecutionEnvironment='managed' Location='local' URI='none' QualifiedTypeName='N.T' Assembly='A.dll' HasReturnParams='true' CacheTarget='false' Owner='me'><Setting Name='x' /></TargetComponent>" +
			"</TargetComponents></MessageTarget>" +
			"<MessageTarget MessageId='B'><TargetComponents>" +
			"<TargetComponent TargetId='R1' ExecutionEnvironment='managed' Location='remote' URI='tcp://old:1234/Obj' QualifiedTypeName='N.T' Assembly='A.dll' HasReturnParams='true' CacheTarget='false' />" +
			"<TargetComponent TargetId='R2' ExecutionEnvironment='managed' Location='remote' URI='pipe://old/N.T/Obj' QualifiedTypeName='N.T' Assembly='A.dll' HasReturnParams='true' CacheTarget='false' />" +
			"<TargetComponent TargetId='L1' ExecutionEnvironment='managed' Location='local' URI='tcp://old:1234/Obj' QualifiedTypeName='N.T' Assembly='A.dll' HasReturnParams='true' CacheTarget='false' />" +
			"</TargetComponents></MessageTarget>" +
			"</MessageTargets>";

		[Fact]
		public void CatalogObjectModelParsesFindsRemovesAndKeepsUserDefinedXml()
		{
			IRoutingCatalogMessages messages = new RoutingCatalogMessages(TwoMessages);

			Assert.Equal(2, messages.Count);
			IRoutingCatalogTarget target = messages.Find("A").RoutingCatalogTargets.Find("T1");
			Assert.Equal("N.T", target.QualifiedTypeName);
			// Owner is not a schema attribute, so it is read through the IXmlExtender indexer; the
			// Setting child comes back as inner XML with its attribute in double quotes.
			Assert.Equal("me", ((IXmlExtender)target)["Owner"]);
			Assert.Equal("<Setting Name=\"x\" />", ((IXmlExtender)target).InnerXml);
			// The expected text pins the serialized form: single-quoted attributes, a space before
			// the closing bracket, and inner XML in its re-serialized form.
			Assert.Contains("Owner='me' ><Setting Name=\"x\" /></TargetComponent>", messages.Xml);
			Assert.Equal(3, messages.Item(1).RoutingCatalogTargets.Count);

			// After R1 and message A are removed, reparsing the written Xml shows that B keeps 3 -
			// 1 = 2 targets, so removals survive a round trip.
			messages.Item(1).RoutingCatalogTargets.Remove("R1");
			messages.Remove("A");
			Assert.Null(messages.Find("A"));
			Assert.Equal(2, ((IRoutingCatalogMessages)new RoutingCatalogMessages(messages.Xml)).Find("B").RoutingCatalogTargets.Count);

			// Only the required attributes are given, so the defaults can be checked. The XPath
			// holds an escaped less-than sign that the parser must restore.
			messages = new RoutingCatalogMessages(Catalogs.Message("C",
				"<TargetComponent TargetId='T' ExecutionEnvironment='managed' QualifiedTypeName='N.T' Assembly='A.dll' XPathExpression=\"//Item[@Kind='a' and @N &lt; 2]\" />"));
			target = messages.Find("C").RoutingCatalogTargets.Find("T");
			Assert.Equal("local", target.Location);
			Assert.Equal("false", target.HasReturnParams);
			Assert.Equal("false", target.CacheTarget);
			target = ((IRoutingCatalogMessages)new RoutingCatalogMessages(messages.Xml)).Find("C").RoutingCatalogTargets.Find("T");
			// Writing Xml escapes the '<' and reading it back restores it, so the expression
			// survives the round trip unchanged.
			Assert.Equal("//Item[@Kind='a' and @N < 2]", target.XPathExpression);
		}

		[Fact]
		public void CatalogTargetRejectsInvalidValuesAndSchemaNamesAsUserAttributes()
		{
			RoutingCatalogTarget target = new RoutingCatalogTarget();

			// Names the schema defines cannot be set as user attributes.
			Assert.Throws<RoutingCatalogParseException>(() => ((IXmlExtender)target)["Location"] = "local");
			// Every setter validates its value: Location and ExecutionEnvironment accept only
			// known words, the flags accept only lowercase "true" or "false", and TargetId cannot
			// be empty.
			Assert.Throws<RoutingCatalogParseException>(() => target.Location = "elsewhere");
			Assert.Throws<RoutingCatalogParseException>(() => target.ExecutionEnvironment = "java");
			Assert.Throws<RoutingCatalogParseException>(() => target.HasReturnParams = "True");
			Assert.Throws<RoutingCatalogParseException>(() => target.CacheTarget = "yes");
			Assert.Throws<RoutingCatalogParseException>(() => target.TargetId = "");
			// Parsing applies the same checks as the setters, so a bad Location inside catalog XML
			// fails as well.
			Assert.Throws<RoutingCatalogParseException>(() => new RoutingCatalogMessages(TwoMessages.Replace("Location='local'", "Location='here'")));
		}

		[Fact]
		public void CatalogPersistsToFilesAndMergesByMessageAndTargetId()
		{
			using (TempFolder folder = new TempFolder())
			{
				MessageRoutingCatalog catalog = new MessageRoutingCatalog();
				IRoutingCatalogPersist persist = catalog;
				persist.FileName = Path.Combine(folder.Path, "new.xml");
				// Create writes an empty catalog to FileName, and Load then reads it back with 0
				// messages.
				persist.Create();
				persist.Load();
				Assert.Equal(0, ((IRoutingCatalog)catalog).RoutingCatalogMessages.Count);

				// LoadFrom reads another file but leaves FileName alone, so Save writes the two
				// loaded messages into new.xml.
				persist.LoadFrom(folder.Write("other.xml", TwoMessages));
				Assert.Equal(Path.Combine(folder.Path, "new.xml"), persist.FileName);
				persist.Save();
				persist.SaveTo(Path.Combine(folder.Path, "copy.xml"));
				Assert.Equal(2, ((IRoutingCatalog)new MessageRoutingCatalog(Path.Combine(folder.Path, "copy.xml"))).RoutingCatalogMessages.Count);
				// Setting FileName on a fresh catalog loads that file; no Load call is needed to
				// see its 2 messages.
				MessageRoutingCatalog byDefault = new MessageRoutingCatalog();
				((IRoutingCatalogPersist)byDefault).FileName = Path.Combine(folder.Path, "copy.xml");
				Assert.Equal(2, ((IRoutingCatalog)byDefault).RoutingCatalogMessages.Count);

				IRoutingCatalog merged = new MessageRoutingCatalog(persist.FileName);
				persist.CreateFile(Path.Combine(folder.Path, "empty.xml"));
				IRoutingCatalog other = new MessageRoutingCatalog(folder.Write("merge.xml", Catalogs.Message("A",
					Catalogs.Target("T1", typeof(EchoTarget)), Catalogs.Target("T2", typeof(EchoTarget)))));
				// new.xml already has A/T1 with type N.T, and merge.xml adds A/T1 and A/T2. The
				// merged result has 2 targets with T1 unchanged, so a target id that already
				// exists keeps its entry. Merging the empty catalog changes nothing.
				merged.MergeCatalog(other);
				merged.MergeCatalog(new MessageRoutingCatalog(Path.Combine(folder.Path, "empty.xml")));

				IRoutingCatalogTargets targets = merged.RoutingCatalogMessages.Find("A").RoutingCatalogTargets;
				Assert.Equal(2, targets.Count);
				Assert.Equal("N.T", targets.Find("T1").QualifiedTypeName);
				Assert.Contains("TargetId='T2'", merged.Xml);
			}
		}

		[Fact]
		public void ServerNameRewritesTheHostOfRemoteManagedTargets()
		{
			IMessageBoard board = MessageBoardFactory.CreateMessageBoardFromRoutingCatalogMessages(new RoutingCatalogMessages(TwoMessages));

			board.RemoteServerInfo.ServerName = "server1";

			IRoutingCatalogTargets targets = board.RoutingCatalog.RoutingCatalogMessages.Find("B").RoutingCatalogTargets;
			Assert.Equal("tcp://server1:1234/Obj", targets.Find("R1").URI);
			Assert.Equal("pipe://server1/N.T/Obj", targets.Find("R2").URI);
			Assert.Equal("tcp://old:1234/Obj", targets.Find("L1").URI);
			Assert.Equal("server1", board.RemoteServerInfo.ServerName);
		}
	}
}
