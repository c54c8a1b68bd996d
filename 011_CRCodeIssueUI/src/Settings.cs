/*
 * Defines the solution-level scope node and a tree of storage nodes that records a solution, its
 * projects, and their nested directories and files, keyed by name, and writes that tree as XML.
 * SolutionNode holds projects, while ProjectNode and DirectoryNode hold items through the shared
 * ProjectItemContainerNode. That container keeps an ordered list for writing and a name dictionary
 * for lookup. Each node writes one element named after its type, with a Name attribute and its
 * children nested inside. StorageNode.CreateNode maps element names back to node types when
 * reading.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;

namespace CR_CodeIssueUI {
  /// <summary>
  /// Scope node for the whole solution. It adds no data of its own, so cloning copies only what the
  /// base ScopeNode copies, and its overrides supply the text and image for the solution level.
  /// </summary>
  public class SolutionScopeNode : ScopeNode {
    protected override void CloneDataFrom(ScopeNode node) {
      base.CloneDataFrom(node);
    }
    public override ScopeNode Clone() {
      SolutionScopeNode node = new SolutionScopeNode();
      node.CloneDataFrom(this);
      return node;
    }
    public override string GetScopeTypeName() {
      return "Solution";
    }
    public override string GetScopeHintText() {
      return "Disable this issue throughout the entire solution.";
    }
    public override ScopeImageIndex GetScopeImageIndex() {
      return ScopeImageIndex.Solution;
    }
  }

  public abstract class StorageNode {
    /// <summary>
    /// Lazily yields the objects cast to StorageNode. A null collection gives an empty sequence,
    /// and an element of another type throws InvalidCastException when it is reached.
    /// </summary>
    protected IEnumerable<StorageNode> GetEnumeration(IEnumerable objects) {
      if (objects == null)
        yield break;
      foreach (StorageNode node in objects) {
        yield return node;
      }
    }
    /// <summary>
    /// Yields one node per element until the reader sits on an end element. The loop relies on each
    /// node's Read to move the reader past its element, and nothing runs until the sequence is
    /// enumerated.
    /// </summary>
    protected IEnumerable<StorageNode> ReadNodes(XmlReader reader) {
      if (reader == null)
        yield break;
      while (reader.NodeType != XmlNodeType.EndElement) {
        yield return ReadNode(reader);
      }
    }
    /// <summary>
    /// The reader's current element name selects the node type, and the new node then reads itself
    /// from that position.
    /// </summary>
    protected StorageNode ReadNode(XmlReader reader) {
      if (reader == null)
        return null;
      string name = reader.Name;
      StorageNode result = CreateNode(name);
      result.Read(reader);
      return result;
    }
    /// <summary>
    /// The names match the elements that Write produces, since ProjectItemNode writes its runtime
    /// type name; any other name returns null.
    /// </summary>
    private StorageNode CreateNode(string name) {
      switch (name) {
        case "SolutionNode":
          return new SolutionNode();
        case "ProjectNode":
          return new ProjectNode();
        case "DirectoryNode":
          return new DirectoryNode();
        case "FileStorageNode":
          return new FileStorageNode();
      }
      return null;
    }
    protected void WriteNodes(XmlWriter writer, IEnumerable<StorageNode> nodes) {
      if (writer == null || nodes == null)
        return;
      foreach (StorageNode node in nodes) {
        node.Write(writer);
      }
    }

    public virtual void Read(XmlReader reader) { }
    public virtual void Write(XmlWriter writer) { }

    public abstract IEnumerable<StorageNode> Children { get; }
    public abstract int ChildrenCount { get; }

    public bool HasChildren { get { return ChildrenCount > 0; } }
  }

  #region StorageNodeReader
  public abstract class StorageNodeReader {

  }
  #endregion

  #region StorageNodeWriter
  public abstract class StorageNodeWriter {

  }
  #endregion

  #region ProjectItemContainerNode
  /// <summary>
  /// _Items keeps insertion order for writing and _ItemsHash gives lookup by name; AddItemNode and
  /// RemoveItemNode change both together.
  /// </summary>
  public abstract class ProjectItemContainerNode : StorageNode {
    /// <summary>
    /// Holds the collection of project items
    /// </summary>
    List<ProjectItemNode> _Items;
    /// <summary>
    /// Holds the dictionary of project items for fast access by name
    /// </summary>
    Dictionary<string, ProjectItemNode> _ItemsHash;
    public ProjectItemContainerNode() {
      _Items = new List<ProjectItemNode>();
      _ItemsHash = new Dictionary<string, ProjectItemNode>();
    }

    #region BuildDirectoryTree
    /// <summary>
    /// Splits the path on backslash, descends into existing items of any kind and creates
    /// directories for the remaining segments. It returns the first new directory, with later new
    /// segments already nested under it, and sets parentNode to the container it must join.
    /// Example: with A\B existing and path A\B\C\D, A and B are found, C is created with parentNode
    /// B, and D is created inside C; the result is C. If every segment exists, the result is null.
    /// </summary>
    protected DirectoryNode BuildDirectoryTree(string path, out ProjectItemContainerNode parentNode) {
      parentNode = null;
      DirectoryNode result = null;
      DirectoryNode prev = null;
      ProjectItemContainerNode current = this;
      string[] dnames = path.Split(new char[] { '\\' });
      ProjectItemNode item;
      foreach (string name in dnames) {
        item = current.GetItemNode(name);
        if (item != null) {
          parentNode = current;
          current = item;
        } else {
          if (result == null) {
            parentNode = current;
            prev = new DirectoryNode(name);
            result = prev;
          } else {
            prev = prev.AddDirectory(name);
          }
          current = prev;
        }
      }
      return result;
    }
    #endregion
    #region AddItemNode
    /// <summary>
    /// Names must be unique within a container: Dictionary.Add throws ArgumentException for a name
    /// already present.
    /// </summary>
    protected void AddItemNode(ProjectItemNode item) {
      if (item == null)
        return;
      _Items.Add(item);
      _ItemsHash.Add(item.Name, item);
    }
    #endregion
    #region GetItemNode
    protected ProjectItemNode GetItemNode(string name) {
      ProjectItemNode item;
      if (_ItemsHash.TryGetValue(name, out item))
        return item;
      return null;
    }
    #endregion
    #region RemoveItemNode
    /// <summary>
    /// Removes (without a recursive action) a project item by given name
    /// </summary>
    /// <param name="name">An item name which has to be removed</param>
    protected void RemoveItemNode(string name) {
      RemoveItemNode(GetItemNode(name));
    }
    /// <summary>
    /// Removes (without a recursive action) a given project item
    /// </summary>
    /// <param name="item">An item,which has to be removed</param>
    protected void RemoveItemNode(ProjectItemNode item) {
      if (item == null)
        return;
      _Items.Remove(item);
      _ItemsHash.Remove(item.Name);
    }
    #endregion
    #region AddDirectoryNode
    /// <summary>
    /// Attaches the new branch to the container BuildDirectoryTree found, which may be a deeper
    /// node than this one. It returns the top new directory, not the deepest: for A\B\C\D above it
    /// returns C. When the whole path already exists, the result is null and nothing is added.
    /// </summary>
    protected DirectoryNode AddDirectoryNode(string path) {
      if (string.IsNullOrEmpty(path))
        return null;
      ProjectItemContainerNode parentNode;
      DirectoryNode result = BuildDirectoryTree(path, out parentNode);
      if (parentNode != null)
        parentNode.AddDirectoryNode(result);
      else
        AddDirectoryNode(result);
      return result;
    }
    protected void AddDirectoryNode(DirectoryNode directory) {
      AddItemNode(directory);
    }
    #endregion
    #region RemoveDirectory
    protected void RemoveDirectoryNode(DirectoryNode directory) {
      RemoveItemNode(directory);
    }
    #endregion
    #region AddFileNode
    /// <summary>
    /// Adds a file directly to this container; unlike AddDirectoryNode, the name is not split into
    /// a path.
    /// </summary>
    protected FileStorageNode AddFileNode(string name) {
      FileStorageNode result = new FileStorageNode(name);
      AddFileNode(result);
      return result;
    }
    protected void AddFileNode(FileStorageNode fileNode) {
      AddItemNode(fileNode);
    }
    #endregion
    #region WriteItems
    protected void WriteItems(XmlWriter writer) {
      WriteNodes(writer, Children);
    }
    #endregion

    public override IEnumerable<StorageNode> Children { get { return GetEnumeration(_Items); } }
    public override int ChildrenCount { get { return _Items.Count; } }
  }
  #endregion

  #region ProjectItemNode
  public abstract class ProjectItemNode : ProjectItemContainerNode {
    string _Name;

    public ProjectItemNode() { }
    public ProjectItemNode(string name) {
      _Name = name;
    }
    #region Read
    public override void Read(XmlReader reader) { }
    #endregion
    #region Write
    /// <summary>
    /// Writes the element under the runtime type name, DirectoryNode or FileStorageNode, so
    /// CreateNode can map it back, with child items written recursively inside. Example: a
    /// DirectoryNode element named Src contains a FileStorageNode element named Foo.cs. The finally
    /// block keeps the elements balanced.
    /// </summary>
    public override void Write(XmlWriter writer) {
      if (writer == null)
        return;
      Type type = GetType();
      writer.WriteStartElement(type.Name);
      try {
        writer.WriteAttributeString("Name", Name);
        WriteItems(writer);
      } finally {
        writer.WriteEndElement();
      }
    }
    #endregion
    public string Name { get { return _Name; } set { _Name = value; } }
  }
  #endregion

  #region DirectoryNode
  public class DirectoryNode : ProjectItemNode {
    /// <summary>
    /// Leaves Name unset; CreateNode uses this constructor when reading.
    /// </summary>
    internal DirectoryNode() { }
    public DirectoryNode(string name)
      : base(name) { }

    #region AddItem
    public void AddItem(ProjectItemNode item) {
      AddItemNode(item);
    }
    #endregion
    #region GetItem
    public ProjectItemNode GetItem(string name) {
      return GetItemNode(name);
    }
    #endregion
    #region RemoveItem
    public void RemoveItem(string name) {
      RemoveItemNode(name);
    }
    public void RemoveItem(ProjectItemNode item) {
      RemoveItemNode(item);
    }
    #endregion
    #region AddDirectory
    public DirectoryNode AddDirectory(string path) {
      return AddDirectoryNode(path);
    }
    #endregion
    #region AddFile
    public FileStorageNode AddFile(string name) {
      return AddFileNode(name);
    }
    #endregion
    #region GetFile
    /// <summary>
    /// Returns null both when the name is unknown and when it names a directory.
    /// </summary>
    public FileStorageNode GetFile(string name) {
      return GetItem(name) as FileStorageNode;
    }
    #endregion
    #region GetDirectory
    public DirectoryNode GetDirectory(string name) {
      return GetItem(name) as DirectoryNode;
    }
    #endregion
  }
  #endregion

  #region FileStorageNode
  public class FileStorageNode : ProjectItemNode {
    internal FileStorageNode() { }
    public FileStorageNode(string name)
      : base(name) { }
  }
  #endregion

  #region ProjectNode
  /// <summary>
  /// Project level of the tree: its items are the top-level directories and files, and AddDirectory
  /// accepts a backslash path that is created level by level.
  /// </summary>
  public class ProjectNode : ProjectItemContainerNode {
    string _Name;

    internal ProjectNode() { }
    public ProjectNode(string name) {
      _Name = name;
    }

    #region AddItem
    public void AddItem(ProjectItemNode item) {
      AddItemNode(item);
    }
    #endregion
    #region GetItem
    public ProjectItemNode GetItem(string name) {
      return GetItemNode(name);
    }
    #endregion
    #region RemoveItem
    public void RemoveItem(string name) {
      RemoveItemNode(name);
    }
    public void RemoveItem(ProjectItemNode item) {
      RemoveItemNode(item);
    }
    #endregion
    #region AddDirectory
    public DirectoryNode AddDirectory(string path) {
      return AddDirectoryNode(path);
    }
    #endregion
    #region AddFile
    public FileStorageNode AddFile(string name) {
      return AddFileNode(name);
    }
    #endregion
    #region GetFile
    public FileStorageNode GetFile(string name) {
      return GetItem(name) as FileStorageNode;
    }
    #endregion
    #region GetDirectory
    public DirectoryNode GetDirectory(string name) {
      return GetItem(name) as DirectoryNode;
    }
    #endregion
    #region Read
    public override void Read(XmlReader reader) { }
    #endregion
    #region Write
    public override void Write(XmlWriter writer) {
      if (writer == null)
        return;
      writer.WriteStartElement("ProjectNode");
      try {
        writer.WriteAttributeString("Name", Name);
        WriteItems(writer);
      } finally {
        writer.WriteEndElement();
      }
    }
    #endregion

    public string Name { get { return _Name; } set { _Name = value; } }
  }
  #endregion

  #region SolutionNode
  /// <summary>
  /// Root of the tree, holding projects in a list for ordered writing and in a name dictionary for
  /// lookup.
  /// </summary>
  public class SolutionNode : StorageNode {
    /// <summary>
    /// Holds the dictionary of project items for fast access by name
    /// </summary>
    Dictionary<string, ProjectNode> _ProjectsHash;
    /// <summary>
    /// Holds the collection of project nodes
    /// </summary>
    List<ProjectNode> _Projects;

    public SolutionNode() {
      _Projects = new List<ProjectNode>();
      _ProjectsHash = new Dictionary<string, ProjectNode>();
    }

    #region ReadProjects
    /// <summary>
    /// The foreach casts each read node to ProjectNode, so a non-project element throws
    /// InvalidCastException. Each project goes through AddProject and therefore needs a unique
    /// name.
    /// </summary>
    void ReadProjects(XmlReader reader) {
      IEnumerable<StorageNode> nodes = ReadNodes(reader);
      foreach (ProjectNode node in nodes) {
        AddProject(node);
      }
    }
    #endregion
    #region WriteProjects
    void WriteProjects(XmlWriter writer) {
      IEnumerable<StorageNode> nodes = GetEnumeration(Projects);
      WriteNodes(writer, nodes);
    }
    #endregion

    #region AddProject
    /// <summary>
    /// The id becomes the project's Name, which is also the dictionary key used by GetProject and
    /// RemoveProject; a duplicate throws ArgumentException.
    /// </summary>
    public ProjectNode AddProject(string id) {
      ProjectNode result = new ProjectNode(id);
      AddProject(result);
      return result;
    }
    public void AddProject(ProjectNode node) {
      _Projects.Add(node);
      _ProjectsHash.Add(node.Name, node);
    }
    #endregion
    #region GetProject
    public ProjectNode GetProject(string id) {
      ProjectNode node;
      if (_ProjectsHash.TryGetValue(id, out node))
        return node;
      return null;
    }
    #endregion
    #region RemoveProject
    public void RemoveProject(string id) {
      RemoveProject(GetProject(id));
    }
    public void RemoveProject(ProjectNode node) {
      if (node == null)
        return;
      _Projects.Remove(node);
      _ProjectsHash.Remove(node.Name);
    }
    #endregion
    #region Read
    /// <summary>
    /// ReadStartElement throws XmlException unless the reader is on a SolutionNode start element;
    /// after the projects, the finally expects the matching end element.
    /// </summary>
    public override void Read(XmlReader reader) {
      if (reader == null)
        return;
      reader.ReadStartElement("SolutionNode");
      try {
        ReadProjects(reader);
      } finally {
        reader.ReadEndElement();
      }
    }
    #endregion
    #region Write
    /// <summary>
    /// Produces a SolutionNode element with one ProjectNode element per project in insertion order,
    /// each with its directories and files nested inside.
    /// </summary>
    public override void Write(XmlWriter writer) {
      if (writer == null)
        return;
      writer.WriteStartElement("SolutionNode");
      try {
        WriteProjects(writer);
      } finally {
        writer.WriteEndElement();
      }
    }
    #endregion

    public override IEnumerable<StorageNode> Children { get { return GetEnumeration(_Projects); } }
    public override int ChildrenCount { get { return _Projects.Count; } }

    public IEnumerable<ProjectNode> Projects { get { return _Projects; } }
  }
  #endregion
}
