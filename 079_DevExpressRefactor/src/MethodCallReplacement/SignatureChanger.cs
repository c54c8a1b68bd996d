/*
 * Rewrites one call site of a method whose signature is changing, producing the new call text and
 * any helper variable that carries a value moved between the return value and an out argument. The
 * public CreateSignatureChanges reads NewParamsOrder and NewReturnParamNumber to pick an
 * operation, then routes to an inner, simple or complex replacement. Each of these builds a code
 * element with reordered arguments through GetNewMethodCallExpansion and writes the generated text
 * back into the MethodCallRange's buffers or expression collections. Helper variable names use a
 * static counter shared by all instances and reset when a range starts in a new method.
 */
using System;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using System.Collections.Specialized;

namespace DevExpress.Refactor.MethodCallReplacement
{
  using SolriNex = DevExpress.SolriNex.Core.SolriNex;
  public class SignatureChanger
  {
    /// <summary>
    /// Shared by every instance so successive helper variables within one method get distinct
    /// suffixes; IncrementVariableCounter resets it to zero at a new method.
    /// </summary>
    private static int _VarCnt;

    private MethodCallRange _MethodCallRange;
    private MethodCallReplacementInfo _ReplacementInfo;

    /// <summary>
    /// Either the existing target variable or a generated one; argument building reads it for the
    /// out argument, so it must be set before GetNewMethodCallExpansion runs.
    /// </summary>
    private string _NewVariableName;
    private string _NewVariableDeclaration;

    /// <summary>
    /// When true, generated variable names are wrapped by AddNameTagsToText.
    /// </summary>
    private bool _MakeVariableTags;

    static SignatureChanger()
    {
      _VarCnt = 0;
    }

    public SignatureChanger(MethodCallRange call, MethodCallReplacementInfo info)
    {
      _MethodCallRange = call;
      _ReplacementInfo = info;
      _MakeVariableTags = false;
    }

    /// <summary>
    /// Null or empty input gives the fixed placeholder SomeType without formatting. Otherwise every
    /// character the active language rejects as a trailing identifier character is removed,
    /// scanning backwards so a removal never shifts an unvisited index, and the result is formatted
    /// as a local name.
    /// </summary>
    private string ProcessType(string type)
    {
      if (type == null || type.Length == 0)
        return "SomeType";
      for (int i = type.Length-1; i >= 0; i--)
        if (!SolriNex.Language.IsTrailingIdentifierChar(type[i]))
          type = type.Remove(i, 1);
      return SolriNex.Strings.Get("FormatLocalName", type);
    }

    /// <summary>
    /// Var is appended before cleaning, so type Foo yields a base built from FooVar;
    /// TakeNewVariable then appends the counter.
    /// </summary>
    private string GenerateVarNameByType(string type)
    {
      string name = type + "Var";
      return ProcessType(name);
    }

    /// <summary>
    /// Only in the language named Basic, and only when the range's text ends with a colon, does the
    /// regenerated call get a trailing colon back.
    /// </summary>
    private bool GetColonNecessity()
    {
      if (SolriNex.Language.Active != "Basic")
        return false;

      if (_MethodCallRange.TextBuffer == null || _MethodCallRange.TextBuffer.Text == null)
        return false;
      string text = _MethodCallRange.TextBuffer.Text;
      return text.EndsWith(":");
    }

    /// <summary>
    /// The total-call reference is preferred over the call reference. A non-empty name in an
    /// expression takes the call's place, keeping a trailing semicolon from the replaced text;
    /// otherwise the call text is erased.
    /// </summary>
    private void ReplaceTotalMethodCallWithVariable(string variableName)
    {
      if (variableName == null)
        variableName = string.Empty;
      TextReference txt = _MethodCallRange.TotalCallReference;
      if (txt == null)
        txt = _MethodCallRange.CallReference;
      if (txt == null)
        return;
      if (variableName.Length != 0 && _MethodCallRange.IsExpression)
      {
        if (txt.Text.EndsWith(";"))
          variableName += ";";
        txt.Text = variableName;
        return;
      }
      txt.Text = string.Empty;
    }

