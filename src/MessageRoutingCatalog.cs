/*
 * Keeps a catalog of message ids and the targets that receive them, and turns it into lists of
 * TargetProxy objects for a given message descriptor. The catalog is held either as raw XML text
 * or as a RoutingCatalogMessages object model, and only one form is authoritative at a time:
 * setting Xml drops the model, while reading RoutingCatalogMessages drops the text and the parsed
 * XmlDocument, so the next Xml read re-serializes from the model. GetTargetProxies gathers proxies
 * in a fixed order: first the live targets registered for the message, then the universal targets,
 * then catalog entries selected by XPath and filtered by each entry's own XPath against the
 * descriptor. Three caches hold proxies for reuse, and Dispose releases the target factories and
 * every cached proxy.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.IO;
using System.Text.RegularExpressions;
using Sage.LinkedSourceCodeFiles;
using Sage.Configuration;
using Sage.Diagnostics;
using System.Security;

namespace Sage.Messaging
{
    /// <summary>
    /// Exposed to COM with no class interface, so COM clients reach it only through the implemented
    /// interfaces; as a MarshalByRefObject it can also be reached by reference over .NET Remoting.
    /// </summary>
    [ProgId("Sage.LS1.Messaging.MessageRoutingCatalog.1.0"),
     Guid("2C5D67D5-16BE-4375-A8A3-5FB22252748F"),
     ClassInterface(ClassInterfaceType.None)]
    public class MessageRoutingCatalog : MarshalByRefObject,
                                         IRoutingCatalog,
                                         IRoutingCatalogPersist,
                                         ITargetCache,
                                         IRemoteServerInfo
                                         , IRoutingCatalogImpl, IDisposable
    {
        #region Construction

        /// <summary>
        /// Only sets the default path; the file is read lazily the first time Xml is needed while
        /// neither text nor model is held.
        /// </summary>
        public MessageRoutingCatalog()
        {
            SetDefaultCatalogName();
        }

        /// <summary>
        /// Reads the given file at once through LoadFrom, which first creates an empty catalog file
        /// if none exists.
        /// </summary>
        public MessageRoutingCatalog(String catalogFileName)
        {
            FileName = catalogFileName;
            ((IRoutingCatalogPersist)this).Load();
        }

        /// <summary>
        /// The supplied collection becomes the authoritative form, so Xml serializes it, and the
        /// default file is not read until a Load or an Xml assignment replaces it.
        /// </summary>
        public MessageRoutingCatalog(IRoutingCatalogMessages routingCatMsgs)
        {
            SetDefaultCatalogName();
            _catalogMessages = routingCatMsgs;
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // call Dispose on everything we've cached that implements IDisposable
            _cachedMessageTargetFactories.Dispose();
            DisposeCachedTargets();
        }

        #endregion

        /// <summary>
        /// Returning null gives a remoted instance an infinite lease, so the Remoting lease manager
        /// never disconnects it while the process runs.
        /// </summary>
        public override Object InitializeLifetimeService()
        {
            return null;
        }

        #region IRoutingCatalogPersist Members

        void IRoutingCatalogPersist.Create()
        {
            ((IRoutingCatalogPersist)this).CreateFile(this.FileName);
        }

        /// <summary>
        /// File.CreateText truncates an existing file, so calling this on a real catalog path
        /// replaces its contents with an empty MessageTargets root.
        /// </summary>
        void IRoutingCatalogPersist.CreateFile(String fileName)
        {
            StreamWriter sw = File.CreateText(fileName);
            sw.Write(@"<?xml version='1.0'  encoding='utf-8' ?><MessageTargets />");
            sw.Flush();
            sw.Close();
        }

        void IRoutingCatalogPersist.Load()
        {
            ((IRoutingCatalogPersist)this).LoadFrom(this.FileName);
        }

        /// <summary>
        /// The text is assigned through the Xml setter, which discards any object model and parsed
        /// document. FileName is not changed, so a later Save writes to FileName rather than to the
        /// file loaded here.
        /// </summary>
        void IRoutingCatalogPersist.LoadFrom(String fileName)
        {
            if (!File.Exists(fileName))
            {
                ((IRoutingCatalogPersist)this).CreateFile(fileName);
            }

            StreamReader sr = File.OpenText(fileName);
            Xml = sr.ReadToEnd();
            sr.Close();
        }

        /// <summary>
        /// WriteRaw writes the Xml string unchanged, including the declaration that the Xml getter
        /// prepends when it serializes from the object model; Xml, which may itself load the
        /// catalog file, is read before the writer opens and truncates the file.
        /// </summary>
        void IRoutingCatalogPersist.Save()
        {
            String xml = Xml;
            XmlTextWriter xtw = new XmlTextWriter(FileName, Encoding.UTF8);
            xtw.WriteRaw(xml);
            xtw.Close();
        }

        /// <summary>
        /// Same as Save, but to an explicit path; FileName stays as it was.
        /// </summary>
        void IRoutingCatalogPersist.SaveTo(String fileName)
        {
            String xml = Xml;
            XmlTextWriter xtw = new XmlTextWriter(fileName, Encoding.UTF8);
            xtw.WriteRaw(xml);
            xtw.Close();
        }

        String IRoutingCatalogPersist.FileName
        {
            get { return FileName; }
            set { FileName = value; }
        }

        #endregion

        #region IRoutingCatalog Members

        IRoutingCatalogMessages IRoutingCatalog.RoutingCatalogMessages
        {
            get { return RoutingCatalogMessages; }
            set { RoutingCatalogMessages = value; }
        }

        /// <summary>
        /// Merges first by message id and then by target id. A message missing here is added whole;
        /// for a message present in both catalogs, only targets whose TargetId is not yet here are
        /// added, so existing targets are never replaced. Example: this catalog has message M with
        /// T1, and the other has M with T1 and T2 plus message N; the result is M with our T1 and
        /// the added T2, plus N.
        /// </summary>
        void IRoutingCatalog.MergeCatalog(IRoutingCatalog routingCatalog)
        {
            foreach (IRoutingCatalogMessage rcm in routingCatalog.RoutingCatalogMessages)
            {
                IRoutingCatalogMessage rcmThis = RoutingCatalogMessages.Find(rcm.MessageId);
                if (rcmThis != null)
                {
                    IRoutingCatalogTargets rctsThis = rcmThis.RoutingCatalogTargets;
                    IRoutingCatalogTargets rcts = rcm.RoutingCatalogTargets;

                    foreach (IRoutingCatalogTarget rct in rcts)
                    {
                        IRoutingCatalogTarget rctFind = rctsThis.Find(rct.TargetId);

                        if (rctFind == null)
                        {
                            rctsThis.Add(rct);
                        }
                    }
                }
                else
                {
                    RoutingCatalogMessages.Add(rcm);
                }
            }
        }

        String IRoutingCatalog.Xml
        {
            get { return this.Xml; }
        }

        #endregion

        #region IRemoteServerInfo Members

        /// <summary>
        /// Setting the name rewrites the URI of every target whose Location is "remote" and whose
        /// ExecutionEnvironment is "managed"; the change lives only in the object model until Save
        /// is called.
        /// </summary>
        String IRemoteServerInfo.ServerName
        {
            get { return _serverName; }
            set
            {
                _serverName = value;

                IRoutingCatalogMessages rcms = this.RoutingCatalogMessages;

                foreach (IRoutingCatalogMessage rcm in rcms)
                {
                    foreach (IRoutingCatalogTarget rct in rcm.RoutingCatalogTargets)
                    {
                        if (rct.Location == "remote" &&
                            rct.ExecutionEnvironment == "managed")
                        {
                            rct.URI = ReplaceServerNameInUri(rct.URI, _serverName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Swaps only the host part of a tcp or pipe URI. The input comes back unchanged for an
        /// empty server name, an empty URI, "none", any other scheme, or a pipe URI that does not
        /// split into exactly three parts.
        /// </summary>
        private String ReplaceServerNameInUri(String uri, String serverName)
        {
            String newUri = uri;

            if ((serverName != String.Empty) &&
                (uri != String.Empty) && (uri != "none"))
            {
                // possible URI values are "tcp://" or "pipe://" or "none"
                if (uri.StartsWith("tcp:"))
                {
                    newUri = Regex.Replace(uri, @"tcp://.*:", "tcp://" + serverName + ":");
                }
                else if (uri.StartsWith("pipe:"))
                {
                    // pipe uri is pipe://{server-name}/{id-class-type}/{object-id}
                    // so find the first occurrence of '/', then 
                    // extract the 3 substrings
                    String pipeName = uri.Substring(7);
                    String[] pieces = pipeName.Split(new char[] { '/' });
                    if (pieces.Length == 3)
                    {
                        pieces[0] = serverName;

                        // re-compose
                        newUri = "pipe:/";
                        foreach (String s in pieces)
                        {
                            newUri += "/";
                            newUri += s;
                        }
                    }
                }
            }

            return newUri;
        }

        #endregion

        #region IRoutingCatalogImpl

        ArrayList IRoutingCatalogImpl.GetTargetProxies(String xmlMtd)
        {
            IMessageTypeDescriptorReader mtd = new MessageTypeDescriptorReader(xmlMtd);
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("//MessageTarget[@MessageId='{0}']/*/TargetComponent", mtd.MessageId);

            ArrayList targetProxies = GetTargetComponentsInfo(mtd, sb.ToString());

            // no targets? shoot an exception - but only if it's required
            if (!MessageBoard.ArrayHasElements(targetProxies) && mtd.MustHaveTarget)
            {
                // Raised only when the descriptor demands a target and no live, universal or
                // catalog proxy was gathered.
                StringBuilder wrk = new StringBuilder();
                wrk.AppendFormat(Strings.NoMessageTargetsForMessageIdFormat, mtd.MessageId);
                throw new MessageTargetInvokeException(wrk.ToString());
            }

            return targetProxies;
        }

        /// <summary>
        /// Compares cached proxies by reference and removes every key that maps to the given proxy,
        /// under any message id. Keys are collected first and removed afterwards, because removing
        /// from a Hashtable while enumerating its Keys throws InvalidOperationException. The
        /// catalog and universal caches are left alone, and the proxy is not disposed here.
        /// </summary>
        void IRoutingCatalogImpl.RemoveTargetProxyFromRunningCache(TargetProxy targetProxy)
        {
            if (_cachedRunningInstanceProxies != null)
            {
                foreach (Hashtable ht in _cachedRunningInstanceProxies.Values)
                {
                    ArrayList keysToRemove = new ArrayList();
                    foreach (Object key in ht.Keys)
                    {
                        if (ht[key] == targetProxy)
                        {
                            keysToRemove.Add(key);
                        }
                    }
                    foreach (Object keyToRemove in keysToRemove)
                    {
                        ht.Remove(keyToRemove);
                    }
                }
            }
        }

        #endregion

        #region ITargetCache Members

        /// <summary>
        /// Accepts only objects that implement IMessageTarget or IMessageTargetWithReturn; anything
        /// else raises InvalidCastException before the cache is touched.
        /// </summary>
        void ITargetCache.AddRunningTarget(String messageId, Object targetObj)
        {
            if (targetObj is IMessageTarget ||
                targetObj is IMessageTargetWithReturn)
            {
                AddRunningInstanceTargetForMessage(messageId, targetObj);
            }
            else
            {
                throw new InvalidCastException(Strings.TargetParamDoesNotImplementIMessageTarget);
            }
        }

        void ITargetCache.RemoveRunningTarget(String messageId, Object target)
        {
            RemoveRunningInstanceTargetForMessage(messageId, target);
        }

        void ITargetCache.RemoveRunningTargets(String messageId)
        {
            RemoveRunningInstanceTargetsForMessage(messageId);
        }

        /// <summary>
        /// Universal targets are keyed by the target's GetHashCode, so adding the same object twice
        /// keeps the first proxy. GetTargetComponentsInfo appends these proxies to the list for
        /// every message id.
        /// </summary>
        void ITargetCache.AddUniversalTarget(Object target)
        {
            if (!_cachedUniversalTargetProxies.ContainsKey(target.GetHashCode()))
            {
                _cachedUniversalTargetProxies.Add(target.GetHashCode(),
                                                  TargetProxyFactory.CreateProxy(target));
            }
        }

        /// <summary>
        /// Looks up by the same hash code; a proxy removed here or by RemoveUniversalTargets is not
        /// disposed.
        /// </summary>
        void ITargetCache.RemoveUniversalTarget(Object target)
        {
            _cachedUniversalTargetProxies.Remove(target.GetHashCode());
        }

        void ITargetCache.RemoveUniversalTargets()
        {
            _cachedUniversalTargetProxies.Clear();
        }

        #endregion

        /// <summary>
        /// Returns the same text as Xml, which can read the catalog file when neither text nor
        /// model is held yet.
        /// </summary>
        public override String ToString()
        {
            return Xml;
        }

        #region Private - Implementation

        private void SetDefaultCatalogName()
        {
            // The default path is mrc.xml inside the folder that
            // LibraryConstants.LibraryApplicationDataFolder returns for
            // LibraryManager.SharedConfigLocation.
            _catalogFileName = Path.Combine(LibraryConstants.LibraryApplicationDataFolder(LibraryManager.SharedConfigLocation), "mrc.xml");
        }

        private String FileName
        {
            get { return _catalogFileName; }
            set { _catalogFileName = value; }
        }

        /// <summary>
        /// Parsed lazily from Xml and reused by routing queries until the Xml setter or a
        /// RoutingCatalogMessages access clears it; going through Xml may first load the catalog
        /// file.
        /// </summary>
        private XmlDocument CatalogDoc
        {
            get
            {
                if (_catalogDoc == null)
                {
                    String xml = Xml;
                    _catalogDoc = new XmlDocument();
                    _catalogDoc.LoadXml(xml);
                }
                return _catalogDoc;
            }
        }

        /// <summary>
        /// On first access, builds the object model from the held text, loading the catalog file
        /// first when no text is held. Every get and set then clears the text and the parsed
        /// document, which makes the model authoritative. As a
        /// result, edits made through the returned collection appear in the next Xml read and,
        /// because CatalogDoc is re-parsed from that Xml, in the next routing query.
        /// </summary>
        private IRoutingCatalogMessages RoutingCatalogMessages
        {
            get
            {
                if (_catalogMessages == null)
                {
                    // When no text is held, for example after the default constructor with no
                    // prior Load or Xml read, Xml loads the catalog file first; the model starts
                    // empty only when that file is empty.
                    String xml = Xml;
                    if ((xml == null) ||
                        (String.Empty == xml))
                    {
                        _catalogMessages = new RoutingCatalogMessages();
                    }
                    else
                    {
                        _catalogMessages = new RoutingCatalogMessages(xml);
                    }
                }
                _catalogXml = null;
                _catalogDoc = null;
                return _catalogMessages;
            }
            set
            {
                _catalogXml = null;
                _catalogDoc = null;
                _catalogMessages = value;
            }
        }

        /// <summary>
        /// When a model exists, returns the XML declaration followed by the model's Xml. Otherwise
        /// returns the held text, loading it from FileName first when it is null or empty. The
        /// setter makes the text authoritative again by dropping the model and the parsed document.
        /// </summary>
        private String Xml
        {
            get
            {
                if (_catalogMessages != null)
                {
                    StringBuilder sb = new StringBuilder();

                    sb.AppendFormat("<?xml version='1.0' encoding='utf-8' ?>{0}",
                                    _catalogMessages.Xml);

                    return sb.ToString();
                }
                else
                {
                    if ((_catalogXml == null) ||
                        (String.Empty == _catalogXml))
                    {
                        ((IRoutingCatalogPersist)this).Load();
                    }
                    return _catalogXml;
                }
            }
            set
            {
                _catalogMessages = null;
                _catalogDoc = null;
                _catalogXml = value;
            }
        }

        /// <summary>
        /// Builds the list in three stages: a copy of the live proxies for mtd.MessageId, then
        /// every universal proxy, then one proxy for each TargetComponent matched by
        /// targetComponentsExpr that passes its own filter. The list is created only when something
        /// is added, so with no live, universal or matching catalog target the result is null.
        /// </summary>
        private ArrayList GetTargetComponentsInfo(IMessageTypeDescriptorReader mtd, String targetComponentsExpr)
        {
            ArrayList targetProxies = LookupRunningInstanceProxiesForMessage(mtd.MessageId);

            // stir-in the universal targets
            if (_cachedUniversalTargetProxies.Count > 0)
            {
                if (targetProxies == null)
                {
                    targetProxies = new ArrayList();
                }

                foreach (TargetProxy tp in _cachedUniversalTargetProxies.Values)
                {
                    targetProxies.Add(tp);
                }
            }

            // now choose the rest of the proxies from the catalog 
            XmlDocument rcatDoc = CatalogDoc;
            if (rcatDoc != null)
            {
                XmlNodeList targetNodes = CatalogDoc.SelectNodes(targetComponentsExpr);

                if (targetNodes != null)
                {
                    foreach (XmlNode targetNode in targetNodes)
                    {
                        // load the target. We need the xpath-expression and
                        // how to create the target proxy
                        RoutingCatalogTarget rcTarget = new RoutingCatalogTarget((targetNode as XmlElement));
                        // The proxy is created, and cached when the entry asks for it, before the
                        // XPath filter below runs, so a catalog entry skipped for this descriptor
                        // still fills the catalog cache.
                        TargetProxy tp = CreateTargetProxy(mtd, rcTarget);

                        // if we have an xpath-expression, check it
                        // against the incoming xml-type descriptor and see if it 
                        // forms a successful matcht (if it does, it means this
                        // target applies to this invocation
                        if (rcTarget.HasXPathExpression)
                        {
                            // Runs the target's own expression against the incoming descriptor; an
                            // empty selection, for instance an expression naming an element the
                            // descriptor lacks, means the target does not apply.
                            IMessageTypeDescriptorIterator mtdIter = mtd.Select(rcTarget.XPathExpression);

                            if (mtdIter.MoveNext() == false)
                            {
                                // xpath-expression was not found, which means this
                                // particular target need not be invoked - continue
                                // on to the next node
                                continue;
                            }
                        }

                        if (targetProxies == null)
                        {
                            targetProxies = new ArrayList();
                        }

                        targetProxies.Add(tp);
                    }
                }
            }
            return targetProxies;
        }

        /// <summary>
        /// Entries whose CacheTarget is exactly "true" share one proxy per assembly, type and
        /// location; any other value, including "True", gets a fresh proxy on every call. For
        /// Assembly A.dll, type N.T and location local the key is "A.dll:N.T:local", so two catalog
        /// entries with those values share one proxy even under different message ids.
        /// </summary>
        private TargetProxy CreateTargetProxy(IMessageTypeDescriptorReader mtd, RoutingCatalogTarget catTarget)
        {
            TargetProxy targetProxy = null;

            if (catTarget.CacheTarget == "true")
            {
                // try cache-lookup
                String targetKey = String.Format("{0}:{1}:{2}",
                                                 catTarget.Assembly,
                                                 catTarget.QualifiedTypeName,
                                                 catTarget.Location);

                targetProxy = LookupCatalogProxyInCache(targetKey);

                // not found, so create and stuff in collection
                if (targetProxy == null)
                {
                    targetProxy = TargetProxyFactory.CreateProxy(_cachedMessageTargetFactories, catTarget);
                    AddCatalogProxyToCache(targetKey, targetProxy);
                }
            }
            else
            {
                targetProxy = TargetProxyFactory.CreateProxy(_cachedMessageTargetFactories, catTarget);
            }

            return targetProxy;
        }

        private TargetProxy LookupCatalogProxyInCache(String key)
        {
            return (TargetProxy) _cachedCatalogProxies[key];
        }

        /// <summary>
        /// Hashtable.Add throws on a duplicate key; the only caller adds after a lookup miss.
        /// </summary>
        private void AddCatalogProxyToCache(String key, TargetProxy targetProxy)
        {
            _cachedCatalogProxies.Add(key, targetProxy);

            VerboseTrace.WriteLine(this, "AddCatalogProxyToCache key={0}", key);
        }

        private void RemoveCatalogProxyFromCache(String key)
        {
            TargetProxy targetProxy = LookupCatalogProxyInCache(key);
            if (targetProxy != null)
            {
                _cachedCatalogProxies.Remove(key);

                VerboseTrace.WriteLine(this, "RemoveCatalogProxyFromCache key={0}", key);
            }
        }

        /// <summary>
        /// Copies the live proxies into a fresh ArrayList, which GetTargetComponentsInfo then
        /// extends with universal and catalog proxies. Returns null when nothing is registered for
        /// the message id.
        /// </summary>
        private ArrayList LookupRunningInstanceProxiesForMessage(String messageId)
        {
            ArrayList targetProxies = null;

            if (_cachedRunningInstanceProxies != null)
            {
                Hashtable htProxies = (Hashtable) _cachedRunningInstanceProxies[messageId];

                if (htProxies != null)
                {
                    targetProxies = new ArrayList();

                    foreach (TargetProxy tp in htProxies.Values)
                    {
                        targetProxies.Add(tp);
                    }
                }
            }

            return targetProxies;
        }

        /// <summary>
        /// The outer table maps a message id to an inner table, which maps the target's GetHashCode
        /// to its proxy; the outer table is created on first use. The same target added twice for
        /// one message keeps its first proxy, while adding it under a second message id creates a
        /// separate proxy.
        /// </summary>
        private void AddRunningInstanceTargetForMessage(String messageId, Object target)
        {
            if (_cachedRunningInstanceProxies == null)
            {
                _cachedRunningInstanceProxies = new Hashtable();
            }

            Hashtable htProxies = (Hashtable) _cachedRunningInstanceProxies[messageId];

            if (htProxies != null)
            {
                if (!htProxies.ContainsKey(target.GetHashCode()))
                {
                    htProxies.Add(target.GetHashCode(), TargetProxyFactory.CreateProxy(target));
                    VerboseTrace.WriteLine(this, "AddRunningInstanceTargetForMessage key={0}", target.GetHashCode());
                }
            }
            else
            {
                htProxies = new Hashtable();
                htProxies.Add(target.GetHashCode(), TargetProxyFactory.CreateProxy(target));
                VerboseTrace.WriteLine(this, "AddRunningInstanceTargetForMessage key={0}", target.GetHashCode());
                _cachedRunningInstanceProxies.Add(messageId, htProxies);
            }
        }

        /// <summary>
        /// Removes by the target's hash code; an unknown message id or target is ignored, and the
        /// removed proxy is not disposed.
        /// </summary>
        private void RemoveRunningInstanceTargetForMessage(String messageId, Object target)
        {
            if (_cachedRunningInstanceProxies != null)
            {
                Hashtable htProxies = (Hashtable) _cachedRunningInstanceProxies[messageId];
                if (htProxies != null)
                {
                    htProxies.Remove(target.GetHashCode());
                    VerboseTrace.WriteLine(this, "RemoveRunningInstanceTargetForMessage key={0}", target.GetHashCode());
                }
            }
        }

        /// <summary>
        /// Drops the whole inner table for the message id without disposing its proxies.
        /// </summary>
        private void RemoveRunningInstanceTargetsForMessage(String messageId)
        {
            if (_cachedRunningInstanceProxies != null)
            {
                _cachedRunningInstanceProxies.Remove(messageId);
            }
        }

        /// <summary>
        /// Disposes every proxy in all three caches; the running cache is still null if no live
        /// target was ever added.
        /// </summary>
        private void DisposeCachedTargets()
        {
            foreach (TargetProxy targetProxy in _cachedCatalogProxies.Values)
            {
                targetProxy.Dispose();
            }

            if (_cachedRunningInstanceProxies != null)
            {
                foreach (Hashtable hashTbl in _cachedRunningInstanceProxies.Values)
                {
                    foreach (TargetProxy targetProxy in hashTbl.Values)
                    {
                        targetProxy.Dispose();
                    }
                }
            }

            foreach (TargetProxy targetProxy in _cachedUniversalTargetProxies.Values)
            {
                targetProxy.Dispose();
            }
        }

        #endregion

        #region Private - Data

        private String _catalogFileName;
        /// <summary>
        /// Raw catalog text; authoritative only while _catalogMessages is null.
        /// </summary>
        private String _catalogXml;
        /// <summary>
        /// Object model of the catalog; once set, Xml is serialized from it.
        /// </summary>
        private IRoutingCatalogMessages _catalogMessages;
        /// <summary>
        /// Catalog proxies keyed "assembly:type:location" by CreateTargetProxy.
        /// </summary>
        private Hashtable _cachedCatalogProxies = new Hashtable();
        /// <summary>
        /// Maps each message id to a table of target hash code to proxy; null until the first live
        /// target is added.
        /// </summary>
        private Hashtable _cachedRunningInstanceProxies;
        /// <summary>
        /// Universal proxies, keyed by target hash code and applied to every message.
        /// </summary>
        private Hashtable _cachedUniversalTargetProxies = new Hashtable();
        /// <summary>
        /// Passed to every catalog proxy creation and disposed in Dispose.
        /// </summary>
        private TargetFactories _cachedMessageTargetFactories = new TargetFactories();

        /// <summary>
        /// Parsed form of Xml, used for the XPath routing queries.
        /// </summary>
        private XmlDocument _catalogDoc;

        /// <summary>
        /// Last name assigned through IRemoteServerInfo.ServerName.
        /// </summary>
        private String _serverName;

        #endregion
    }
}
