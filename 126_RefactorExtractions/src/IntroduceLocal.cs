/*
 * Introduces a local variable for a chosen expression and replaces that expression with the new
 * variable's name. Refactor first calls GetRefactoringInfo, which finds the scope and the
 * expressions to replace, picks where the declaration goes, and builds the variable's name and
 * declaration code. If the options say so, a picker location can then move the insertion point.
 * Apply then edits the document: it inserts the declaration, swaps every replaced range for the
 * name, and links all of them to the declaration. For an indexer with a setter whose result is a
 * value type, it also writes the local back. GetIntroduceLocalSmartPaste builds only a declaration
 * string with text commands for a paste.
 */
using System;
using System.Collections;
using System.Text;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.ZenmeRix.Constants;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Diagnostics;
using DevExpress.SolriNex.StructuralParser.CodeAnalysis;

namespace Refactor_Extractions
{
  public class IntroduceLocal
  {
    /// <summary>
    /// Suffix added when the suggested name equals the target's own name; for example, target
    /// "count" becomes "countVariable", which is then made unique.
    /// </summary>
    const string StrVariable = "Variable";

    #region Construction
    public IntroduceLocal(IntroduceLocalOptions options)
    {
      _Options = options;
    }
    #endregion

    #region Instance methods
    #region Query methods
    /// <summary>
    /// Returns every expression in scope whose value the collector finds identical to the given
    /// one; used only when all occurrences are to be replaced.
    /// </summary>
    private static LanguageElementCollection FindExpressionsIdenticalTo(LanguageElement scope, Expression expression)
    {
      IdenticalExpressionsCollector collector = new IdenticalExpressionsCollector();
      return collector.GetIdenticalValueExpressions(scope, expression);
    }

    /// <summary>
    /// Returns the first linked identifier in the range, or null with a logged warning when there
    /// is none; callers must handle null.
    /// </summary>
    private ILinkedIdentifier FindFirst(TextDocument textDocument, SourceRange variableRange)
    {
      ILinkedIdentifier[] linkedIdentifiers = SolriNex.LinkedIdentifiers.Find(textDocument, variableRange);
      ILinkedIdentifier result = null;

      if (linkedIdentifiers == null || linkedIdentifiers.Length == 0)
      {
        Log.SendWarning("Unable to find linked identifier.");
      }
      else
      {
        result = linkedIdentifiers[0];
      }

      return result;
    }

    private static bool IsMethodOrAccessor(LanguageElement element)
    {
      return element is Method || element is Accessor;
    }

    /// <summary>
    /// True when the target uses any declaration that is not a parameter whose parent is a
    /// MemberWithParameters. That covers ordinary locals, and it decides whether the top-of-block
    /// position may be used.
    /// </summary>
    private static bool ReadsLocals(Expression target)
    {
      LanguageElementCollection used = SourceUtils.GetUsedLocalDeclarations(target);
      for (int i = 0; i < used.Count; i++)
        if (((BaseVariable)used[i]).Visibility != MemberVisibility.Param || !(used[i].Parent is MemberWithParameters))
          return true;
      return false;
    }

    /// <summary>
    /// An empty or null reference list is satisfied by any block, but a null block satisfies
    /// nothing else; otherwise the block must contain every reference.
    /// </summary>
    private bool BlockContainsAllElements(LanguageElement element, LanguageElementCollection references)
    {
      if (references == null || references.Count == 0)
        return true;
      if (element == null)
        return false;
      for (int i = 0; i < references.Count; i++)
      {
        if (!element.Contains(references[i]))
          return false;
      }
      return true;
    }

    /// <summary>
    /// Returns the element itself when it is a method or accessor. Otherwise it climbs from the
    /// parent to the nearest ParentingStatement, anonymous method expression, method or accessor,
    /// or returns null at the root.
    /// </summary>
    private LanguageElement GetParentBlockOrMethodOrAccessor(LanguageElement element)
    {
      if (element == null)
        return null;
      if (IsMethodOrAccessor(element))
        return element;
      LanguageElement parent = element.Parent;
      while (parent != null && !(parent is ParentingStatement || parent is AnonymousMethodExpression))
      {
        if (IsMethodOrAccessor(parent))
          break;
        parent = parent.Parent;
      }
      return parent;
    }