    private void ClearCodeRange()
    {
      if (_MethodCallRange.TextBuffer != null)
      {
        _MethodCallRange.TextBuffer.Text = string.Empty;
      }
    }

    /// <summary>
    /// Number -1 yields an out argument holding _NewVariableName; other numbers index the original
    /// arguments. Out-of-range numbers and named arguments give null, which ends the positional run
    /// in AddNumberedArguments.
    /// </summary>
    private Expression GetArgumentByNumber(int number, out CommentCollection attachedComments)
    {
      attachedComments = null;
      if (number == -1)
      {
        return new ArgumentDirectionExpression(ArgumentDirection.Out, new SnippetExpression(_NewVariableName));
      }

      if (number < 0 || number > _MethodCallRange.Arguments.Count - 1)
        return null;

      ArgumentRange ar = _MethodCallRange.Arguments[number] as ArgumentRange;
      if (ar.IsNamedParameter)
        return null;
      attachedComments = ar.Comments;
      return new SnippetExpression(ar.Text);
    }

    /// <summary>
    /// Emits arguments in NewParamsOrder until one can't be produced positionally. lastNumber is
    /// the NewParamsOrder index of the last one added, or -1 if none; for order [1, 0, -1] with two
    /// unnamed originals all three are added and lastNumber is 2.
    /// </summary>
    private void AddNumberedArguments(IHasArguments hasArguments, out int lastNumber)
    {
      lastNumber = -1;
      for (int i = 0; i < _ReplacementInfo.NewParamsOrder.Count; i++)
      {
        int argumentNumber = (int)_ReplacementInfo.NewParamsOrder[i];
        CommentCollection comments = null;
        Expression newArg = GetArgumentByNumber(argumentNumber, out comments);
        if (newArg == null) 
        {
          return;
        }
        lastNumber = i;
        hasArguments.AddArgument(newArg);
        AddComments(newArg, comments, false);
      }
    }

    /// <summary>
    /// True when the original argument number appears among NewParamsOrder entries 0 to lastNumber,
    /// meaning it was already emitted positionally.
    /// </summary>
    private bool ArgumentWasGenerated(int argumentNumber, int lastNumber)
    {
      for (int i = 0; i <= lastNumber; i++)
      {
        int argNumber = (int)_ReplacementInfo.NewParamsOrder[i];
        if (argumentNumber == argNumber)
          return true;
      }
      return false;
    }

    /// <summary>
    /// Decides whether an original argument is dropped because the return-value move consumes it.
    /// None, InnerChanging and TakeParameter drop nothing. Otherwise the argument at
    /// NewReturnParamNumber within the positional range is dropped, as is any index outside the
    /// argument list, or a named argument whose name equals the parameter name at
    /// NewReturnParamNumber.
    /// </summary>
    private bool ArgumentWasTransformed(int argumentNumber, ReturnParamOperation operation)
    {
      if (operation == ReturnParamOperation.None ||
          operation == ReturnParamOperation.InnerChanging ||
          operation == ReturnParamOperation.TakeParameter)
        return false;

      int lastNumberedArg = _MethodCallRange.GetLastNumberedArgument();
      StringCollection colletion = null;

      if (_MethodCallRange.ParentCollection != null)
        colletion = _MethodCallRange.ParentCollection.ParamNames;

      if (_ReplacementInfo.NewReturnParamNumber <= lastNumberedArg && argumentNumber == _ReplacementInfo.NewReturnParamNumber)
        return true;

      if (_MethodCallRange.Arguments == null || argumentNumber < 0 ||
          argumentNumber > _MethodCallRange.Arguments.Count - 1)
        return true;

      // Without parameter names or a valid return parameter index, named matching is impossible
      // and the argument is kept.
      if (colletion == null || _ReplacementInfo.NewReturnParamNumber < 0 ||
          _ReplacementInfo.NewReturnParamNumber > colletion.Count - 1)
        return false;

      ArgumentRange range = (ArgumentRange)_MethodCallRange.Arguments[argumentNumber];

      if (range.IsNamedParameter && range.Name != null && range.Name != string.Empty &&
          range.Name == colletion[_ReplacementInfo.NewReturnParamNumber])
        return true;

      return false;
    }

