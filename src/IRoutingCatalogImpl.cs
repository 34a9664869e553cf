/*
 * Declares how a routing catalog returns the target proxies for an XML descriptor and removes a
 * proxy from its running cache.
 */
using System.Collections;
using System.Runtime.InteropServices;

namespace Sage.Messaging
{
	[ComVisible(false)]
	internal interface IRoutingCatalogImpl
	{
		ArrayList GetTargetProxies(string xmlMtd);
		void RemoveTargetProxyFromRunningCache(TargetProxy targetProxy);
	}
}