    private bool HasBlockDelimiters(LanguageElement element)
    {
      if (element == null)
        return false;
      if (!(element is DelimiterCapableBlock))
        return false;
      DelimiterCapableBlock block = (DelimiterCapableBlock)element;
      return block.HasDelimitedBlock;
    }

    /// <summary>
    /// A switch body and a one-line if or else cannot take an extra statement directly, so the
    /// search climbs further out.
    /// </summary>
    private bool CanHoldNewDeclaration(LanguageElement element)
    {
      if (element is Switch)
        return false;
      if (element is If)
      {
        If ifBlock = (If)element;
        if (ifBlock.IsOneLine)
          return false;
      }
      if (element is Else)
      {
        Else elseBlock = (Else)element;
        if (elseBlock.IsOneLine)
          return false;
      }
      return true;
    }

    /// <summary>
    /// A case label starts a switch section, so a declaration is not put ahead of one; this forces
    /// the search to climb past the switch.
    /// </summary>
    private bool NewDeclarationCanBeBefore(LanguageElement element)
    {
      if (element is Case)
        return false;
      return true;
    }

    /// <summary>
    /// In a declaration list such as "int a = 1, b = x * 2;", the first variable is returned so
    /// that the insertion goes before the whole declaration rather than between a and b.
    /// </summary>
    private LanguageElement GetStartVariableIfNeeded(LanguageElement element)
    {
      Variable var = element as Variable;
      if (var == null || !var.IsInDeclarationList)
        return element;
      return DeclarationsHelper.GetFirstVariableFromList(var);
    }

    /// <summary>
    /// Starts at the statement holding the target, then climbs block by block until a block
    /// contains every reference and can take the declaration ahead of the current element. The
    /// climb stops at the method or accessor. Returns null when no statement is left.
    /// </summary>
    private CodeInsertionPoint GetBestInsertionPoint(Expression target, LanguageElementCollection references)
    {
      if (target == null)
        return null;
      LanguageElement parentStatement = target.GetParentStatementOrVariable();
      
      parentStatement = GetStartVariableIfNeeded(parentStatement);

      // QueryIdent elements are stepped over by moving to the statement or variable of their
      // parent, until a non-QueryIdent element or the root is reached.
      while (parentStatement != null && parentStatement is QueryIdent)
      {
        parentStatement = parentStatement.Parent;
        if (parentStatement == null)
          break;
        parentStatement = parentStatement.GetParentStatementOrVariable();
      }
      
      LanguageElement previousParent = parentStatement;
      LanguageElement parentBlock = GetParentBlockOrMethodOrAccessor(previousParent);
      // Each failed test moves one level out; the loop also leaves as soon as the next block is
      // the method or accessor itself, so the declaration stays inside the member body.
      while (parentBlock != null && (!BlockContainsAllElements(parentBlock, references) ||
          !CanHoldNewDeclaration(parentBlock) || !NewDeclarationCanBeBefore(previousParent) ||
          parentBlock.HasInDetails(previousParent) ))
      {
        previousParent = parentBlock;
        parentBlock = GetParentBlockOrMethodOrAccessor(previousParent);
        if (IsMethodOrAccessor(parentBlock))
          break;
      }

      parentStatement = previousParent;
      // Elements that complete their previous sibling are walked back to the sibling they
      // complete, so the declaration is placed ahead of the whole construct and does not split it.
      while (parentStatement != null && parentStatement.CompletesPrevious)
        parentStatement = parentStatement.PreviousCodeSibling;
      if (parentStatement == null)
        return null;
      // An anonymous method expression is not a statement, so the point moves to the statement or
      // variable that encloses it.
      if (parentStatement is AnonymousMethodExpression)
        parentStatement = parentStatement.GetParentStatementOrVariable();

      return new CodeInsertionPoint(parentStatement);
    }

    /// <summary>
    /// Collects one range per expression, widened to the surrounding parentheses when the parent is
    /// parenthesized: "(a + b)" is replaced with the parentheses included. Each range is bound to
    /// the document so it follows later edits, and RemoveRangesBinding must undo that.
    /// </summary>
    private ArrayList CalculateRangesToReplace(LanguageElementCollection identical, TextDocument textDocument)
    {
      ArrayList rangesToReplace = new ArrayList();
      if (identical == null || textDocument == null)
        return rangesToReplace;
      for (int i = 0; i < identical.Count; i++)
      {
        Expression expression = identical[i] as Expression;
        SourceRange range = expression.Range.Clone();
        if (expression.Parent is ParenthesizedExpression)
          range = expression.Parent.Range.Clone();
        range.BindToCode(textDocument);
        rangesToReplace.Add(range);
      }
      return rangesToReplace;
    }

