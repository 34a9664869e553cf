/*
 * Routes XML message-type descriptors to the targets that a routing catalog lists for them, and
 * gathers the replies as XML. A MessageBoard asks its catalog for target proxies and invokes them
 * one after another. Each reply, or the exception a target throws, is folded into a
 * MessageResponseCollection whose ToString yields a <MessageResponses> document. SendMessage does
 * this on the caller's thread. PostMessage does it on a thread-pool thread and hands the result to
 * a callback object. MessageBoardFactory builds boards from a default catalog, a file, a set of
 * messages or a whole folder of catalogs merged into one, optionally DES-decrypted.
 * MessageResponse.Create classifies each reply by its Status attribute into a success or an
 * ErrorResponse, and the two target factories create managed targets by reflection or remoting and
 * unmanaged ones by COM ProgID.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections;
using System.IO;

namespace Sage.Messaging
{

  /// <summary>
  /// Creates managed message targets, either locally or through remoting.
  /// </summary>
  [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
  internal class DefaultManagedTargetFactory : IMessageTargetFactory
  {
    /// <summary>
    /// Loads the catalog target's assembly first. A Location of exactly "local" then creates the
    /// type in process. Any other Location is treated as remote and produces a proxy bound to the
    /// target's URI.
    /// </summary>
    public object Create(IRoutingCatalogTarget catTarget, string msgTypeDescriptor, object arg)
    {
      // The assembly is resolved for both branches because the remote branch also needs the Type
      // object from it to build the proxy.
      System.Reflection.Assembly assembly = ProbeForAssembly(catTarget as RoutingCatalogTarget);
      // String == is an ordinal, case-sensitive comparison, so a Location of "Local" or "LOCAL"
      // takes the remote branch.
      if ("local" == catTarget.Location)
      {
        // Assembly.CreateInstance returns null rather than throwing when the type name is not
        // found, so a wrong QualifiedTypeName reaches the caller as a null target.
        return assembly.CreateInstance(catTarget.QualifiedTypeName);
      }
      else
      {
        // The target URI is given to the channel registrar before the proxy is requested, so a
        // client channel exists when the proxy is first used.
        Sage.Remoting.CountedChannelRegistrar.RegisterClient(catTarget.URI);
        Type objType = assembly.GetType(catTarget.QualifiedTypeName);
        Sage.Diagnostics.VerboseTrace.WriteLine(this, Strings.RemoteUrlFormat, catTarget.URI);

        // Activator.GetObject only builds a transparent proxy and contacts no server. An
        // unreachable URI therefore fails later, on the first member call, not here.
        return (System.Activator.GetObject(objType, catTarget.URI));
      }
    }

    /// <summary>
    /// Passes the catalog's assembly name and expanded codebase path to the shared loader, so local
    /// and remote creation resolve the assembly the same way.
    /// </summary>
    private System.Reflection.Assembly ProbeForAssembly(RoutingCatalogTarget catTarget)
    {
      return Sage.Activation.AssemblyLoader.Load(catTarget.Assembly, catTarget.ExpandedCodebasePath);
    }
  }


  /// <summary>
  /// Creates COM targets, reading the catalog's QualifiedTypeName as a ProgID. Every failure (an
  /// unknown ProgID, an activation error or a null instance) reaches the caller as a
  /// MessageBoardInteropException with the same formatted message and the real cause inside it.
  /// </summary>
  [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
  internal class DefaultUnmanagedTargetFactory : IMessageTargetFactory
  {
    public object Create(IRoutingCatalogTarget catTarget, string msgTypeDescriptor, object arg)
    {
      object objInst = null;
      try
      {
        //Attempt to get the true COM object.
        Type unmanagedTargetType = Type.GetTypeFromProgID(catTarget.QualifiedTypeName, true);
        // With throwOnError set to true, GetTypeFromProgID throws on an unknown ProgID instead of
        // returning null, so this check only guards the activation call.
        if (unmanagedTargetType != null)
        {
          objInst = Activator.CreateInstance(unmanagedTargetType);
        }

        //Check to make sure the COM object has been registered and the ProgID is correct in the catalog.
        if (objInst == null)
        {
          // This exception is caught just below and becomes the inner exception of the interop
          // exception, so callers never see it directly.
          throw new NullReferenceException(string.Format(Strings.CannotCreateUnmanagedTargetProgIDNotRegisteredFormat, catTarget.QualifiedTypeName));
        }
      }
      catch (Exception e)
      {
        // Catching Exception wraps everything, including the exception raised just above, so
        // callers handle a single exception type whatever went wrong during creation.
        throw new MessageBoardInteropException(string.Format(Strings.CannotCreateUnmanagedTargetProgIDNotRegisteredFormat, catTarget.QualifiedTypeName), e);
      }
      return objInst;
    }
  }

  /// <summary>
  /// MessageBoard
  /// </summary>
  [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
  sealed class MessageBoard : MarshalByRefObject,
                              IMessageBoard,
                              IRemoteObject,
                              IMessageBoardIdentifier,
                              IDisposable
  {
    ////////////
    // Fields //

    private IRoutingCatalog _routingCatalog = null;
    /// <summary>
    /// A new GUID string is assigned to each board instance and exposed through Id, so two boards
    /// in the same process can be told apart.
    /// </summary>
    private string _id = Guid.NewGuid().ToString();

    ///////////////////
    // Initialization //

    public MessageBoard()
    {
      // Each constructor builds its catalog at once. The private RoutingCatalog getter still
      // rebuilds a default catalog later if the field has been set to null through the interface
      // setter.
      _routingCatalog = CreateRoutingCatalog();
    }

    public MessageBoard(string routingCatalogFileName)
    {
      _routingCatalog = CreateRoutingCatalog(routingCatalogFileName);
    }

    public MessageBoard(IRoutingCatalogMessages routingCatalogMsgs)
    {
      _routingCatalog = CreateRoutingCatalog(routingCatalogMsgs);
    }

    public string Id
    {
      get { return _id; }
    }

    //////////////
    // Accessors

    IRoutingCatalog IMessageBoard.RoutingCatalog
    {
      get { return this.RoutingCatalog; }
      set { this.RoutingCatalog = value; }
    }

    /// <summary>
    /// This view and the two below cast the same catalog object to other interfaces. An assigned
    /// catalog that does not implement them makes the cast throw InvalidCastException when the view
    /// is read.
    /// </summary>
    IRoutingCatalogPersist IMessageBoard.RoutingCatalogPersist
    {
      get { return (IRoutingCatalogPersist)this.RoutingCatalog; }
    }

    IRemoteServerInfo IMessageBoard.RemoteServerInfo
    {
      get { return (IRemoteServerInfo)this.RoutingCatalog; }
    }

    ITargetCache IMessageBoard.TargetCache
    {
      get { return (ITargetCache)this.RoutingCatalog; }
    }

    ////////////
    // Methods //

    /// <summary>
    /// SendMessage is the synchronous method.
    /// </summary>
    /// <param name="xmlMsgTypeDescriptor">xml MessageType descriptor e.g. 
    ///   <MessageType Command='Get' Target='BOQDBMgr' Item='Tables' />
    /// </param>
    /// <param name="argForTarget">Argument sent to the target.</param>
    /// <returns>MessageResponse from the Target, usually in the form of XML e.g.
    ///     <MessageResponse TargetId='ArcInfo' Status='succeeded' />
    /// </returns>
    string IMessageBoard.SendMessage(string xmlMsgTypeDescriptor, object argForTarget)
    {
      //Look for obvious errors
      if ((xmlMsgTypeDescriptor == null) || (xmlMsgTypeDescriptor == string.Empty))
      {
        // Both null and empty descriptors are rejected before the catalog is consulted.
        throw new ArgumentNullException(Strings.MessageTypeDescriptorIsEmptyOrNull);
      }

      // The collection is created up front, so a descriptor that matches no targets still returns
      // an empty <MessageResponses> document rather than null.
      MessageResponseCollection responseColl = new MessageResponseCollection();

      // Get the list of targets that according to the RoutingCatalog should receive message
      System.Collections.ArrayList targetProxyArray = GetTargetProxies(xmlMsgTypeDescriptor);

      // GetTargetProxies may return null. ArrayHasElements treats null and an empty list alike, so
      // both simply skip the loop.
      if (ArrayHasElements(targetProxyArray))
      {
        foreach (TargetProxy targetProxy in targetProxyArray)
        {
          // Targets run one after another in the order the catalog returned them. The invoker
          // turns each target's exception into an ErrorResponse, so one failing target does not
          // stop the rest.
          TargetProxyInvoker(targetProxy, xmlMsgTypeDescriptor, argForTarget, responseColl);
        }
      }

      // Example: two targets, one replying with Status='succeeded' and one throwing, give a
      // <MessageResponses> document holding a success element followed by a failed element that
      // carries the exception's message.
      return responseColl.ToString();
    }

    /// <summary>
    /// The target proxies are resolved on the caller's thread before the work is queued. Catalog
    /// lookup errors therefore throw to the caller, while errors from invoking targets happen later
    /// on the pool thread.
    /// </summary>
    void IMessageBoard.PostMessage(string xmlMsgTypeDescriptor, object argForTarget, IPostMessageReturn postMsgReturn)
    {
      //Look for obvious errors
      if ((xmlMsgTypeDescriptor == null) || (xmlMsgTypeDescriptor == string.Empty))
      {
        throw new ArgumentNullException(Strings.MessageTypeDescriptorIsEmptyOrNull);
      }

      // QueueUserWorkItem returns at once. The combined result comes back only through
      // postMsgReturn.MessageResponse once all targets have been invoked.
      System.Threading.ThreadPool.QueueUserWorkItem(
        new System.Threading.WaitCallback(PostMessageThreadFunc),
        new PostMessageThreadArgWrapper(xmlMsgTypeDescriptor, argForTarget, postMsgReturn, GetTargetProxies(xmlMsgTypeDescriptor))
        );
    }

    // This method over-rides MarshalByRefObject.
    public override object InitializeLifetimeService()
    { // infinite lifetime
      // Returning null gives the remoted board an infinite lease, so the remoting runtime does not
      // collect it while its process runs.
      return null;
    }

    //////////////////////////////////
    // IDisposable Implementation //

    public void Dispose()
    {
      ((IDisposable)this.RoutingCatalog).Dispose();
    }

    //////////////////////////////////////
    // IRemoteObject Implementation //

    public string ObjectUri
    {
      get
      {
        Type classType = this.GetType();
        // The remoting URI is the bare class name, so every board in a process reports the same
        // ObjectUri.
        return classType.Name;
      }
    }
    System.MarshalByRefObject IRemoteObject.MarshalByRefObject
    {
      get { return this; }
    }

    ///////////
    // Utils  //

    private IRoutingCatalog CreateRoutingCatalog()
    {
      return new MessageRoutingCatalog();
    }

    private IRoutingCatalog CreateRoutingCatalog(string routingCatalogFileName)
    {
      return new MessageRoutingCatalog(routingCatalogFileName);
    }

    private IRoutingCatalog CreateRoutingCatalog(IRoutingCatalogMessages routingCatalogMsgs)
    {
      return new MessageRoutingCatalog(routingCatalogMsgs);
    }

    /// <summary>
    /// Lazily creates a default catalog when the field is null, so every caller that reads the
    /// catalog through this property gets a non-null catalog.
    /// </summary>
    private IRoutingCatalog RoutingCatalog
    {
      get
      {
        if (this._routingCatalog == null)
        {
          this._routingCatalog = CreateRoutingCatalog();
        }
        return this._routingCatalog;
      }
      set { this._routingCatalog = value; }
    }

    /// <summary>
    /// Bundles PostMessage's arguments into the single object a WaitCallback can carry to the pool
    /// thread.
    /// </summary>
    private class PostMessageThreadArgWrapper
    {
      internal string XmlMessageTypeDescriptor;
      internal object ArgForTarget;
      internal IPostMessageReturn PostMessageReturn;
      internal System.Collections.ArrayList TargetProxies;

      internal PostMessageThreadArgWrapper(string xmlMessageTypeDescriptor, object argForTarget, IPostMessageReturn postMessageReturn, System.Collections.ArrayList targetProxies)
      {
        this.XmlMessageTypeDescriptor = xmlMessageTypeDescriptor;
        this.ArgForTarget = argForTarget;
        this.PostMessageReturn = postMessageReturn;
        this.TargetProxies = targetProxies;
      }
    }

    /// <summary>
    /// Runs on a thread-pool thread and mirrors SendMessage, except that it writes the combined XML
    /// to the callback object instead of returning it.
    /// </summary>
    private void PostMessageThreadFunc(Object postMsgThreadArgs)
    {
      try
      {
        PostMessageThreadArgWrapper postMsgWrapper = (PostMessageThreadArgWrapper)postMsgThreadArgs;
        MessageResponseCollection msgResponses = new MessageResponseCollection();
        if (ArrayHasElements(postMsgWrapper.TargetProxies))
        {
          foreach (TargetProxy targetProxy in postMsgWrapper.TargetProxies)
          {
            TargetProxyInvoker(targetProxy, postMsgWrapper.XmlMessageTypeDescriptor, postMsgWrapper.ArgForTarget, msgResponses);
          }
        }
        // A null callback is accepted. The targets are still invoked and their responses are then
        // discarded.
        if (postMsgWrapper.PostMessageReturn != null)
        {
          postMsgWrapper.PostMessageReturn.MessageResponse = msgResponses.ToString();
        }
      }
      catch (Exception e)
      {
        // Catching everything keeps an exception from escaping the thread-pool thread, where an
        // unhandled exception would end the process. Failures here are only logged, and the
        // callback receives nothing.
        Sage.Diagnostics.EventLogger.LogException(e);
      }
    }

    /// <summary>
    /// Both send paths use this lookup. The trace caps the descriptor at 100 characters: a
    /// 250-character descriptor logs characters 0–99, and a 40-character one logs in full because
    /// Math.Min picks 40.
    /// </summary>
    private System.Collections.ArrayList GetTargetProxies(string xmlMessageTypeDescriptor)
    {
      // Get the list of targets that according to the RoutingCatalog should receive message
      IRoutingCatalogImpl catalog = (IRoutingCatalogImpl)RoutingCatalog;
      // The catalog must implement IRoutingCatalogImpl. A catalog assigned through the interface
      // setter that does not implement it makes this cast throw InvalidCastException.
      System.Collections.ArrayList targetProxyArray = catalog.GetTargetProxies(xmlMessageTypeDescriptor);
      Sage.Diagnostics.VerboseTrace.WriteLine(this, "TargetProxy count={0} mtd={1}[...]", targetProxyArray != null ? targetProxyArray.Count : 0, xmlMessageTypeDescriptor.Substring(0, Math.Min(xmlMessageTypeDescriptor.Length, 100)));
      return targetProxyArray;
    }

    /// <summary>
    /// Adds exactly one entry for a single reply, or every inner entry when the target replies with
    /// a whole &lt;MessageResponses&gt; document.
    /// </summary>
    private void TargetProxyInvoker(TargetProxy targetProxy, string xmlMessageTypeDescriptor, object argForTarget, MessageResponseCollection msgResponses)
    {
      try
      {
        string singleResponse = targetProxy.InvokeTarget(xmlMessageTypeDescriptor, argForTarget);
        // A reply that contains the <MessageResponses> tag anywhere is parsed as a collection and
        // merged. Any other reply is parsed as one response and tagged with the proxy's target id.
        if (MessageResponse.IsMessageResponseCollection(singleResponse))
        {
          ((IMessageResponses2)msgResponses).Merge(new MessageResponseCollection(singleResponse));
        }
        else
        {
          // MessageResponse.Create returns a success for a null or empty reply, so a target that
          // returns nothing is counted as succeeded.
          msgResponses.Add(MessageResponse.Create(targetProxy.TargetTypeInfo.TargetId, singleResponse));
        }
      }
      catch (Exception e)
      {
        // Parse errors in a target's reply also land here, so a malformed reply is recorded as an
        // error for that target instead of aborting the loop over the remaining targets.
        msgResponses.Add(new ErrorResponse(targetProxy.TargetTypeInfo.TargetId, e));

        // Log the message!
        MessagingBaseException.LogError(e.Message);
      }
    }

    private void RemoveTargetProxyFromRunningCache(TargetProxy targetProxy)
    {
      IRoutingCatalogImpl catalog = (IRoutingCatalogImpl)RoutingCatalog;
      catalog.RemoveTargetProxyFromRunningCache(targetProxy);
    }



    /// <summary>
    /// A static helper shared by both send paths. It is true only for a non-null list with at least
    /// one item.
    /// </summary>
    public static bool ArrayHasElements(System.Collections.ArrayList array)
    {
      return (array != null && array.Count > 0);
    }


  }//MessageBoard Class

  //////////////////////////////////////////////////////////////////////////
  //////////////////////////////////////////////////////////////////////////
  //////////////////////////////////////////////////////////////////////////
  //////////////////////////////////////////////////////////////////////////
  //////////////////////////////////////////////////////////////////////////

  /// <summary>
  /// <para>Creates a MessageBoard object.</para>
  /// <para>Note.  Because of the InitializeLifetimeService() implementation,
  /// this object will run "forever" until the process that created it dies.</para>
  /// </summary>
  [System.Runtime.InteropServices.Guid("2C3BD5D7-CEEA-4205-B6B8-271A8BB417D6")]
  [System.Runtime.InteropServices.ProgId("Sage.LS1.Messaging.MessageBoardFactory.1.0")]
  [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
  public class MessageBoardFactory : MarshalByRefObject,
                                     IMessageBoardFactory,
                                     IMessageBoardFactory2
  {

    /// <summary>
    /// Same as Make().
    /// </summary>
    /// <returns>new MessageBoard instance</returns>
    public static IMessageBoard CreateMessageBoardFromDefaultCatalogFile()
    {
      return Make();
    }

    public static IMessageBoard Make()
    {
      // Each call creates a new board with its own catalog and Id, so boards are never shared
      // between callers.
      return new MessageBoard();
    }

    public static IMessageBoard CreateMessageBoardFromCatalogFile(string routingCatalogFileName)
    {
      return new MessageBoard(routingCatalogFileName);
    }

    /// <summary>
    /// Creates an instance of a MessageBoard based on the assembling of the Catalogs within the specified folder.
    /// </summary>
    /// <param name="pathToCatalogFolder">Folder containing *.xml routing catalogs</param>
    /// <returns>an instance of a MessageBoard based on the assembling of the Catalogs within the specified folder</returns>
    public static IMessageBoard CreateMessageBoardFromCatalogFolder(string pathToCatalogFolder)
    {
      // Uses the "*.xml" pattern and a null key, so the folder's files are read as plain,
      // unencrypted XML.
      return CreateMessageBoardFromCatalogFolder(pathToCatalogFolder, "*.xml", null);
    }

    /// <summary>
    /// Creates an instance of a MessageBoard based on the assembling of the Catalogs within the specified folder.
    /// </summary>
    /// <param name="pathToCatalogFolder">Folder containing xml routing catalogs</param>
    /// <param name="fileSearchPattern">File search wildcard used when looking for xml files</param>
    /// <param name="key">Key used to decrypt xml catalog files</param>
    /// <returns>an instance of a MessageBoard based on the assembling of the Catalogs within the specified folder</returns>
    public static IMessageBoard CreateMessageBoardFromCatalogFolder(string pathToCatalogFolder, string fileSearchPattern, byte[] key)
    {
      // Checked first so that a missing folder surfaces as a RoutingCatalogParseException, with a
      // DirectoryNotFoundException naming the path as its inner exception, rather than failing
      // inside GetFiles.
      if (!System.IO.Directory.Exists(pathToCatalogFolder))
      {
        throw new RoutingCatalogParseException(Strings.CatalogFolderNotFound,
          new System.IO.DirectoryNotFoundException(pathToCatalogFolder + " Does not exist."));
      }
      IRoutingCatalog combinedCatalog = CombineAllCatalogs(pathToCatalogFolder, fileSearchPattern, key);
      // Only the merged catalog's messages are passed on; the board builds its own catalog from
      // them.
      return new MessageBoard(combinedCatalog.RoutingCatalogMessages);
    }

    /// <summary>
    /// Utility to combine a set of Catalogs into a single catalog.
    /// </summary>
    /// <param name="pathToCatalogFolder">fully qualified path to folder containing .xml files</param>
    /// <param name="fileSearchPattern">files to process (e.g. "*.xml")</param>
    /// <param name="key">Key used to decrypt the catalog files, or null if they are not encrypted</param>
    /// <returns>new IRoutingCatalog object</returns>
    private static IRoutingCatalog CombineAllCatalogs(string pathToCatalogFolder, string fileSearchPattern, byte[] key)
    {
      // Starts as an empty catalog, and each matching file is merged into it in the order GetFiles
      // returns the file names.
      IRoutingCatalog masterRoutingCatalog = new MessageRoutingCatalog();

      // GetFiles searches only this folder and not its subfolders. The order of the returned names
      // is not guaranteed to be sorted.
      string[] xmlFiles = System.IO.Directory.GetFiles(pathToCatalogFolder, fileSearchPattern);

      foreach (string fullTextFileName in xmlFiles)
      {
        // A fresh catalog for each file keeps that file's contents separate until the merge.
        IRoutingCatalog coreGeometryMessageRoutingCatalog = new MessageRoutingCatalog();
        // process the .xml files for encrypted data if required:
        if (key != null)
        {
          // With a key, each file is decrypted as DES using CryptoConstants' shared initialization
          // vector, and the decrypted text becomes this catalog's messages. DES keys are 8 bytes
          // long.
          IRoutingCatalogMessages routingCatalogMsgs = new RoutingCatalogMessages(Sage.LinkedSourceCodeFiles.CryptoSerializer.DecryptBinaryFileToString(fullTextFileName, Sage.LinkedSourceCodeFiles.CryptoAlgorithm.DES, key, CryptoConstants.IV));
          coreGeometryMessageRoutingCatalog.RoutingCatalogMessages = routingCatalogMsgs;
        }
        else
        {
          // process the .xml files
          coreGeometryMessageRoutingCatalog = new MessageRoutingCatalog(fullTextFileName);
        }

        // Each file is merged before the next is read. An exception from any file propagates and
        // discards the whole combination, so no partial catalog is returned.
        masterRoutingCatalog.MergeCatalog(coreGeometryMessageRoutingCatalog);
      }

      return masterRoutingCatalog;
    }

    public static IMessageBoard CreateMessageBoardFromRoutingCatalogMessages(IRoutingCatalogMessages routingCatalogMsgs)
    {
      return new MessageBoard(routingCatalogMsgs);
    }

    //////////////
    // Overrides

    // This method over-rides MarshalByRefObject.
    public override object InitializeLifetimeService()
    { // infinite lifetime
      // The factory also gets an infinite lease, so a remoted factory stays alive while its
      // process runs.
      return null;
    }

    //////////////////////////////////
    // IMessageBoardFactory Implementation //

    IMessageBoard IMessageBoardFactory.CreateMessageBoardFromDefaultCatalogFile()
    {
      // These explicit interface members forward to the public static methods, so COM and remoting
      // callers get the same behavior as direct static calls.
      return Make();
    }

    IMessageBoard IMessageBoardFactory.CreateMessageBoardFromCatalogFile(string routingCatalogFileName)
    {
      return CreateMessageBoardFromCatalogFile(routingCatalogFileName);
    }

    IMessageBoard IMessageBoardFactory.CreateMessageBoardFromRoutingCatalogMessages(
      IRoutingCatalogMessages routingCatalogMsgs)
    {
      return CreateMessageBoardFromRoutingCatalogMessages(routingCatalogMsgs);
    }

    IMessageBoard IMessageBoardFactory2.Make()
    {
      return Make();
    }

    IMessageBoard IMessageBoardFactory2.CreateMessageBoardFromCatalogFolder(string pathToCatalogFolder)
    {
      return CreateMessageBoardFromCatalogFolder(pathToCatalogFolder);
    }

  }

  /// <summary>
  /// A string value showing results of an operation from targeted sub-system.
  /// This is an abstract class, and you will either need to use the success or error subclasses.
  /// The Status attribute of the <MessageResponse> element decides which subclass is created.
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(false)]
  public abstract class MessageResponse : IMessageResponse
  {
    ////////////
    // Fields //

    private string _targetId;
    /// <summary>
    /// Caches the XML text. While it is null or empty, the XmlResponse getter asks the subclass to
    /// build it through FormatResponse.
    /// </summary>
    private string _xmlResponse;

    /////////////////
    // Abstractions //

    public abstract bool IsError
    {
      get;
    }
    /// <summary>
    /// Subclasses implement this to fill XmlResponse from their own properties.
    /// </summary>
    protected abstract void FormatResponse();

    /////////////
    // Creation //

    /// <summary>
    /// Static factory method to create the appropriate IMessageResponse from the received XML resonseData.
    /// </summary>
    /// <param name="targetId"></param>
    /// <param name="response"></param>
    /// <returns></returns>
    /// <remarks>
    /// </remarks>
    public static MessageResponse Create(string targetId, string response)
    {
      // A null or empty reply becomes a success that carries only the caller's targetId.
      if (null == response || String.Empty == response)
        return new SuccessResponse(targetId);

      System.Xml.XPath.XPathDocument xpDoc = new System.Xml.XPath.XPathDocument(CreateReader(response));
      System.Xml.XPath.XPathNavigator xpNav = xpDoc.CreateNavigator();

      // The XPath searches the whole document and only the first match is used. When a reply holds
      // several MessageResponse elements, only the first one's TargetId and Status decide the
      // result.
      System.Xml.XPath.XPathNodeIterator xpIter = xpNav.Select("//MessageResponse/@TargetId");
      if (xpIter.MoveNext() == false)
        throw new MessageResponseParseException(Strings.CannotFindMessageResponseElementWithTargetId);

      // A non-empty TargetId in the XML overrides the caller's targetId. An empty attribute keeps
      // the caller's value.
      if (xpIter.Current.Value != null && xpIter.Current.Value != string.Empty)
      {
        targetId = xpIter.Current.Value;
      }

      xpIter = xpNav.Select("//MessageResponse/@Status");
      if (xpIter.MoveNext() == false)
      {
        StringBuilder sb = new StringBuilder();
        sb.AppendFormat(Strings.CannotFindMessageResponseElementWithStatus, targetId);
        throw new MessageResponseParseException(sb.ToString());
      }
      string status = xpIter.Current.Value;

      // Matching is exact and case-sensitive. Status='Failed', or any value other than these two,
      // falls through to the exception below.
      if (status == "failed")
      {
        return new ErrorResponse(targetId, response);
      }
      else if (status == "succeeded")
      {
        return new SuccessResponse(targetId, response);
      }

      StringBuilder sb2 = new StringBuilder();
      sb2.AppendFormat(Strings.CannotFindMessageResponseElementWithStatus2, targetId);
      throw new MessageResponseParseException(sb2.ToString());
    }

    /// <summary>
    /// A plain substring test for the literal opening tag, since the pattern holds no regex
    /// metacharacters. A root written with attributes, such as &lt;MessageResponses Count='2'&gt;,
    /// does not match.
    /// </summary>
    public static bool IsMessageResponseCollection(string response)
    {
      if (response == null || response.Length == 0)
        return false;

      const string pattern = "<MessageResponses>";
      return Regex.IsMatch(response, pattern);
    }

    protected MessageResponse() { }
    /// <summary>
    /// The id is stored after passing through XmlStringEscape.Escape, and TargetId returns that
    /// stored form. The subclasses place it straight into their single-quoted XML attribute
    /// templates.
    /// </summary>
    public MessageResponse(string targetId)
    {
      _targetId = Sage.Xml.XmlStringEscape.Escape(targetId);
    }

    public string TargetId
    {
      get { return _targetId; }
      set { _targetId = Sage.Xml.XmlStringEscape.Escape(value); }
    }

    /// <summary>
    /// Virtual so that ErrorResponse can emit its nested &lt;Errors&gt; form on read and parse the
    /// XML on write.
    /// </summary>
    public virtual string Xml
    {
      get { return XmlResponse; }
      set { XmlResponse = value; }
    }

    ///////////
    // Utils //

    public override string ToString()
    {
      // Goes through XmlResponse, so the first call may trigger FormatResponse.
      return XmlResponse;
    }
    /// <summary>
    /// Throws when no MessageResponse element with a TargetId attribute exists. The value that is
    /// read is escaped by the TargetId setter.
    /// </summary>
    protected void SetTargetIdFromXml(System.Xml.XPath.XPathNavigator responseNav)
    {
      // pull out the TargetId
      System.Xml.XPath.XPathNodeIterator xpIter = responseNav.Select("//MessageResponse/@TargetId");
      if (false == xpIter.MoveNext())
        throw new MessageResponseParseException(Strings.CannotFindMessageResponseElementWithTargetId2);

      this.TargetId = xpIter.Current.Value;
    }
    /// <summary>
    /// Shared by the subclasses, so every parse uses the same reader settings as Create.
    /// </summary>
    protected System.Xml.XPath.XPathNavigator GetNavigator(string xml)
    {
      System.Xml.XPath.XPathDocument xpDoc = new System.Xml.XPath.XPathDocument(CreateReader(xml));
      System.Xml.XPath.XPathNavigator xpNav = xpDoc.CreateNavigator();
      return xpNav;
    }
    /// <summary>
    /// A null or empty cache is filled by FormatResponse on read, so assigning an empty string
    /// forces a rebuild the next time the value is read.
    /// </summary>
    protected string XmlResponse
    { // the string value property
      get
      {
        if (_xmlResponse == null || _xmlResponse == string.Empty)
          FormatResponse();

        return _xmlResponse;
      }
      set { _xmlResponse = value; }
    }

    /// <summary>
    /// DTD processing is prohibited and no resolver is set, so a reply containing a DOCTYPE makes
    /// reading throw XmlException and external references are not fetched.
    /// </summary>
    private static System.Xml.XmlReader CreateReader(string xml)
    {
      System.Xml.XmlReaderSettings settings = new System.Xml.XmlReaderSettings();
      settings.DtdProcessing = System.Xml.DtdProcessing.Prohibit;
      settings.XmlResolver = null;
      return System.Xml.XmlReader.Create(new System.IO.StringReader(xml), settings);
    }

  }//MessageResponse

  /// <summary>
  /// Description of ErrorResponse.
  /// </summary>
  [System.Runtime.InteropServices.Guid("12642DB4-9CD5-4098-84B3-4B5371EEF262")]
  [System.Runtime.InteropServices.ProgId("Sage.LS1.Messaging.ErrorResponse.1.0")]
  [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
  public class ErrorResponse : MessageResponse,
                               IErrorResponse
  {
    ////////////
    // Fields //

    private int _errorCode = 0;
    private string _message;
    /// <summary>
    /// Created lazily by Errors. Xml checks its count to choose between the single &lt;Error&gt;
    /// form and the nested &lt;Errors&gt; form.
    /// </summary>
    private ErrorResponseCollection _errors = null;

    ///////////////////
    // Initialization //

    public ErrorResponse() : base() { }

    /// <summary>
    /// Builds an error from an exception. Message is the exception's message, and Code is set only
    /// for ExternalException types such as COMException, whose ErrorCode is used; otherwise Code
    /// stays 0.
    /// </summary>
    public ErrorResponse(string targetId, Exception e) : base(targetId)
    {
      ParseException(e);
    }

    /// <summary>
    /// This form leaves TargetId null.
    /// </summary>
    public ErrorResponse(Exception e)
    {
      ParseException(e);
    }

    /// <summary>
    /// Parses an existing failed reply. The TargetId in the XML is not read here, so the caller's
    /// targetId is kept. The raw XML is not stored, and Xml later regenerates it from Code, Message
    /// and the child errors.
    /// </summary>
    public ErrorResponse(string targetId, string responseAsXml) : base(targetId)
    {
      SetErrorProperties(GetNavigator(responseAsXml));
    }

    //////////////
    // Accessors

    public int Code
    {
      get { return _errorCode; }
      set { _errorCode = value; }
    }

    /// <summary>
    /// Get the error message.  If there is more than 1 error response from a target, users
    /// can iterate over the responses in the Errors collection.
    /// </summary>
    public string Message
    {
      get { return _message; }
      // Escaped on set, so Message reads back in escaped form.
      // MessageResponseCollection.ThrowExceptionIfErrorExists unescapes the text it builds from
      // these messages.
      set { _message = Sage.Xml.XmlStringEscape.Escape(value); }
    }

    /// <summary>
    /// Adds a child error. Once at least one child exists, Xml switches to the nested
    /// &lt;Errors&gt; form.
    /// </summary>
    public void Add(IErrorResponse err)
    {
      this.InternalErrors.Add(err);
    }

    /// <summary>
    /// Collection of error responses to offer greater granularity of error handling.
    /// </summary>
    public IErrorResponses Errors
    {
      get
      {
        if (_errors == null)
          _errors = new ErrorResponseCollection();
        return _errors;
      }
    }

    //////////////
    // Overrides

    public override bool IsError
    {
      get { return true; }
    }

    public override string Xml
    {
      get
      {
        string strRetVal = "";
        if (this.Errors.Count == 0)
        {
          strRetVal = base.Xml;
        }
        else// Errors.Count > 0
        {
          System.Text.StringBuilder sb = new System.Text.StringBuilder();
          // Example: TargetId 'T', Code 5 and Message 'bad' with one child of Code 2 and Message
          // 'x' give <MessageResponse TargetId='T' Status='failed'><Errors Code='5'
          // Message='bad'><Error Code='2' Message='x' /></Errors></MessageResponse>.
          sb.AppendFormat("<MessageResponse TargetId='{0}' Status='failed'><Errors Code='{1}' Message='{2}'>{3}</Errors></MessageResponse>", this.TargetId, this.Code, this.Message, this.Errors.Xml);
          strRetVal = sb.ToString();
        }
        return strRetVal;
      }
      set
      {
        // Setting Xml parses the value: TargetId is taken from the XML, then code, message and any
        // child errors are read from the same navigator.
        System.Xml.XPath.XPathNavigator responseNav = GetNavigator(value);
        SetTargetIdFromXml(responseNav);
        SetErrorProperties(responseNav);
      }
    }
    /// <summary>
    /// Writes the single-error form. For example, TargetId 'Db', Code 0 and Message 'timeout' give
    /// &lt;MessageResponse TargetId='Db' Status='failed'&gt;&lt;Error Code='0' Message='timeout'
    /// /&gt;&lt;/MessageResponse&gt;.
    /// </summary>
    protected override void FormatResponse()
    {
      StringBuilder xml = new StringBuilder();
      xml.AppendFormat("<MessageResponse TargetId='{0}' Status='failed'><Error Code='{1}' Message='{2}' /></MessageResponse>", this.TargetId, this.Code, this.Message);
      this.XmlResponse = xml.ToString();
    }

    //////////////////////////////////
    // private //

    private void ParseException(Exception e)
    {
      this.Message = e.Message;
      if (e is System.Runtime.InteropServices.ExternalException)
        this.Code = ((System.Runtime.InteropServices.ExternalException)e).ErrorCode;
    }

    /// <summary>
    /// The cast holds because Errors only ever creates an ErrorResponseCollection.
    /// </summary>
    private ErrorResponseCollection InternalErrors
    {
      get { return (ErrorResponseCollection)this.Errors; }
    }
    /// <summary>
    /// A single &lt;Error&gt; child wins when present. Only without it is the nested &lt;Errors&gt;
    /// form read, and a reply with neither is rejected as ill-formed.
    /// </summary>
    private void SetErrorProperties(System.Xml.XPath.XPathNavigator responseNav)
    {
      // pull out the error code, if exists
      System.Xml.XPath.XPathNodeIterator xpIter = responseNav.Select("//MessageResponse/Error");
      if (xpIter.MoveNext())
      {
        // GetAttribute returns an empty string for a missing attribute, and Convert.ToInt32 of an
        // empty string throws FormatException, so a reply without a Code attribute fails to parse.
        Code = Convert.ToInt32(xpIter.Current.GetAttribute("Code", ""));
        Message = xpIter.Current.GetAttribute("Message", "");
      }
      else
      {
        // fail if we can't find an <Errors> node
        xpIter = responseNav.Select("//MessageResponse/Errors");
        if (xpIter.MoveNext() == false)
        {
          StringBuilder sb = new StringBuilder();
          sb.AppendFormat(Strings.IllFormedMessageResponseErrorFormat, TargetId);
          throw new MessageResponseParseException(sb.ToString());
        }

        Code = Convert.ToInt32(xpIter.Current.GetAttribute("Code", ""));
        Message = xpIter.Current.GetAttribute("Message", "");

        BuildErrorCollection(responseNav);
      }
    }

    /// <summary>
    /// Each &lt;Error&gt; inside &lt;Errors&gt; becomes a flat child with its own TargetId, Code
    /// and Message. Children never get children of their own here.
    /// </summary>
    private void BuildErrorCollection(System.Xml.XPath.XPathNavigator responseNav)
    {
      System.Xml.XPath.XPathNodeIterator xpIter = responseNav.Select("//MessageResponse/Errors/Error");
      while (xpIter.MoveNext())
      {
        ErrorResponse childError = new ErrorResponse();

        string targetId = xpIter.Current.GetAttribute("TargetId", "");
        int code = Convert.ToInt32(xpIter.Current.GetAttribute("Code", ""));
        string message = xpIter.Current.GetAttribute("Message", "");

        childError.TargetId = targetId;
        childError.Code = code;
        childError.Message = message;

        Add(childError);
      }
    }

  }//ErrorResponse


  /// <summary>
  /// A collection of ErrorResponses/
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(false)]
  class ErrorResponseCollection : IErrorResponses
  {

    ////////////
    // Fields //

    private System.Collections.ArrayList _errors = new System.Collections.ArrayList();

    //////////////
    // Iterator //
    public System.Collections.IEnumerator GetEnumerator()
    {
      return this._errors.GetEnumerator();
    }

    /////////////
    // Methods //

    public IErrorResponse Item(int index)
    {
      // An index outside 0 to Count-1 makes ArrayList throw ArgumentOutOfRangeException.
      return (IErrorResponse)this._errors[index];
    }

    /// <summary>
    /// Returns the first error whose TargetId equals targetId by ordinal comparison, or null when
    /// none matches.
    /// </summary>
    public IErrorResponse Find(string targetId)
    {
      IErrorResponse returnError = null;
      foreach (IErrorResponse err in this._errors)
      {
        if (err.TargetId == targetId)
        {
          returnError = err;
          break;
        }
      }

      return returnError;
    }

    ///////////////
    // Accessors //

    public int Count
    {
      get { return this._errors.Count; }
    }

    /// <summary>
    /// Builds one line per error after a fixed header. The target id and code parts are left out
    /// when empty or zero, so TargetId 'A', Code 0 and Message 'm' give "Target Id: A has message:
    /// m". An empty collection returns an empty string.
    /// </summary>
    public string FormattedErrorString
    {
      get
      {
        string formattedString = string.Empty;

        if (this._errors.Count > 0)
        {
          System.Text.StringBuilder errorString = new System.Text.StringBuilder("The following message target returned multiple errors:\r\n");

          foreach (IErrorResponse errResp in this._errors)
          {
            if (errResp.TargetId != null && errResp.TargetId != string.Empty)
              errorString.AppendFormat("Target Id: {0} ", errResp.TargetId);

            if (errResp.Code != 0)
              errorString.AppendFormat("with Code: {0} ", errResp.Code);

            errorString.AppendFormat("has message: {0}\r\n", errResp.Message);
          }

          formattedString = errorString.ToString();
        }
        return formattedString;
      }
    }

    public string Xml
    {
      get
      {
        StringBuilder sb = new StringBuilder();

        foreach (IErrorResponse err in this._errors)
        {
          // Each child contributes only its code and message; child target ids are not written
          // into the XML.
          sb.AppendFormat("<Error Code='{0}' Message='{1}' />", err.Code, err.Message);
        }

        return sb.ToString();
      }
    }

    ///////////
    // Utils //

    public void Add(IErrorResponse err)
    {
      this._errors.Add(err);
    }

  }//ErrorResponseCollection  



  /// <remarks>
  /// A collection of MessageResponses.  Autoclassifies MessageResponses into
  /// either a success or error response type.  These are
  /// fed into two separate arraylists within this collection.
  /// The programmer can then use the Errors or Successes properties to iterate
  /// over the Errors or Successes.
  /// Client app will want to check statistical properties to determine
  /// how many errors/succeeded happened.
  /// </remarks>
  [System.Runtime.InteropServices.Guid("0D578DFD-7BC4-45ee-BAF3-BAEC086D1805")]
  [System.Runtime.InteropServices.ProgId("Sage.LS1.Messaging.MessageResponseCollection.1.0")]
  [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
  public class MessageResponseCollection : IMessageResponses,
                                           IMessageResponses2,
                                           IErrorResponses,
                                           ISuccessResponses
  {
    /// <summary>
    /// Every added response goes into _responseArray and into exactly one of the other two lists,
    /// chosen by IsError. Count therefore equals ErrorCount plus SuccessCount, and Clear empties
    /// all three together to keep that true.
    /// </summary>
    private System.Collections.ArrayList _responseArray = new System.Collections.ArrayList();
    private System.Collections.ArrayList _errorArray = new System.Collections.ArrayList();
    private System.Collections.ArrayList _successArray = new System.Collections.ArrayList();

    public MessageResponseCollection()
    {
    }
    /// <summary>
    /// Parses the document by handing it to the Xml setter, which adds one response for each
    /// MessageResponse element found.
    /// </summary>
    public MessageResponseCollection(string xmlResponses)
    {
      this.Xml = xmlResponses;
    }

    //////////////
    // Iterator //
    System.Collections.IEnumerator IMessageResponses.GetEnumerator()
    {
      return this._responseArray.GetEnumerator();
    }

    //////////////
    // accessors //

    IMessageResponse IMessageResponses.Item(int index)
    {
      return (IMessageResponse)this._responseArray[index];
    }

    IMessageResponse IMessageResponses.Find(string targetId)
    {
      IMessageResponse returnResponse = null;
      foreach (IMessageResponse response in this._responseArray)
      {
        if (response.TargetId == targetId)
        {
          returnResponse = response;
          break;
        }
      }
      return returnResponse;
    }

    public int Count
    {
      get { return this._responseArray.Count; }
    }
    public int ErrorCount
    {
      get { return this._errorArray.Count; }
    }
    public int SuccessCount
    {
      get { return this._successArray.Count; }
    }

    /// <summary>
    /// Errors and Successes build a new sub-collection on every read. They return null rather than
    /// an empty collection when no response matches.
    /// </summary>
    public IErrorResponses Errors
    {
      get { return (IErrorResponses)this.GetCollection(true); }
    }
    public ISuccessResponses Successes
    {
      get { return (ISuccessResponses)this.GetCollection(false); }
    }
    /// <summary>
    /// Throws only when at least one error is present. The exception message is the formatted error
    /// text with escaping undone.
    /// </summary>
    public void ThrowExceptionIfErrorExists()
    {
      if (this.ErrorCount > 0)
      {
        string msg = Sage.Xml.XmlStringEscape.UnEscape(this.FormattedErrorString);
        throw new MessageResponseErrorException(msg);
      }
    }

    public string Xml
    {
      get { return this.ToString(); }
      // Parsing adds to the existing contents rather than replacing them.
      set
      {
        System.Xml.XmlDocument xDoc = new System.Xml.XmlDocument();
        xDoc.LoadXml(value);

        // get all MessageResponse node lists
        System.Xml.XmlNodeList xList = xDoc.SelectNodes("//MessageResponse");
        foreach (System.Xml.XmlNode xNode in xList)
        {
          // GetNamedItem returns null when the TargetId attribute is missing, and reading .Value
          // then throws NullReferenceException, so every element must carry a TargetId.
          string targetId = xNode.Attributes.GetNamedItem("TargetId", "").Value;

          // Each element's OuterXml is parsed on its own, so the //MessageResponse XPath inside
          // Create sees only that element.
          MessageResponse response = MessageResponse.Create(targetId, xNode.OuterXml);
          this.Add(response);
        }
      }
    }

    public void Clear()
    {
      this._responseArray.Clear();
      this._errorArray.Clear();
      this._successArray.Clear();
    }
    /// <summary>
    /// Each response goes through Add and is classified as it arrives. The foreach casts each item
    /// to MessageResponse and throws if the source yields any other IMessageResponse type.
    /// </summary>
    void IMessageResponses2.Merge(IMessageResponses responses)
    {
      foreach (MessageResponse response in responses)
      {
        this.Add(response);
      }
    }

    /////////////////
    // Error array //

    System.Collections.IEnumerator IErrorResponses.GetEnumerator()
    {
      return this._errorArray.GetEnumerator();
    }

    /// <summary>
    /// Lists each error like the version in ErrorResponseCollection, with one tab-indented line
    /// under it for each child. Parent T (Code 5, Message 'bad') with child Code 2, Message 'x'
    /// gives "Target Id: T with Code: 5 has message: bad" followed by "\tCode: 2 has message: x".
    /// </summary>
    public string FormattedErrorString
    {
      get
      {
        string formattedString = string.Empty;

        if (this.ErrorCount > 0)
        {
          System.Text.StringBuilder errorString = new System.Text.StringBuilder(Strings.FollowingMessageTargetsReturnedErrors);

          // Errors is rebuilt on each read. The ErrorCount check above ensures it is not null
          // here.
          foreach (IErrorResponse errResp in this.Errors)
          {
            if (errResp.TargetId != null && errResp.TargetId != string.Empty)
              errorString.AppendFormat("Target Id: {0} ", errResp.TargetId);

            if (errResp.Code != 0)
              errorString.AppendFormat("with Code: {0} ", errResp.Code);

            errorString.AppendFormat("has message: {0}\r\n", errResp.Message);

            if (errResp.Errors.Count > 0)
            {
              foreach (IErrorResponse childErrorResp in errResp.Errors)
              {
                errorString.Append("\t"); //add a tab for hierarchy

                if (childErrorResp.Code != 0)
                  errorString.AppendFormat("Code: {0} ", childErrorResp.Code);

                errorString.AppendFormat("has message: {0}\r\n", childErrorResp.Message);
              }
            }
          }

          formattedString = errorString.ToString();
        }
        return formattedString;
      }
    }

    /////////////////
    // Error Array //

    IErrorResponse IErrorResponses.Item(int index)
    {
      return (IErrorResponse)this._errorArray[index];
    }

    IErrorResponse IErrorResponses.Find(string targetId)
    {
      IErrorResponse returnError = null;
      foreach (IErrorResponse err in this._errorArray)
      {
        if (err.TargetId == targetId)
        {
          returnError = err;
          break;
        }
      }
      return returnError;
    }

    ///////////////////
    // Success Array //

    System.Collections.IEnumerator ISuccessResponses.GetEnumerator()
    {
      return this._successArray.GetEnumerator();
    }
    ISuccessResponse ISuccessResponses.Item(int index)
    {
      return (ISuccessResponse)this._successArray[index];
    }
    ISuccessResponse ISuccessResponses.Find(string targetId)
    {
      ISuccessResponse returnSuccess = null;
      foreach (ISuccessResponse success in this._successArray)
      {
        if (success.TargetId == targetId)
        {
          returnSuccess = success;
          break;
        }
      }
      return returnSuccess;
    }

    //////////////////
    // Array Access //

    /// <summary>
    /// Adds response as one of three arrays possible.
    /// </summary>
    /// <remarks>
    /// Outside clients can not add directly to success or error arrays, we first classify
    /// as a more general MessageResponse type.
    /// </remarks>
    /// <param name="response"></param>
    public void Add(MessageResponse response)
    {
      // Every response goes into the full list first, which keeps the overall order used by
      // ToString, and then into one classified list.
      this._responseArray.Add(response);

      if (response.IsError)
        this._errorArray.Add(response);
      else
        this._successArray.Add(response);
    }

    ///////////////////////
    // ToString override //

    public override string ToString()
    {
      // Example: one success followed by one error give the XML declaration, <MessageResponses>,
      // the two elements in the order they were added, then </MessageResponses>. An empty
      // collection gives only the empty wrapper.
      StringBuilder sb = new StringBuilder("<?xml version='1.0' encoding='utf-8'?><MessageResponses>");
      foreach (MessageResponse response in this._responseArray)
      {
        sb.Append(response.Xml);
      }
      sb.Append("</MessageResponses>");
      return sb.ToString();
    }

    /////////////
    // Methods //

    protected IMessageResponses GetCollection(bool isError)
    {
      // Stays null until the first match, which is why Errors and Successes can return null.
      MessageResponseCollection returnCollection = null;
      foreach (MessageResponse response in this._responseArray)
      {
        if (response.IsError == isError)
        {
          if (returnCollection == null)
            returnCollection = new MessageResponseCollection();

          returnCollection.Add(response);
        }
      }

      return returnCollection;
    }

  }//MessageResponseCollection Class










}//Sage.Messaging
