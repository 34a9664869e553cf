/*
 * A COM-creatable, writable message type descriptor that forwards every property, the attribute
 * indexer and ExtendedXml to a single MessageTypeDescriptorImpl instance. Reads and writes
 * therefore share one state, and this class adds no logic of its own.
 */
using System;
using System.Runtime.InteropServices;

namespace Sage.Messaging
{
    [GuidAttribute("8B5B9FEB-4B22-4483-A693-E5A57796E7CC"), 
     ProgId("Sage.LS1.Messaging.MessageTypeDescriptor.1.0"), 
     ClassInterface(ClassInterfaceType.None)]
    public class MessageTypeDescriptor : IMessageTypeDescriptor,
                                         IXmlExtender
    {
        public MessageTypeDescriptor()
        {
        }

        /// <summary>
        /// Sets only MessageId; every other value keeps what a new MessageTypeDescriptorImpl holds.
        /// </summary>
        public MessageTypeDescriptor(String messageId)
        {
            _impl.MessageId = messageId;
        }

        public String MessageId
        {
            get { return _impl.MessageId; }
            set { _impl.MessageId = value; }
        }

        public String LastSender
        {
            get { return _impl.LastSender; }
            set { _impl.LastSender = value; }
        }

        public String Originator
        {
            get { return _impl.Originator; }
            set { _impl.Originator = value; }
        }

        public bool MustHaveTarget
        {
            get { return _impl.MustHaveTarget; }
            set { _impl.MustHaveTarget = value; }
        }

        public String OriginationTime
        {
            get { return _impl.OriginationTime; }
            set { _impl.OriginationTime = value; }
        }

        public String SentTime
        {
            get { return _impl.SentTime; }
            set { _impl.SentTime = value; }
        }

        public String Xml
        {
            get { return _impl.Xml; }
            set { _impl.Xml = value; }
        }

        /// <summary>
        /// Reads and writes arbitrary named attributes through the same impl as the fixed
        /// properties.
        /// </summary>
        public String this[String attrName]
        {
            get { return _impl[attrName]; }
            set { _impl[attrName] = value; }
        }

        #region IXmlExtender Members

        public String ExtendedXml
        {
            get { return _impl.ExtendedXml; }
            set { _impl.ExtendedXml = value; }
        }

        /// <summary>
        /// This is really redundant, but for now we have to support it (in the protocol)
        /// because we can't tell the COMVisible State between versions (i.e. 1.0.1 and 1.1.5
        /// of Sage.LS1.Messaging, or more precisely: Sage.LS1.Messaging and Sage.LS1.EditorUI
        /// </summary>
        String IXmlExtender.InnerXml
        {
            get { return ExtendedXml; }
            set { ExtendedXml = value; }
        }

        #endregion IXmlExtender Members

        #region Data

        /// <summary>
        /// Created together with the object, so both constructors and every accessor use one
        /// instance.
        /// </summary>
        private MessageTypeDescriptorImpl _impl = new MessageTypeDescriptorImpl();

        #endregion Data
    }
}