    /// <summary>
    /// Completes the list after the positional run. For TakeParameter and ChangeParameters an out
    /// argument naming InitialReturnParamName is added first unless the -1 slot was already
    /// emitted. Originals not yet emitted or dropped are then copied, with unnamed ones converted
    /// to named arguments when the positional run stopped early.
    /// </summary>
    private void AddNamedArguments(IHasArguments hasArguments, ReturnParamOperation operation, int lastNumberedParam)
    {
      Expression outParamExpr = null;

      if (operation == ReturnParamOperation.TakeParameter || operation == ReturnParamOperation.ChangeParameters)
      {      
        if (!ArgumentWasGenerated(-1, lastNumberedParam))
        {
          outParamExpr = ArgumentRange.GetExpression(ArgumentDirection.Out, 
                                                     _ReplacementInfo.InitialReturnParamName, _NewVariableName);
          hasArguments.AddArgument(outParamExpr);
        }
      }

      // True when every NewParamsOrder entry was emitted positionally, so remaining originals can
      // stay positional without their order breaking.
      bool processUnnamed = (lastNumberedParam >= _ReplacementInfo.NewParamsOrder.Count - 1);

      StringCollection collection = null;
      if (_MethodCallRange.ParentCollection != null)
        collection = _MethodCallRange.ParentCollection.ParamNames;
      
      for (int i = 0; i < _MethodCallRange.Arguments.Count; i++)
      {
        ArgumentRange oldArg = _MethodCallRange.Arguments[i] as ArgumentRange;

        if (ArgumentWasGenerated(i, lastNumberedParam))
          continue;

        if (ArgumentWasTransformed(i, operation))
          continue;

        Expression argument = null;
        if (processUnnamed || oldArg.IsNamedParameter)
        {
          argument = new SnippetExpression(oldArg.Text);
        }
        else if (collection != null && i >= 0 && i <= collection.Count - 1)
        {
          //make new named argument
          argument = oldArg.GetNamedExpression(collection[i]);
        }

        if (argument != null)
        {
          hasArguments.AddArgument(argument);
          AddComments(argument, oldArg.Comments, false);
        }
      }
    }

    /// <summary>
    /// With an empty or null NewParamsOrder nothing is added, leaving the element without
    /// arguments.
    /// </summary>
    private void AddArguments(IHasArguments hasArguments, ReturnParamOperation operation)
    {
      if (hasArguments == null || _ReplacementInfo.NewParamsOrder == null || _ReplacementInfo.NewParamsOrder.Count == 0)
        return;

      int lastNumber;
      AddNumberedArguments(hasArguments, out lastNumber);

      AddNamedArguments(hasArguments, operation, lastNumber);
    }

    /// <summary>
    /// Strips an out or ref wrapper so the argument can serve as an assignment target.
    /// </summary>
    private Expression ReplaceDirectionIfNeeded(Expression expr)
    {
      if (expr == null)
        return null;
      if (expr is ArgumentDirectionExpression)
      {
        return ((ArgumentDirectionExpression)expr).Expression;
      }

      return expr;
    }

    /// <summary>
    /// For PutParameter and ChangeParameters, turns the new call into an assignment to the variable
    /// originally passed at NewReturnParamNumber. Null comes back when that argument is missing or
    /// is not a plain element reference, and the caller then emits the bare call.
    /// </summary>
    private Assignment GetAssignmentFromExpression(Expression expression)
    {
      if (expression == null)
        return null;
      ArgumentRange argRange = _MethodCallRange.GetArgumentByDeclarationNumber(_ReplacementInfo.NewReturnParamNumber);
      if (argRange == null || argRange.Expression == null)
        return null;
      Expression argExpr = this.ReplaceDirectionIfNeeded(argRange.Expression);
      if (!(argExpr is ElementReferenceExpression)) return null;
      Assignment assign = new Assignment();
      assign.LeftSide = argExpr;
      assign.Expression = expression;
      return assign;
    }

    private string FormName(string qualifier, string name, string accessOperator)
    {
      return string.Format("{0}{1}{2}", qualifier, accessOperator, name);
    }