    Expression GetFirstExpression(LanguageElementCollection expressions)
    {
      Expression firstExpression = null;
      if (expressions == null)
        return firstExpression;
      for (int i = 0; i < expressions.Count; i++)
      {
        Expression expression = (Expression)expressions[i];
        if (firstExpression == null)
          firstExpression = expression;
        else
          if (firstExpression.StartsAfter(expression.Range.End))
          firstExpression = expression;
      }
      return firstExpression;
    }

    private string EmbedInParens(string expression)
    {
      return string.Format("({0})", expression);
    }

    /// <summary>
    /// Builds a declaration with no written type, used when the resolved type holds an anonymous
    /// type. The name carries caret, link and block-anchor commands for the text expansion that
    /// inserts it.
    /// </summary>
    private string GetImplicitVariableCodeString(string name, string init)
    {
      string initialization = TextCommands.Caret + TextCommands.Link(name) + TextCommands.BlockAnchor;
      if (Options.EmbedInParens)
        init = EmbedInParens(init);
      ElementBuilder builder = SolriNex.Language.GetActiveElementBuilder();
      builder.AddImplicitVariable(null, initialization, init);
      return builder.GenerateCode();
    }

    /// <summary>
    /// Built-in types are written with the language's simple type name; function pointer types are
    /// excluded from that. For any other type the name stays empty and the full type reference is
    /// put on the built variable instead.
    /// </summary>
    private string GetVariableCodeString(string name, TypeReferenceExpression typeRef, string init)
    {
      string initialization = TextCommands.Caret + TextCommands.Link(name) + TextCommands.BlockAnchor;
      string tmpTypeName = typeRef.Name;
      string typeName = string.Empty;
      if (SolriNex.Language.IsBuiltInType(tmpTypeName) && !(typeRef is FunctionPointerTypeReference))
      {
        typeName = SolriNex.Language.GetSimpleTypeName(tmpTypeName);
      }
      if (Options.EmbedInParens)
        init = EmbedInParens(init);
      ElementBuilder builder = SolriNex.Language.GetActiveElementBuilder();
      InitializedVariable variable = builder.AddInitializedVariable(null, typeName, initialization, init);
      if (typeName.Length == 0)
        variable.MemberTypeReference = typeRef;
      return builder.GenerateCode();
    }

    /// <summary>
    /// In Basic, square brackets are stripped from the name; other languages keep it unchanged.
    /// Null becomes an empty string.
    /// </summary>
    private string RemoveEscapes(string name)
    {
      if (name == null)
        return string.Empty;
      string tmpName = name;

      if (SolriNex.Language.Active == "Basic")
      {
        tmpName = tmpName.Replace("[", string.Empty);
        tmpName = tmpName.Replace("]", string.Empty);
      }
      return tmpName;
    }

    /// <summary>
    /// Uses the suggested name when suggestions are on, and falls back to the default name when the
    /// result is empty. The name is then formatted and made unique. If the unique name equals the
    /// target's own name (compared with the language's case rules) and was not the default,
    /// StrVariable is appended and the name is made unique again.
    /// </summary>
    private string GetVariableName(Expression target)
    {
      bool defaultNameWasUsed = false;
      string name = string.Empty;

      if (Options.TryToSuggestName)
      {
        name = NamingHeuristics.SuggestExpressionName(target);

        if (name == string.Empty)
        {
          name = Options.DefaultName;
          defaultNameWasUsed = true;
        }
      }

      name = RemoveEscapes(name);

      if (name == string.Empty)
      {
        name = Options.DefaultName;
        defaultNameWasUsed = true;
      }

      bool isLanguageCaseSensitive = SolriNex.Language.IsLanguageCaseSensitive(target);
      name = NamingHeuristics.FormatVariableName(target, name);
      string uniqueName = GetUniqueName(target, name, isLanguageCaseSensitive);
      if (Options.TryToSuggestName && (string.Compare(target.Name, uniqueName, !isLanguageCaseSensitive) == 0) && !defaultNameWasUsed)
        name = GetUniqueName(target, name + StrVariable, isLanguageCaseSensitive);
      else
        name = uniqueName;

      return name;
    }

