using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Activation;
using Sage.Diagnostics;
using Sage.Remoting;
using System.Text;
using System.IO;
using System.Collections;
using System.Runtime.InteropServices;
using System.Xml.XPath;

namespace Sage.Messaging
{
	/// <summary>
	/// TargetProxy is an intermediary between the Message Router and
	/// the Message Targets. It encapsulated calls to create real message targets
	/// and invoke "ReceiveMessage" method on them.
	/// </summary>
	[ComVisible(false)]
		internal class TargetProxy
	{
		//////////////////////////////////////////////////////////////////////////////
		//
		private TargetFactories _targetFactories;
		private RoutingCatalogTarget _targetTypeInfo = new RoutingCatalogTarget();

		//////////////////////////////////////////////////////////////////////////////
		//
		protected TargetProxy()
		{}

		//////////////////////////////////////////////////////////////////////////////
		//
		internal TargetProxy(TargetFactories targetFactories, RoutingCatalogTarget catalogTarget)
		{
			_targetTypeInfo	= catalogTarget;
			_targetFactories = targetFactories;
		}

		//////////////////////////////////////////////////////////////////////////////
		//
		internal string InvokeTarget(string xmlMsgTypeDescriptor, object argForTarget)
		{
			if("remote" == TargetTypeInfo.Location &&
				"unmanaged" == TargetTypeInfo.ExecutionEnvironment)
				throw new MessageTargetInvokeException(Sage.Messaging.Strings.DCOMRemoteCreationAndInvocationNotSupported);

			object realTarget = null;
			string retVal = string.Empty;

			try
			{
				//Create either a remote CBO or a real managed network target.
				//Create a real managed unmanaged target.
				realTarget = CreateTargetInstance(xmlMsgTypeDescriptor, argForTarget);

				// All targets now support return messages. However, it is
				// recommended that targets implement IMessageTargetWithReturn instead
				// of the basic IMessageTarget so that no speed degradation occurs
				// when the caller required a response (send) without ever needing it.
				retVal = TargetInvoker(realTarget , xmlMsgTypeDescriptor, argForTarget);
			}
			finally
			{
				// Request the client side channel to be disposed
				// from the channel registry.
				UnregisterTargetChannel();
			}

			return retVal;
		}

		/////////////////////////////////////////////////////////////////////////////
		///
		internal virtual void Dispose() 
		{ /////////////////////////////////////////////////////////////////////////////
		}

		/////////////////////////////////////////////////////////////////////////////
		///
		protected virtual object CreateTargetInstance(string xmlMsgTypeDescriptor, object argForTarget)
		{
			try
			{
				IMessageTargetFactory factory = TargetFactories[TargetTypeInfo];
				return factory.Create(TargetTypeInfo, xmlMsgTypeDescriptor, argForTarget);
			}
			catch(Exception ex)
			{
				System.Text.StringBuilder msg = new System.Text.StringBuilder();
				msg.AppendFormat(Sage.Messaging.Strings.ErrorCreatingNetMessageTargetFormat, 
					TargetTypeInfo.TargetId, ex.Message);

				throw new MessageTargetInvokeException(msg.ToString(), ex);
			}
		}

		/////////////////////////////////////////////////////////////////////////////
		///
		protected virtual void UnregisterTargetChannel() 
		{ /////////////////////////////////////////////////////////////////////////////

			if("managed" == TargetTypeInfo.ExecutionEnvironment)
			{
				if("local" == TargetTypeInfo.Location)
				{
					return;
				}

				CountedChannelRegistrar.UnregisterClient(TargetTypeInfo.URI);
			}
		}

		/////////////////////////////////////////////////////////////////////////////
		///
		internal RoutingCatalogTarget TargetTypeInfo
		{ 
			get{return _targetTypeInfo;}
		}


		/////////////////////////////////////////////////////////////////////////////
		///
		protected TargetFactories TargetFactories
		{ get{return _targetFactories;} }

