/*
 * Builds one assertion statement for each qualifying reference-type parameter of the active method
 * or property accessor, and inserts them together at the caret as a single file change. Each
 * parameter's check comes from the base class and is negated, so the assertion holds when the
 * argument is usable. The check is wrapped in a bare assert call when the active project has
 * native compile options, or in Debug.Assert with a message otherwise. GetChanges first
 * regenerates the text into _AssertionExpansion and returns null when nothing was produced; it
 * requests a System.Diagnostics namespace reference only for the Debug.Assert form.
 */
using System;
using System.Collections;
using DevExpress.SolriNex.Core;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Core.UI;
using DevExpress.SolriNex.StructuralParser;
using System.Diagnostics;
using System.Text;

namespace Refactor_CreateMethodContract {
  public class AssertionRefactoring : MethodContractRefactoring {
    const string STR_DefAssertionMessage = "parameter is {0}.";
    const string STR_NullOrEmptyMessage = "{0} is {1} or empty.";
    const string STR_NullMessage = "{0} is {1}.";
    public AssertionRefactoring() { }

    /// <summary>
    /// A null parameter gets the default text; otherwise, for a parameter s with an empty check,
    /// the result is "s is &lt;null name&gt; or empty.", where the null name comes from
    /// InfoUtils.GetNullName.
    /// </summary>
    string FormAssertionMessage( Param param, bool hasEmptyCheck ) {
      if ( param == null ) return string.Format( STR_DefAssertionMessage, InfoUtils.GetNullName() );
      if ( hasEmptyCheck )
        return string.Format( STR_NullOrEmptyMessage, param.Name, InfoUtils.GetNullName() );
      else
        return string.Format( STR_NullMessage, param.Name, InfoUtils.GetNullName() );
    }

    string ParamToAssertion( Param param ) {
      MethodCall parentMethodCall = new MethodCall();
      ProjectElement project = SolriNex.Source.ActiveProject;
      bool hasNativeCompileOptions = (project != null) && project.HasNativeCompileOptions;

      // The native form takes only the condition, which is why the message is added to the
      // arguments further down only in the Debug.Assert case.
      if ( hasNativeCompileOptions )
        parentMethodCall.Qualifier = new MethodReferenceExpression( "assert", SourceRange.Empty );
      else
        parentMethodCall.Qualifier = _Builder.BuildMemberAccessReference( "Debug", "Assert", MemberAccesOperatorType.StaticMemberAccessOperator );

      ExpressionCollection args = new ExpressionCollection();

      bool hasEmptyCheck;
      // The condition is the negated emptiness test, so for a string s it passes only when s is
      // neither null nor empty.
      Expression emptyCheck = GetContraCheckForParameter( param, out hasEmptyCheck );
      // build message
      string msg = FormAssertionMessage( param, hasEmptyCheck );
      PrimitiveExpression msgExpr = new PrimitiveExpression( msg );
      msgExpr.PrimitiveType = PrimitiveType.String;
      msgExpr.PrimitiveValue = msg;

      args.Add( emptyCheck );

      if ( !hasNativeCompileOptions )
        args.Add( msgExpr );

      parentMethodCall.Arguments = args;

      return SolriNex.Language.GenerateElement( parentMethodCall );
    }
    string GetAssertionExpansions() {
      IHasParameters activeMember = _ActiveMember;
      // When the caret is in a property accessor, that accessor's parameters are used instead of
      // the method's.
      if ( _PropertyAccessor != null ) activeMember = _PropertyAccessor;
      ArrayList items = InfoUtils.GetReferenceTypeParameters( activeMember, CheckType.Assertion );
      if ( items == null || items.Count == 0 ) return string.Empty;
      StringBuilder sb = new StringBuilder();
      int cnt = items.Count;
      for ( int i = 0; i < cnt; i++ ) {
        Param param = items[i] as Param;
        if ( param == null ) continue;
        string assertion = ParamToAssertion( param );
        // Generated assertions are concatenated with no separator, so each must already end its
        // own line; empty results are skipped.
        if ( assertion == null || assertion.Length == 0 ) continue;
        sb.Append( assertion );
      }
      return sb.ToString();
    }

    bool NeedPasteExpansions() {
      return ( ! SolriNex.StrUtil.IsNullOrEmpty( _AssertionExpansion ) );
    }
    #region Fields
    /// <summary>
    /// Rebuilt on every GetChanges call, so it reflects the member captured by the latest
    /// InitializeVariables.
    /// </summary>
    string _AssertionExpansion;
    #endregion
    void InitializeExpansions() {
      _AssertionExpansion = GetAssertionExpansions();
    }
    protected override DevExpress.SolriNex.Core.Replacement.FileChangeCollection GetChanges( out string namespaceReference ) {
      namespaceReference = string.Empty;
      InitializeExpansions();
      if ( !NeedPasteExpansions() )
        return null;
      SourcePoint cp = _ActiveView.Caret.SourcePoint;
      string fileName = _ActiveDocument.FullName;
      ProjectElement project = SolriNex.Source.ActiveProject;
      bool hasNativeOptions = ( project != null ) && project.HasNativeCompileOptions;
      DevExpress.SolriNex.Core.Replacement.FileChangeCollection changes = new DevExpress.SolriNex.Core.Replacement.FileChangeCollection();

      if ( !SolriNex.StrUtil.IsNullOrEmpty( _AssertionExpansion ) ) {
        // The namespace name is joined with the active language's type access operator rather than
        // a fixed dot.
        if ( !hasNativeOptions )
          namespaceReference = string.Format( "System{0}Diagnostics", SolriNex.Language.TypeAccessOperator );
        // A zero-length range at the caret makes this an insertion rather than a replacement.
        DevExpress.SolriNex.Core.Replacement.FileChange change = new DevExpress.SolriNex.Core.Replacement.FileChange( fileName, new SourceRange( cp, cp ), _AssertionExpansion );
        changes.Add( change );
      }
      return changes;
    }
    protected override bool IsAvailable( RefactoringContext context ) {
      return AvailabilityHelper.IsAvailableForRefParameters( context, CheckType.Assertion );
    }

    public override string Name {
      get { return UseParameterAssertionsContract.Name; }
    }
    public override string Caption {
      get { return UseParameterAssertionsContract.Name; }
    }
    public override string Description {
      get { return UseParameterAssertionsContract.Description; }
    }
  }
}
