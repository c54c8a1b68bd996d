/*
 * Renames a local variable or parameter inside the code block that encloses it. GetTargetCodeBlock
 * picks the scope. GetDeclaration either follows a reference back to its local declaration or maps
 * an XML doc param attribute to the matching parameter. GetRangesToRename then gathers the
 * declaration name, matching param and paramref doc entries, string arguments of thrown exceptions
 * that equal the name, and every reference in scope. Where the language has separate prototypes
 * and implementations, it also renames the parameter in all related declarations and moves the
 * reference search into the implementation. IsAvailable runs the same lookups to decide whether
 * the command is offered at the caret.
 */
using System;
using System.Collections;

using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using DevExpress.Refactor.Core;
using UI = DevExpress.Refactor.Core.UI;

namespace Refactor_Renaming {
	public class RenameLocalRefactoring : BaseRenameRefactoring {
    /// <summary>
    /// Tag name used together with "paramref" when searching XML doc comments for mentions of a
    /// parameter.
    /// </summary>
    private const string STR_Param = "param";

		public RenameLocalRefactoring() {
    }
    /// <summary>
    /// Returns the first parameter of member whose name matches exactly (case-sensitive
    /// String.Compare), or null when member, its parameter list or a match is missing.
    /// </summary>
    private IParameterElement FindParameter(IWithParameters member, string name) {
      if (member == null)
        return null;
      IParameterElementCollection collection = member.Parameters;
      if (collection == null)
        return null;
      for (int i = collection.Count, j = 0; j < i; j++) {
        IParameterElement param = collection[j];
        if (param != null && String.Compare(param.Name, name) == 0)
          return param;
      }
      return null;
    }
    /// <summary>
    /// True for unqualified element or method references, the only kind that can resolve to a
    /// local; a qualified reference such as obj.x is rejected unless it reports IsMulOperator.
    /// </summary>
    private bool IsLocalReferenceExpression(LanguageElement active) {
      if (active == null)
        return false;
      if (!(active is ElementReferenceExpression || active is MethodReferenceExpression))
        return false;
      ReferenceExpressionBase referenceExpressionBase = active as ReferenceExpressionBase;
      if (referenceExpressionBase == null)
        return false;
      if (referenceExpressionBase != null) {
        IHasQualifier hasQualifier = (IHasQualifier)active;

        if (hasQualifier.Qualifier != null && !referenceExpressionBase.IsMulOperator)
          return false;
      }
      return true;
    }
    /// <summary>
    /// Resolves what the caret names. A local reference is followed to its declaration, and a param
    /// or paramref doc attribute with the caret inside its value is looked up by name among
    /// method's parameters. Anything else is returned unchanged, so a caret on the declaration
    /// itself yields that declaration.
    /// </summary>
    private LanguageElement GetDeclaration(LanguageElement active, LanguageElement method, SourcePoint caret) {
      if (active == null || method == null)
        return null;
      if (IsLocalReferenceExpression(active)) {
        return SolriNex.Refactoring.FindLocalDeclaration(active);
      } else if (active is XmlAttribute) {
        XmlAttribute xmlAttribute = (XmlAttribute)active;
        XmlElement element = active.Parent as XmlElement;
        if ((element.XmlElementType == XmlElementType.param || element.XmlElementType == XmlElementType.paramref)) {
          if (xmlAttribute.ValueRange.Contains(caret)) {
            return FindParameter(method as IWithParameters, xmlAttribute.Value) as LanguageElement;
          }
        }
      }
      return active;
    }
    /// <summary>
    /// Picks the block the rename is limited to. A doc-comment attribute uses the node the comment
    /// documents; otherwise the nearest enclosing lambda, then method, property or event; inside an
    /// HTML attribute with none of these, the whole file. Returns null when nothing fits, which
    /// makes IsAvailable return false.
    /// </summary>
    private LanguageElement GetTargetCodeBlock(LanguageElement active) {
      if (active == null)
        return null;
      if (active is XmlAttribute) {
        XmlAttribute xmlAttribute = (XmlAttribute)active;
        XmlDocComment xmlDocComment = xmlAttribute.GetParent(LanguageElementType.XmlDocComment) as XmlDocComment;
        if (xmlDocComment == null)
          return null;
        return xmlDocComment.TargetNode;
      }
      LanguageElement result = active.GetParent(LanguageElementType.LambdaExpression);
      if (result == null)
        result = active.GetParentMethod();
      if (result == null)
        result = active.GetParentProperty();
      if (result == null)
        result = active.GetParentEvent();
      if (result == null) {
        HtmlAttribute attribute = active.GetParent(LanguageElementType.HtmlAttribute) as HtmlAttribute;
        if (attribute != null)
          result = active.FileNode;
      }
      return result;
    }
    /// <summary>
    /// Empty ranges are skipped so an absent tag never counts as a hit.
    /// </summary>
    private bool RangeContainsPoint(SourceRange[] ranges, SourcePoint point) {
      for (int i = 0; i < ranges.Length; i++) {
        if (!ranges[i].IsEmpty && ranges[i].Contains(point)) {
          return true;
        }
      }
      return false;
    }
    /// <summary>
    /// True when the caret sits on a param or paramref mention of the parameter in target's doc
    /// comment, letting the command start from the comment.
    /// </summary>
    private bool IsOnXmlDocParam(LanguageElement target, LanguageElement declaration, SourcePoint caret) {
      XmlDocComment xmlDocComment = null;
      if (target is CodeElement)
        xmlDocComment = ((CodeElement)target).DocComment;
      if (xmlDocComment != null && declaration is Param) {
        SourceRange[] ranges = GetXmlParamSourceRanges(xmlDocComment, new string[] { STR_Param, "paramref" }, declaration.Name);
        return RangeContainsPoint(ranges, caret);
      }
      return false;
    }
    /// <summary>
    /// Strips quotes from a string literal's text. The literal "count", seven characters with its
    /// quotes, gives Substring(1, 5) = count; with a leading @ it is eight characters and gives
    /// Substring(2, 5). A literal too short for this throws inside Substring, and the text is then
    /// returned as is.
    /// </summary>
    private string GetStringExpressionName(string name) {
      if (SolriNex.StrUtil.IsNullOrEmpty(name))
        return String.Empty;
      char ch = name[0];
      int len = name.Length;
      try {
        if (ch == '@')
          return name.Substring(2, len - 3);
        return name.Substring(1, len - 2);
      } catch {
      }
      return name;
    }
    /// <summary>
    /// Matches a string literal passed directly to an object creation that is itself the operand of
    /// a throw statement, when its unquoted text equals the local's name, e.g. throw new
    /// ArgumentNullException("value") while renaming value.
    /// </summary>
    private bool IsExceptionArgumentExpression(Expression exp, LanguageElement active) {
      if (exp == null || active == null)
        return false;
      PrimitiveExpression primitiveExpression = exp as PrimitiveExpression;
      if (primitiveExpression == null || primitiveExpression.Parent == null)
        return false;
      if (primitiveExpression.PrimitiveType != PrimitiveType.String)
        return false;
      LanguageElement parent = primitiveExpression.Parent;
      if (!(parent is ObjectCreationExpression))
        return false;
      if (!(parent.Parent is Throw))
        return false;
      string name = GetStringExpressionName(primitiveExpression.Name);
      return name == active.Name;
    }
    /// <summary>
    /// Covers the literal's contents only: one column is dropped at each end for the quotes, plus
    /// one more at the start for an @ prefix, so only the text between the quotes gets replaced.
    /// </summary>
    private SourceRange GetStringRange(Expression exp) {
      if (exp == null)
        return SourceRange.Empty;
      SourcePoint start = exp.Range.Start;
      SourcePoint end = exp.Range.End;
      string name = exp.Name;
      char ch = name[0];
      if (ch == '@') {
        return new SourceRange(
          new SourcePoint(start.Line, start.Offset + 2),
          new SourcePoint(end.Line, end.Offset - 1));
      }
      return new SourceRange(
        new SourcePoint(start.Line, start.Offset + 1),
        new SourcePoint(end.Line, end.Offset - 1));
    }
    /// <summary>
    /// Adds the inner-text range of each matching exception argument among target's expressions;
    /// target must be a Member or nothing is added.
    /// </summary>
    private void AddExceptionArgumentRanges(FileSourceRangeCollection coll, LanguageElement target, LanguageElement active) {
      Member member = target as Member;
      if (member == null)
        return;
      foreach (Expression exp in member.AllExpressions) {
        if (IsExceptionArgumentExpression(exp, active)) {
          SourceRange range = GetStringRange(exp);
          if (!range.IsEmpty) {
            FileSourceRange item = new FileSourceRange(exp.FileNode, range);
            coll.Add(item);
          }
        }
      }
    }
    /// <summary>
    /// Adds each non-empty param and paramref name range from target's doc comment, and only when
    /// active is a Param.
    /// </summary>
    private void AddXmlDocRange(FileSourceRangeCollection coll, LanguageElement target, LanguageElement active) {
      XmlDocComment xmlDocComment = null;
      if (target is CodeElement)
        xmlDocComment = ((CodeElement)target).DocComment;
      if (xmlDocComment != null && active is Param) {
        SourceRange[] ranges = GetXmlParamSourceRanges(xmlDocComment, new string[] { STR_Param, "paramref" }, active.Name);
        for (int i = 0; i < ranges.Length; i++) {
          if (!ranges[i].IsEmpty) {
            FileSourceRange item = new FileSourceRange(active.FileNode, ranges[i]);
            coll.Add(item);
          }
        }
      }
    }
    /// <summary>
    /// For each method in the collection, adds the name of its parameter with the same name,
    /// covering prototypes and implementations that declare the parameter separately; non-method
    /// entries and methods without such a parameter are skipped.
    /// </summary>
    private void AddPrototypeImplementationNameRanges(FileSourceRangeCollection result, LanguageElement declaration, IElementCollection methods) {
      if (result == null || declaration == null || methods == null)
        return;
      for (int i = 0; i < methods.Count; i++) {
        IMethodElement method = methods[i] as IMethodElement;
        if (method != null) {
          IParameterElement param = FindParameter(method, declaration.Name);
          if (param != null) {
            FileSourceRange fsr = GetNameRange(param);
            if (fsr != null)
              result.Add(fsr);
          }
        }
      }
    }
    protected override SourceRange GetRangeToSelect(RefactoringContext context) {
      return GetRangeToSelect(context, true);
    }
    /// <summary>
    /// The scope ignores isPreview and depends only on the active element.
    /// </summary>
    protected override LanguageElement GetRenameScope(RefactoringContext context, bool isPreview) {
      return GetTargetCodeBlock(context.CodeActive);
    }
    protected override LanguageElement GetDeclaration(RefactoringContext context, bool isPreview) {
      LanguageElement scope = GetRenameScope(context, isPreview);
      LanguageElement active = GetActiveElement(context);
      return GetDeclaration(active, scope, context.CaretPoint);
    }
    /// <summary>
    /// Finds every reference to declaration within scope and adds their ranges through AddRanges.
    /// </summary>
    protected override void AddActiveFileReferenceRanges(FileSourceRangeCollection coll, IElement declaration, IElement scope, bool isPreview) {
      if (coll == null || declaration == null)
        return;
      ArrayList references = SolriNex.Refactoring.FindAllLocalReferences(scope as LanguageElement, declaration as LanguageElement);
      IElementCollection result = new IElementCollection();
      result.AddRange(references);
      AddRanges(coll, result);
    }
    /// <summary>
    /// Returns the first entry that is not a prototype and converts to a language element, or null
    /// when there is none.
    /// </summary>
    private LanguageElement GetImplementation(IElementCollection methods) {
      if (methods == null)
        return null;
      foreach (IElement method in methods) {
        if (!(method is IMethodPrototypeElement)) {
          LanguageElement result = method.ToLanguageElement();
          if (result != null)
            return result;
        }
      }
      return null;
    }
    /// <summary>
    /// Builds the full set of ranges to rename; returns an empty collection when no declaration or
    /// scope resolves.
    /// </summary>
    protected override FileSourceRangeCollection GetRangesToRename(RefactoringContext context, bool isPreview) {
      FileSourceRangeCollection result = new FileSourceRangeCollection();
      LanguageElement targetCodeBlock = GetRenameScope(context, isPreview);
      LanguageElement activeElement = GetActiveElement(context);
      LanguageElement declaration = GetDeclaration(activeElement, targetCodeBlock, context.CaretPoint);
      if (declaration == null || targetCodeBlock == null)
        return result;

      // A prototype's parameter name is skipped here because AddPrototypeImplementationNameRanges
      // adds it along with those of all related methods.
      if (!(declaration.Parent is IMethodPrototypeElement)) {
        FileSourceRange fsr = GetNameRange(declaration);
        if (fsr != null) {
          result.Add(fsr);
        }
      }
      AddXmlDocRange(result, targetCodeBlock, declaration);

      if (SolriNex.Language.SupportsPrototypesAndImplementations()) {
        IMethodElement methodElement = declaration.Parent as IMethodElement;
        if (methodElement != null) {
          IElementCollection methods = GetAllMethods(targetCodeBlock.Project, methodElement, isPreview);
          AddPrototypeImplementationNameRanges(result, declaration, methods);
          // A prototype has no body, so scope and declaration move to the implementation's
          // matching parameter, and the reference and exception-argument searches below run over
          // real code.
          if (methodElement is IMethodPrototypeElement) {
            LanguageElement impl = GetImplementation(methods);
            if (impl != null) {
              targetCodeBlock = impl;
              declaration = FindParameter(impl as IWithParameters, declaration.Name) as LanguageElement;
            }
          }
        }
      }
      // Both calls use the possibly switched scope and declaration.
      AddReferenceRanges(result, declaration, targetCodeBlock, isPreview);
      AddExceptionArgumentRanges(result, targetCodeBlock, declaration);

      return result;
    }
    /// <summary>
    /// True when active is the declaration itself or an element or method reference; any other
    /// active element makes IsAvailable return false.
    /// </summary>
    private bool IsAvailableOnActiveElement(LanguageElement active, LanguageElement declaration) {
      if (active == declaration)
        return true;
      if (active is ElementReferenceExpression)
        return true;
      if (active is MethodReferenceExpression)
        return true;
      return false;
    }
    /// <summary>
    /// Offered outside macros when the caret resolves to an explicitly declared variable (implicit
    /// ones are excluded) and sits on the active element's name or on a param or paramref doc
    /// mention of it.
    /// </summary>
    protected override bool IsAvailable(RefactoringContext context) {
      if (IsInMacro(context))
        return false;
      LanguageElement activeElement = GetActiveElement(context);
      LanguageElement targetNode = GetTargetCodeBlock(activeElement);
      if (targetNode == null)
        return false;
      LanguageElement declaration = GetDeclaration(activeElement, targetNode, context.CaretPoint);
      BaseVariable variable = declaration as BaseVariable;
      if (variable == null || variable.IsImplicit)
        return false;
      if (!IsAvailableOnActiveElement(activeElement, declaration))
        return false;
      bool available = context.ElementNameRangeContainsSelection(activeElement);
      if (!available)
        available = IsOnXmlDocParam(targetNode, declaration, context.CaretPoint);
      return available;
    }
    /// <summary>
    /// True in Basic under Visual Studio 2005 or later, where Caption and Description switch to the
    /// RenameLocal texts.
    /// </summary>
    private bool VersionAtLeast2005AndVBLanguage {
      get { 
        return DevExpress.SolriNex.Core.SolriNex.VSSettings.VersionAtLeast(DevExpress.SolriNex.Core.VisualStudioVersion.VS2005)
          && SolriNex.Language.Active == "Basic";
      }
    }
    public override bool LanguageSupported(string languageID) {
      return languageID == "CSharp" || languageID == "Basic" || languageID == "C/C++" || languageID == "HTML";
    }
    public override string Caption {
      get { 
        if (VersionAtLeast2005AndVBLanguage)
          return DevExpress.Refactor.Core.UI.RenameLocal.Name;
        return DevExpress.Refactor.Core.UI.Rename.Name;
      }
    }
    public override string Description {
      get { 
        if (VersionAtLeast2005AndVBLanguage)
          return DevExpress.Refactor.Core.UI.RenameLocal.Description;
        return DevExpress.Refactor.Core.UI.Rename.Description;
      }
    }
    public override string Name {
      get { return "Rename Local"; }
    }
    public override bool UseVS05Rename {
      get { return false; }
    }
  }
}
