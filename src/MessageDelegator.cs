/*
 * Adapts a single delegate to IMessageTarget or IMessageTargetWithReturn, so an ordinary method
 * can be cached as a live target for one message id. Each delegator accepts at most one handler.
 * The plain variant ignores messages when no handler is attached, while the returning variant
 * throws because it has no result to give.
 */
using System;
using System.Runtime.InteropServices;
using Sage.Diagnostics;

namespace Sage.Messaging
{
    [ComVisible(false)]
    public class MessageTargetDelegator : MessageReceiver,
                                          IMessageTarget
    {
        public MessageTargetDelegator(String messageID)
            : base(messageID)
        {
        }

        #region  IMessageTarget Members

        /// <summary>
        /// Adding a second handler throws InvalidOperationException, so each delegator forwards to
        /// exactly one method; once that handler is removed, a new one may be added.
        /// </summary>
        public event MessageHandler MessageRecieved
        {
            add
            {
                if (_messageDelegate != null)
                {
                    throw new InvalidOperationException(Strings.OnlyOneDelegateCanBeAssignedToMessageTargetDelegator);
                }

                _messageDelegate += value;
            }
            remove { _messageDelegate -= value; }
        }

        /// <summary>
        /// With no handler attached, the message is dropped silently.
        /// </summary>
        void IMessageTarget.ReceiveMessage(String xmlTypeDescriptor, Object arg)
        {
            if (_messageDelegate != null)
            {
                _messageDelegate(xmlTypeDescriptor, arg);
            }
        }

        #endregion IMessageTarget Members

        #region Data

        private MessageHandler _messageDelegate;

        #endregion Data
    }

    [ComVisible(false)]
    public class MessageWithReturnTargetDelegator : MessageReceiver,
                                                    IMessageTargetWithReturn
    {
        public MessageWithReturnTargetDelegator(String messageID)
            : base(messageID)
        {
        }

        #region  IMessageTargetWithReturnDelegate Members

        /// <summary>
        /// Follows the same one-handler rule as MessageTargetDelegator.
        /// </summary>
        public event MessageWithReturnHandler MessageRecieved
        {
            add
            {
                if (_messageDelegate != null)
                {
                    throw new InvalidOperationException(Strings.OnlyOneDelegateCanBeAssignedToMessageTargetDelegator);
                }

                _messageDelegate += value;
            }
            remove { _messageDelegate -= value; }
        }

        /// <summary>
        /// Returns the handler's string; with no handler attached it throws, since the caller
        /// expects a result.
        /// </summary>
        String IMessageTargetWithReturn.ReceiveMessage(String xmlTypeDescriptor, Object arg)
        {
            if (_messageDelegate != null)
            {
                return _messageDelegate(xmlTypeDescriptor, arg);
            }
            else
            {
                throw new InvalidOperationException(Strings.NoDelegateAssignedToMessageTargetDelegator);
            }
        }

        #endregion IMessageTargetWithReturnDelegate Members

        #region Data

        private MessageWithReturnHandler _messageDelegate;

        #endregion Data
    }
}