    /// <summary>
    /// Checks for collisions first in the enclosing method, property or event, then in the type.
    /// The first scope that changes the name decides it; if neither changes it, the name is
    /// returned unchanged.
    /// </summary>
    private string GetUniqueName(Expression target, string name, bool isCaseSensitive)
    {
      LanguageElement parentScope = target.GetParentMethodOrPropertyOrEvent();
      string uniqueName = NameCollision.GetUniqueNameInsideScope(parentScope, name, isCaseSensitive);
      if (uniqueName != name)
        return uniqueName;
      parentScope = target.GetParentTypeDeclaration();
      uniqueName = NameCollision.GetUniqueNameInsideScope(parentScope, name, isCaseSensitive);
      if (uniqueName != name)
        return uniqueName;
      return name;
    }

    private CodeInsertionPoint GetInsertionPoint(LanguageElementCollection expressionsToReplace, Expression target, bool replaceAll)
    {
      CodeInsertionPoint point = null;

      // The top of the method is kept for an expression that reads only the member's parameters; one
      // that reads a local gets the near-first-use point, after the locals it reads.
      if (Options.VariablePosition == VariablePosition.TopOfCurrentBlock && !ReadsLocals(target))
      {
        // The first node of the member body becomes the point; a member with no nodes leaves the
        // point null, which GetRefactoringInfo reports as an error.
        LanguageElement method = target.GetParentMethodOrAccessor();
        if (method != null && method.NodeCount > 0)
        {
          LanguageElement first = (LanguageElement)method.Nodes[0];
          point = new CodeInsertionPoint(first);
        }
      }
      else if (replaceAll)
      {
        // When replacing all occurrences, the search starts from the earliest one so the
        // declaration precedes every use.
        point = GetBestInsertionPoint(GetFirstExpression(expressionsToReplace),
          expressionsToReplace);
      }
      else
      {
        point = GetBestInsertionPoint(target, expressionsToReplace);
      }

      return point;
    }

    private void RemoveRangesBinding(ArrayList ranges)
    {
      if (ranges == null)
        return;
      for (int i = 0; i < ranges.Count; i++)
        ((SourceRange)ranges[i]).RemoveAllBindings();
    }

    /// <summary>
    /// Each bound range is cloned before editing, and links inside it are broken first so the
    /// replaced text leaves any earlier link list. An XML expression inside an HTML element becomes
    /// "&lt;%= name %&gt;"; anything else becomes the bare name. Each non-empty result joins the
    /// declaration's link list. Nothing happens when the name is empty.
    /// </summary>
    private void ReplaceAllExpressions(TextDocument textDocument, Expression target, ArrayList ranges, string variableName, ILinkedIdentifierList list)
    {
      if (ranges == null || textDocument == null || variableName == string.Empty)
        return;
      for (int i = 0; i < ranges.Count; i++)
      {
        SourceRange rangeToReplace = ((SourceRange)ranges[i]).Clone();

        // break all live links
        SolriNex.LinkedIdentifiers.BreakAllLinksInRange(textDocument, rangeToReplace);

        SourceRange tmpRange = SourceRange.Empty;
        if (target is XmlExpression && target.Parent is HtmlElement)
        {
          textDocument.SetText(rangeToReplace, "");
          SourceRange before = textDocument.InsertText(rangeToReplace.Start, "<%= ");
          tmpRange = textDocument.InsertText(before.End, variableName);
          textDocument.InsertText(tmpRange.End, " %>");
        }
        else
        {
          tmpRange = textDocument.SetText(rangeToReplace, variableName);
        }

        if (list != null && !tmpRange.IsEmpty)
          list.Add(tmpRange, true);
      }
    }

    private void SelectRange(TextDocument doc, SourceRange range)
    {
      if (doc == null || range == SourceRange.Empty)
        return;
      TextView textView = SolriNex.TextViews.Active;
      if (textView == null || textView.TextDocument != doc)
        return;
      textView.Selection.Set(range.Bottom, range.Top);
    }

