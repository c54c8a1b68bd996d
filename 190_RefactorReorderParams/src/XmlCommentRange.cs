/*
 * Rewrites a method's XML doc comment in the editor after its parameters are reordered or a return
 * value is moved to or from a parameter. A factory keeps several things: a snapshot of the
 * comment, an editor code range over its text, whether that text ended with a line terminator, the
 * linked identifiers attached to each param name, and the old return type. ChangeParamsOrder then
 * clones the snapshot and swaps param elements into the requested order. It adjusts the returns
 * and param tags, regenerates the XML with name tags around linked names, and writes it into the
 * range, re-creating links at the tag positions.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using DevExpress.SolriNex.Core;
using SP = DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Text;

namespace Refactor_ReorderParams
{
  public class XmlCommentRange
  {
    /// <summary>
    /// Attribute that identifies a param element's parameter; every lookup and every link key uses
    /// its value.
    /// </summary>
    const string STR_DefaultParamAttrName = "name";
    CodeEditor _CodeEditor = null;
    CodeRange _CodeRange = null;
    /// <summary>
    /// Snapshot taken at construction; reorderings work on fresh clones of it, so repeated
    /// ChangeParamsOrder calls start from the same comment.
    /// </summary>
    SP.XmlDocComment _InitialComment = null;
    /// <summary>
    /// Return type when the method is a function, otherwise empty; a non-empty value lets
    /// CorrectReturnParameter add a param named from that type.
    /// </summary>
    string _OldReturnType = "";
    /// <summary>
    /// False when the original comment text did not end with a line terminator, so the new text is
    /// trimmed; set to true when no code range could be created.
    /// </summary>
    bool _HadEndTerminator = false;
    /// <summary>
    /// Maps a param name attribute value to the linked identifier list found at that value, used by
    /// AddLinks after the text is replaced.
    /// </summary>
    Hashtable _ParamLinks = null;

    #region constructors
    private XmlCommentRange(CodeEditor codeEditor)
    {
      _CodeEditor = codeEditor;
      Initialize();
    }
    private XmlCommentRange(CodeEditor codeEditor, SP.Method method)
    {
      _CodeEditor = codeEditor;
      Initialize(method);
    }
    #endregion

    #region static methods
    /// <summary>
    /// Returns null unless there is an editor, an active method and a doc comment with a summary
    /// element; the constructor then reads the active method again through Initialize.
    /// </summary>
    public static XmlCommentRange FromCaret(CodeEditor codeEditor)
    {
      SP.Method activeMethod = RefactorUtils.GetActiveMethod();
      if (((codeEditor == null) || (activeMethod == null)) ||
           (!XmlCommentRange.DocCommentIsValid(activeMethod.DocComment)))
        return null;
      return new XmlCommentRange(codeEditor);
    }
    /// <summary>
    /// Same checks as FromCaret, applied to the given method instead of the active one.
    /// </summary>
    public static XmlCommentRange FromMethod(CodeEditor codeEditor, SP.Method method)
    {
      if (codeEditor == null || method == null ||
          !XmlCommentRange.DocCommentIsValid(method.DocComment))
        return null;
      return new XmlCommentRange(codeEditor, method);
    }
    #endregion

    #region methods
    private void Initialize()
    {
      Initialize(SolriNex.Source.ActiveMethod);
    }
    private void Initialize(SP.Method method)
    {
      if (method == null)
        return;

      SP.XmlDocComment sourceComment = method.DocComment;
      if (sourceComment == null)
        return;

      _InitialComment = (SP.XmlDocComment)sourceComment.Clone();
      _CodeRange = DefineCodeRange(_InitialComment);

      _ParamLinks = GetParamLinks(_InitialComment);

      _OldReturnType = "";

      if (method.MethodType == SP.MethodTypeEnum.Function)
        _OldReturnType = method.MemberType;
    }
    private CodeRange DefineCodeRange(SP.XmlDocComment xmlComment)
    {
      if (xmlComment == null)
        return null;
      CodeRange codeRange = _CodeEditor.CreateCodeRange(xmlComment.Range, false);
      if (codeRange != null)
      {
        codeRange.NeedToFormat = true;
        // Recorded now so ChangeParamsOrder can decide whether to trim the regenerated text.
        _HadEndTerminator = SolriNex.StrUtil.EndsWithLineTerminator(codeRange.Text);
      }
      else
        _HadEndTerminator = true;

      return codeRange;
    }
    /// <summary>
    /// Builds the name-to-links table from param elements whose name value range is non-empty; only
    /// the first linked identifier list is kept, and a repeated name keeps its first entry. Returns
    /// an empty table on a null comment, a missing document or no param elements.
    /// </summary>
    private Hashtable GetParamLinks(SP.XmlDocComment comment)
    {
      Hashtable hastable = new Hashtable();
      if (comment == null)
        return hastable;
      TextDocument document = _CodeEditor.TextDocument;
      ArrayList elements = CollectXmlElements(comment, SP.XmlElementType.Parameter);

      if ((document == null) || (elements == null) || (elements.Count == 0))
        return hastable;

      for (int i = 0; i < elements.Count; i++)
      {
        if (elements[i] is SP.XmlElement)
        {
          SP.XmlElement xmlElement = (SP.XmlElement)elements[i];
          SP.XmlAttribute attr = GetAttribute(xmlElement, STR_DefaultParamAttrName, null);

          if (attr != null)
          {
            ILinkedIdentifier[] linkedIdentifiers;
            if (!attr.ValueRange.IsEmpty)
            {
              linkedIdentifiers = SolriNex.LinkedIdentifiers.Find(document, attr.ValueRange);
              if (linkedIdentifiers != null &&
                  linkedIdentifiers.Length != 0 &&
                    !hastable.ContainsKey(attr.Value))
                hastable.Add(attr.Value, linkedIdentifiers[0].List);
            }
          }
        }
      }
      return hastable;
    }
    /// <summary>
    /// Finds the first attribute with the given name; a null value matches any value, otherwise the
    /// value must be equal. Returns null on a null element or name, or when there are no
    /// attributes.
    /// </summary>
    private SP.XmlAttribute GetAttribute(SP.XmlElement xmlElement, string name, string value)
    {
      if (xmlElement == null || xmlElement.XmlAttributes.Count == 0 || name == null)
        return null;

      for (int i = 0; i < xmlElement.XmlAttributes.Count; i++)
      {
        SP.XmlAttribute xmlAttr = xmlElement.XmlAttributes[i] as SP.XmlAttribute;
        if (xmlAttr != null && xmlAttr.Name == name)
        {
          if (value == null || xmlAttr.Value == value)
            return xmlAttr;
        }
      }
      return null;
    }
    /// <summary>
    /// Collects only top-level nodes of the given element type, in document order; never returns
    /// null.
    /// </summary>
    private ArrayList CollectXmlElements(SP.XmlDocComment sourceComment, SP.XmlElementType xmlElementType)
    {
      ArrayList source = new ArrayList();
      if (sourceComment == null || sourceComment.NodeCount == 0)
        return source;

      for (int i = 0; i < sourceComment.NodeCount; i++)
      {
        SP.XmlElement node = sourceComment.Nodes[i] as SP.XmlElement;
        if (node != null && node.XmlElementType == xmlElementType)
          source.Add(node);
      }
      return source;
    }
    /// <summary>
    /// Returns and summary lookups, or a null attrName, take the first element of the type;
    /// otherwise the first element whose attribute matches, e.g. Parameter with name "b" yields the
    /// param for b.
    /// </summary>
    private SP.XmlElement GetXmlElement(SP.XmlDocComment sourceCommen, SP.XmlElementType xmlElementType, string attrName, string attrValue)
    {
      ArrayList source = CollectXmlElements(sourceCommen, xmlElementType);

      if (source == null || source.Count == 0)
        return null;

      if (xmlElementType == SP.XmlElementType.Returns || xmlElementType == SP.XmlElementType.Summary || attrName == null)
        return source[0] as SP.XmlElement;

      else
      {
        for (int j = 0; j < source.Count; j++)
        {
          SP.XmlElement xmlElement = source[j] as SP.XmlElement;
          SP.XmlAttribute xmlAttr = GetAttribute(xmlElement, attrName, attrValue);
          if (xmlAttr != null)
            return xmlElement;
        }
      }
      return null;
    }
    /// <summary>
    /// Valid means at least one summary element among the comment's nodes; a null comment is
    /// invalid.
    /// </summary>
    private static bool DocCommentIsValid(SP.XmlDocComment comment)
    {
      if (comment == null)
        return false;
      bool summFinded = false;
      foreach (SP.LanguageElement node in comment)
      {
        SP.XmlElement xmlElement = node as SP.XmlElement;
        if (xmlElement != null && xmlElement.XmlElementType == SP.XmlElementType.Summary)
          summFinded = true;
      }
      return summFinded;
    }
    /// <summary>
    /// Wraps the name value of each linked param in name tags so the generated text marks where
    /// links must be re-created; params without stored links stay plain.
    /// </summary>
    private void MarkParameterLinks(SP.XmlDocComment comment)
    {
      if (comment == null || _ParamLinks == null || _ParamLinks.Count == 0)
        return;

      IEnumerator enumer = _ParamLinks.Keys.GetEnumerator();
      while (enumer.MoveNext())
      {
        string paramName = (string)enumer.Current;
        SP.XmlElement xmlElement = GetXmlElement(comment, SP.XmlElementType.Parameter, STR_DefaultParamAttrName, paramName);

        if (xmlElement != null)
        {
          SP.XmlAttribute xmlAttr = GetAttribute(xmlElement, STR_DefaultParamAttrName, paramName);
          if (xmlAttr != null)
            xmlAttr.Value = SolriNex.StrUtil.AddNameTagsToText(xmlAttr.Value);
        }
      }
    }
    /// <summary>
    /// Strips the name tags from the expansion in place and returns the ranges they marked, which
    /// AddLinks reads as TagText entries.
    /// </summary>
    private ArrayList GetLinkRanges(ref string expansion)
    {
      if (expansion == null || expansion == "")
        return new ArrayList();
      return SolriNex.StrUtil.RemoveNameTags(ref expansion);
    }
    /// <summary>
    /// Creates a link over each marked range whose text is a key in _ParamLinks, reusing that
    /// param's original identifier list; unknown names are skipped.
    /// </summary>
    private void AddLinks(ArrayList linkRanges)
    {
      if (linkRanges == null || linkRanges.Count == 0)
        return;
      for (int i = 0; i < linkRanges.Count; i++)
      {
        if (linkRanges[i] is TagText)
        {
          TagText tgText = (TagText)linkRanges[i];
          if (_ParamLinks.ContainsKey(tgText.Text))
          {
            ILinkedIdentifierList links = (ILinkedIdentifierList)_ParamLinks[tgText.Text];          
            _CodeRange.CreateLink(tgText.StartIndex, tgText.EndIndex, links);
          }
        }
      }
    }
    /// <summary>
    /// Drops entries equal to an earlier one, keeping first-occurrence order, so one slot is not
    /// replaced twice.
    /// </summary>
    private ArrayList FilterResultNodes(ArrayList xmlElements)
    {
      ArrayList resXmlElements = new ArrayList();
      if (xmlElements == null || xmlElements.Count == 0)
        return resXmlElements;

      for (int i = 0; i < xmlElements.Count; i++)
      {
        if (!resXmlElements.Contains(xmlElements[i]))
          resXmlElements.Add(xmlElements[i]);
      }
      return resXmlElements;
    }
    /// <summary>
    /// Param elements in paramNames order, the desired new order; names without a param element are
    /// skipped, so the list can be shorter than paramNames.
    /// </summary>
    private ArrayList GetSourceNodes(SP.XmlDocComment xmlDocComment, StringCollection paramNames)
    {
      ArrayList result = new ArrayList();

      if (xmlDocComment == null || paramNames == null || paramNames.Count == 0)
        return result;

      for (int i = 0; i < paramNames.Count; i++)
      {
        SP.XmlElement xmlElement = GetXmlElement(xmlDocComment, SP.XmlElementType.Parameter, STR_DefaultParamAttrName, paramNames[i]);

        if (xmlElement != null)
          result.Add(xmlElement);
      }
      return result;
    }
    /// <summary>
    /// Param elements in current document order, limited to names in paramNames; these are the
    /// slots that receive the source elements.
    /// </summary>
    private ArrayList GetResultNodes(SP.XmlDocComment xmlDocComment, StringCollection paramNames)
    {
      ArrayList result = new ArrayList();

      if (xmlDocComment == null || paramNames == null || paramNames.Count == 0)
        return result;

      ArrayList paramElements = CollectXmlElements(xmlDocComment, SP.XmlElementType.Parameter);

      for (int i = 0; i < paramElements.Count; i++)
      {
        SP.XmlElement xmlElement = paramElements[i] as SP.XmlElement;
        if (xmlElement != null)
        {
          SP.XmlAttribute attr = GetAttribute(xmlElement, STR_DefaultParamAttrName, null);
          if (attr != null && paramNames.Contains(attr.Value))
            result.Add(xmlElement);
        }
      }
      return FilterResultNodes(result);
    }
    /// <summary>
    /// Puts sourceElement where resultElement was: the index is read before removal, and if the
    /// removed node was last, the element is appended instead of inserted.
    /// </summary>
    private void ChangeXmlElement(SP.XmlDocComment xmlComment, SP.XmlElement resultElement, SP.XmlElement sourceElement)
    {
      if (xmlComment == null || resultElement == null || sourceElement == null)
        return;
      if (!xmlComment.Nodes.Contains(resultElement))
        return;

      int index = xmlComment.Nodes.IndexOf(resultElement);
      xmlComment.RemoveNode(resultElement);
      if (index > xmlComment.NodeCount - 1)
        xmlComment.AddNode(sourceElement);
      else
        xmlComment.InsertNode(index, sourceElement);
    }
    /// <summary>
    /// Position for a param with no earlier sibling: at the first existing param, else after the
    /// summary, else before returns, else 0; -1 for a null comment. E.g. nodes summary, returns
    /// give 1.
    /// </summary>
    private int GetDefaultParamPosition(SP.XmlDocComment resultComment)
    {
      if (resultComment == null)
        return -1;

      if (resultComment.NodeCount == 0)
        return 0;

      for (int i = 0; i < resultComment.NodeCount; i++)
      {
        SP.XmlElement dNode = resultComment.Nodes[i] as SP.XmlElement;
        if (dNode != null && dNode.XmlElementType == SP.XmlElementType.Parameter)
          return i;
      }
      SP.XmlElement summaryElement = GetXmlElement(resultComment, SP.XmlElementType.Summary, null, null);
      if (summaryElement != null)
        return resultComment.Nodes.IndexOf(summaryElement) + 1;

      SP.XmlElement returnsElement = GetXmlElement(resultComment, SP.XmlElementType.Returns, null, null);
      if (returnsElement != null)
        return resultComment.Nodes.IndexOf(returnsElement);
      return 0;
    }
    /// <summary>
    /// Places a param right after the nearest earlier name in paramNames that has a param element.
    /// E.g. names a, b, c with b at node 2 puts c at 3; the first name, an unknown name or no
    /// earlier element uses the default position.
    /// </summary>
    private int GetNewParamPosition(SP.XmlDocComment resultComment, StringCollection paramNames, string paramName)
    {
      int defaultPos = GetDefaultParamPosition(resultComment);

      if (resultComment == null || paramNames == null || paramName == null || !paramNames.Contains(paramName))
        return defaultPos;

      int paramIndex = paramNames.IndexOf(paramName);
      if (paramIndex == 0)
        return defaultPos;

      for (int i = paramIndex - 1; i >= 0; i--)
      {
        SP.XmlElement xmlElement = GetXmlElement(resultComment, SP.XmlElementType.Parameter, STR_DefaultParamAttrName, paramNames[i]);
        if (xmlElement != null)
          return resultComment.Nodes.IndexOf(xmlElement) + 1;
      }
      return defaultPos;
    }
    /// <summary>
    /// All operations but InnerChanging drop the existing returns element. PutParameter and
    /// ChangeParameters also remove the param named returnParamName and append an empty returns.
    /// TakeParameter and ChangeParameters insert a param named from the old return type when there
    /// was one.
    /// </summary>
    private void CorrectReturnParameter(SP.XmlDocComment resultComment, StringCollection paramNames, string returnParamName, ReturnParamOperation paramOperation)
    {
      SP.XmlElement returnExpr = GetXmlElement(resultComment, SP.XmlElementType.Returns, null, null);
      SP.XmlElement returnParam = GetXmlElement(resultComment, SP.XmlElementType.Parameter, STR_DefaultParamAttrName, returnParamName);

      if (returnExpr != null && paramOperation != ReturnParamOperation.InnerChanging)
        resultComment.RemoveNode(returnExpr);

      if (paramOperation == ReturnParamOperation.PutParameter || paramOperation == ReturnParamOperation.ChangeParameters)
      {
        if (returnParam != null)
          resultComment.RemoveNode(returnParam);
        SP.XmlElement freeReturn = new SP.XmlElement("returns");
        resultComment.AddNode(freeReturn);
      }
      if (_OldReturnType != null && _OldReturnType.Length > 0)
      {
        if (paramOperation == ReturnParamOperation.TakeParameter || paramOperation == ReturnParamOperation.ChangeParameters)
        {
          string newParamName = RefactorUtils.GenerateParamNameByType(_OldReturnType);
          SP.XmlElement paramElement = new SP.XmlElement("param");
          SP.XmlAttribute xmlAttr = new SP.XmlAttribute(STR_DefaultParamAttrName);
          xmlAttr.Value = newParamName;
          paramElement.AddDetailNode(xmlAttr);
          // If the generated name is not in paramNames, the default param position is used.
          int pos = GetNewParamPosition(resultComment, paramNames, newParamName);
          resultComment.InsertNode(pos, paramElement);
        }
      }
    }
    /// <summary>
    /// With None the snapshot is regenerated unchanged and no name tags are added. Otherwise params
    /// are read from one clone in paramNames order and written into the other clone's matching
    /// slots. E.g. params a, b, c with names c, a, b: slots a, b, c receive c, a, b.
    /// </summary>
    private string GetXmlExpansion(StringCollection paramNames, string returnParamName, ReturnParamOperation paramOperation)
    {
      if (_InitialComment == null || paramNames == null)
        return "";

      if (paramOperation == ReturnParamOperation.None)
        return SolriNex.Language.GenerateXmlCode(_InitialComment);

      SP.XmlDocComment sourceComment = (SP.XmlDocComment)_InitialComment.Clone();
      SP.XmlDocComment resultComment = (SP.XmlDocComment)_InitialComment.Clone();

      ArrayList sourceNodes = GetSourceNodes(sourceComment, paramNames);
      ArrayList resultNodes = GetResultNodes(resultComment, paramNames);
      for (int i = 0; i < resultNodes.Count; i++)
        ChangeXmlElement(resultComment, resultNodes[i] as SP.XmlElement, sourceNodes[i] as SP.XmlElement);
      // Return handling and link marking run after reordering, so new param positions are computed
      // against the new order.
      CorrectReturnParameter(resultComment, paramNames, returnParamName, paramOperation);
      MarkParameterLinks(resultComment);

      return SolriNex.Language.GenerateXmlCode(resultComment);
    }
    #endregion

    #region public members
    /// <summary>
    /// Does nothing without paramNames or a code range. Old links are removed before the text is
    /// replaced, and new ones are created afterwards from the tag positions in the new text.
    /// </summary>
    public void ChangeParamsOrder(StringCollection paramNames, string returnParamName, ReturnParamOperation paramOperation)
    {
      if (paramNames == null || _CodeRange == null)
        return;

      string expansion = GetXmlExpansion(paramNames, returnParamName, paramOperation);
      // Keeps the range free of a trailing line terminator when the original had none; Trim also
      // removes leading whitespace.
      if (!_HadEndTerminator)
        expansion = expansion.Trim();
      ArrayList linkRanges = GetLinkRanges(ref expansion);
      _CodeRange.RemoveLinks();
      _CodeRange.Text = expansion;
      AddLinks(linkRanges);
    }
    public void ClearFields()
    {
    }
    #endregion

    #region public readonly properties
    public CodeRange CodeRange
    {
      get
      {
        return _CodeRange;
      }
    }
    public CodeEditor CodeEditor
    {
      get
      {
        return _CodeEditor;
      }
    }
    #endregion
  }
}
