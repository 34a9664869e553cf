using System;
using System.IO;
using System.Xml.XPath;
using Sage.Activation;
using Sage.Configuration;
using Sage.Diagnostics;
using System.Runtime.InteropServices;
using System.Collections;

namespace Sage.Messaging
{
	/// <summary>
	/// Locates contents of messaging's configuration directory.
	/// </summary>
	[ComVisible(false)]
	public sealed class MessagingConfigLocator
	{
		/// <summary>
		/// The root path for message related configuration files
		/// </summary>
		static public string VersionFolderPath
		{
			get
			{
				string path = VersionFolderPathName;
				if (!Directory.Exists(path))
				{
					string message = string.Format(Strings.VersionDirectoryNotFoundAtSpecialpathFormat, path);
					throw new MessagingBaseException(message);
				}
				return path;
			}
		}

        /// <summary>
        /// The root path for message related configuration files without verifying folder existence
        /// </summary>
        static public string VersionFolderPathName
        {
            get { return PathRegistrar.ResolveUrl(string.Format(@"specialpath://librarymanager.SharedConfigLocation\LS1\Messaging\{0}", ConfigurationFileVersion)); }
        }

		/// <summary>
		/// The path to the routing catalog folders path.
		/// </summary>
		static public string RoutingCatalogFoldersPath
		{
			get
			{
				string path = RoutingCatalogFoldersPathName;
				if (!Directory.Exists(path))
				{
					string message = string.Format(Strings.RoutingCatalogFoldersSubFolderNotFoundAtFormat, path);
					throw new MessagingBaseException(message);
				}
				return path;
			}
		}

        /// <summary>
        /// The path to the routing catalog folders path without verifying folder existence
        /// </summary>
        static public string RoutingCatalogFoldersPathName
        {
            get { return VersionFolderPathName + @"\RoutingCatalogFolders"; }
        }

		/// <summary>
		/// This method returns the array of supported proxy objects as defined in respective
		/// configuration file.
		/// </summary>
		/// <returns>
		/// An array of proxy objects.
		/// null if none is present.
		/// </returns>
		static public ISupportMessageBoardProxy[] GetSupportedMessageBoardProxies()
		{
			ISupportMessageBoardProxy[] proxies = null;
			ArrayList proxyList = new ArrayList();
			string[] configFiles = Directory.GetFiles(SupportedProxyFolderPath, "*.xml");
			foreach (string file in configFiles)
			{
				TypeFactoryReader reader = new TypeFactoryReader(file);
				TypeFactory[] factories = reader.GetInterfaceImplementors("ISupportMessageBoardProxy");
				foreach (TypeFactory factory in factories)
				{
					ISupportMessageBoardProxy proxy = (ISupportMessageBoardProxy)factory.GetLocalObject();
					proxyList.Add(proxy);
				}
			}

			if (proxyList.Count > 0)
			{
				proxies = new ISupportMessageBoardProxy[proxyList.Count];
				proxyList.CopyTo(proxies);
			}

			return proxies;
		}

		/// <summary>
		/// CreateMessageTargetFactory looks at TargetFactories directory and loads all the target-factory 
		/// configuration files until the given key determines that a class can create the factory 
		/// objects.
		/// </summary>
		/// <param name="key">Pertains to TypeLookup attribute of TypeInstance element on configuration file.</param>
		/// <returns>A target factory object.</returns>
		static public IMessageTargetFactory CreateMessageTargetFactory(string key)
		{
			IMessageTargetFactory targetFactory = null;
			string[] configFiles = Directory.GetFiles(TargetFactoriesFolderPath, "*.xml");
			foreach (string file in configFiles)
			{
				XPathDocument doc = new XPathDocument(file);
				XPathNavigator nav = doc.CreateNavigator();
                string s = string.Format("//Implements[@interface='IMessageTargetFactory']/TypeInstance[@TypeLookup='{0}']", key);
				XPathNodeIterator iter = nav.Select(s);
				if (iter.Count > 0)
				{
					TypeReader reader = new TypeReader(nav);
					TypeFactory tf = new TypeFactory(reader);
					targetFactory = (IMessageTargetFactory)tf.GetLocalObject(key);
					break;
				}
			}

			return targetFactory;
		}

		/// <summary>
		/// The path to the supported target factories folder path.
		/// </summary>
		static private string TargetFactoriesFolderPath
		{
			get
			{
				string path = VersionFolderPath + @"\TargetFactories";
				if (!Directory.Exists(path))
				{
					string message = string.Format(Strings.TargetFactoriesSubFolderNotFoundAtFormat, path);
					throw new MessagingBaseException(message);
				}
				return path;
			}
		}

		/// <summary>
		/// The path to the supported proxies folder path.
		/// </summary>
		static private string SupportedProxyFolderPath
		{
			get
			{
				string path = VersionFolderPath + @"\SupportedProxies";
				if (!Directory.Exists(path))
				{
					string message = string.Format(Strings.SupportedProxiesSubFolderNotFoundAtFormat, path);
					throw new MessagingBaseException(message);
				}
				return path;
			}
		}

		/// <summary>
		/// Returns the configuration file version, based off of the messaging version, 
		/// for the two digits major, minor version.
		/// </summary>
		static private string ConfigurationFileVersion
		{
			get { return AssemblyConfigurationFileVersion.GetVersion().ToString(2); }
		}
	}
}
