/*
 * Holds message-target dispatchers in a Hashtable under unique names. Remove and RemoveAll call
 * UnRegisterAll on each dispatcher before dropping it, so its handlers leave the board's target
 * cache. The indexer and Remove require the name to exist, and Add requires it to be absent; on
 * failure each writes an error to the event log and throws.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using Sage.Diagnostics;

namespace Sage.Messaging
{
    [ComVisible(false)]
    public class MessageTargetDispatcherCollection : IMessageTargetDispatchers
    {
        /// <summary>
        /// The finalizer also unregisters every dispatcher still held.
        /// </summary>
        ~MessageTargetDispatcherCollection()
        {
            RemoveAll();
        }

        #region  IMessageTargetDispatchers Members

        public void RemoveAll()
        {
            foreach (IMessageTargetDispatcher disp in _coll.Values)
            {
                disp.UnRegisterAll();
            }
            _coll.Clear();
        }

        /// <summary>
        /// Enumerates the underlying Hashtable, so the items are DictionaryEntry pairs of name and
        /// dispatcher, in no set order.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return _coll.GetEnumerator();
        }

        public void Remove(String name)
        {
            VerifyNameInCollection(name);

            IMessageTargetDispatcher d = (IMessageTargetDispatcher)_coll[name];
            d.UnRegisterAll();
            _coll.Remove(name);
        }

        public bool Contains(String name)
        {
            return _coll.Contains(name);
        }

        /// <summary>
        /// A duplicate name throws InvalidOperationException rather than replacing the existing
        /// dispatcher.
        /// </summary>
        public void Add(String name, IMessageTargetDispatcher msgTargetDispatcher)
        {
            VerifyNameNotInCollection(name);

            _coll.Add(name, msgTargetDispatcher);
        }

        /// <summary>
        /// An unknown name throws IndexOutOfRangeException instead of returning null.
        /// </summary>
        public IMessageTargetDispatcher this[String name]
        {
            get
            {
                VerifyNameInCollection(name);

                return (IMessageTargetDispatcher)_coll[name];
            }
        }

        public int Count
        {
            get { return _coll.Count; }
        }

        #endregion IMessageTargetDispatchers Members

        #region Implementation

        /// <summary>
        /// Logs the message under the TSMessaging source before throwing, so the failure is
        /// recorded even when the caller catches the exception.
        /// </summary>
        private void VerifyNameInCollection(String name)
        {
            if (!Contains(name))
            {
                String msg = String.Format(Strings.CannotFindInMessageTargetDispatchersFormat, name);
                EventLogger.WriteMessage("TSMessaging", msg, MessageType.Error);
                throw new IndexOutOfRangeException(msg);
            }
        }

        private void VerifyNameNotInCollection(String name)
        {
            if (Contains(name))
            {
                String msg = String.Format(Strings.AlreadyExistsInMessageTargetDispatchersFormat, name);
                EventLogger.WriteMessage("TSMessaging", msg, MessageType.Error);
                throw new InvalidOperationException(msg);
            }
        }

        #endregion Implementation

        #region Data

        Hashtable _coll = new Hashtable();

        #endregion Data
    }
}
