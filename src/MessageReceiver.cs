/*
 * Base for the delegating message targets: stores the message id a receiver was created for,
 * readable through TargetMessageID, and returns null from InitializeLifetimeService so a remoted
 * instance gets an unlimited lease.
 */
using System;
using System.Runtime.InteropServices;

namespace Sage.Messaging
{
    [ComVisible(false)]
    public class MessageReceiver : MarshalByRefObject
    {
        public String TargetMessageID
        {
            get { return _id; }
        }

        protected MessageReceiver()
        {
        }

        protected MessageReceiver(String messageID)
        {
            _id = messageID;
        }

        public override Object InitializeLifetimeService()
        {
            return null;
        }

        #region Data

        private String _id;

        #endregion Data
    }
}