		/////////////////////////////////////////////////////////////////////////////
		///
		//As subclass, proxy  does the most generic job of invoking the target only without dealing with caching, invoke other channels
		private string TargetInvoker(object realTarget, string xmlMsgTypeDescriptor, object argForTarget)
		{
			Sage.Diagnostics.VerboseTrace.WriteLine(this,"TargetInvoker mtd={0}[...]", 
				xmlMsgTypeDescriptor.Substring(0, Math.Min(xmlMsgTypeDescriptor.Length, 100)));

			string responseXml = string.Empty;

			if(System.Runtime.Remoting.RemotingServices.IsTransparentProxy(realTarget))
			{
				//This is an object as managed .Net/C# targets, CBO
				/////////////////////////////////////////////////////////////////////////////
				// This is only to enable us to work with the actual CBO in memory 
				// if network glitches occurred. Otherwise COM, 
				// which has no IIOP, will throw an InvalidCastException, 
				// while Java embedded in .Net might throw an IIOP related exception.
				if("true" == TargetTypeInfo.HasReturnParams)
				{
					try
					{
						IMessageTargetWithReturn targ = (IMessageTargetWithReturn)realTarget;
						responseXml = targ.ReceiveMessage(xmlMsgTypeDescriptor, argForTarget);
					}
					catch(RemotingException)
					{
						// This is to cover the second case of staleness.
						IMessageTarget targ = (IMessageTarget)realTarget;
						targ.ReceiveMessage(xmlMsgTypeDescriptor, argForTarget);
					}
					catch(InvalidCastException)
					{
						// This is to address VJ# target support... so that we do NOT attempt
						// to cast to a managed type only, but perform late binding instead
						IMessageTarget targ = (IMessageTarget)realTarget ;
						targ.ReceiveMessage(xmlMsgTypeDescriptor, argForTarget);
					}
				}
				else // HasReturnParams = "false"
				{
					try
					{
						IMessageTarget targ = (IMessageTarget)realTarget;
						targ.ReceiveMessage(xmlMsgTypeDescriptor, argForTarget);
					}
					catch(RemotingException)
					{
						IMessageTargetWithReturn targ = (IMessageTargetWithReturn)realTarget ;
						responseXml = targ.ReceiveMessage(xmlMsgTypeDescriptor, argForTarget);
					}
					catch(InvalidCastException)
					{
						IMessageTargetWithReturn targ = (IMessageTargetWithReturn)realTarget ;
						responseXml = targ.ReceiveMessage(xmlMsgTypeDescriptor, argForTarget);
					}
				}

			}
			else
			{    // This one for both COM and .Net in-proc (local/cached) execution
				//As a local callee, the router does not need to detect 
				//whether it's a RemotingException
				//and decides whether should loop trying to target other site or dectect more error state here 
				
				if("true" == TargetTypeInfo.HasReturnParams)
				{
					//COM does not support introspection over managed interfaces
					//therefore proxy cannot determine if dealing with a managed target
					//that supports return params. COM can call back to C#, however, because 
					//COM added 3 methods/functions towards an IDispatch. The approach is to
					//test for a class instance which implements IMessageTargetWithReturn.
					//If such a target is not detected in step 1, then step 2 can test for.
					if(realTarget is IMessageTargetWithReturn)
					{
						IMessageTargetWithReturn targetWithReturns = (IMessageTargetWithReturn)realTarget;
						responseXml = targetWithReturns.ReceiveMessage(xmlMsgTypeDescriptor, argForTarget);
					}
					else
					{
						IMessageTarget targetBasic = (IMessageTarget)realTarget;
						targetBasic.ReceiveMessage(xmlMsgTypeDescriptor, argForTarget);
					}
				}
				else // HasReturnParams = false
				{
					//COM does not support introspection over managed interfaces
					//therefore proxy cannot determine if dealing with a managed target
					//that supports return params. COM can call back to C#, however, because 
					//COM added 3 methods/functions towards an IDispatch. The approach is to
					//test for a class instance which implements IMessageTargetWithReturn.
					//If such a target is not detected in step 1, then step 2 can test for.
					if(realTarget is IMessageTarget)
					{
						IMessageTarget targetBasic = (IMessageTarget)realTarget;
						targetBasic.ReceiveMessage(xmlMsgTypeDescriptor, argForTarget);
					}
					else
					{
						IMessageTargetWithReturn targetWithReturns = (IMessageTargetWithReturn)realTarget;
						responseXml = targetWithReturns.ReceiveMessage(xmlMsgTypeDescriptor, argForTarget);
					}
				}
			}

			return responseXml;
		}
	}

	/////////////////////////////////////////////////////////////////////////////
	///
	internal class CachedTargetProxy:TargetProxy
	{
		/////////////////////////////////////////////////////////////////////////////
		///
		internal CachedTargetProxy(TargetFactories targetFactories, RoutingCatalogTarget catalogTarget):
			base(targetFactories, catalogTarget)
		{}

		/////////////////////////////////////////////////////////////////////////////
		///
		internal CachedTargetProxy(object target)
		{
			_cachedTarget = target;
			// a live target runs in this process: managed and (by default) local, so no channel to unregister
			TargetTypeInfo.ExecutionEnvironment = "managed";
		}

