/*
 * Shared base for refactorings that insert contract code for the parameters of the active method
 * or property accessor; subclasses supply the text through GetChanges. Apply captures the editor
 * context into protected fields and marks the caret with an edit point. It then gets the changes
 * and adjusts their line breaks, applies them, and turns the returned ranges into linked
 * identifiers. After declaring any namespace and reformatting the scope, it moves the caret back
 * and clears the fields. The preview path initializes the same fields only long enough to compute
 * changes for the PreviewHelper. The protected fields are meaningful only between
 * InitializeVariables and ClearVariables.
 */
using System;
using DevExpress.SolriNex.Core;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Core.UI;
using System.Collections;
using System.Collections.Specialized;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser.CodeAnalysis;

namespace Refactor_CreateMethodContract {
  public abstract class MethodContractRefactoring : BaseRefactoring {
    protected abstract DevExpress.SolriNex.Core.Replacement.FileChangeCollection GetChanges( out string namespaceReference );
    protected MethodContractRefactoring() { }
    PreviewHelper _PreviewHelper = new PreviewHelper();

    protected MemberWithParameters _ActiveMember;
    protected PropertyAccessor _PropertyAccessor;
    protected TextView _ActiveView;
    protected TextDocument _ActiveDocument;
    protected ElementBuilder _Builder;

