/*
 * Shared helpers for the tests: a temporary folder for catalogs and output files, builders for
 * catalog and descriptor XML, small targets, and a loopback Remoting server. Parallel execution is
 * turned off for the assembly because the tests share process-wide state: Remoting channels, Trace
 * listeners, static counters, an environment variable, and files in the application base
 * directory.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Sage.Messaging.Tests
{
	/// <summary>Writes routing catalogs into a temporary folder that is removed afterwards.</summary>
	public sealed class TempFolder : IDisposable
	{
		/// <summary>
		/// A fresh GUID under the system temp path keeps each instance's folder apart from the
		/// others.
		/// </summary>
		public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N"));

		public TempFolder() { Directory.CreateDirectory(Path); }

		public string Write(string name, string text)
		{
			string file = System.IO.Path.Combine(Path, name);
			File.WriteAllText(file, text);
			return file;
		}

		/// <summary>
		/// Deletes recursively, so files written into the folder go with it.
		/// </summary>
		public void Dispose() { Directory.Delete(Path, true); }
	}

	public static class Catalogs
	{
		/// <summary>
		/// Written into catalog entries as the Assembly the board loads test target types from.
		/// </summary>
		public const string TestAssembly = "Sage.LS1.Messaging.Tests.dll";

		/// <summary>A catalog with one message routed to the given TargetComponent elements.</summary>
		public static string Message(string messageId, params string[] targets)
		{
			// Targets are joined with no separator inside one TargetComponents element.
			return string.Format("<MessageTargets><MessageTarget MessageId='{0}'><TargetComponents>{1}</TargetComponents></MessageTarget></MessageTargets>",
				messageId, string.Join("", targets));
		}

		/// <summary>A local managed target of the test assembly; extra holds further attributes.</summary>
		public static string Target(string targetId, Type type, string extra = "HasReturnParams='true' CacheTarget='false'")
		{
			return string.Format("<TargetComponent TargetId='{0}' ExecutionEnvironment='managed' Location='local' URI='none' QualifiedTypeName='{1}' Assembly='{2}' {3} />",
				targetId, type.FullName, TestAssembly, extra);
		}

		public static string Descriptor(string messageId, string attributes = "")
		{
			// The attributes go right before "/>", so the default gives "<MessageTypeDescriptor
			// MessageId='M' />".
			return string.Format("<MessageTypeDescriptor MessageId='{0}' {1}/>", messageId, attributes);
		}
	}

	/// <summary>Answers with a response that returns the argument it was given.</summary>
	public class EchoTarget : IMessageTargetWithReturn
	{
		/// <summary>The argument that the given target's echo response returned.</summary>
		public static string EchoedBy(IMessageResponses responses, string targetId)
		{
			// Each cast assumes the response is a success with an "Echo" parameter. Anything else
			// throws instead of returning null.
			return ((ReturnParam)((ReturnParams)((SuccessResponse)responses.Find(targetId)).ReturnParams).Find("Echo")).Value;
		}

		public string ReceiveMessage(string xmlTypeDescriptor, object arg)
		{
			// TargetId is left empty, so finding the response by catalog id depends on the
			// fallback id that MessageResponse.Create applies.
			return string.Format("<MessageResponse TargetId='' Status='succeeded'><ReturnParams><ReturnParam Name='Echo' Type='string'>{0}</ReturnParam></ReturnParams></MessageResponse>", arg);
		}
	}

	public class ThrowingTarget : IMessageTarget
	{
		public void ReceiveMessage(string xmlTypeDescriptor, object arg)
		{
			// Always fails with InvalidOperationException "target failed".
			throw new InvalidOperationException("target failed");
		}
	}

	/// <summary>A .NET Remoting TCP server channel on 127.0.0.1, on a port the system picks.</summary>
	public sealed class RemotingServer : IDisposable
	{
		private readonly TcpServerChannel _channel;
		private readonly ArrayList _published = new ArrayList();

		public RemotingServer()
		{
			IDictionary properties = new Hashtable();
			// Channel names must be unique per process, so each server gets a GUID-based name.
			properties["name"] = "test-server-" + Guid.NewGuid().ToString("N");
			// Port 0 lets the system choose a free port. bindTo and machineName make the listener
			// and its published URI use 127.0.0.1.
			properties["port"] = 0;
			properties["bindTo"] = "127.0.0.1";
			properties["machineName"] = "127.0.0.1";
			_channel = new TcpServerChannel(properties, null);
			ChannelServices.RegisterChannel(_channel, false);
		}

		public string Publish(MarshalByRefObject obj, string objectUri)
		{
			RemotingServices.Marshal(obj, objectUri);
			_published.Add(obj);
			return _channel.GetChannelUri() + "/" + objectUri;
		}

		public void Dispose()
		{
			// Published objects are disconnected before the channel is unregistered.
			foreach (MarshalByRefObject obj in _published)
				RemotingServices.Disconnect(obj);
			ChannelServices.UnregisterChannel(_channel);
		}
	}
}
