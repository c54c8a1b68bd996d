/*
 * Reparses one span of a document's syntax tree in place instead of rebuilding the whole tree.
 * IncrementalParseArea holds the parent element, the text range to parse and the first and last
 * children to replace. Parse detaches those children and every later sibling at each level up to
 * the root, parses the range under the parent, then reattaches the saved siblings and restores
 * their parents' ends. It also rebinds comments and gives the changed nodes a new history branch.
 * HasParseErrors checks afterwards that the parent's children are non-null, non-empty and in
 * order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Diagnostics.Parser;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using Attribute = DevExpress.SolriNex.StructuralParser.Attribute;

namespace SolnoLia {
  public class IncrementalParseArea {
    #region TrailingNodeInfo... local class
    /// <summary>
    /// Holds the siblings cut off after the reparsed span at one tree level, together with the
    /// parent's range and block end as they were when collected before the parse, so
    /// RestoreTrailingNodes can put them back.
    /// </summary>
    private class TrailingNodeInfo {
      private LanguageElement _Parent;
      private LanguageElementCollection _Nodes;
      private SourceRange _Range;
      private SourceRange _BlockEnd;

      public TrailingNodeInfo(LanguageElement parent, LanguageElementCollection nodes) {
        this._Parent = parent;
        this._Nodes = nodes;
        this._Range = parent.Range;
        // Only delimiter-capable blocks have a separate block end; every other parent stores an
        // empty range here.
        this._BlockEnd = parent is DelimiterCapableBlock ? ((DelimiterCapableBlock)parent).BlockEnd : SourceRange.Empty;
      }
      public LanguageElement Parent { get { return _Parent; } }
      public LanguageElementCollection Nodes { get { return _Nodes; } }
      public SourceRange Range { get { return _Range; } }
      public SourceRange BlockEnd { get { return _BlockEnd; } }
    }
    #endregion

    #region fields
    private LanguageElement _Parent = null;
    private SourceRange _ParseRange;

    private LanguageElement _StartRemovingNode = null;
    private LanguageElement _EndRemovingNode = null;
    /// <summary>
    /// Used as the start index when no start node is given; it is zero unless the five-argument
    /// constructor sets it.
    /// </summary>
    private int _MissingStartNodeCount;
    #endregion

    #region constructors
    public IncrementalParseArea(LanguageElement parent, SourceRange range, LanguageElement startRemovingNode, LanguageElement endRemovingNode) {
      Init(parent, range, startRemovingNode, endRemovingNode);
    }
    public IncrementalParseArea(LanguageElement parent, SourceRange range, LanguageElement startRemovingNode, LanguageElement endRemovingNode, int missingStartNodeCount) {
      // Set before Init, which leaves this field alone, so a later call to Init keeps the count.
      _MissingStartNodeCount = missingStartNodeCount;
      Init(parent, range, startRemovingNode, endRemovingNode);
    }
    #endregion

    #region public methods
    public void Init(LanguageElement parent, SourceRange range, LanguageElement startRemovingNode, LanguageElement endRemovingNode) {
      _Parent = parent;
      _ParseRange = range;
      _StartRemovingNode = startRemovingNode;
      _EndRemovingNode = endRemovingNode;
    }
    #endregion

    #region Parse Helper Methods
    /// <summary>
    /// The context limits the parser to ParseRange under Parent, and leaves comments out of the
    /// tree so BindComments can attach them afterwards.
    /// </summary>
    private ParserContext GetParserContext(IDocument document) {
      ParserContext result = new ParserContext();
      result.Document = document;
      result.Context = Parent;
      result.ParseRange = ParseRange;
      result.AllowCommentsInParseTree = false;
      result.AutoSetValues();
      return result;
    }

    /// <summary>
    /// Chooses a parser from the extension of the document's name.
    /// </summary>
    private ParserBase GetParserForTextDocument(IDocument document) {
      ParserBase result = null;
      result = SolriNex.Language.GetParserFromFileExt(Path.GetExtension(document.Name));
      return result;
    }

    /// <summary>
    /// Walks from context up to the root. At each level it saves the nodes after finishIndex and
    /// removes every node from startIndex on. For example, if the parent has 5 children and indices
    /// 1 to 2 are replaced, nodes 3 and 4 are saved and nodes 1 to 4 are removed. If the parent
    /// sits at index 2 in its own parent, that level then saves and removes from index 3.
    /// </summary>
    private List<TrailingNodeInfo> CollectTrailingNodes(LanguageElement context) {
      List<TrailingNodeInfo> trailingNodes = new List<TrailingNodeInfo>();
      if (context == null)
        return trailingNodes;
      int startIndex = StartNodeRemovingIndex;
      int finishIndex = EndNodeRemovingIndex;
      while (context != null) {
        LanguageElementCollection nodes = new LanguageElementCollection();
        int nodeCount = context.NodeCount;
        for (int i = finishIndex + 1; i < nodeCount; i++) {
          LanguageElement le = context.Nodes[i] as LanguageElement;
          if (le != null)
            nodes.Add(le);
        }
        // At the first level startIndex can be at or past the child count, such as a missing-start
        // count on an empty parent; then nothing is removed.
        if (nodeCount > startIndex)
          context.RemoveNodesFromIndex(startIndex);
        TrailingNodeInfo trailingNodeInfo = new TrailingNodeInfo(context, nodes);
        trailingNodes.Add(trailingNodeInfo);
        // Moving up a level, only the siblings after the element just handled count as trailing,
        // so it keeps its own place in its parent.
        finishIndex = context.Index;
        startIndex = finishIndex + 1;
        context = context.Parent;
      }
      return trailingNodes;
    }

    /// <summary>
    /// Restores the levels in the order they were collected, starting at the parse result's context
    /// and walking up its parents. It stops early if that chain is shorter than the list.
    /// </summary>
    private void RestoreTrailingNodes(LanguageElement context, List<TrailingNodeInfo> trailingNodes, DocumentHistorySlice history) {
      if (trailingNodes == null)
        return;
      foreach (TrailingNodeInfo trailingNodeInfo in trailingNodes) {
        if (context == null)
          break;
        LanguageElement trailingParent = trailingNodeInfo.Parent;
        LanguageElementCollection trailingNodes2 = trailingNodeInfo.Nodes;
        int nodeCount = trailingNodes2.Count;
        for (int i = 0; i < nodeCount; i++) {
          LanguageElement le = trailingNodes2[i];
          // The parse may already have produced a node with the same range as the first saved one;
          // that saved node is skipped so it is not added twice.
          if (i == 0) {
            LanguageElement lastChild = context.LastChild;
            if (lastChild != null && lastChild.Range == le.Range) 
              continue;
          }
          context.AddNode(le);
        }
        SourcePoint end = trailingNodeInfo.Range.End;
        // Ends are put back from the saved ranges because the parse saw only the partial tree. A
        // saved block end is reused only when the old parent was also a block; otherwise the block
        // end collapses to an empty range at the old end. SourceFile parents keep their own ends.
        if (context is DelimiterCapableBlock) {
          DelimiterCapableBlock dcb = (DelimiterCapableBlock)context;
          DelimiterCapableBlock trailDcb = trailingParent as DelimiterCapableBlock; 
          if (trailDcb != null) {
            dcb.SetBlockEnd(trailingNodeInfo.BlockEnd);
            dcb.SetEnd(end);
          } else if (!(trailingParent is SourceFile)) {
            dcb.SetBlockEnd(new SourceRange(end, end));
            dcb.SetEnd(end);
          }
        } else if (!(trailingParent is SourceFile))
          context.SetEnd(end);
        // History is set here without the recursive flag used for the changed nodes.
        context.SetHistory(history, false);
        context = context.Parent;
      }
    }

    /// <summary>
    /// Returns the parent's children from the start index to the end index, both included. It
    /// returns an empty collection when the parent has no children or the start index is past the
    /// end index, for example start 0 and end -1.
    /// </summary>
    private LanguageElementCollection CollectInvalidatedNodes() {
      LanguageElementCollection invalidatedNodes = new LanguageElementCollection();
      int parentNodeCount = Parent.NodeCount;
      int startIndex = StartNodeRemovingIndex;
      if (parentNodeCount == 0 || startIndex > EndNodeRemovingIndex) 
        return invalidatedNodes;
      for (int i = startIndex; i <= EndNodeRemovingIndex; i++) {
        LanguageElement le = Parent.Nodes[i] as LanguageElement;
        if (le != null)
          invalidatedNodes.Add(le);
      }
      return invalidatedNodes;
    }

    private void RemoveInvalidatedNodesFromParent(LanguageElementCollection invalidatedNodes) {
      int count = invalidatedNodes.Count;
      for (int i = 0; i < count; i++)
        Parent.RemoveNode(invalidatedNodes[i]);
    }

    /// <summary>
    /// Detaches a comment, XML doc comment or attribute section from the code element it targets
    /// and from the file-wide lists. This stops anything from still pointing at a node that is
    /// being discarded.
    /// </summary>
    private void RemoveSupportElement(SupportElement element, CommentCollection comments, CommentCollection xmlComments) {
      if (element == null)
        return;
      CodeElement ce = element.TargetNode as CodeElement;
      if (element is XmlDocComment) {
        XmlDocComment xmlComment = (XmlDocComment)element;
        if (ce != null) 
          ce.SetDocComment(null);
        if (xmlComments != null)
          xmlComments.Remove(xmlComment);
      } else if (element is Comment) {
        Comment comment = (Comment)element;
        if (ce != null) 
          ce.Comments.Remove(comment);
        if (comments != null)
          comments.Remove(comment);
      } else if (element is AttributeSection) {
        AttributeSection attrSection = (AttributeSection)element;
        if (attrSection.AttributeCollection != null) {
          int count = attrSection.AttributeCollection.Count;
          for (int i = 0; i < count; i++) {
            // Each attribute of the section is removed from the target's flat attribute list
            // before the section itself is removed.
            Attribute attr = (Attribute)attrSection.AttributeCollection[i];
            if (ce != null && ce.Attributes.Contains(attr))
              ce.Attributes.Remove(attr);
          }
        }
        if (ce != null) 
          ce.AttributeSections.Remove(attrSection);
      }
      element.SetTarget(null);
    }

    /// <summary>
    /// Support elements are handled as leaves; any other element is searched through both its
    /// detail nodes and its child nodes.
    /// </summary>
    private void RemoveSupportElements(NodeList nodes, CommentCollection comments, CommentCollection xmlComments) {
      if (nodes == null) return;
      int count = nodes.Count;
      for (int i = 0; i < count; i++) {
        LanguageElement le = nodes[i] as LanguageElement;
        if (le != null) {
          if (le is SupportElement) {
            RemoveSupportElement((SupportElement)le, comments, xmlComments);
          } else {
            RemoveSupportElements(le.DetailNodes, comments, xmlComments);
            RemoveSupportElements(le.Nodes, comments, xmlComments);
          }
        }
      }
    }

    private SourceFile GetActiveFile(LanguageElement element) {
      if (element == null) return null;
      if (element.ElementType == LanguageElementType.SourceFile) return element as SourceFile;
      return element.FileNode;
    }

    private LanguageElement GetCommonParent(LanguageElement first, LanguageElement second) {
      if (first == null && second == null)
        return null;
      if (first == null)
        return second;
      if (second == null)
        return first;
      return SourceModelUtils.GetCommonParent(first, second);
    }

    /// <summary>
    /// When the common parent is still the original context, history is set only from the first
    /// replaced child on; otherwise the whole common parent gets the new history.
    /// </summary>
    private void SetHistoryForChangedNodes(ParserContext context, int startParsedNode, DocumentHistorySlice newHistory) {
      LanguageElement le = GetCommonParent(context.Context, context.ContextAfterParse);
      if (le == null) return;
      if (le == context.Context && startParsedNode >= 0)
        le.SetHistory(startParsedNode, newHistory, true);
      else 
        le.SetHistory(newHistory, true);
    }

    private void SetHistoryForRegions(SourceFile fileNode, DocumentHistorySlice history) {
      if (fileNode == null || history == null) return;
      fileNode.SetHistoryForRegions(history);
    }

    /// <summary>
    /// An unfinished comment means the parsed span cut a comment in two, so the whole incremental
    /// parse is abandoned. Otherwise the new comments are attached under the nearest element common
    /// to the tree before and after the parse, in sorted order.
    /// </summary>
    private void BindComments(ParserContext context, DocumentHistorySlice newHistory) {
      CommentCollection newComments = context.Comments;
      LanguageElement ce = GetCommonParent(context.Context, context.ContextAfterParse);

      if (ce == null) return;
      if (newComments == null) return;
      if (newComments.Count == 0) return;

      int count = newComments.Count;
      for (int i = 0; i < count; i++) { 
        Comment comment = newComments[i];
        if (comment != null && comment.IsUnfinished) 
          throw new IncrementalParseFailsException("There is an unfinished comment in the parsed code");
      }

      SourceTreeCommenter result = new SourceTreeCommenter(newHistory);
      result.UseSorting = true;
      result.CommentNode(ce, newComments);
    }

    private LanguageElement GetNodeAfter(LanguageElementCollection trailingElements) {
      if (trailingElements.Count > 0)
        return trailingElements[0];
      return null;
    }

    /// <summary>
    /// Called after CollectTrailingNodes has cut the parent's children, so the last child left is
    /// the node just before the reparsed span.
    /// </summary>
    private LanguageElement GetNodeBefore() {
      if (Parent.NodeCount > 0)
        return Parent.Nodes[Parent.NodeCount - 1] as LanguageElement;
      return null;
    }

    private int GetDirectivesCount(IDocument document) {
      SourceFile sFile = document.FileNode;
      if (sFile == null || sFile.CompilerDirectiveRootNode == null) return 0;
      return sFile.CompilerDirectiveRootNode.NodeCount;
    }

    private void GetComments(SourceFile file, out CommentCollection comments, out CommentCollection xmlComments) {
      comments = null;
      xmlComments = null;
      if (file == null) return;
      comments = file.AllComments;
      xmlComments = file.AllXmlDocComments;
    }
    #endregion

    /// <summary>
    /// The order matters. The start index is read before CollectTrailingNodes removes nodes,
    /// because the start node's Index may change after the removal. Comments are detached before
    /// their nodes leave the tree. Failures throw IncrementalParseFailsException after the old
    /// nodes have already been removed.
    /// </summary>
    public void Parse(IDocument document, Hashtable elementRanges) {
      if (document == null) return;

      ParserContext context = GetParserContext(document);
      LanguageElementCollection invalidatedNodes = CollectInvalidatedNodes();

      CommentCollection comments, xmlComments;
      GetComments(context.SourceFile, out comments, out xmlComments);
      RemoveSupportElements(invalidatedNodes, comments, xmlComments);

      int startNodeRemovingIndex = StartNodeRemovingIndex;

      List<IncrementalParseArea.TrailingNodeInfo> trailingNodes = CollectTrailingNodes(Parent);
      LanguageElement nodeBefore = GetNodeBefore();
      LanguageElement nodeAfter = null;
      if (trailingNodes != null && trailingNodes.Count > 0)
        nodeAfter = GetNodeAfter(trailingNodes[0].Nodes);

      document.OnBeforeParse(ParseRange, Parent, nodeBefore, nodeAfter, invalidatedNodes);

      // Counting compiler directives before and after the parse detects directives inside the
      // span; a change in the count ends the incremental parse.
      int countBefore = GetDirectivesCount(document);
      LanguageElement node = document.Parse(context);
      int countAfter = GetDirectivesCount(document);

      if (node == null)
        throw new IncrementalParseFailsException("Incremental parse result is null");
      if (document.Parser.LastParsingHasEOF == false) // document.Parser is parser for standalone code block
        throw new IncrementalParseFailsException("Incremental parse result is null"); //it returns not full result

      if (countBefore != countAfter)
        throw new IncrementalParseFailsException("Parsing contains directives");

      DocumentHistorySlice newHistory = document.History.Branch();
      LanguageElement contextAfterParse = context.ContextAfterParse;
      // If the parser reports no context after the parse, the returned node becomes the place
      // where the trailing nodes are reattached.
      if (contextAfterParse == null)
        contextAfterParse = node;
      SetHistoryForChangedNodes(context, startNodeRemovingIndex, newHistory);

      RestoreTrailingNodes(contextAfterParse, trailingNodes, newHistory);
      SetHistoryForRegions(GetActiveFile(node), newHistory);
      BindComments(context, newHistory);
     
      document.OnAfterParse(ParseRange, Parent, nodeBefore, nodeAfter, invalidatedNodes, node);
    }

    private bool RangesLocatedContinuosly(SourceRange first, SourceRange second) {
      if (first.End.Line < second.Start.Line)
        return true;
      if (first.End.Line > second.Start.Line)
        return false;
      return first.End.Offset <= second.Start.Offset;
    }

    /// <summary>
    /// Reads each child's range from elementRanges through IncrementalParser.GetRange. It returns
    /// true, and logs the reason, at the first null child, empty range, or child starting before
    /// the previous one ends. The overlap check is skipped when the previous range is corrupted.
    /// </summary>
    public bool HasParseErrors(Hashtable elementRanges) {
      LanguageElement parent = Parent;
      if (parent == null)
        return false;
      SourceRange prevRange = SourceRange.Empty;
      IncrementalParser.GetRange(elementRanges, parent);
      IList nodes = parent.Nodes;
      int nodeCount = parent.NodeCount;
      for (int i = 0; i < nodeCount; i++) {
        LanguageElement le = nodes[i] as LanguageElement;
        if (le == null) {
          Log.SendErrorWithStackTrace("Found null element in {0} by index {1}", parent.Name, i.ToString());
          return true;
        }
        SourceRange range = IncrementalParser.GetRange(elementRanges, le);
        if (range.IsEmpty) {
          Log.SendErrorWithStackTrace("{0} has empty range", le.Name);
          return true;
        }
        if (!prevRange.IsEmpty && !IncrementalParser.IsCorruptedRange(prevRange) && !RangesLocatedContinuosly(prevRange, range)) {
          Log.SendErrorWithStackTrace("{0} starts before previous element ends", le.Name);
          return true;
        }
        prevRange = range;
      }
      return false;
    }

    #region properties
    public LanguageElement Parent { get { return _Parent; } }
    public SourceRange ParseRange { get { return _ParseRange; } }
    public int MissingStartNodeCount { get { return _MissingStartNodeCount; } }

    public LanguageElement StartRemovingNode {
      get { return _StartRemovingNode; }
      set { _StartRemovingNode = value; }
    }
    public LanguageElement EndRemovingNode {
      get { return _EndRemovingNode; }
      set { _EndRemovingNode = value; }
    }
    /// <summary>
    /// Uses the start node's current index if there is one, otherwise the missing-start count.
    /// </summary>
    public int StartNodeRemovingIndex {
      get {
        if (StartRemovingNode != null)
          return StartRemovingNode.Index;
        return _MissingStartNodeCount;
      }
    }
    /// <summary>
    /// Uses the end node's current index if there is one, otherwise the parent's last index, or -1
    /// when there is no parent.
    /// </summary>
    public int EndNodeRemovingIndex { 
      get {
        if (EndRemovingNode != null)
          return EndRemovingNode.Index;
        if (Parent == null)
          return -1;
        return Parent.NodeCount - 1;
      }
    }
    #endregion
  }

  /// <summary>
  /// Maps each document to a history slice; it adds nothing to the Dictionary it derives from.
  /// </summary>
  public class RangeCollectionDictionary : Dictionary<IDocument, DocumentHistorySlice> {
    
  }
}
