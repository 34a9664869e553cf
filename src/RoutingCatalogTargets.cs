using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Text;

namespace Sage.Messaging
{
	/// <summary>
	/// Encapsulates a collection of RoutingCatalogTarget instances.
	/// </summary>
	[Guid("3684B0D0-9B0B-4d79-AC7C-20FE1E4E7FC0")]
	[ClassInterface(ClassInterfaceType.None)]
	[ProgId("Sage.LS1.Messaging.RoutingCatalogTargets.1.0")]
	public class RoutingCatalogTargets : MarshalByRefObject, IRoutingCatalogTargets
	{
		/// <summary>
		/// Default constructor.
		/// </summary>
		public RoutingCatalogTargets()
		{
		}

		/// <summary>
		/// Keeps the remoted instance alive indefinitely.
		/// </summary>
		public override object InitializeLifetimeService()
		{
			return null;
		}

		#region IRoutingCatalogTargets Members

		/// <summary>
		/// Gets an enumerator of the collection
		/// </summary>
		System.Collections.IEnumerator IRoutingCatalogTargets.GetEnumerator()
		{
			return _targets.GetEnumerator();
		}

		/// <summary>
		/// Adds a RoutingCatalogTarget item.
		/// </summary>
		/// <param name="target">RoutingCatalogTarget object.</param>
		void IRoutingCatalogTargets.Add(IRoutingCatalogTarget target)
		{
			this._targets.Add(target);
		}

		/// <summary>
		/// Removes a RoutingCatalogTarget item.
		/// </summary>
		/// <param name="targetId">Identifies the RoutingCatalogTarget to remove.</param>
		void IRoutingCatalogTargets.Remove(string targetId)
		{
			ArrayList removeCandidates = null;
			foreach (IRoutingCatalogTarget item in this._targets)
				if (item.TargetId == targetId)
				{
					if (removeCandidates == null)
						removeCandidates = new ArrayList();
					removeCandidates.Add(item);
				}

			if (removeCandidates != null && removeCandidates.Count > 0)
			{
				foreach (object o in removeCandidates)
					this._targets.Remove(o);
                removeCandidates.Clear();
			}
		}

		/// <summary>
		/// Gets collection count.
		/// </summary>
		int IRoutingCatalogTargets.Count
		{
			get { return this._targets.Count; }
		}

		/// <summary>
		/// Searches for a RoutingCatalogTarget based on its target id.
		/// </summary>
		/// <param name="targetId">Search by value.</param>
		/// <returns>Returns null if not found</returns>
		IRoutingCatalogTarget IRoutingCatalogTargets.Find(string targetId)
		{
			foreach (IRoutingCatalogTarget target in this._targets)
				if (target.TargetId == targetId)
					return target;
			return null;
		}

		/// <summary>
		/// Gets a RoutingCatalogTarget by indexed position.
		/// </summary>
		IRoutingCatalogTarget IRoutingCatalogTargets.Item(int index)
		{
			return (IRoutingCatalogTarget)this._targets[index];
		}

		/// <summary>
		/// Gets generated Xml representing this collection.
		/// </summary>
		string IRoutingCatalogTargets.Xml
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				sb.Append("<TargetComponents>");
				foreach (IRoutingCatalogTarget target in this._targets)
					sb.Append(target.Xml);
				sb.Append("</TargetComponents>");
				return sb.ToString();
			}
		}
		#endregion

		private ArrayList _targets = new ArrayList();
	}
}
