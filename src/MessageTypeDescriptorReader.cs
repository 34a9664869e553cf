/*
 * Parses a descriptor's XML into MessageTypeDescriptorImpl for the read-only properties, and keeps
 * the raw text for XPath queries. Select runs one expression against both an XPathDocument
 * navigator and an XmlDocument, both built lazily from the same text. It wraps the two results in
 * a MessageTypeDescriptorIterator, which advances with the navigator and reads OuterXml, InnerXml
 * and InnerText from the node list entry at the same position. Assigning Xml re-parses the text
 * and drops both cached trees.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using System.Runtime.InteropServices;
using System.IO;

namespace Sage.Messaging
{
    /// <summary>
    /// Reads an Xml document that represents a message type-descriptor.
    /// </summary>
    [GuidAttribute("D7FB5928-8B0E-4ef9-A4E2-53A4F6117A2A"),
     ProgId("Sage.LS1.Messaging.MessageTypeDescriptorReader.1.0"),
     ClassInterface(ClassInterfaceType.None)]
    public class MessageTypeDescriptorReader : IMessageTypeDescriptorReader
    {
        public MessageTypeDescriptorReader()
        {
        }

        public MessageTypeDescriptorReader(String mtd)
        {
            Initialize(mtd);
        }

        /// <summary>
        /// Clearing the cached navigator and document makes the next Select build them from the new
        /// text instead of the old one.
        /// </summary>
        private void Initialize(String mtd)
        {
            _mtd = mtd;
            _mtdNav = null;
            _mtdDoc = null;
            _impl.ParseXml(mtd);
        }

        #region Implementation Helpers

        /// <summary>
        /// Built on the first Select and reused until Xml changes.
        /// </summary>
        private XPathNavigator Navigator
        {
            get
            {
                if (_mtdNav == null)
                {
                    XPathDocument xpDoc = new XPathDocument(new StringReader(_mtd));
                    _mtdNav = xpDoc.CreateNavigator();
                }

                return _mtdNav;
            }
        }

        /// <summary>
        /// A second parse of the same text into a DOM; the iterator reads node markup and text from
        /// its SelectNodes result.
        /// </summary>
        private XmlDocument Document
        {
            get
            {
                if (_mtdDoc == null)
                {
                    _mtdDoc = new XmlDocument();
                    _mtdDoc.LoadXml(_mtd);
                }

                return _mtdDoc;
            }
        }

        #endregion  Implementation Helpers

        #region Data

        private XPathNavigator _mtdNav;
        private XmlDocument _mtdDoc;

        private MessageTypeDescriptorImpl _impl = new MessageTypeDescriptorImpl();
        /// <summary>
        /// Starts empty, so a reader made with the default constructor throws on Xml and Select
        /// until Xml is assigned.
        /// </summary>
        private String _mtd = String.Empty;

        #endregion Data

        #region IMessageTypeDescriptor Properties

        public String MessageId
        {
            get { return _impl.MessageId; }
        }

        public String LastSender
        {
            get { return _impl.LastSender; }
        }

        public String Originator
        {
            get { return _impl.Originator; }
        }

        public bool MustHaveTarget
        {
            get { return _impl.MustHaveTarget; }
        }

        public String OriginationTime
        {
            get { return _impl.OriginationTime; }
        }

        public String SentTime
        {
            get { return _impl.SentTime; }
        }

        public String ExtendedXml
        {
            get { return _impl.ExtendedXml; }
        }

        public String this[String attrName]
        {
            get { return _impl[attrName]; }
        }

        #endregion IMessageTypeDescriptor Properties

        #region IMessageTypeDescriptorReader Properties

        public String Xml
        {
            get
            {
                VerifyXmlSet();
                return _mtd;
            }
            set { Initialize(value); }
        }

        /// <summary>
        /// Both results come from the same text in document order, which keeps their positions
        /// aligned: for "//Item" against a descriptor with two Item elements, the first MoveNext
        /// lands on the first Item in both.
        /// </summary>
        public IMessageTypeDescriptorIterator Select(String xpathExpr)
        {
            VerifyXmlSet();
            return new MessageTypeDescriptorIterator(Navigator.Select(xpathExpr),
                                                     Document.SelectNodes(xpathExpr));
        }

        private void VerifyXmlSet()
        {
            if (_mtd.Length == 0)
            {
                throw new MessageTypeDescriptorParseException(Strings.ErrorXmlNotSetOnMessageTypeDescriptorReader);
            }
        }

        #endregion IMessageTypeDescriptorReader Properties
    }

    /// <summary>
    /// Walks one XPath selection, taking Value and attributes from the navigator iterator and
    /// markup from the node list entry at the same position.
    /// </summary>
    [GuidAttribute("947C8090-E7D8-4fe5-8734-C3B285102F52"), 
     ProgId("Sage.LS1.Messaging.MessageTypeDescriptorIterator.1.0"), 
     ClassInterface(ClassInterfaceType.None)]
    public class MessageTypeDescriptorIterator
        : IMessageTypeDescriptorIterator
    {
        private MessageTypeDescriptorIterator()
        {
        }

        internal MessageTypeDescriptorIterator(XPathNodeIterator iter, XmlNodeList nodeList)
        {
            _nodeList = nodeList;
            _mtdIter = iter;
        }

        #region IMessageTypeDescriptorIterator properties, methods, and events

        /// <summary>
        /// The index starts at -1 and moves in step with the navigator, so it is 0 after the first
        /// successful MoveNext; it keeps climbing even when MoveNext returns false.
        /// </summary>
        public bool MoveNext()
        {
            _nodeIndex++;
            return _mtdIter.MoveNext();
        }

        public String Value
        {
            get { return _mtdIter.Current.Value; }
        }

        /// <summary>
        /// The attribute is looked up with an empty namespace URI, so only attributes with no
        /// namespace are found.
        /// </summary>
        public String GetAttribute(String attrName)
        {
            return _mtdIter.Current.GetAttribute(attrName, string.Empty);
        }

        /// <summary>
        /// Throws MessageTypeDescriptorParseException before the first MoveNext (index -1) and
        /// after the iteration runs off the end (index equal to Count).
        /// </summary>
        public String OuterXml
        {
            get { return _nodeList[VerifyIndex(_nodeIndex)].OuterXml; }
        }

        public String InnerXml
        {
            get { return _nodeList[VerifyIndex(_nodeIndex)].InnerXml; }
        }

        public String InnerText
        {
            get { return _nodeList[VerifyIndex(_nodeIndex)].InnerText; }
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Valid indexes run from 0 to Count - 1; with two nodes, 0 and 1 pass and 2 throws.
        /// </summary>
        private int VerifyIndex(int index)
        {
            if ((index < 0) || (index >= _nodeList.Count))
            {
                throw new MessageTypeDescriptorParseException(Strings.ErrorIteratorOutOfXmlNodeListArrayBounds);
            }
            return index;
        }

        #endregion

        #region Data

        private XmlNodeList _nodeList;
        private XPathNodeIterator _mtdIter;
        /// <summary>
        /// Starts at -1 so that the first MoveNext brings it to 0.
        /// </summary>
        private int _nodeIndex = -1;

        #endregion
    }
}
