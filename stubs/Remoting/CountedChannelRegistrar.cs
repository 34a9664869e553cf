/*
 * Replacement for the maker's Sage.Remoting library: registers one .NET Remoting TCP client
 * channel while at least one registration for a tcp:// URI is open. The channel has a name of its
 * own, so it can sit beside a server channel in the same process.
 */
using System;
using System.Collections;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;

namespace Sage.Remoting
{
	public static class CountedChannelRegistrar
	{
		private const string ChannelName = "Sage.Remoting.CountedTcpClientChannel";
		private static readonly object _lock = new object();
		private static int _count;
		private static TcpClientChannel _channel;

		public static void RegisterClient(string uri)
		{
			if (!IsTcp(uri))
				return;
			lock (_lock)
			{
				if (_count++ == 0)
				{
					IDictionary properties = new Hashtable();
					properties["name"] = ChannelName;
					_channel = new TcpClientChannel(properties, null);
					ChannelServices.RegisterChannel(_channel, false);
				}
			}
		}

		public static void UnregisterClient(string uri)
		{
			if (!IsTcp(uri))
				return;
			lock (_lock)
			{
				if (_count == 0)
					return;
				if (--_count == 0)
				{
					ChannelServices.UnregisterChannel(_channel);
					_channel = null;
				}
			}
		}

		private static bool IsTcp(string uri)
		{
			return uri != null && uri.StartsWith("tcp://", StringComparison.OrdinalIgnoreCase);
		}
	}
}
