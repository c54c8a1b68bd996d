/*
 * Represents a location as an ordered chain of scope nodes and converts it to and from XML text.
 * Nodes are appended in order, for example solution, project, directory, file, and that order
 * carries the meaning: equality, prefixes and indexing all depend on it. Writing emits a root
 * element named after the class with one child element per node. Reading maps each child element
 * name to a type in this namespace, creates that type by reflection and lets the node read itself.
 * Chains for real files come from ScopeLocationHelper, and GetLocationPart and GetParentScopes
 * derive prefixes of a chain.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using DevExpress.SolriNex.StructuralParser;
using XmlNode = System.Xml.XmlNode;
using XmlElement = System.Xml.XmlElement;

namespace CR_CodeIssueUI {
  /// <summary> 
  /// Defines class for building a node list showing the actual location
  /// of a file in a multi-project solution  
  /// </summary>
  public class ScopeLocation : ICloneable {
    /// <summary> 
    /// The current node list
    /// </summary>
    LinkedList<ScopeNode> _Nodes;

    /// <summary> 
    /// A separator string used in ScopeLocation
    /// </summary>
    const string StrDot = ".";

    #region ScopeLocation
    /// <summary> 
    /// Creates an empty ScopeLocation instance
    /// </summary>
    public ScopeLocation() {
      // No shown member reassigns the list, so the null checks on _Nodes elsewhere do not trigger
      // for instances built here.
      _Nodes = new LinkedList<ScopeNode>();
    }
    #endregion
    #region ICloneable.Clone
    object ICloneable.Clone() {
      return Clone();
    }
    #endregion
    #region CreateScopeNode
    /// <summary>
    /// Resolves the element name to a type with Type.GetType and creates it through its
    /// parameterless constructor. An object that is not a ScopeNode becomes null through the as
    /// cast and is dropped by ReadNodes.
    /// </summary>
    ScopeNode CreateScopeNode(XmlNode node) {
      if (node == null)
        return null;
      string name = GetFullTypeName(node);
      Type sourceType = Type.GetType(name);
      return Activator.CreateInstance(sourceType) as ScopeNode;
    }
    #endregion
    #region GetFullTypeName
    /// <summary>
    /// Element names are taken as unqualified class names in this class's namespace: an element
    /// named FileScopeNode resolves to CR_CodeIssueUI.FileScopeNode.
    /// </summary>
    string GetFullTypeName(XmlNode node) {
      return this.GetType().Namespace + StrDot + node.Name;
    }
    #endregion
    #region GetNodeName
    /// <summary>
    /// Gives the root element name used by both write paths and required by both read paths; for
    /// this class it is ScopeLocation.
    /// </summary>
    string GetNodeName() {
      return this.GetType().Name;
    }
    #endregion
    #region GetLocationString
    /// <summary>
    /// Serializes into an in-memory string with the XML declaration omitted, so the result is a
    /// bare fragment that FromString can parse back. The XmlWriter is disposed before the
    /// StringWriter is read, which flushes buffered output into it.
    /// </summary>
    string GetLocationString(bool indent) {
      using (StringWriter stringWriter = new StringWriter()) {
        XmlWriterSettings settings = new XmlWriterSettings();
        settings.Indent = indent;
        settings.OmitXmlDeclaration = true;
        using (XmlWriter writer = XmlWriter.Create(stringWriter, settings)) {
          Write(writer);
        }
        return stringWriter.ToString();
      }
    }
    #endregion

    #region Write
    /// <summary>
    /// The finally block closes the root element even if a node fails while writing, which keeps
    /// the writer's element nesting balanced.
    /// </summary>
    void Write(XmlWriter writer) {
      if (writer == null)
        return;
      string name = GetNodeName();
      writer.WriteStartElement(name);
      try {
        WriteNodes(writer);
      } finally {
        writer.WriteEndElement();
      }
    }
    #endregion
    #region WriteNodes
    void WriteNodes(XmlWriter writer) {
      if (writer == null || _Nodes == null)
        return;
      LinkedList<ScopeNode> nodes = _Nodes;
      foreach (ScopeNode node in nodes) {
        WriteNode(node, writer);
      }
    }
    #endregion
    #region WriteNode
    void WriteNode(ScopeNode node, XmlWriter writer) {
      if (writer == null)
        return;
      node.Write(writer);
    }
    #endregion

    #region Read
    /// <summary>
    /// Reads only when the document's first child node has exactly this class's name, compared
    /// case-sensitively. Otherwise the location is left unchanged, so FromString then returns an
    /// empty location rather than failing.
    /// </summary>
    void Read(XmlDocument doc) {
      if (doc == null)
        return;
      XmlNodeList list = doc.ChildNodes;
      if (list.Count == 0)
        return;
      string name = GetNodeName();
      XmlNode node = list[0];
      if (string.Compare(node.Name, name, false) != 0)
        return;
      ReadNodes(node.ChildNodes);
    }
    #endregion
    #region ReadNodes
    /// <summary>
    /// Children that cannot be turned into a ScopeNode come back null and are dropped, so the
    /// result keeps the order of the readable children only.
    /// </summary>
    void ReadNodes(XmlNodeList nodes) {
      if (nodes == null)
        return;
      ScopeNode node;
      foreach (XmlNode item in nodes) {
        node = ReadNode(item);
        if (node != null)
          Add(node);
      }
    }
    #endregion
    #region ReadNode
    ScopeNode ReadNode(XmlNode node) {
      if (node == null)
        return null;
      ScopeNode result = CreateScopeNode(node);
      if (result == null)
        return null;
      result.Read(node);
      return result;
    }
    #endregion
    #region GetNode
    /// <summary>
    /// Walks the linked list from the front, so indexing costs O(index). A negative or too-large
    /// index yields null instead of throwing.
    /// </summary>
    ScopeNode GetNode(int index) {
      if (_Nodes == null || _Nodes.Count == 0)
        return null;
      int i = 0;
      LinkedList<ScopeNode> nodes = _Nodes;
      foreach (ScopeNode node in nodes) {
        if (i == index)
          return node;
        ++i;
      }
      return null;
    }
    #endregion

    #region CloneDataFrom
    /// <summary>
    /// Copies each source node through its own Clone and adds the copies in the same order; clones
    /// that come back null are skipped.
    /// </summary>
    protected void CloneDataFrom(ScopeLocation location) {
      if (location == null)
        return;
      LinkedList<ScopeNode> nodes = location._Nodes;
      ScopeNode item;
      foreach (ScopeNode node in nodes) {
        item = node.Clone();
        if (item != null)
          Add(item);
      }
    }
    #endregion

    #region Add
    /// <summary>
    /// Appends at the end, so call order sets the chain order. A null node throws
    /// NullReferenceException at the Remove call.
    /// </summary>
    public void Add(ScopeNode node) {
      node.Remove();
      _Nodes.AddLast(new LinkedListNode<ScopeNode>(node));
      node.SetScopeLocation(this);
    }
    #endregion
    #region AddRange
    public void AddRange(IEnumerable<ScopeNode> nodes) {
      foreach (ScopeNode item in nodes) {
        Add(item);
      }
    }
    /// <summary>
    /// Add detaches each node from the source location, so a copy of the source nodes is
    /// enumerated here.
    /// </summary>
    public void AddRange(ScopeLocation location) {
      if (location == null)
        return;
      ScopeNode[] nodes = location.GetNodes();
      foreach (ScopeNode item in nodes) {
        Add(item);
      }
    }
    #endregion
    #region Remove
    /// <summary>
    /// LinkedList.Remove drops only the first matching entry and does nothing when the node is
    /// absent; the node's location is set to null either way.
    /// </summary>
    public void Remove(ScopeNode node) {
      _Nodes.Remove(node);
      node.SetScopeLocation(null);
    }
    #endregion
    #region Clear
    public void Clear() {
      _Nodes.Clear();
    }
    #endregion
    #region Clone
    /// <summary>
    /// The new location holds the nodes' clones rather than the node objects themselves.
    /// </summary>
    public ScopeLocation Clone() {
      ScopeLocation result = new ScopeLocation();
      result.CloneDataFrom(this);
      return result;
    }
    #endregion

    #region ToString
    public override string ToString() {
      return GetLocationString(true);
    }
    #endregion
    #region GetLocationString
    public string GetLocationString() {
      return GetLocationString(false);
    }
    #endregion
    #region FromString
    /// <summary>
    /// Inverse of GetLocationString. Null gives null, text whose root is not named ScopeLocation
    /// gives an empty location, and malformed XML makes LoadXml throw an XmlException.
    /// </summary>
    public static ScopeLocation FromString(string location) {
      if (location == null)
        return null;
      ScopeLocation sl = new ScopeLocation();
      XmlDocument doc = new XmlDocument();
      doc.LoadXml(location);
      sl.Read(doc);
      return sl;
    }
    #endregion
    #region GetNodes
    /// <summary>
    /// Returns a snapshot array in chain order, sized from Count; an empty location gives an empty
    /// array, not null.
    /// </summary>
    public ScopeNode[] GetNodes() {
      ScopeNode[] result = new ScopeNode[this.Count];
      _Nodes.CopyTo(result, 0);
      return result;
    }
    #endregion
    #region IsEqual
    /// <summary>
    /// Order-sensitive: both chains must have the same length, and node i must match node i by
    /// ScopeNode.IsEqual. For example, [Solution, Project] and [Project, Solution] are unequal even
    /// though they hold matching nodes.
    /// </summary>
    public bool IsEqual(ScopeLocation location) {
      if (location == null)
        return false;
      if (Count != location.Count)
        return false;
      ScopeNode[] nodes1 = GetNodes();
      ScopeNode[] nodes2 = location.GetNodes();
      //
      int count = Count;
      for (int i = 0; i < count; i++) {
        ScopeNode node1 = nodes1[i];
        ScopeNode node2 = nodes2[i];
        if (!node1.IsEqual(node2))
          return false;
      }
      return true;
    }
    #endregion
    #region GetFileLocation
    public static ScopeLocation GetFileLocation(ISourceFile fileNode) {
      ScopeLocationHelper helper = new ScopeLocationHelper();
      return helper.GetFileLocation(fileNode);
    }
    #endregion
    #region GetElementLocation
    /// <summary>
    /// An element that is not itself a source file is located through its FirstFile, so it gets the
    /// location of that file.
    /// </summary>
    public static ScopeLocation GetElementLocation(IElement element) {
      if (element == null)
        return null;
      ISourceFile sourceFile = element as ISourceFile;
      if (sourceFile == null)
        sourceFile = element.FirstFile;
      return GetFileLocation(sourceFile);
    }
    #endregion
    #region GetLocationPart
    /// <summary>
    /// Builds a prefix of this chain by cloning nodes from the front up to and including the given
    /// node, matched by reference. For [Solution, Project, Directory, File] and the Project node,
    /// the result is [Solution, Project]. A node not in the chain yields a clone of the whole
    /// chain, and null yields an empty location.
    /// </summary>
    public ScopeLocation GetLocationPart(ScopeNode node) {
      ScopeLocation result = new ScopeLocation();
      if (node == null)
        return result;
      ScopeNode item;
      foreach (ScopeNode item_node in this._Nodes) {
        item = item_node.Clone();
        if (item != null)
          result.Add(item);
        if (item_node == node)
          break;
      }
      return result;
    }
    #endregion
    #region GetScopes
    /// <summary>
    /// Parses each string with FromString. A null or empty array returns null rather than an empty
    /// list; a null string is skipped, while a malformed one throws.
    /// </summary>
    public static IEnumerable<ScopeLocation> GetScopes(string[] scopes) {
      if (scopes == null || scopes.Length == 0)
        return null;
      List<ScopeLocation> result = new List<ScopeLocation>();
      ScopeLocation location;
      foreach (string s in scopes) {
        location = ScopeLocation.FromString(s);
        if (location != null)
          result.Add(location);
      }
      return result;
    }
    #endregion
    #region GetParentScopes
    /// <summary>
    /// Returns one prefix per node, from the shortest to the full chain: for [Solution, Project,
    /// File] it gives [Solution], [Solution, Project] and [Solution, Project, File].
    /// </summary>
    public IEnumerable<ScopeLocation> GetParentScopes() {
      List<ScopeLocation> result = new List<ScopeLocation>();
      ScopeNode[] nodes = GetNodes();
      if (nodes == null)
        return result;
      ScopeLocation location;
      foreach (ScopeNode node in nodes) {
        location = GetLocationPart(node);
        result.Add(location);
      }
      return result;
    }
    #endregion

    #region Write
    /// <summary>
    /// DOM variant of serialization: it builds the ScopeLocation element with one child per node,
    /// using the given document, but does not attach it, so the caller must insert the returned
    /// node.
    /// </summary>
    public XmlNode Write(XmlDocument doc) {
      if (doc == null)
        return null;
      string name = GetNodeName();
      XmlElement result = doc.CreateElement(name);
      XmlNode item;
      foreach (ScopeNode node in _Nodes) {
        item = node.Write(doc);
        result.AppendChild(item);
      }
      return result;
    }
    #endregion
    #region Read
    /// <summary>
    /// Takes the element itself, so it fits the node produced by Write(XmlDocument). Nodes are
    /// appended to any already present, so call Clear first to replace the contents.
    /// </summary>
    public void Read(XmlNode node) {
      if (node == null)
        return;
      string name = GetNodeName();
      if (node.Name != name)
        return;
      XmlNodeList list = node.ChildNodes;
      ReadNodes(list);
    }
    #endregion

    #region Properties
    /// <summary>
    /// Returns null on an empty location; otherwise returns the deepest scope, such as the file.
    /// </summary>
    public ScopeNode LastNode {
      get {
        LinkedListNode<ScopeNode> last = _Nodes.Last;
        return last == null ? null : last.Value;
      }
    }
    public int Count {
      get { return _Nodes.Count; }
    }
    public ScopeNode this[int index] {
      get { return GetNode(index); }
    }
    #endregion 
  }
}
