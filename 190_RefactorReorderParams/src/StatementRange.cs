/*
 * Wraps one variable declaration or assignment that lies inside a CodeRange so it can be rewritten
 * in place, either as a plain assignment or as an initialized variable declaration. The
 * constructors record the statement's name, type and initializer text. They also create two text
 * references, one for the statement and one for the whole declaration, plus the link lists found
 * inside the name and the expression. Document ranges are rebased against the CodeRange's
 * SaveTextRange start before references and links are looked up. A rewrite replaces the statement
 * reference's text, then moves cloned name and expression links to the offsets the code generators
 * report, so the links follow the new text.
 */
using System.Collections;

using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_ReorderParams
{
  public class StatementRange
  {
    #region Constructors

    /// <summary>
    /// Shared setup for both public constructors, which run this first and then overwrite the name,
    /// expression, links and statement type as needed. _CodeRange must be assigned before the
    /// reference helpers below, because both read it.
    /// </summary>
    private StatementRange(CodeRange codeRange, LanguageElement element)
    {
      _CodeRange = codeRange;
      _CodeEditor = codeRange.CodeEditor;

      _Name = element.Name;
      _Expression = string.Empty;
      _Type = string.Empty;
      _InDeclarationList = false;
      _ContainsNecesserySpaces = false;

      // CreateStatementReference can set _ContainsNecesserySpaces through an out argument, so the
      // false default above must come before this call or the reported value would be lost.
      _StatementReference = CreateStatementReference(element);
      _TotalReference = CreateTotalReference(element);
      _NameLinks = null;
      _ExpressionLinks = null;
    }

    public StatementRange(CodeRange codeRange, Variable variable)
      : this(codeRange, (LanguageElement)variable)
    {
      _Type = variable.MemberType;
      _StatementType = StatementType.Variable;
      _InDeclarationList = variable.IsInDeclarationList;

      // Only an initialized variable captures its initializer; a bare declaration keeps an empty
      // expression and null link lists.
      if (variable is InitializedVariable)
      {
        InitializedVariable initializedVariable = variable as InitializedVariable;
        SourcePoint from = _CodeRange.SaveTextRange.Start;
        SourceRange nameRange = initializedVariable.NameRange;
        SourceRange expressionRange = initializedVariable.Expression.Range;
        SourceRange relativeExpressionRange = expressionRange.ExtractFromDocument(_CodeRange.SaveTextRange.Start);
        // The text is read with the absolute document range, while the link lookups use the
        // rebased ranges.
        _Expression = RefactorUtils.GetText(_CodeEditor.TextDocument, _CodeEditor.FileNode, expressionRange);
        _StatementType = StatementType.InitializedVariable;
        _NameLinks = _CodeRange.GetLinksInRange(nameRange.ExtractFromDocument(from));
        _ExpressionLinks = _CodeRange.GetLinksInRange(relativeExpressionRange);
        _FirstExpressionLinkOffset = GetFirstExpressionLinkOffset(relativeExpressionRange.Start, _ExpressionLinks);
      }
    }

    /// <summary>
    /// Name links are kept only when the left side is an ElementReferenceExpression with no child
    /// nodes. In that case the name becomes its source text; otherwise it stays element.Name and
    /// _NameLinks stays null.
    /// </summary>
    public StatementRange(CodeRange codeRange, Assignment assignment)
      : this(codeRange, (LanguageElement)assignment)
    {
      SourceRange expressionRange = assignment.Expression.Range;
      _Expression = RefactorUtils.GetText(_CodeEditor.TextDocument, _CodeEditor.FileNode, expressionRange);
      SourceRange relativeExpressionRange = expressionRange.ExtractFromDocument(_CodeRange.SaveTextRange.Start);
      _ExpressionLinks = _CodeRange.GetLinksInRange(relativeExpressionRange);      
      _StatementType = StatementType.Assignment;
      _FirstExpressionLinkOffset = GetFirstExpressionLinkOffset(relativeExpressionRange.Start, _ExpressionLinks);

      if (assignment.LeftSide is ElementReferenceExpression && (assignment.LeftSide.NodeCount == 0))
      {
        ElementReferenceExpression elementReferenceExpression = assignment.LeftSide as ElementReferenceExpression;
        _Name = RefactorUtils.GetText(_CodeEditor.TextDocument, _CodeEditor.FileNode, elementReferenceExpression.Range);
        _NameLinks = _CodeRange.GetLinksInRange(elementReferenceExpression.Range.ExtractFromDocument(_CodeRange.SaveTextRange.Start));
      }
    }

    #endregion Constructors

    #region Static Methods

    /// <summary>
    /// Returns null for a null variable instead of throwing; FromAssignment behaves the same way.
    /// </summary>
    public static StatementRange FromVariable(CodeRange codeRange, Variable variable)
    {
      if (variable == null)
        return null;

      return new StatementRange(codeRange, variable);
    }

    public static StatementRange FromAssignment(CodeRange codeRange, Assignment assignment)
    {
      if (assignment == null)
        return null;

      return new StatementRange(codeRange, assignment);
    }

    /// <summary>
    /// Returns null when the method is null or no matching variable is found.
    /// </summary>
    public static StatementRange FromMethod(CodeRange codeRange, Method method, string name)
    {
      if (method == null)
        return null;

      Variable variable = FindVariable(method, name);
      if (variable == null)
        return null;
      
      return FromVariable(codeRange, variable);
    }

    #endregion Static Methods

    #region Methods

    /// <summary>
    /// For a variable that shares a declaration with others, the reference spans from
    /// FirstVariable's start to LastVariable's end, so it covers the whole list rather than this
    /// one variable.
    /// </summary>
    private TextReference CreateTotalReference(LanguageElement element)
    {
      if(element == null)
        return null;

      SourcePoint from = _CodeRange.SaveTextRange.Start;
      SourceRange elementRange = element.Range;  

      if(element is Variable)
      {
        Variable variable = (element as Variable);
        Variable firstVariable = variable.FirstVariable;
        Variable lastVariable = variable.LastVariable;
        
        elementRange = new SourceRange(firstVariable.Range.Start, lastVariable.Range.End);
      }
      return _CodeRange.CreateReference(elementRange.ExtractFromDocument(from));
    }

    /// <summary>
    /// Outside a declaration list the statement reference has the same span as the total reference.
    /// Inside one it covers only the range RefactorUtils.GetVariableRange gives for this variable.
    /// </summary>
    private TextReference CreateStatementReference(LanguageElement element)
    {
      if(element == null)
        return null;

      bool inDeclarationList = ((element is Variable) && ((Variable)element).IsInDeclarationList);
      if (!inDeclarationList)
        return CreateTotalReference(element);

      SourcePoint from = _CodeRange.SaveTextRange.Start;
      SourceRange elementRange = RefactorUtils.GetVariableRange((Variable)element, out _ContainsNecesserySpaces);
      return _CodeRange.CreateReference(elementRange.ExtractFromDocument(from));
    }

    /// <summary>
    /// Gives the distance from the expression start to the earliest-starting link, or -1 when there
    /// is no point or no link. Example: the expression starts at index 40 and links start at 46 and
    /// 43, so the result is 3.
    /// </summary>
    private int GetFirstExpressionLinkOffset(SourcePoint expressionPoint, ArrayList expressionLinks)
    {
      if(expressionPoint.IsEmpty || expressionLinks == null || expressionLinks.Count == 0)
        return -1;

      int expressionIndex = _CodeRange.ToIndex(expressionPoint);
      int lintStartPos = ((TextReference)expressionLinks[0]).StartPos;

      for (int i = 1; i < expressionLinks.Count; i++)
      {
        int curPos = ((TextReference)expressionLinks[i]).StartPos;
        if (curPos < lintStartPos)
          lintStartPos = curPos;
      }
      return lintStartPos - expressionIndex;
    }

    /// <summary>
    /// Searches only the method's direct child nodes and matches the name exactly; a null or empty
    /// name finds nothing.
    /// </summary>
    private static Variable FindVariable(Method method, string name)
    {
      if (method == null || name == null || name.Length == 0)
        return null;

      for (int i = 0; i < method.NodeCount; i++)
      {
        Variable variable = method.Nodes[i] as Variable;
        if (variable != null && variable.Name == name)
          return variable;
      }
      return null;
    }

    private string GetAssignmentText()
    {
      int namePos;
      int ecpressionPos;
      return GetAssignmentText(out namePos, out ecpressionPos);
    }

    /// <summary>
    /// namePos and expressionPos come from the generator and are offsets within the generated text.
    /// </summary>
    private string GetAssignmentText(out int namePos, out int expressionPos)
    {
      string assignmentCode = RefactorUtils.GenerateAssignmentCode(_Name, _Expression, out namePos, out expressionPos);
      return assignmentCode.Trim();
    }

    private string GetInitializedVariableText(TypeReferenceExpression type, out int namePos, out int expressionPos)
    {
      string assignmentCode = RefactorUtils.GenerateVariableCode(_Name, type, _Expression, out namePos, out expressionPos);
      return assignmentCode.Trim();
    }

    /// <summary>
    /// In Basic, a statement whose current text ends with a colon gets the colon appended to the
    /// new text so it is kept; other languages, or a missing reference, return the text unchanged.
    /// </summary>
    private string ProcessExpansion(string expansion)
    {
      if (expansion == null || expansion == string.Empty)
        return string.Empty;

      if (_CodeRange.CodeEditor.ActiveLanguage != "Basic" || _StatementReference == null)
        return expansion;

      if (!_StatementReference.Text.EndsWith(":"))
        return expansion;

      return expansion + ":";
    }

    private void RemoveAllReferencesFromRange(SourceRange range)
    {
      if(range.IsEmpty)
        return;

      _CodeRange.RemoveLinksReferencesFromRange(range);
    }

    /// <summary>
    /// Removes the statement's links, then empties its text. The text becomes a single space when
    /// GetVariableRange reported that spaces are needed, and the line is then removed if it is left
    /// empty.
    /// </summary>
    private void ClearStatementReference()
    {
      if(_StatementReference == null)
        return;

      RemoveAllReferencesFromRange(_StatementReference.Range);
      string newExpansion = string.Empty;
      if(_ContainsNecesserySpaces)
        newExpansion = " ";
      _StatementReference.Text = newExpansion;
      _CodeRange.RemoveEmptyLine(_StatementReference.Range.Start.Line);
    }

    private void ChangeStatementReference(string newExpansion)
    {
      if(_StatementReference == null)
        return;

      RemoveAllReferencesFromRange(_StatementReference.Range);

      newExpansion = ProcessExpansion(newExpansion);

      _StatementReference.Text = newExpansion;
    }

    /// <summary>
    /// Links are cloned and the start position is read before ChangeStatementReference, because
    /// that call removes every reference in the statement range. Offsets become CodeRange indexes
    /// by adding the statement start. Example: start 100, namePos 0 and expressionPos 4 with a
    /// first-link offset of 2 put the name links at 100 and the expression links at 106. A negative
    /// position leaves that group of links unrestored.
    /// </summary>
    private void ChangeStatementText(string newExpansion, int namePos, int expressionPos)
    {
      if(newExpansion == null)
        return;

      ArrayList nameRefences = SmartTextBuffer.CloneLinks(_NameLinks);
      ArrayList expressionReferences = SmartTextBuffer.CloneLinks(_ExpressionLinks);

      if (namePos >= 0)
      {
        namePos += _StatementReference.StartPos;
      }

      if (expressionPos >= 0)
      {
        expressionPos += _StatementReference.StartPos;
        if(_FirstExpressionLinkOffset > 0)
          expressionPos += _FirstExpressionLinkOffset;
      }

      ChangeStatementReference(newExpansion);
      
      if(namePos > -1)
      {        
        _CodeRange.MoveReferencesToIndex(nameRefences, namePos);
        _CodeRange.AddLinks(nameRefences);
      }
      
      if(expressionPos > -1)
      {       
        _CodeRange.MoveReferencesToIndex(expressionReferences, expressionPos);
        _CodeRange.AddLinks(expressionReferences);
      }
    }

    /// <summary>
    /// When the variable is in a declaration list, it is removed from the list, and if it had an
    /// initializer the assignment is pasted as its own line before the whole declaration. Otherwise
    /// an initialized variable is rewritten in place with its links moved, and a bare declaration
    /// is simply cleared.
    /// </summary>
    public void TransformToAssignment()
    {
      if (_StatementReference == null)
        return;

      if (_InDeclarationList)
      {
        ClearStatementReference();
        if (StatementType == StatementType.InitializedVariable)
        {
          SourcePoint total = _TotalReference.Range.Start;
          string newText = GetAssignmentText();
          newText = newText + "\r\n";
          _CodeRange.PasteText(newText, total, true);
        }
      }
      else
      {
        if (StatementType == StatementType.InitializedVariable)
        {
          int namePos = -1;
          int expressionPos = -1;
          string newText = GetAssignmentText(out namePos, out expressionPos);
          ChangeStatementText(newText, namePos, expressionPos);
        }
        else
        {
          ClearStatementReference();
        }
      }
    }

    /// <summary>
    /// Does nothing unless the statement is an Assignment; the given type goes to the generator to
    /// build the declaration.
    /// </summary>
    public void TransformToInitializedVariable(TypeReferenceExpression type)
    {
      if (_StatementReference == null || StatementType != StatementType.Assignment)
        return;

      int namePos;
      int expressionPos;
      string newText = GetInitializedVariableText(type, out namePos, out expressionPos);
      ChangeStatementText(newText, namePos, expressionPos);
    }

    #endregion Methods

    #region Fields

    private string _Name;
    private string _Type;
    private string _Expression;
    private StatementType _StatementType;
    private bool _InDeclarationList;
    private bool _ContainsNecesserySpaces;

    /// <summary>
    /// Covers the whole declaration, including any sibling variables; it is used as the paste point
    /// when an assignment is split out of a declaration list.
    /// </summary>
    private TextReference _TotalReference;
    /// <summary>
    /// The span that every rewrite replaces; when it is null, both transforms do nothing.
    /// </summary>
    private TextReference _StatementReference;
    private ArrayList _NameLinks;
    private ArrayList _ExpressionLinks;

    private CodeRange _CodeRange;
    private CodeEditor _CodeEditor;
    /// <summary>
    /// Result of GetFirstExpressionLinkOffset; it is added to expressionPos only when it is
    /// positive.
    /// </summary>
    private int _FirstExpressionLinkOffset;

    #endregion Fields

    #region Properties

    public string Name
    {
      get{return _Name;}
    }

    public string Type
    {
      get{return _Type;}
    }

    public string Expression
    {
      get{return _Expression;}
    }

    public StatementType StatementType
    {
      get { return _StatementType; }
    }

    public TextReference StatementReference
    {
      get{return _StatementReference;}
    }
    #endregion Properties
  }
}