    /// <summary>
    /// Returns the first child node that is a LanguageElement and not a comment or XML doc comment,
    /// or null when there is none.
    /// </summary>
    private LanguageElement GetFirstNode( LanguageElement element ) {
      if ( element == null || element.Nodes == null ) return null;
      for ( int i = 0; i < element.NodeCount; i++ ) {
        LanguageElement node = element.Nodes[i] as LanguageElement;
        if ( node == null ) continue;
        if ( node is Comment || node is XmlDocComment ) continue;
        return node;
      }
      return null;
    }
    /// <summary>
    /// Puts the caret at the start of the first non-comment node of the active method, doing
    /// nothing if there is no method or node.
    /// </summary>
    private void RestoreCaretPos() {
      Method method = SolriNex.Source.ActiveMethod;
      if ( method == null ) return;
      LanguageElement firstStatement = GetFirstNode( method );
      if ( firstStatement == null ) return;
      if ( _ActiveView != null && _ActiveView.Caret != null )
        _ActiveView.Caret.MoveTo( firstStatement.Range.Start );
    }
    /// <summary>
    /// Pointer and reference types are unwrapped to their base type first; the case-insensitive
    /// compare lets both "String" and "string" match.
    /// </summary>
    private bool IsStringType( TypeReferenceExpression type ) {
      if ( type == null ) return false;
      if ( type.IsPointerType || type.IsReferenceType )
        type = type.BaseType;
      if ( SolriNex.StrUtil.IsNullOrEmpty( type.Name ) ) return false;
      string simpleTypeName = DefaultValueGenerator.GetSimpleTypeName( type.Name );
      return simpleTypeName != null && simpleTypeName.ToLower() == "string";
    }
    /// <summary>
    /// Reuses an open buffer for the file or opens one; each range in Data becomes a multi-link
    /// with its current text, and firstRange ends as the range with the earliest start, or Empty if
    /// Data holds none.
    /// </summary>
    private void SetupLink( FileSourceRange linkRange, out SourceRange firstRange ) {
      firstRange = SourceRange.Empty;
      string fileName = linkRange.File.Name;
      DevExpress.ZenmeRix.TextBuffers.ITextBuffer textBuffer = SolriNex.TextBuffers[fileName];
      if ( textBuffer == null )
        textBuffer = SolriNex.TextBuffers.Open( fileName );
      if ( textBuffer == null ) return;
      SourceRange[] strings = linkRange.Data as SourceRange[];
      if ( strings == null ) return;
      string buffText;
      foreach ( SourceRange range in strings ) {
        buffText = textBuffer.GetText( range );
        SolriNex.LinkedIdentifiers.AddMultiLink( textBuffer, range, buffText );
        if ( firstRange.IsEmpty || range.Start < firstRange.Start )
          firstRange = range;
      }
    }
    /// <summary>
    /// All links are added inside one container group, which is closed in finally even if setup
    /// throws; the selection is then placed on the earliest first range across all files.
    /// </summary>
    private void SetupLinks( FileSourceRangeCollection linkRanges ) {
      if ( linkRanges == null ) return;
      SourceRange sourceRange = SourceRange.Empty;
      IMultiLidContainerGroup group = SolriNex.LinkedIdentifiers.OpenMultiLidContainerGroup();
      try {
        for ( int i = 0; i < linkRanges.Count; i++ ) {
          SourceRange firstRange;
          SetupLink( linkRanges[i], out firstRange );
          if ( sourceRange.IsEmpty || firstRange.Start < sourceRange.Start )
            sourceRange = firstRange;
        }
      } finally {
        group.Close();
        if ( !sourceRange.IsEmpty )
          _ActiveView.Selection.Set( sourceRange );
      }
    }
    private void FormatActiveScope() {
      // Reparsing first makes the active scope and its range include the text just inserted.
      SolriNex.Source.ParseIfTextChanged();
      LanguageElement scope = SolriNex.Source.ActiveMethodOrPropertyAccessor;
      if ( scope == null ) return;
      _ActiveDocument.Format( scope.Range, true );
    }
    /// <summary>
    /// Returns the text from pos to the end of its line, or empty when pos is already at the line
    /// end.
    /// </summary>
    private string GetRightText( TextDocument doc, SourcePoint pos ) {
      SourceRange lineRange = doc.GetLineRange( pos.Line );
      if ( pos == lineRange.End ) return string.Empty;
      SourceRange rightRange = new SourceRange( pos, lineRange.End );
      rightRange = rightRange.LogicalRange;
      return doc.GetText( rightRange );
    }
    private string GetLeftText( TextDocument doc, SourcePoint pos ) {
      SourceRange lineRange = doc.GetLineRange( pos.Line );
      if ( pos == lineRange.Start ) return string.Empty;
      SourceRange leftRange = new SourceRange( lineRange.Start, pos );
      leftRange = leftRange.LogicalRange;
      return doc.GetText( leftRange );
    }
    /// <summary>
    /// If non-blank text precedes the insertion point on its line, a CRLF is prepended; e.g.
    /// inserting right after "void M() {" moves the new code onto its own line.
    /// </summary>
    private void AddStartTerminatorIfNeeded(TextDocument doc, SourcePoint pos, ref string text) {
      string leftText = GetLeftText( doc, pos );
      if ( leftText != null ) leftText = leftText.Trim();
      bool needTerminator = ! SolriNex.StrUtil.IsNullOrEmpty( leftText );
      if ( needTerminator ) text = "\r\n" + text;
    }
    /// <summary>
    /// When code follows on the line, a trailing terminator is ensured so that code starts a new
    /// line; when nothing follows, a trailing terminator is removed so no blank line is left.
    /// </summary>
    private void AddEndTerminatorIfNeeded( TextDocument doc, SourcePoint pos, ref string text) {
      string rightText = GetRightText( doc, pos );
      if ( rightText != null ) rightText = rightText.Trim();
      bool needTerminator = !SolriNex.StrUtil.IsNullOrEmpty( rightText );
      if ( !needTerminator && SolriNex.StrUtil.EndsWithLineTerminator( text ) )
        text = SolriNex.StrUtil.RemoveLastLineTerminator( text );
      else if ( needTerminator && !SolriNex.StrUtil.EndsWithLineTerminator( text ) )
        text = text + "\r\n";
    }
    /// <summary>
    /// Rewrites each change's text in place before it is applied; null changes and empty texts are
    /// skipped.
    /// </summary>
    private void ProcessChanges( DevExpress.SolriNex.Core.Replacement.FileChangeCollection changes, DevExpress.SolriNex.Core.TextDocument doc ) {
      if ( changes == null ) return;
      for ( int i = changes.Count, idx = 0; idx < i; idx++ ) {
        DevExpress.SolriNex.Core.Replacement.FileChange change = changes[idx];
        if ( change == null )
          continue;

        string text = change.Text;
        if ( SolriNex.StrUtil.IsNullOrEmpty( text ) )
          continue;

        AddStartTerminatorIfNeeded( doc, change.Range.Start, ref text );
        AddEndTerminatorIfNeeded( doc, change.Range.End, ref text );

        change.Text = text;
      }
    }