    /// <summary>
    /// Inserts an optional block end tag, then the declaration at the point through a text
    /// expansion, then an optional block start tag. The declaration range is bound before the start
    /// tag goes in so that it tracks that insertion. Returns the range from the start tag, or the
    /// point, to the end of the declaration.
    /// </summary>
    private SourceRange InsertDeclaration(TextDocument document, CodeInsertionPoint point, BlockInformationArgs blockInfo, string code)
    {
      if (document == null || blockInfo == null)
        return SourceRange.Empty;

      SourceRange startRange = new SourceRange(point.Point, point.Point);
      SourceRange endRange = new SourceRange(point.Point, point.Point);

      if (! blockInfo.BlockEndPoint.IsEmpty)
        endRange = document.InsertText(blockInfo.BlockEndPoint, Environment.NewLine + blockInfo.BlockEndTag);

      SolriNex.Caret.MoveTo(point.Point);
      endRange = SolriNex.TextExpansions.Insert(code);
      endRange.BindToCode(document);

      if (! blockInfo.BlockStartPoint.IsEmpty)
        startRange = document.InsertText(blockInfo.BlockStartPoint, blockInfo.BlockStartTag + Environment.NewLine);

      SourceRange statementRange = new SourceRange(startRange.Start, endRange.End);
      endRange.RemoveAllBindings();
      return statementRange;
    }

    /// <summary>
    /// Yields the end of the statement-level ancestor of the last expression, measured under the
    /// common parent of all the expressions; null or empty input yields an empty point.
    /// </summary>
    private SourcePoint GetBackAssignInsertionPoint(LanguageElementCollection expressions)
    {
      if (expressions == null || expressions.Count == 0)
        return SourcePoint.Empty;
      int count = expressions.Count;
      Expression last = expressions[count-1] as Expression;
      LanguageElement commonParent = SourceModelUtils.GetCommonParent(expressions);
      return GetStatementInsertionPoint(commonParent, last);
    }

    /// <summary>
    /// Climbs from the expression's parent until the next parent is the scope or a method or
    /// accessor. The node found is the one whose end receives the back-assignment.
    /// </summary>
    private LanguageElement GetBlockLevelParentNode(LanguageElement scope, Expression expression)
    {
      if (expression == null)
        return null;
      LanguageElement parent = expression.Parent;
      while(parent != null && !IsMethodOrAccessor(parent.Parent))
      {
        if (parent.Parent == scope)
          break;
        parent = parent.Parent;
      }
      return parent;
    }

    private SourcePoint GetStatementInsertionPoint(LanguageElement scope, Expression expression)
    {
      LanguageElement parent = GetBlockLevelParentNode(scope, expression);
      if (parent == null)
        return SourcePoint.Empty;
      return parent.Range.End;
    }

    /// <summary>
    /// Builds "target = name" with the name as a link, prefixed with a newline so that it starts a
    /// new line after the point. The name's range then joins the declaration's link list.
    /// </summary>
    private void InsertBackAssignment(TextDocument doc, Expression target, SourcePoint point, string variableName, ILinkedIdentifierList linkList)
    {
      if (point.IsEmpty)
        return;
      string initialization = TextCommands.Link(variableName);
      ElementBuilder builder = SolriNex.Language.GetActiveElementBuilder();
      builder.AddAssignment(null, target, initialization);
      string code = Environment.NewLine + builder.GenerateCode();
      SolriNex.Caret.MoveTo(point);
      SourceRange range =SolriNex.TextExpansions.Insert(code);
      AddLinkToList(doc, range, linkList);
    }

    /// <summary>
    /// The expansion's own link is broken, and its range is moved into the declaration's list, so
    /// one edit of the name updates every use.
    /// </summary>
    private void AddLinkToList(TextDocument doc, SourceRange range, ILinkedIdentifierList linkList)
    {
      ILinkedIdentifier linkedIdentifier = FindFirst(doc, range);
      if (linkedIdentifier == null)
        return;
      SourceRange linkedRange = linkedIdentifier.Range;
      SolriNex.LinkedIdentifiers.BreakAllLinksInRange(doc, range);
      linkList.Add(linkedRange);
    }

    /// <summary>
    /// Unwraps any depth of parentheses, so "((a[i]))" yields a[i]; anything else yields null.
    /// </summary>
    IndexerExpression GetIndexerExpression(Expression target)
    {
      IndexerExpression indexerExpression = target as IndexerExpression;
      if (indexerExpression != null)
        return indexerExpression;
      ParenthesizedExpression paren = target as ParenthesizedExpression;
      if (paren != null)
        return GetIndexerExpression(paren.Expression);
      return null;
    }