    /// <summary>
    /// Empty for constructor initializers and the range's own name for object creation. Otherwise
    /// the new method name is used, prefixed with the source qualifier and the access operator for
    /// its type except under InnerChanging; qualifier obj and name Load give obj.Load where the
    /// member operator is a dot.
    /// </summary>
    private string GenerateQualifiedName(ReturnParamOperation operation)
    {
      string newName = _ReplacementInfo.NewMethodName;
      if (_MethodCallRange.IsConstructorInitializer)
      {
        newName = string.Empty;
      } else if (_MethodCallRange.IsObjectCreationExpression)
      {
        newName = _MethodCallRange.Name;
      } else 
      if (operation != ReturnParamOperation.InnerChanging &&
          _MethodCallRange.SourceName != null && 
          _MethodCallRange.SourceName != string.Empty)
      {
        string accessOperator = GetAccessOperator(_MethodCallRange.QualifierType);
        newName = FormName(_MethodCallRange.SourceName, _ReplacementInfo.NewMethodName, accessOperator);
      }
      if (newName == null)
        newName = string.Empty;
      return newName;
    }

    /// <summary>
    /// Carries generic type arguments over so the new call keeps them.
    /// </summary>
    private MethodReferenceExpression GetMethodReferenceExpression(string name)
    {
      MethodReferenceExpression mtdRef = new MethodReferenceExpression(name, SourceRange.Empty);
      if (_MethodCallRange.TypeArguments != null && _MethodCallRange.TypeArguments.Count > 0)
      {
        mtdRef.TypeArguments = _MethodCallRange.TypeArguments;
      }
      return mtdRef;
    }

    /// <summary>
    /// Adds each comment to the element; with transformComments, comments positioned before are
    /// switched to after, which changes the passed Comment objects themselves.
    /// </summary>
    private void AddComments(CodeElement element, CommentCollection comments, bool transformComments)
    {
      if (element == null || comments == null)
        return;
      for (int i = 0; i < comments.Count; i++)
      {
        Comment comment = comments[i];
        if (comment.Position == SupportElementPosition.Before)
        {
          if (transformComments)
            comment.Position = SupportElementPosition.After;
        }
        element.AddCommentNode(comment);
      }
    }

    /// <summary>
    /// Generates the element in the range's language, trimming the text unless leaveEndTerminator
    /// is set. When there are comments, the text is wrapped in a snippet carrying them after it and
    /// generated again.
    /// </summary>
    private string GenerateElement(CodeElement element, CommentCollection comments, bool leaveEndTerminator)
    {
      if (element == null)
        return string.Empty;
      string text = SolriNex.Language.GenerateElement(element, _MethodCallRange.LanguageID);
      if (!leaveEndTerminator)
        text = text.Trim();
      if (comments == null || comments.Count == 0)
        return text;
      SnippetExpression sn = new SnippetExpression(text);
      AddComments(sn, comments, true);
      return SolriNex.Language.GenerateElement(sn, _MethodCallRange.LanguageID);
    }

    /// <summary>
    /// Builds a constructor initializer, call expression or call statement depending on the range
    /// and operation, fills its arguments and, for PutParameter and ChangeParameters, tries to
    /// render it as an assignment. Type tags are stripped from the final text.
    /// </summary>
    private string GetNewMethodCallExpansion(ReturnParamOperation operation, bool leaveEndTerminator)
    {
      string newName = GenerateQualifiedName(operation);      
      MethodReferenceExpression mtdRef = GetMethodReferenceExpression(newName);

      bool changeToAssignment = false;

      IHasArguments hasArguments = null;

      if (_MethodCallRange.IsConstructorInitializer)
      {
        ConstructorInitializer init = new ConstructorInitializer();
        init.Target = _MethodCallRange.InitializerTarget;
        hasArguments = init;
      }
      else if (operation == ReturnParamOperation.InnerChanging)
      {
        if (_MethodCallRange.IsExpression)
        {
          MethodCallExpression mtdCallExpr = new MethodCallExpression(mtdRef);
          hasArguments = mtdCallExpr;
        }
        else
        {
          MethodCall mtdCall = new MethodCall();
          mtdCall.Qualifier = mtdRef;
          hasArguments = mtdCall;
        }
      }
      else
      if (operation == ReturnParamOperation.PutParameter || 
          operation == ReturnParamOperation.ChangeParameters)
      {
        hasArguments = new MethodCallExpression(mtdRef);
        changeToAssignment = true;
      }
      // TakeParameter and any other unmatched operation get a plain call statement.
      if (hasArguments == null)
      {
        MethodCall mtdCall = new MethodCall();
        mtdCall.Qualifier = mtdRef;
        hasArguments = mtdCall;
      }

      AddArguments(hasArguments, operation);

      Assignment assignment = null;
      if (changeToAssignment)
      {
        assignment = GetAssignmentFromExpression(hasArguments as Expression);
      }
      string memberCall = string.Empty;
      if (assignment != null)
        memberCall = GenerateElement(assignment, _MethodCallRange.AttachedComments, leaveEndTerminator);
      else
        memberCall = GenerateElement(hasArguments as CodeElement, _MethodCallRange.AttachedComments, leaveEndTerminator);

      SolriNex.StrUtil.RemoveTypeTags(ref memberCall);

      return memberCall;
    }

