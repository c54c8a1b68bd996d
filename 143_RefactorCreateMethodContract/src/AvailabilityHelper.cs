/*
 * Decides whether the add-contract refactoring can be offered at the caret. IsAvailable first
 * rejects a caret that is empty, has a selection, or sits in a comment or on a region or
 * compiler-directive line. It then takes the enclosing method or property accessor from the code
 * context and requires the caret to lie inside its code body, before its first statement. Methods
 * must also not be abstract, extern or a destructor, and must have at least one parameter whose
 * type is not void. Last, it asks InfoUtils for reference-type or out parameters and reports
 * availability only when that list is non-empty.
 */
using System;
using System.Collections;

using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor.Core;

namespace Refactor_CreateMethodContract
{
  internal class AvailabilityHelper
  {
    /// <summary>
    /// True only when the active element is a Comment and the caret is set and not exactly on the
    /// comment's start point, so a caret placed right before a comment still counts as outside it.
    /// </summary>
    private static bool CaretInComment(LanguageElement active, SourcePoint caret)
    {
      Comment comment = active as Comment;
      if (comment == null)
        return false;
      return !caret.IsEmpty && caret != comment.Range.Start;
    }
    private static bool CaretInDirective(SourceRange range, SourcePoint caret)
    {
      SourcePoint start = range.Start;
      SourcePoint end = range.End;
      return !caret.IsEmpty &&
             ((!start.IsEmpty && caret.Line == start.Line && caret.Offset > start.Offset) ||
              (!end.IsEmpty && caret.Line == end.Line));
    }
    private static bool CaretInRegion(LanguageElement active, SourcePoint caret)
    {
      // Only the region's start and end lines are tested, so a caret in the body of a region is
      // not rejected here.
      LanguageElement region = SolriNex.Source.GetRegionAt(caret);
      return region != null && CaretInDirective(region.Range, caret);
    }
    private static bool CaretInDirective(SourcePoint caret)
    {
      SourceFile sourceFile = SolriNex.Source.ActiveFileNode as SourceFile;
      if (sourceFile == null) return false;
      // The directive tree comes from the active source file; if there is no file, no directive
      // root, or no directive at the caret, the caret is not in a directive.
      CompilerDirective compilerDirective = sourceFile.CompilerDirectiveRootNode;
      if (compilerDirective == null) return false;
      CompilerDirective directive = compilerDirective.GetChildAt(caret) as CompilerDirective;
      if (directive == null) return false;
      return CaretInDirective(directive.Range, caret);
    }
    /// <summary>
    /// Any selection disables the refactoring outright, before any comment or directive checks run.
    /// </summary>
    private static bool GetCaretAvailability(LanguageElement active, SourcePoint caret, bool selectionExists)
    {
      if (active == null || caret.IsEmpty || selectionExists)
        return false;
      return !CaretInComment(active, caret) && !CaretInRegion(active, caret) && !CaretInDirective(caret);
    }
    /// <summary>
    /// The code range starts after the opening brace. For bodies without braces, it starts after
    /// whichever ends last: the parameter list, the name or the return type. It ends at the start
    /// of the block end, and falls back to BlockCodeRange if either point is empty.
    /// </summary>
    private static SourceRange GetMethodCodeRange(Method method)
    {
      SourcePoint start = method.BlockStart.End;
      if (start.IsEmpty || method.BlockType != DelimiterBlockType.Braces)
      {
        start = method.ParamCloseRange.End;
        if (method.NameRange.End > start)
          start = method.NameRange.End;
        if (method.TypeRange.End > start)
          start = method.TypeRange.End;
      }
      SourcePoint end = method.BlockEnd.Start;
      if (!start.IsEmpty && !end.IsEmpty)
        return new SourceRange(start, end);
      return method.BlockCodeRange;
    }
    private static int GetFirstEmptyLine(PropertyAccessor accessor)
    {
      TextDocument doc = accessor.Document as TextDocument;
      if (doc == null) return 0;

      int currentLine = accessor.NameRange.Start.Line;
      if (accessor.ParameterCount > 0)
      {
        SourcePoint parameterEnd = accessor.Parameters[accessor.ParameterCount - 1].Range.End;
        currentLine = parameterEnd.Line;
      }
      currentLine++;

      string strLine = doc.GetLine(currentLine);
      strLine = strLine.Trim();
      if (strLine.Length == 0)
        return currentLine;

      return 0;
    }
    private static SourceRange GetAccessorCodeRange(PropertyAccessor accessor)
    {
      SourcePoint start = accessor.BlockStart.End;
      // For accessors without braces, the start is the end of the parentheses, or the block start
      // when there are none. A blank line right after the header that comes before that start
      // moves the start to column 1 of that line, so a caret there still counts as code.
      if (start.IsEmpty || accessor.BlockType != DelimiterBlockType.Braces)
      {
        start = accessor.ParensRange.End;
        if (start.IsEmpty)
          start = accessor.BlockRange.Start;
        int emptyLine = GetFirstEmptyLine(accessor);
        if (emptyLine > 0 && emptyLine < start.Line)
          start = new SourcePoint(emptyLine, 1);
      }
      SourcePoint end = accessor.BlockEnd.Start;
      if (!start.IsEmpty && !end.IsEmpty)
        return new SourceRange(start, end);
      return accessor.BlockCodeRange;
    }
    /// <summary>
    /// An empty code range never contains the caret, so such methods are rejected.
    /// </summary>
    private static bool InMethodCode(SourcePoint caret, Method method)
    {
      if (method == null) return false;
      SourceRange rangeCode = GetMethodCodeRange(method);
      return !rangeCode.IsEmpty && rangeCode.Contains(caret);
    }
    private static bool InAccessorCode(SourcePoint caret, PropertyAccessor accessor)
    {
      if (accessor == null) return false;
      SourceRange rangeCode = GetAccessorCodeRange(accessor);
      return !rangeCode.IsEmpty && rangeCode.Contains(caret);
    }
    /// <summary>
    /// The caret must be past the end of the last detail node; an element with no detail nodes
    /// passes.
    /// </summary>
    private static bool AfterDetailNodes(SourcePoint caret, LanguageElement element)
    {
      if (element == null) return false;
      LanguageElement lastDetail = element.LastDetail;
      if (lastDetail == null)
        return true;
      else
        return lastDetail.Range.End < caret;
    }
    /// <summary>
    /// Only the first node that is not a comment or a constructor initializer is compared: the
    /// caret must be at or before its start. With no such node, any caret passes.
    /// </summary>
    private static bool BeforeNodes(SourcePoint caret, LanguageElement element)
    {
      if (element == null) return false;
      for (int i = 0; i < element.NodeCount; i++)
      {
        LanguageElement node = element.Nodes[i] as LanguageElement;
        if (node != null && !(node is Comment) && !(node is ConstructorInitializer))
        {
          SourcePoint start = node.Range.Start;
          return caret <= start;
        }
      }
      return true;
    }
    /// <summary>
    /// Counts parameters whose type text is not "void". The type is lowercased first in
    /// case-insensitive languages, so "Void" also matches. Entries that are not Param, or that have
    /// a null type, are skipped, so a method whose only parameter is typed void yields 0.
    /// </summary>
    private static int GetNotVoidParametersCount(Method method)
    {
      if (method == null) return 0;
      string strVoid = "void";
      int count = 0;
      for (int i = 0; i < method.ParameterCount; i++)
      {
        Param param = method.Parameters[i] as Param;
        if (param == null) continue;
        string paramType = param.ParamType;
        if (paramType == null) continue;
        if (!SolriNex.Language.IsCaseSensitive)
          paramType = paramType.ToLower();
        if (paramType != strVoid)
          count++;
      }
      return count;
    }
    /// <summary>
    /// Abstract, extern and destructor methods, and methods with no non-void parameter, fail before
    /// any caret position test.
    /// </summary>
    private static bool MethodIsValid(Method method, SourcePoint caret)
    {
      if (method == null) return false;
      if (method.HasCharacteristics(MethodCharacteristics.Abstract | MethodCharacteristics.Extern) || method.IsDestructor)
        return false;
      int nonVoidParams = GetNotVoidParametersCount(method);
      if (nonVoidParams <= 0)
        return false;
      return BeforeNodes(caret, method) && AfterDetailNodes(caret, method) && InMethodCode(caret, method);
    }
    private static bool AccessorIsValid(PropertyAccessor accessor, SourcePoint caret)
    {
      // Accessors skip the detail-node and parameter-count checks that methods must pass.
      if (accessor == null) return false;
      return BeforeNodes(caret, accessor) && InAccessorCode(caret, accessor);
    }
    /// <summary>
    /// True only for a constructor whose parent type declaration is a struct.
    /// </summary>
    private static bool IsInsideStructureConstructor(Method method)
    {
      if (method == null) return false;
      if (method.MethodType != MethodTypeEnum.Constructor)
        return false;
      LanguageElement container = method.GetParentTypeDeclaration();
      if (container == null)
        return false;
      return container is Struct;
    }
    private static bool GetRefParamsAvailability(IHasParameters hasParameters, CheckType checkType)
    {
      // For Exit checks, struct constructors are never offered.
      if (checkType == CheckType.Exit)
      {
        if (IsInsideStructureConstructor(hasParameters as Method))
          return false;
      }
      bool isRefactoringOn;
      ArrayList refparams = InfoUtils.GetReferenceTypeParameters(hasParameters, checkType, out isRefactoringOn);
      return refparams != null && refparams.Count > 0;
    }
    private static bool GetOutParamsAvailability(IHasParameters hasParameters)
    {
      // Only methods are checked for out parameters; accessors always yield false.
      if (!(hasParameters is Method))
        return false;
      bool isRefactoringOn;
      Method method = (Method)hasParameters;
      ArrayList outparams = InfoUtils.GetOutTypeParameters(method, true, out isRefactoringOn);
      return outparams != null && outparams.Count > 0;
    }
    private static bool GetParametersAvailability(IHasParameters hasParameters, ParamsType paramType, CheckType checkType)
    {
      // Any value other than Out goes to the reference-parameter check.
      if (paramType == ParamsType.Out)
        return GetOutParamsAvailability(hasParameters);
      return GetRefParamsAvailability(hasParameters, checkType);
    }
    public static bool IsAvailableForRefParameters(RefactoringContext context, CheckType checkType)
    {
      return IsAvailable(context, ParamsType.Ref, checkType);
    }
    /// <summary>
    /// Out checks pass CheckType.Exit, which the out path does not read.
    /// </summary>
    public static bool IsAvailableForOutParameters(RefactoringContext context)
    {
      return IsAvailable(context, ParamsType.Out, CheckType.Exit);
    }
    public static bool IsAvailable(RefactoringContext context, ParamsType paramType, CheckType checkType)
    {
      if (!GetCaretAvailability(context.Element, context.CaretPoint, context.SelectionExists))
        return false;
      LanguageElement active = InfoUtils.GetActiveMethodOrPropertyAccessor(context.CodeActive);
      // The as casts give null for the other kind, and both validators return false on null, so
      // this passes if the active element is either a valid method or a valid accessor.
      if (!MethodIsValid(active as Method, context.CaretPoint) &&
          !AccessorIsValid(active as PropertyAccessor, context.CaretPoint))
        return false;
      if (active is PropertyAccessor)
        return GetParametersAvailability(active as PropertyAccessor, paramType, checkType);
      return GetParametersAvailability(active as Method, paramType, checkType);
    }
  }
}