    /// <summary>
    /// A value-type element read through an indexer is copied into the local, so changes to the
    /// local would not reach the element without writing it back.
    /// </summary>
    bool NeedToInsertBackAssignment(Expression target)
    {
      if (target == null)
        return false;
      IndexerExpression indexer = GetIndexerExpression(target);
      if (indexer == null)
        return false;
      return IsValueType(indexer);
    }

    /// <summary>
    /// Requires a setter first, then asks the resolver whether the indexer's resolved type is a
    /// value type.
    /// </summary>
    bool IsValueType(IndexerExpression indexer)
    {
      if (indexer == null)
        return false;
      ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
      IElement element = resolver.ResolveExpression(indexer);
      ITypeElement type = element as ITypeElement;

      if (!IndexerPropertyHasSetter(indexer))
        return false;

      return DefaultValueGenerator.IsValueType(type);
    }

    bool IndexerPropertyHasSetter(IndexerExpression indexer)
    {
      if (indexer == null)
        return false;
      IPropertyElement property = GetIndexerDeclaration(indexer);
      return property != null && property.SetMethod != null;
    }

    /// <summary>
    /// Resolves the qualifier's type and returns its first indexed property whose parameter count
    /// equals the argument count. Among overloads with the same count, the first one found wins.
    /// </summary>
    IPropertyElement GetIndexerDeclaration(IndexerExpression indexer)
    {
      if (indexer == null)
        return null;
      Expression qualifier = indexer.Qualifier;
      if (qualifier == null)
        return null;

      ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
      ITypeElement qualifierType = qualifier.Resolve(resolver) as ITypeElement;
      if (qualifierType == null)
        return null;

      int expectedArguments = indexer.Arguments.Count;
      foreach (IElement element in SourceModelUtils.GetElementEnumerator(qualifierType, ElementFilters.Property))
      {
        IPropertyElement property = element as IPropertyElement;
        if (property != null && property.IsIndexed && property.Parameters.Count == expectedArguments)
          return property;
      }
      return null;
    }

    /// <summary>
    /// Ranges and the back-assignment point are bound before any edit so that they follow the
    /// shifting text. Deletion of linked identifiers is locked for the whole edit. The finally
    /// block removes every binding and unlocks, even when an edit throws.
    /// </summary>
    private void Apply(TextDocument textDocument, Expression target, LanguageElement scope, CodeInsertionPoint insertionPoint, LanguageElementCollection expressionsToReplace, string variableName, string code)
    {
      SourcePoint backAssignPoint = SourcePoint.Empty;
      SourceRange scopeRange = scope.Range.Clone();
      scopeRange.BindToCode(textDocument);
      ArrayList rangesToReplace = CalculateRangesToReplace(expressionsToReplace, textDocument);
      SolriNex.LinkedIdentifiers.LockDelete();
      try
      {
        SolriNex.Caret.MoveTo(insertionPoint.Point);

        BlockInformationArgs blockInfo = SolriNex.Language.GetBlockNecessityInformation(insertionPoint.ParentParentingStatement);

        // Both values are computed before the declaration is inserted, while the syntax tree still
        // matches the text.
        bool needToInsertBackAssignment = NeedToInsertBackAssignment(target);

        backAssignPoint = GetBackAssignInsertionPoint(expressionsToReplace);
        if (! backAssignPoint.IsEmpty)
          backAssignPoint.BindToCode(textDocument);

        SourceRange range = InsertDeclaration(textDocument, insertionPoint, blockInfo, code);

        ILinkedIdentifier declarationLinkedIdentifier = FindFirst(textDocument, range);

        if (declarationLinkedIdentifier == null)
        {
          Log.SendWarning("Introduce Local declaraion linked identifier not found -- " + 
            "declaration and references will not be linked.");
        }

        ILinkedIdentifierList linkedIdentifierList = null;
        if (declarationLinkedIdentifier != null)
        {
          linkedIdentifierList = declarationLinkedIdentifier.List;
          // Linked identifier services are paused while replacements and the back-assignment are
          // added, and resumed before formatting.
          linkedIdentifierList.Options |= LinkedIdentifierListOptions.PauseLinkedIdentifierServices;
        }

        ReplaceAllExpressions(textDocument, target, rangesToReplace, variableName, linkedIdentifierList);

        if (needToInsertBackAssignment)
          InsertBackAssignment(textDocument, target, backAssignPoint, variableName, linkedIdentifierList);

        if (linkedIdentifierList != null)
          linkedIdentifierList.Options &= ~LinkedIdentifierListOptions.PauseLinkedIdentifierServices;

        textDocument.Format(scopeRange, false);

        // The selection runs from the end of the declared name back to its start.
        if (declarationLinkedIdentifier != null)
          textDocument.SelectText(declarationLinkedIdentifier.Range.End, declarationLinkedIdentifier.Range.Start);
      }
      finally
      {
        if (! backAssignPoint.IsEmpty)
          backAssignPoint.RemoveAllBindings();
        scopeRange.RemoveAllBindings();
        RemoveRangesBinding(rangesToReplace);
        SolriNex.LinkedIdentifiers.UnlockDelete();
        SolriNex.LinkedIdentifiers.Invalidate(textDocument);
      }
    }