    private string GenerateVariable(string name, string type, TypeReferenceExpression typeExpr)
    {
      return GenerateVariable(name, type, typeExpr, null);
    }

    /// <summary>
    /// Builds the declaration through the language's element builder, adding an initializer only
    /// when expression is non-null, and sets the type reference explicitly.
    /// </summary>
    private string GenerateVariable(string name, string type, TypeReferenceExpression typeExpr, object expression)
    {
      ElementBuilder builder = SolriNex.Language.GetActiveElementBuilder();
      Variable variable;
      if (expression == null)
      {
        variable = builder.AddVariable(null, type, name);
      }
      else
      {
        variable = builder.AddInitializedVariable(null, type, name, expression);
      }

      variable.MemberTypeReference = typeExpr;
      return builder.GenerateCode(_MethodCallRange.LanguageID);
    }

    /// <summary>
    /// Reuses the variable the call result goes to. An assignment needs no new declaration; a
    /// declaration is regenerated, initialized with the default return value only when the language
    /// lacks out parameters.
    /// </summary>
    private void TakeCurrentVariable()
    {
      //means we just replacing assignment with assignment
      if (_MethodCallRange.InAssignment)
      {
        _NewVariableName = _MethodCallRange.VariableName;
        _NewVariableDeclaration = string.Empty;
        return;
      }
      if (_MethodCallRange.InVariableDeclaration)
      {
        Expression expr = _MethodCallRange.DefaultReturnExpression;
        if (SolriNex.Language.SupportsOutParameters())
        {
          expr = null;
        }
        _NewVariableName = _MethodCallRange.VariableName;
        _NewVariableDeclaration = GenerateVariable(_MethodCallRange.VariableName, _MethodCallRange.VariableType, _MethodCallRange.VariableTypeReference, expr);
      }
    }

    public void TakeNewVariable()
    {
      TakeNewVariable(_MethodCallRange.MemberType, _MethodCallRange.MemberTypeReference, 
                      _MethodCallRange.DefaultReturnExpression);
    }

    /// <summary>
    /// Restarts at zero for a call that starts in a new method; each further call adds one, so
    /// names are distinct only among calls processed in order within that method.
    /// </summary>
    private void IncrementVariableCounter()
    {
      if (_MethodCallRange.StartsInNewMethod)
      {
        _VarCnt = 0;
      }
      else
      {
        _VarCnt++;
      }
    }

    /// <summary>
    /// The name is the cleaned type base plus the counter, so type Foo with counter 2 gives the
    /// formatted FooVar base followed by 2. The default-value initializer is dropped in languages
    /// with out parameters, and the name is also stored on the range.
    /// </summary>
    public void TakeNewVariable(string type, TypeReferenceExpression typeRef, Expression defValueExpression)
    {
      IncrementVariableCounter();

      _NewVariableName = GenerateVarNameByType(type) + _VarCnt.ToString();

      if (_MakeVariableTags)
      {
         _NewVariableName = SolriNex.StrUtil.AddNameTagsToText(_NewVariableName);
      }

      if (SolriNex.Language.SupportsOutParameters())
      {
        defValueExpression = null;
      }

      _NewVariableDeclaration = GenerateVariable(_NewVariableName, type, typeRef, defValueExpression);

      if (_MethodCallRange != null)
      {
        _MethodCallRange.NewVariableName = _NewVariableName;
      }
    }

