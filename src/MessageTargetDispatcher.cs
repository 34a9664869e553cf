/*
 * Lets an object register its own methods, by name, as live handlers for message ids on a message
 * board. Each registration wraps the method in a MessageTargetDelegator or a
 * MessageWithReturnTargetDelegator, adds that delegator to the board's TargetCache as a running
 * target, and records the delegator, the object and the method name in one of two lists.
 * Unregistering finds records by message id, object reference and method name, removes the
 * delegator from the TargetCache, and detaches a freshly built equal delegate. MessageChannel must
 * be set, normally by the constructor, before any registration, and Dispose unregisters
 * everything.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;

namespace Sage.Messaging
{
    [ComVisible(false)]
    public class MessageTargetDispatcher : MarshalByRefObject,
                                           IMessageTargetDispatcher, IDisposable
    {
        #region Construction

        public MessageTargetDispatcher(IMessageBoard channel)
        {
            MessageChannel = channel;
        }

        private MessageTargetDispatcher()
        {
        }

        /// <summary>
        /// Dispose(false) does no work, so unregistration happens only through Dispose,
        /// UnRegisterAll or the UnRegister methods.
        /// </summary>
        ~MessageTargetDispatcher()
        {
            Dispose(false);
        }

        #endregion Construction

        #region  IMessageTargetDispatcher Members

        /// <summary>
        /// Set-only; every register and unregister call goes through this board's TargetCache.
        /// </summary>
        public IMessageBoard MessageChannel
        {
            set { _channel = value; }
        }

        /// <summary>
        /// methodName must name a method on delegateImplementor that matches
        /// MessageWithReturnHandler; otherwise Delegate.CreateDelegate throws ArgumentException,
        /// which here happens before the board is touched.
        /// </summary>
        public void RegisterMessageTargetWithReturnDelegate(String msgId, Object delegateImplementor, String methodName)
        {
            MessageWithReturnHandler msgReturnDel =
                (MessageWithReturnHandler)Delegate.CreateDelegate(
                    typeof (MessageWithReturnHandler), delegateImplementor, methodName);

            MessageWithReturnTargetDelegator msgTargetReturnDel = new MessageWithReturnTargetDelegator(msgId);

            // 1) tell the message board that a new target is going to be present so it can 
            //    incorporate such as part of message routing.
            _channel.TargetCache.AddRunningTarget(msgId, msgTargetReturnDel);

            // 2) wire up the delegate based target to the requested delegate on the delegating object 
            msgTargetReturnDel.MessageRecieved += msgReturnDel;

            // 3) save things up for cleaning-up when done
            _returnTargetDispatchers.Add(new _DispatchInfo(msgTargetReturnDel, delegateImplementor, methodName));
        }

        /// <summary>
        /// A record matches only when the message id, the implementor (compared by reference) and
        /// the method name all agree. Every matching record is undone, and the others are copied
        /// into a new list that replaces the old one.
        /// </summary>
        public void UnRegisterMessageTargetWithReturnDelegate(String msgId, Object delegateImplementor,
                                                              String methodName)
        {
            ArrayList newReturnTargetDispatchers = new ArrayList();

            foreach (_DispatchInfo di in _returnTargetDispatchers)
            {
                MessageWithReturnTargetDelegator msgTargetReturnDel = (MessageWithReturnTargetDelegator)di.Target;

                // find the one to unregister and do it
                if ((msgTargetReturnDel.TargetMessageID == msgId) &&
                    (di.Implementor == delegateImplementor) &&
                    (di.MethodName == methodName))
                {
                    // 1) tell the message board that a new target is going to be *removed*.
                    _channel.TargetCache.RemoveRunningTarget(msgId, msgTargetReturnDel);

                    // 2) wire up the delegator to the requested delegate on the delegating object 
                    MessageWithReturnHandler msgReturnDel =
                        (MessageWithReturnHandler)Delegate.CreateDelegate(
                            typeof (MessageWithReturnHandler),
                            delegateImplementor, methodName);
                    // Delegate.CreateDelegate builds a new delegate, but delegates with the same
                    // target object and method compare equal, so -= detaches the one attached at
                    // registration.
                    msgTargetReturnDel.MessageRecieved -= msgReturnDel;
                    // no need to unwind 3, since we are re-creating the list
                }
                else
                {
                    // no match, so save 
                    newReturnTargetDispatchers.Add(di);
                }
            }

            // reset -> the messages that only match part-way and don't totally unregister 
            // are still considered registered
            _returnTargetDispatchers.Clear();
            _returnTargetDispatchers = newReturnTargetDispatchers;
        }

        /// <summary>
        /// methodName must name a method on delegateImplementor that matches MessageHandler.
        /// </summary>
        public void RegisterMessageTargetDelegate(String msgId, Object delegateImplementor, String methodName)
        {
            MessageHandler msgDel =
                (MessageHandler)Delegate.CreateDelegate(
                    typeof (MessageHandler), delegateImplementor, methodName);

            MessageTargetDelegator msgTargetDel = new MessageTargetDelegator(msgId);

            // 1) tell the message board that a new target is going to be present so it can 
            //    incorporate such as part of message routing.
            _channel.TargetCache.AddRunningTarget(msgId, msgTargetDel);

            // 2) wire up the delegate based target to the requested delegate on the delegating object 
            msgTargetDel.MessageRecieved += msgDel;

            // 3) save things up for cleaning-up when done
            _targetDispatchers.Add(new _DispatchInfo(msgTargetDel, delegateImplementor, methodName));
        }

        /// <summary>
        /// Uses the same three-way match and list rebuild as
        /// UnRegisterMessageTargetWithReturnDelegate, for MessageHandler registrations.
        /// </summary>
        public void UnRegisterMessageTargetDelegate(String msgId, Object delegateImplementor, String methodName)
        {
            ArrayList newMessageTargetDispatchers = new ArrayList();

            foreach (_DispatchInfo di in _targetDispatchers)
            {
                MessageTargetDelegator msgTargetDel = (MessageTargetDelegator)di.Target;
                // find the one to unregister and do it
                if ((msgTargetDel.TargetMessageID == msgId) &&
                    (di.Implementor == delegateImplementor) &&
                    (di.MethodName == methodName))
                {
                    // 1) tell the message board that a new target is going to be *removed*.
                    _channel.TargetCache.RemoveRunningTarget(msgId, msgTargetDel);

                    // 2) wire up the delegator to the requested delegate on the delegating object 
                    MessageHandler msgDel =
                        (MessageHandler)Delegate.CreateDelegate(
                            typeof (MessageHandler),
                            delegateImplementor, methodName);
                    msgTargetDel.MessageRecieved -= msgDel;
                    // no need to unwind 3, since we are re-creating the list
                }
                else
                {
                    // no match, so save 
                    newMessageTargetDispatchers.Add(di);
                }
            }

            // reset -> the messages that only match part-way and don't totally unregister 
            // are still considered registered
            _targetDispatchers.Clear();
            _targetDispatchers = newMessageTargetDispatchers;
        }

        /// <summary>
        /// Each record is removed from the TargetCache under the message id stored in its own
        /// delegator, so no id argument is needed; both lists are empty afterwards.
        /// </summary>
        public void UnRegisterAll()
        {
            // remove the return targets first
            foreach (_DispatchInfo di in _returnTargetDispatchers)
            {
                MessageWithReturnTargetDelegator msgTargetReturnDel = (MessageWithReturnTargetDelegator)di.Target;

                // 1) tell the message board that a new target is going to be *removed*.
                _channel.TargetCache.RemoveRunningTarget(msgTargetReturnDel.TargetMessageID, msgTargetReturnDel);

                // 2) wire up the delegator to the requested delegate on the delegating object 
                MessageWithReturnHandler msgReturnDel =
                    (MessageWithReturnHandler)Delegate.CreateDelegate(
                        typeof (MessageWithReturnHandler),
                        di.Implementor, di.MethodName);
                msgTargetReturnDel.MessageRecieved -= msgReturnDel;
            }
            _returnTargetDispatchers.Clear();

            // now for the regular message handlers
            foreach (_DispatchInfo di in _targetDispatchers)
            {
                MessageTargetDelegator msgTargetDel = (MessageTargetDelegator)di.Target;

                // 1) tell the message board that a new target is going to be *removed*.
                _channel.TargetCache.RemoveRunningTarget(msgTargetDel.TargetMessageID, msgTargetDel);

                // 2) wire up the delegator to the requested delegate on the delegating object 
                MessageHandler msgDel =
                    (MessageHandler)Delegate.CreateDelegate(
                        typeof (MessageHandler),
                        di.Implementor, di.MethodName);
                msgTargetDel.MessageRecieved -= msgDel;
            }
            _targetDispatchers.Clear();
        }

        /// <summary>
        /// Returning null gives the dispatcher an infinite Remoting lease.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        #endregion IMessageTargetDispatcher Members

        #region IMessageTargetDispatcher properties, methods, and events

        /// <summary>
        /// Returns the runtime type's simple name, such as "MessageTargetDispatcher", or a
        /// subclass's own name; being virtual, it can be overridden to give instances distinct
        /// URIs.
        /// </summary>
        public virtual string ObjectUri
        {
            get
            {
                Type t = GetType();
                return t.Name;
            }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The managed work runs only when disposing is true, following the usual pattern, because
        /// the board and the delegators are managed objects the finalizer must not rely on.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                UnRegisterAll();
            }
        }

        #endregion IDisposable Members

        #region Data

        IMessageBoard _channel;

        /// <summary>
        /// Records of MessageWithReturnHandler registrations.
        /// </summary>
        private ArrayList _returnTargetDispatchers = new ArrayList();
        /// <summary>
        /// Records of MessageHandler registrations.
        /// </summary>
        private ArrayList _targetDispatchers = new ArrayList();

        /// <summary>
        /// Holds what is needed to undo one registration: the delegator to remove from the
        /// TargetCache, plus the implementor and method name needed to rebuild an equal delegate
        /// for detaching.
        /// </summary>
        private class _DispatchInfo
        {
            private _DispatchInfo()
            {
            }

            internal _DispatchInfo(MessageReceiver del, Object impl, String method)
            {
                Target = del;
                Implementor = impl;
                MethodName = method;
            }

            internal MessageReceiver Target;
            internal Object Implementor;
            internal String MethodName;
        }

        #endregion Data
    }
}