    /// <summary>
    /// Keeps the first occurrence of each non-null element in its original order; duplicates are
    /// found through a Hashtable keyed by the element. Null input returns null.
    /// </summary>
    static LanguageElementCollection RemoveDuplicateLocals(LanguageElementCollection locals)
    {
      if (locals == null)
        return null;
      Hashtable table = new Hashtable();
      LanguageElementCollection result = new LanguageElementCollection();
      int n = locals.Count;
      for (int i = 0; i < n; i++)
      {
        LanguageElement element = locals[i];
        if (element == null)
          continue;
        if (table.ContainsKey(element))
          continue;
        result.Add(element);
        table.Add(element, null);
      }
      return result;
    }
        #endregion

    #region Public interface calls
    /// <summary>
    /// An accessor is its own scope. Otherwise the scope comes from the locals the target uses:
    /// none gives the given scope, one gives its declaration's parent, and several give their
    /// common parent. For "a + b" with a declared in the method body and b in a nested loop, the
    /// result is their common parent.
    /// </summary>
    public static LanguageElement GetIntroduceLocalScope(LanguageElement scope, Expression target)
    {
      if (scope is Accessor)
        return scope;
      
      LanguageElementCollection usedDeclarations = SourceUtils.GetUsedLocalDeclarations(target);
      usedDeclarations = RemoveDuplicateLocals(usedDeclarations);
      if (usedDeclarations == null || usedDeclarations.Count == 0)
        return scope;
      else if (usedDeclarations.Count == 1)
        return usedDeclarations[0].Parent;
      else
        return SourceModelUtils.GetCommonParent(usedDeclarations);
    }

    public static LanguageElementCollection GetExpressionsToReplace(LanguageElement scope, Expression target)
    {
      return GetExpressionsToReplace(scope, target, true);
    }

    /// <summary>
    /// With replaceAll off, only the target itself is replaced; otherwise every identical
    /// expression in the computed scope is replaced.
    /// </summary>
    public static LanguageElementCollection GetExpressionsToReplace(LanguageElement scope, Expression target, bool replaceAll)
    {
      LanguageElementCollection expressionsToReplace = new LanguageElementCollection();
      LanguageElement introduceLocalScope = GetIntroduceLocalScope(scope, target);

      // We should not replace expressions outside class scope
      if (ElementFilters.IsTypeOrNamespace(introduceLocalScope))
        introduceLocalScope = scope;

      if (replaceAll)
        expressionsToReplace = FindExpressionsIdenticalTo(introduceLocalScope, target);
      else
        expressionsToReplace.Add(target);
      return expressionsToReplace;
    }

    /// <summary>
    /// Fills every output; the scope is the enclosing method or accessor. For a parenthesized
    /// target the inner text is used, so "(x + 1)" gives "x + 1". XML literal text is quoted, and a
    /// type holding an anonymous type leads to an implicit declaration.
    /// </summary>
    public void GetRefactoringInfo(Expression target, TextDocument textDocument, bool replaceAll, out LanguageElement scope, out LanguageElementCollection identicalExpressions, out CodeInsertionPoint insertionPoint, out string variableName, out string newCode)
    {
      variableName = string.Empty;
      newCode = string.Empty;
      scope = target.GetParentMethodOrAccessor();
      identicalExpressions = GetExpressionsToReplace(scope, target, replaceAll);
      insertionPoint = GetInsertionPoint(identicalExpressions, target, replaceAll);
      // On failure the name and code stay empty and the insertion point may be null; Refactor
      // then stops.
      if (insertionPoint == null || insertionPoint.Point.IsEmpty)
      {
        Log.SendError("Could not get best insertion point.");
        return;
      }

      SourceRange range = target.Range;
      ParenthesizedExpression paren = target as ParenthesizedExpression;
      if ((paren != null) && (paren.Expression != null))
        range = paren.Expression.Range;

      string expressionCode = textDocument.GetText(range);
      XmlLiteralExtraction xle = target as XmlLiteralExtraction;
      if (xle != null)
        expressionCode = xle.QuoteValue(expressionCode);

      ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
      IElement element = resolver.ResolveExpression(target);
      if (element != null && SolriNex.Source.ContainsAnonymousType(element))
      {
        variableName = GetVariableName(target);
        newCode = GetImplicitVariableCodeString(variableName, expressionCode);
        return;
      }
      else
      {
        TypeReferenceExpression typeRef = SourceUtils.GetExpressionTypeReference(target);
        variableName = GetVariableName(target);
        newCode = GetVariableCodeString(variableName, typeRef, expressionCode);
      }
    }