    /// <summary>
    /// Inside a detail-node statement or a declaration list a new variable is always made;
    /// otherwise an existing assignment or declaration target is reused.
    /// </summary>
    public void GenerateReturnVariable()
    {
      if (!_MethodCallRange.InDetailNodesStatement &&
          !_MethodCallRange.InVariableDeclarationList)
      {
        if (_MethodCallRange.InAssignment || _MethodCallRange.InVariableDeclaration)
        {
          TakeCurrentVariable();
          return;
        }
      }

      TakeNewVariable();
    }

    /// <summary>
    /// Only TakeParameter and ChangeParameters need a variable for the out argument.
    /// </summary>
    public void GenerateReturnVariable(ReturnParamOperation operation)
    {
      if (operation != ReturnParamOperation.ChangeParameters &&
          operation != ReturnParamOperation.TakeParameter)
        return;
      GenerateReturnVariable();
    }

    /// <summary>
    /// Joins the accumulated expressions with CRLF, appends a declaration of the list variable
    /// initialized from the expression text when the names differ, and places the result between
    /// the previous and next declarations of the list.
    /// </summary>
    private void GetFinalReplacementsForAssignmentList()
    {
      string str = string.Empty;
      for (int i = 0; i < _MethodCallRange.CurrentExpressions.Count; i++)
        str += _MethodCallRange.CurrentExpressions[i] + "\r\n";
      
      _MethodCallRange.CurrentExpressions.Clear();

      if (_MethodCallRange.ExpressionReference != null && _MethodCallRange.VariableName != _MethodCallRange.ExpressionReference.Text)
      {
        string varDeclaration = GenerateVariable(_MethodCallRange.VariableName,
                                                 _MethodCallRange.VariableType,
                                                 _MethodCallRange.VariableTypeReference, _MethodCallRange.ExpressionReference.Text);
        str += varDeclaration;
      }
      
      _MethodCallRange.AddExpressionsToCollection(_MethodCallRange.CurrentExpressions, _MethodCallRange.PrevDeclarationsInList);
      _MethodCallRange.AddExpressionToCollection(_MethodCallRange.CurrentExpressions, str);
      _MethodCallRange.AddExpressionsToCollection(_MethodCallRange.CurrentExpressions, _MethodCallRange.NextDeclaratonsInList);
    }

    /// <summary>
    /// Queues the helper declaration and the new call, with a colon restored for Basic when needed,
    /// and puts the variable in the call's place. Only a range with no parent flattens the list and
    /// clears its own text.
    /// </summary>
    private void MakeReplacementForAssignmentList(ReturnParamOperation operation)
    {
      GenerateReturnVariable(operation);
      string newCall = GetNewMethodCallExpansion(operation, true);
      if (GetColonNecessity())
      {
        newCall = newCall.Trim();
        newCall += ":";
      }
      _MethodCallRange.AddExpressionToCollection(_MethodCallRange.CurrentExpressions, _NewVariableDeclaration);
      _MethodCallRange.AddExpressionToCollection(_MethodCallRange.CurrentExpressions, newCall);
      ReplaceTotalMethodCallWithVariable(_NewVariableName);
      if (_MethodCallRange.ParentMethodCallRange == null)
      {
        GetFinalReplacementsForAssignmentList();
        ClearCodeRange();
      }
    }

    /// <summary>
    /// The new call, terminator kept, goes into BaseExpressions and its declaration is registered
    /// separately, while the helper variable takes the call's original position.
    /// </summary>
    private void MakeComplexReplacement(ReturnParamOperation operation)
    {
      GenerateReturnVariable(operation);
      
      string newMethodCall = GetNewMethodCallExpansion(operation, true);
      ReplaceTotalMethodCallWithVariable(_NewVariableName);
      _MethodCallRange.AddVariableDeclarationToCollection(_NewVariableDeclaration);
      _MethodCallRange.AddExpressionToCollection(_MethodCallRange.BaseExpressions, newMethodCall);
    }