    /// <summary>
    /// Returns false without touching the fields when the caret is outside any method or accessor;
    /// otherwise at most one of _ActiveMember and _PropertyAccessor is non-null.
    /// </summary>
    protected bool InitializeVariables( RefactoringContext context ) {
      LanguageElement scope = InfoUtils.GetActiveMethodOrPropertyAccessor( context.CodeActive );
      if ( scope == null ) return false;

      _ActiveMember = scope as Method;
      _PropertyAccessor = scope as PropertyAccessor;
      _ActiveView = context.View;
      _ActiveDocument = context.Document;
      _Builder = SolriNex.Language.GetActiveElementBuilder();

      return true;
    }
    /// <summary>
    /// Same capture as the context overload, taking the view and document from the preview event
    /// arguments.
    /// </summary>
    protected bool InitializeVariables( PrepareRefactoringPreviewEventArgs args ) {
      LanguageElement scope = InfoUtils.GetActiveMethodOrPropertyAccessor( args.CodeActive );
      if ( scope == null ) return false;

      _ActiveMember = scope as Method;
      _PropertyAccessor = scope as PropertyAccessor;
      _ActiveView = args.TextView;
      _ActiveDocument = args.TextDocument;
      _Builder = SolriNex.Language.GetActiveElementBuilder();

      return true;
    }
    /// <summary>
    /// Also drops the caret edit point, so ExecutePostChanges must run before this.
    /// </summary>
    private void ClearVariables() {
      _ActiveView = null;
      _ActiveDocument = null;
      _ActiveMember = null;
      _PropertyAccessor = null;
      _Builder = null;
      _CaretEditPoint = null;
    }

    /// <summary>
    /// Produces the text of an assignment such as "name = &lt;default for its type&gt;", with the
    /// default built from the parameter's type.
    /// </summary>
    protected string GetParamInitializationExpansion( Param param ) {
      if ( param == null ) return string.Empty;
      Expression expression = DefaultValueGenerator.GetDefaultInitializerForType( InfoUtils.GetTypeReference( param ) );
      Assignment assignment = _Builder.BuildAssignment( param.Name, expression );
      return SolriNex.Language.GenerateElement( assignment );
    }
    protected string GetOutInitializationExpansion() {
      return GetOutInitializationExpansion( true );
    }
    /// <summary>
    /// Collects out parameters of the active method, with checkAssignments passed through to
    /// InfoUtils, and joins one initialization per line.
    /// </summary>
    protected string GetOutInitializationExpansion( bool checkAssignments ) {
      ArrayList outParams = InfoUtils.GetOutTypeParameters( _ActiveMember as Method, checkAssignments );
      if ( outParams == null || outParams.Count == 0 )
        return string.Empty;
      StringCollection strings = new StringCollection();
      for ( int i = 0; i < outParams.Count; i++ ) {
        string expansion = GetParamInitializationExpansion( outParams[i] as Param );
        if ( expansion != null && expansion.Length > 0 )
          strings.Add( expansion );
      }
      return SolriNex.StrUtil.JoinLines( strings, false );
    }

    /// <summary>
    /// Uses System.String unless a declaration named String resolves from the active member, in
    /// which case the short String qualifier is emitted, giving e.g. String.IsNullOrEmpty(name).
    /// </summary>
    protected Expression GetIsNullOrEmptyExpression( string name ) {
      TypeReferenceExpression reference = _Builder.BuildTypeReference( "System", "String" );
      IElement stringDecl = SolriNex.Source.GetDeclaration( _ActiveMember, "String" );
      if ( stringDecl != null )
        reference = _Builder.BuildTypeReference( "String" );
      ElementReferenceExpression expression = _Builder.BuildMemberAccessReference( reference, "IsNullOrEmpty", MemberAccesOperatorType.StaticMemberAccessOperator );
      MethodCallExpression result = _Builder.BuildMethodCallExpression( expression );
      ExpressionCollection arguments = new ExpressionCollection();
      arguments.Add( new ElementReferenceExpression( name ) );
      result.Arguments = arguments;
      return result;
    }
    /// <summary>
    /// On VS2005 or later, string parameters use IsNullOrEmpty in place of the generated check,
    /// while hasEmptyCheck still comes from the generator.
    /// </summary>
    protected Expression GetCheckForParameter( Param param, out bool hasEmptyCheck ) {
      Expression check = DefaultValueGenerator.GetEmptyExpressionCheck( param.Name, param.MemberTypeReference, out hasEmptyCheck );
      if ( SolriNex.VSSettings.VersionAtLeast( VisualStudioVersion.VS2005 ) && IsStringType( param.MemberTypeReference ) )
        check = GetIsNullOrEmptyExpression( param.Name );
      return check.Simplify();
    }
    /// <summary>
    /// The check is parenthesized before negation, so a check like s == null becomes !(s == null)
    /// and is then simplified.
    /// </summary>
    protected Expression GetContraCheckForParameter( Param param, out bool hasEmptyCheck ) {
      Expression emptyCheck = GetCheckForParameter( param, out hasEmptyCheck );
      emptyCheck = new ParenthesizedExpression( emptyCheck );
      emptyCheck = new LogicalInversion( emptyCheck );
      return emptyCheck.Simplify();
    }