		/////////////////////////////////////////////////////////////////////////////
		///
		internal override void Dispose()
		{
			if(_cachedTarget!= null)
			{
				base.UnregisterTargetChannel();
				// null assignment to _cachedTarget is not allowed
				IDisposable disp = _cachedTarget as IDisposable;
				if(disp != null)
				{
					disp.Dispose();
				}
			}
		}

		/////////////////////////////////////////////////////////////////////////////
		///
		protected override object CreateTargetInstance(string xmlMsgTypeDescriptor, object argForTarget)
		{
			//Either a remote CBO or a real managed network target.
			if(_cachedTarget == null)
			{
				_cachedTarget = base.CreateTargetInstance(xmlMsgTypeDescriptor, argForTarget);
			}

			return _cachedTarget;
		}

		/////////////////////////////////////////////////////////////////////////////
		///
		protected override void UnregisterTargetChannel() 
		{ /////////////////////////////////////////////////////////////////////////////
		}

		/////////////////////////////////////////////////////////////////////////////
		///
		private object _cachedTarget = null;

	} // end of class CachedTargetProxy

	/////////////////////////////////////////////////////////////////////////////
	///
	[ComVisible(false)]
		internal class TargetFactories:IDisposable
	{
		/////////////////////////////////////////////////////////////////////////////
		///
		internal TargetFactories()
		{}

		/////////////////////////////////////////////////////////////////////////////
		///
		public void Dispose()
		{
			foreach(IMessageTargetFactory factory in _internal.Values)
			{
				IDisposable disp = factory as IDisposable;
				if(disp != null)
				{
					disp.Dispose();
				}
			}
		}

		/////////////////////////////////////////////////////////////////////////////
		///
		internal IMessageTargetFactory this[IRoutingCatalogTarget target]
		{
			get
			{
				string key = GenerateKey(target);
				IMessageTargetFactory retVal = (IMessageTargetFactory)_internal[key];

				if(retVal == null)
				{
					retVal = MessagingConfigLocator.CreateMessageTargetFactory(key);
					_internal.Add(key, retVal);
				}

				return retVal;
			}

			set
			{
				string key = GenerateKey(target);
				if(!_internal.ContainsKey(key))
					_internal[key] = value;
			}
		}

		//////////////////////////////////////////////////////////////////////////////
		//
		private string GenerateKey(IRoutingCatalogTarget target)
		{
			string str = string.Empty;
			if(target.FactoryId	== null || target.FactoryId == string.Empty)
			{
				if(target.ExecutionEnvironment == "managed")
				{
					str = DEF_MANAGED_TARGET_FACTORY_KEY;
				}
				else
				{
					str = DEF_UNMANAGED_TARGET_FACTORY_KEY;
				}
			}
			else
			{
				str = target.FactoryId;
			}
			return str;
		}

		//////////////////////////////////////////////////////////////////////////////
		//
		private System.Collections.Hashtable _internal = new Hashtable();

		//////////////////////////////////////////////////////////////////////////////
		//
		internal static readonly string DEF_MANAGED_TARGET_FACTORY_KEY = "DefaultManagedTargetFactory";
		internal static readonly string DEF_UNMANAGED_TARGET_FACTORY_KEY = "DefaultUnmanagedTargetFactory";
	}

	/////////////////////////////////////////////////////////////////////////////
	///
	[ComVisible(false)]
		internal class TargetProxyFactory
	{		/////////////////////////////////////////////////////////////////////////////
		///
		internal static TargetProxy CreateProxy(TargetFactories targetFactories, RoutingCatalogTarget catalogTarget)
		{
			lock(typeof(TargetProxy))
			{
				if("managed" == catalogTarget.ExecutionEnvironment  || "unmanaged" == catalogTarget.ExecutionEnvironment)
				{
					if("true" == catalogTarget.CacheTarget)
					{
						return new CachedTargetProxy(targetFactories, catalogTarget);
					}
					else
					{
						return new TargetProxy(targetFactories, catalogTarget);
					}
				}

				throw new RoutingCatalogParseException(Sage.Messaging.Strings.ExecutionEnvironmentAttributeMustBeManagedOrUnmanaged);
			}
		}

		/////////////////////////////////////////////////////////////////////////////
		///
		internal static TargetProxy CreateProxy(object realTarget)
		{
			lock(typeof(TargetProxy))
			{
				return new CachedTargetProxy(realTarget);
			}
		}
	}
}