    /// <summary>
    /// Does nothing for a null target or document. With picker positioning on, the picker's active
    /// element wins, then its top element, then its bottom element. No edit is made when no
    /// insertion point or code was produced.
    /// </summary>
    public void Refactor(Expression target, TextDocument textDocument, TargetPickerLocation pickerLocation, bool replaceAll)
    {
      if (target == null || textDocument == null)
        return;
      LanguageElement scope;
      LanguageElementCollection identicalExpressions;
      CodeInsertionPoint insertionPoint;
      string variableName;
      string newCode;

      GetRefactoringInfo(target, textDocument, replaceAll, out scope, out identicalExpressions, out insertionPoint, out variableName, out newCode);

      if (Options.VariablePosition == VariablePosition.UsePicker && pickerLocation != null)
      {
        if (pickerLocation.ActiveElement != null)
          insertionPoint = new CodeInsertionPoint(pickerLocation.ActiveElement);
        else if (pickerLocation.TopElement != null)
          insertionPoint = new CodeInsertionPoint(pickerLocation.TopElement);
        else if (pickerLocation.BottomElement != null)
          insertionPoint = new CodeInsertionPoint(pickerLocation.BottomElement);
      }

      if (insertionPoint == null || newCode.Length == 0)
        return;
      Apply(textDocument, target, scope, insertionPoint, identicalExpressions, variableName, newCode);
    }

    public string GetIntroduceLocalSmartPaste(Expression target, LanguageElement context, string text)
    {
      return GetIntroduceLocalSmartPaste(target, string.Empty, context, text);
    }

    /// <summary>
    /// A non-empty full type name gives the declared type directly; otherwise the type is inferred,
    /// and an exception is logged instead of thrown. The result is the declaration without its last
    /// line terminator, followed by text commands to go to the cut point and to place a marker and
    /// a link on the variable name.
    /// </summary>
    public string GetIntroduceLocalSmartPaste(Expression target, string fullTypeName, LanguageElement context, string text)
    {
      if (context == null)
        return string.Empty;
      LanguageElement scope = context.GetParentMethodOrAccessor();
      TypeReferenceExpression typeRef = null;
      string typeName = fullTypeName;
      if ( (typeName != null) && (typeName.Length > 0))
        typeRef = new TypeReferenceExpression(typeName);
      else
      {
        try
        {
          typeRef = SourceUtils.GetExpressionTypeReference(target);
        }
        catch (Exception exception)
        {
          Log.SendException(exception);
        }
      }
        
      string variableName = GetVariableName(target);
      string variableCode = GetVariableCodeString(variableName, typeRef, text);
      variableCode = SolriNex.StrUtil.RemoveLastLineTerminator(variableCode);
      string cutPointLink = string.Format("{0}{1}", SolriNex.TextCommands.Format("Marker"), SolriNex.TextCommands.Format("Link", variableName));
      StringBuilder builder = new StringBuilder(string.Empty);
      builder.Append(variableCode);
      builder.Append(SolriNex.TextCommands.Format("GotoCutPoint"));
      builder.Append(cutPointLink);
      return builder.ToString();
    }
    #endregion  //Public interface calls
    #endregion  //Instance methods

    #region Properties
    /// <summary>
    /// Settings read by naming, insertion position and parenthesizing; they are set through the
    /// constructor or this property.
    /// </summary>
    IntroduceLocalOptions _Options;
    public IntroduceLocalOptions Options
    {
      get { return _Options; }
      set { _Options = value; }
    }

    #endregion
  }
}