    /// <summary>
    /// Discards the namespace reference, which the preview does not need.
    /// </summary>
    protected DevExpress.SolriNex.Core.Replacement.FileChangeCollection GetChanges() {
      string namespaceReference;
      return GetChanges( out namespaceReference );
    }

    #region Preview
    /// <summary>
    /// The fields are cleared in finally so preview leaves no captured state; painting is requested
    /// only when at least one change exists.
    /// </summary>
    protected override void PrepareForPreview( PrepareRefactoringPreviewEventArgs ea, out bool wantPaintPreview ) {
      wantPaintPreview = false;
      DevExpress.SolriNex.Core.Replacement.FileChangeCollection changes = null;
      InitializeVariables( ea );
      try {
        changes = GetChanges();
      } finally {
        ClearVariables();
      }
      if ( _PreviewHelper == null || changes == null || changes.Count == 0 ) return;
      wantPaintPreview = true;
      _PreviewHelper.PreparePreview( changes );
    }
    protected override void HidePreview( HideRefactoringPreviewEventArgs ea ) {
      if ( _PreviewHelper == null ) return;
      _PreviewHelper.HidePreview();
    }
    protected override void PaintPreview( EditorPaintEventArgs ea ) {
      if ( _PreviewHelper == null ) return;
      _PreviewHelper.Paint( ea.TextView );
    }
    #endregion

    EditPoint _CaretEditPoint;
    #region ExecuteChanges
    /// <summary>
    /// The edit point is created before any edit so the original caret location moves with the
    /// inserted text; ExecutePostChanges runs in finally so the caret is restored even if applying
    /// fails.
    /// </summary>
    protected override void Apply( RefactoringContext context ) {
      if ( ! InitializeVariables( context ) ) return;

      ExecuteBeforeChanges( context );

      try {
        string namespaceRef;
        DevExpress.SolriNex.Core.Replacement.FileChangeCollection changes = GetChanges( out namespaceRef );
        ProcessChanges( changes, context.Document );
        // The returned ranges mark the identifiers that SetupLinks turns into linked, selected
        // regions.
        FileSourceRangeCollection linkRanges = SolriNex.File.ApplyChanges( changes, false );
        SetupLinks( linkRanges );
        if ( !SolriNex.StrUtil.IsNullOrEmpty( namespaceRef ) )
          SolriNex.Source.DeclareNamespaceReference( namespaceRef );
        // Formatting runs last so it covers both the inserted code and any namespace declaration.
        FormatActiveScope();
      } finally {
        ExecutePostChanges( context );
        ClearVariables();
      }
    }

    protected virtual void ExecuteBeforeChanges( RefactoringContext context ) {
      int num;
      SourcePoint caretSourcePoint = context.Caret.SourcePoint;
      // The edit point follows later edits, letting ExecutePostChanges find where the caret was
      // once the text has shifted.
      _CaretEditPoint = context.Document.CreateEditPoint( caretSourcePoint.Line, caretSourcePoint.Offset, "Add Contract caret location", out num );
      _CaretEditPoint.SetOption( EditPointOptions.CaretLocation, false );
    }
    protected virtual void ExecutePostChanges( RefactoringContext context ) {
      // Skipped when no edit point was created, leaving the caret wherever the changes put it.
      if ( _CaretEditPoint != null )
        context.Caret.MoveTo( _CaretEditPoint.ToSourcePoint() );
    }
    #endregion
  }
}
