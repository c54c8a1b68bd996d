/*
 * Builds guard code for the parameters that InfoUtils.GetReferenceTypeParameters returns for the
 * ThrowException check, then inserts it at the caret. Each guard is an if statement that throws
 * when its parameter fails a null check or a null-or-empty check. GetChanges recomputes the text,
 * and GetThrowExceptionExpansions walks the parameters. ParamToTrowException assembles each guard
 * as syntax nodes and turns it into source through the active language. In a project with native
 * compile options, the guard throws the bare message string, and no System namespace reference is
 * requested.
 */
namespace Refactor_CreateMethodContract {
  using System;
  using System.Text;

  using DevExpress.SolriNex.Core;
  using DevExpress.SolriNex.Core.Replacement;
  using DevExpress.SolriNex.StructuralParser;
  using DevExpress.Refactor.Core;
  using DevExpress.Refactor.Core.UI;

  public class ThrowExceptionsRefactoring : MethodContractRefactoring {
    const string STR_System = "System";
    const string STR_DefMessage = "parameter is {0}.";
    const string STR_NullOrEmptyMessage = "{0} is {1} or empty.";
    const string STR_NullMessage = "{0} is {1}.";
    const string STR_ExceptionNullText = "ArgumentNullException";
    const string STR_ExceptionNullOrEmptyText = "ArgumentException";
    /// <summary>
    /// Holds the generated source set by InitializeExpansions, which NeedPasteExpansions and
    /// GetChanges then read.
    /// </summary>
    string _ThrowExceptionExpansions;

    public ThrowExceptionsRefactoring() : base() {
    }

    string ParamToTrowException(Param param) {
      if(null == param)
        return string.Empty;
      bool nullOrEmpty;
      // nullOrEmpty reports whether this parameter gets the null-or-empty test, and it decides the
      // message, the argument order and the exception type.
      Expression cond = GetCheckForParameter(param, out nullOrEmpty);
      string message = STR_NullMessage;
      if(nullOrEmpty) {
        message = STR_NullOrEmptyMessage;
      }
      // For a parameter named text with the null-or-empty test, the message becomes "text is X or
      // empty.", where X is whatever InfoUtils.GetNullName returns.
      message = string.Format(message, param.Name, InfoUtils.GetNullName());
      PrimitiveExpression primMessage = new PrimitiveExpression(message);
      primMessage.PrimitiveValue = message;
      primMessage.PrimitiveType = PrimitiveType.String;
      PrimitiveExpression primParamName = new PrimitiveExpression(param.Name);
      primParamName.PrimitiveValue = param.Name;
      primParamName.PrimitiveType = PrimitiveType.String;
      ExpressionCollection expColl = new ExpressionCollection();
      // ArgumentNullException takes the parameter name before the message, while ArgumentException
      // takes the message first, so the order flips with nullOrEmpty.
      if(nullOrEmpty) {
        expColl.Add(primMessage);
        expColl.Add(primParamName);
      } else {
        expColl.Add(primParamName);
        expColl.Add(primMessage);
      }
      string exText = STR_ExceptionNullText;
      if(nullOrEmpty) {
        exText = STR_ExceptionNullOrEmptyText;
      }
      Expression exp = _Builder.BuildManagedObjectCreationExpression(exText, expColl);
      ProjectElement project = SolriNex.Source.ActiveProject;
      // A native-compile project throws the message literal itself instead of a managed object
      // creation.
      if(null != project && project.HasNativeCompileOptions) {
        exp = primMessage;
      }
      Throw newThrow = new Throw();
      newThrow.Expression = exp;
      If newIf = new If();
      newIf.Expression = cond;
      newIf.AddNode(newThrow);
      // The throw is the only child of the if, so each parameter yields exactly one guarded
      // statement.
      return SolriNex.Language.GenerateElement(newIf);
    }

    string GetThrowExceptionExpansions() {
      // When a property accessor is set, it replaces the active member as the source of the
      // parameters.
      IHasParameters _Method = _ActiveMember;
      if(null != _PropertyAccessor) {
        _Method = _PropertyAccessor;
      }
      System.Collections.ArrayList allParams = InfoUtils.GetReferenceTypeParameters(_Method, CheckType.ThrowException);
      if(null == allParams || 0 == allParams.Count) 
        return string.Empty;
      StringBuilder sb = new StringBuilder();
      int paramsCount = allParams.Count;
      Param param;
      string str;
      for(int i = 0; i < paramsCount; i++) {
        param = allParams[i] as Param;
        // Entries that are not Param, and guards that generate empty text, are skipped; the rest
        // are concatenated in list order.
        if(null != param) {
          str = ParamToTrowException(param);
          if(null != str && str.Length > 0)
            sb.Append(str);
        }
      }
      return sb.ToString();
    }
    bool NeedPasteExpansions() {
      return (false == SolriNex.StrUtil.IsNullOrEmpty(_ThrowExceptionExpansions));
    }
    void InitializeExpansions() {
      _ThrowExceptionExpansions = GetThrowExceptionExpansions();
    }
    protected override FileChangeCollection GetChanges(out string namespaceReference) {
      namespaceReference = "";
      InitializeExpansions();
      if(!NeedPasteExpansions()) {
        return null;
      }
      ProjectElement project = SolriNex.Source.ActiveProject;
      SourcePoint sPos = _ActiveView.Caret.SourcePoint;
      string fileName = _ActiveDocument.FullName;
      FileChangeCollection fileChanges = new FileChangeCollection();
      if(false == SolriNex.StrUtil.IsNullOrEmpty(_ThrowExceptionExpansions)) {
        // With no active project, the System reference is not requested and namespaceReference
        // stays an empty string.
        if(null != project && false == project.HasNativeCompileOptions) {
          namespaceReference = STR_System;
        }
        FileChange exChange = new FileChange(fileName, new SourceRange(sPos, sPos), _ThrowExceptionExpansions);
        fileChanges.Add(exChange);
      }
      return fileChanges;
    }

    protected override bool IsAvailable(RefactoringContext context) {
      return AvailabilityHelper.IsAvailableForRefParameters(context, CheckType.ThrowException);
    }

    public override string Name {
      get { return ThrowExceptionsContract.Name; }
    }
    public override string Caption {
      get { return ThrowExceptionsContract.Name; }
    }
    public override string Description {
      get { return ThrowExceptionsContract.Description; }
    }
  }
}