    /// <summary>
    /// Replaces the range's text outright. A declaration is registered only when the result isn't
    /// assigned to an existing variable.
    /// </summary>
    private void MakeSimpleReplacement(ReturnParamOperation operation)
    {
      if (operation == ReturnParamOperation.ChangeParameters ||
          operation == ReturnParamOperation.TakeParameter)
      {
        GenerateReturnVariable();
        if (!_MethodCallRange.InAssignment)
        {
          _MethodCallRange.AddVariableDeclarationToCollection(_NewVariableDeclaration);
        }
      }
      
      string newMethodCall = GetNewMethodCallExpansion(operation, false);
      _MethodCallRange.TextBuffer.Text = newMethodCall;
    }

    /// <summary>
    /// Only the call reference text changes, leaving surrounding code untouched.
    /// </summary>
    private void MakeInnerReplacement()
    {
      string newMethodCall = GetNewMethodCallExpansion(ReturnParamOperation.InnerChanging, false);
      if (_MethodCallRange.CallReference != null)
        _MethodCallRange.CallReference.Text = newMethodCall;
    }

    private void CreateSignatureChanges(ReturnParamOperation operation)
    {
      if (operation == ReturnParamOperation.InnerChanging)
      {
        MakeInnerReplacement();
        return;
      }

      // Statement calls and calls that are the direct value of an assignment or declaration are
      // rewritten in place; any other expression context goes through MakeComplexReplacement.
      if (!_MethodCallRange.IsExpression ||
          (!_MethodCallRange.InDetailNodesStatement &&
           !_MethodCallRange.InVariableDeclarationList &&
           (_MethodCallRange.InAssignment || _MethodCallRange.InVariableDeclaration)))
      {
        MakeSimpleReplacement(operation);
        return;
      }


      MakeComplexReplacement(operation);
    }

    /// <summary>
    /// Pointer qualifiers get the language's pointer operator, type-like qualifiers its type
    /// operator and everything else the member operator, so the initial dot is always overwritten.
    /// </summary>
    public static string GetAccessOperator(LanguageElementType qualifierType)
    {
      string accessOperator = ".";

      switch (qualifierType)
      {
        case LanguageElementType.CSharpPointerType:
        case LanguageElementType.CSharpPointerReference:
          accessOperator = SolriNex.Language.PointerAccessOperator;
          break;
        case LanguageElementType.OleCreatableClass:
        case LanguageElementType.TypeReferenceExpression:
        case LanguageElementType.CSharpPredefinedType:
          accessOperator = SolriNex.Language.TypeAccessOperator;
          break;
        default:
          accessOperator = SolriNex.Language.MemberAccessOperator;
          break;
      }
      return accessOperator;
    }

    public void CreateSignatureChanges()
    {
      CreateSignatureChanges(false);
    }

    /// <summary>
    /// With -1 in NewParamsOrder, a return number below -1 selects TakeParameter and any other
    /// selects ChangeParameters. Without it, a return number of 0 or more selects PutParameter,
    /// else InnerChanging; order [0, -1] with return number -2 gives TakeParameter.
    /// </summary>
    public void CreateSignatureChanges(bool makeVariableTags)
    {
      if (_MethodCallRange == null || _ReplacementInfo == null || _ReplacementInfo.NewParamsOrder == null)
        return;
      _MakeVariableTags = makeVariableTags;
      for (int i = 0; i < _ReplacementInfo.NewParamsOrder.Count; i++)
      {
        int argumentNumber = (int)_ReplacementInfo.NewParamsOrder[i];
        if (argumentNumber == -1)
        {
          if (_ReplacementInfo.NewReturnParamNumber < -1)
          {
            CreateSignatureChanges(ReturnParamOperation.TakeParameter);
          }
          else
          {
            CreateSignatureChanges(ReturnParamOperation.ChangeParameters);
          }
          return;
        }
      }

      if (_ReplacementInfo.NewReturnParamNumber > -1)
      {
        CreateSignatureChanges(ReturnParamOperation.PutParameter);
      }
      else
      {
        CreateSignatureChanges(ReturnParamOperation.InnerChanging);
      }
    }
  }
}
