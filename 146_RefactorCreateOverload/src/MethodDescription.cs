/*
 * Captures a parsed method's signature, parameters, attributes, template, doc comment and
 * prototype as cloned copies, and tracks which parameters the user selects. GetExpansion then
 * builds a new method and returns its generated source. The unselected parameters stay in the
 * signature. The selected ones become local variables, and the body forwards every argument to a
 * call of the original method. Constructors instead chain through an initializer that takes all
 * declarations, and interface members get no body. Call order is constructor (which runs
 * Initialize), then selection and navigation calls and RefreshParamRanges, then GetExpansion or
 * GetMethodPrototype, and finally Cancel to clear the bindings and declarations.
 */
using System;
using System.Collections.Generic;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using Attribute = DevExpress.SolriNex.StructuralParser.Attribute;

namespace Refactor_CreateOverload {
  //##################################################
  public class MethodDescription {
    /// <summary>
    /// Emitted as a snippet between the attribute section and the method, but only when the source
    /// method had attributes, so the generated text carries this exact string at that point.
    /// </summary>
    public const string STR_MethodStartMarker = "<<:Method Start Marker:>>";

    private TextView _ActiveView;
    private TextDocument _ActiveDocument;
    private string _LanguageID;
    private CreateOverloadMode _CreateMode;
    private MethodPrototype _Prototype;
    /// <summary>
    /// Clone of the enclosing template with its method child removed; when set, each expansion is
    /// wrapped in a fresh copy of it.
    /// </summary>
    private TemplateModifier _Template;
    private string _MethodName;
    private string _MemberType;
    private TypeReferenceExpression _MemberTypeReference;
    private Expression _NameQualifier;
    private MemberVisibility _Visibility;
    private bool _IsDefaultVisibility;
    private XmlDocComment _XmlDocComment;
    private NodeList _Attributes;
    private CallingConventionSpecifier _CallingConvention;
    private MethodTypeEnum _MethodType;
    private AccessSpecifiers _AccessSpecifiers;
    private ParamDeclarationCollection _ParamDeclarations;
    private ParamDeclaration _ActiveParameter;
    private bool _IsInModule;
    private bool _IsInInterface;
    private bool _IsMethodPrototype;
    /// <summary>
    /// Range of the method body's contents. It is set only for Basic and CSharp, and it is the
    /// range whose binding Cancel removes.
    /// </summary>
    private SourceRange _CodeRange;
    /// <summary>
    /// Full block range of the source method, widened to the template's range when the method sits
    /// inside a template.
    /// </summary>
    private SourceRange _Range;
    private GenericModifier _GenericModifier;
    private bool _IsConst;
    private bool _IsMemberFunctionConst;
    //##################################################
    public MethodDescription( Method method, string languageID ) {
      _ParamDeclarations = new ParamDeclarationCollection();
      _CreateMode        = GetCreateOverloadMode( method );
      _LanguageID        = languageID;
      // The counter is static, so this reset affects every ParamDeclaration. It happens before
      // Initialize creates this method's declarations, but a later direct Initialize call does not
      // reset it.
      ParamDeclaration.ParamsCounter = 0;
      Initialize( method );
    }
    //##################################################
    public void Initialize( Method method ) {
      // Clears the declarations even when method is null, in which case every other field keeps
      // its earlier value.
      _ParamDeclarations.Clear();
      if( method != null ) {
        // The active view and document must be captured first, because DefineBasicCodeRange reads
        // line lengths from the view and DefineEmptyCSharpCodeRange reads text from the document.
        _ActiveView        = SolriNex.TextViews.Active;
        _ActiveDocument    = SolriNex.Documents.ActiveTextDocument;
        _MethodName        = method.Name;
        _NameQualifier     = GetNameQualifier( method );
        _MemberType        = GetMemberType( method );
        // Type, qualifier, doc comment, generic modifier, access specifiers and prototype are all
        // cloned, so later edits to the generated method do not touch the parsed source tree.
        _MemberTypeReference = GetMemberTypeReference( method );
        _MethodType        = method.MethodType;
        _Visibility        = method.Visibility;
        _IsDefaultVisibility = method.IsDefaultVisibility;
        _Range             = method.GetFullBlockRange();
        _XmlDocComment     = CopyMethodXmlComment( method );
        _IsMethodPrototype = method is MethodPrototype;
        _IsConst            = method.IsConst;
        _IsMemberFunctionConst = method.IsMemberFunctionConst;
        _Template          = GetTemplateModifier( method );
        _CallingConvention = method.CallingConvention;
        if( _Template != null ) {
          // A templated method's range covers the whole template, so the replaced or located
          // region includes the template header.
          _Range           = _Template.Range;
        }
        _Attributes        = null;
        if( method.AttributeCount > 0 ) {
          // Attributes are deep-cloned only when present; a null _Attributes makes AddAttributes
          // return false, and then no start marker is emitted.
          _Attributes      = method.Attributes.DeepClone();
        }
        DefineGenericModifier( method );
        DefineParentFlags( method );
        DefineCodeRange( method );
        DefineAccessSpecifiers( method );
        // DefineActiveParameter picks from the list built here, so these two calls must stay in
        // this order.
        DefineParamsDeclarations( method );
        DefineActiveParameter();
        SaveMethodPrototype( method );
      }
    }
    //##################################################
    private CreateOverloadMode GetCreateOverloadMode( Method method ) {
      // Only a direct Interface parent yields interface mode; a null method or null parent falls
      // back to forMethod.
      if ( (method != null) && (method.Parent != null) && (method.Parent is Interface) )
        return CreateOverloadMode.forInterface;
      else
        return CreateOverloadMode.forMethod;          
    }
    //##################################################
    private void DefineEmptyCSharpCodeRange( Method method ) {
      // Works on the method's own text. Both delimiter points are made relative to the method
      // start, turned into string indexes, and moved inward by one character, then mapped back to
      // document coordinates.
      SourceRange methodRange = method.Range;
      string methodText = _ActiveDocument.GetText( methodRange );
      SourcePoint start = method.BlockStart.Start;
      SourcePoint end   = method.BlockEnd.End;

      start = start.ExtractFromDocument( methodRange.Start );
      end   = end.ExtractFromDocument( methodRange.Start );
      int startIndex = SolriNex.StrUtil.ToIndex( methodText, start );
      int endIndex   = SolriNex.StrUtil.ToIndex( methodText, end );
      // For example, if BlockStart starts at index 9 and BlockEnd ends at index 11, the indexes
      // become 10 and 10, giving an empty range just inside the block.
      startIndex++;
      endIndex--;
      start = SolriNex.StrUtil.ToSourcePoint( methodText, startIndex );
      end   = SolriNex.StrUtil.ToSourcePoint( methodText, endIndex );
      start = start.RestoreToDocument( methodRange.Start );
      end   = end.RestoreToDocument( methodRange.Start );
      _CodeRange = new SourceRange( start, end );
    }
    //##################################################
    private void DefineCSharpCodeRange( Method method ) {
      if( method == null ) {
        return;
      }
      // With a non-empty body, the range runs from the first child's start to the last child's
      // end, so surrounding whitespace and delimiters are excluded.
      if( method.NodeCount > 0 ) {
        SourcePoint start  = method.FirstChild.Range.Start;
        SourcePoint end    = method.LastChild.Range.End;
        _CodeRange = new SourceRange( start, end );
        return;
      }
      DefineEmptyCSharpCodeRange( method );
    }
    //##################################################
    private void DefineBasicCodeRange( Method method ) {
      SourcePoint start = new SourcePoint( method.Range.Start.Line + 1, 1 );
      SourcePoint end = new SourcePoint( method.Range.End.Line - 1, _ActiveView.LengthOfLine( method.Range.End.Line - 1 ) + 1 );
      _CodeRange = new SourceRange( start, end );
    }
    //##################################################
    private void DefineCodeRange( Method method ) {
      // Basic and CSharp are the only cases; in any other language _CodeRange is left as it was.
      switch( SolriNex.Language.Active ) {
        case "Basic":   DefineBasicCodeRange( method ); return;
        case "CSharp":  DefineCSharpCodeRange( method ); break;
      }
    }
    //##################################################
    private void DefineActiveParameter() {
      // With no parameters, _ActiveParameter keeps its previous value.
      if( _ParamDeclarations.Count > 0 ) {
        _ActiveParameter = GetLastSelectableDeclaration();
      }
    }
    //##################################################
    private void DefineAccessSpecifiers( Method method ) {
      _AccessSpecifiers = null;
      if( (method == null) || (method.AccessSpecifiers == null) ) {
        return;
      }
      // Works on a clone so the source method's specifiers stay intact. Override and sealed are
      // cleared so the new overload is not emitted as an override of a base member.
      _AccessSpecifiers = method.AccessSpecifiers.Clone();
      _AccessSpecifiers.IsOverride = false;
      _AccessSpecifiers.IsSealed   = false;
    }
    //##################################################
    private void DefineParentFlags( Method method ) {
      _IsInModule        = false;
      _IsInInterface     = false;
      if( method == null ) {
        return;
      }
      // Both flags test only the direct parent's element type, so a method nested deeper than that
      // is treated as neither.
      _IsInModule    = (method.Parent != null) && (method.Parent.ElementType == LanguageElementType.Module);
      _IsInInterface = (method.Parent != null) && (method.Parent.ElementType == LanguageElementType.Interface);
    }
    //##################################################
    private void DefineParamsDeclarations( Method method ) {
      method.HasCharacteristics( MethodCharacteristics.HasParameters );
      // Parameters that are not Param nodes are skipped, so the declaration indexes can differ
      // from the method's parameter indexes.
      for( int i = 0; i < method.ParameterCount; i++ ) {
        Param param = method.Parameters[i] as Param;
        if( param != null ) {
          ParamDeclaration paramDeclaration = new ParamDeclaration( param, this );
          _ParamDeclarations.Add( paramDeclaration );
        }
      }
    }
    //##################################################
    private void DefineGenericModifier( Method method ) {
      _GenericModifier = null;
      if( (method == null) || (method.GenericModifier == null) ) {
        return;
      }
      // A failed cast leaves _GenericModifier null, and the expansion is then generated without
      // type parameters or type arguments.
      _GenericModifier = method.GenericModifier.Clone() as GenericModifier;
    }
    //##################################################
    private void SaveMethodPrototype( Method method ) {
      // Prototypes themselves and methods without a resolvable prototype leave _Prototype unset,
      // and GetMethodPrototype then returns null.
      if( (method == null) || (method is MethodPrototype) ) {
        return;
      }
      IMethodPrototypeElement prototype = ParserServices.SourceTreeResolver.FindPrototype( method );
      if (prototype == null)
        return;
      MethodPrototype methodPrototype = LanguageElementRestorer.ConvertToLanguageElement( prototype ) as MethodPrototype;
      if( methodPrototype == null ) {
        return;
      }
      _Prototype = methodPrototype.Clone() as MethodPrototype;
    }
    //##################################################
    private TemplateModifier GetTemplateModifier( Method method ) {
      if( (method == null) || !(method.Parent is TemplateModifier) ) {
        return null;
      }
      // The clone includes the method itself; removing it leaves only the template wrapper for the
      // new overload to sit in.
      TemplateModifier template = method.Parent.Clone() as TemplateModifier;
      Method templateMethod = template.FindChildByElementType( LanguageElementType.Method ) as Method;
      if( templateMethod != null ) {
        template.RemoveNode( templateMethod );
      }
      return template;
    }
    //##################################################
    private string GetMemberType( Method method ) {
      string basicObjectStr = "object";
      if( method == null ) {
        return string.Empty;
      }
      // A function with a null or empty type gets "object" in Basic and an empty string elsewhere;
      // any other method returns MemberType as it is, which may be null.
      if( (method.MethodType == MethodTypeEnum.Function) && ((method.MemberType == null) || (method.MemberType == string.Empty)) ) {
        if( SolriNex.Language.Active == "Basic" ) {
          return basicObjectStr;
        } else {
          return string.Empty;
        }
      }
      return method.MemberType;
    }
    //##################################################
    private TypeReferenceExpression GetMemberTypeReference( Method method ) {
      if( (method == null) || (method.MemberTypeReference == null) ) {
        return null;
      }
      return method.MemberTypeReference.Clone() as TypeReferenceExpression;
    }
    //##################################################
    private Expression GetNameQualifier( Method method ) {
      if( (method == null) || (method.NameQualifier == null) ) {
        return null;
      }
      return method.NameQualifier.Clone() as Expression;
    }
    //##################################################
    private ParamDeclaration GetFirstSelectableDeclaration() {
      // Functions and property getters treat any parameter as selectable, so the first one is
      // returned. Otherwise the first parameter that is neither out nor ref is returned, falling
      // back to index 0 when every parameter is out or ref. The list must not be empty.
      if( (_MethodType == MethodTypeEnum.Function) || (_MethodType == MethodTypeEnum.Property_Get) ) {
        return _ParamDeclarations[0];
      }
      for( int i = 0; i < _ParamDeclarations.Count; i++ ) {
        if( (_ParamDeclarations[i].Direction != ArgumentDirection.Out) && (_ParamDeclarations[i].Direction != ArgumentDirection.Ref) ) {
          return _ParamDeclarations[i];
        }
      }
      return _ParamDeclarations[0];
    }
    //##################################################
    private ParamDeclaration GetLastSelectableDeclaration() {
      // Mirror of GetFirstSelectableDeclaration searching from the end. For a procedure (out a,
      // int b, ref c) it returns b; for (out a, ref c) it falls back to c.
      if( (_MethodType == MethodTypeEnum.Function) || (_MethodType == MethodTypeEnum.Property_Get) ) {
        return _ParamDeclarations[_ParamDeclarations.Count - 1];
      }
      for( int i = _ParamDeclarations.Count - 1; i >= 0; i-- ) {
        if( (_ParamDeclarations[i].Direction != ArgumentDirection.Out) && (_ParamDeclarations[i].Direction != ArgumentDirection.Ref) ) {
          return _ParamDeclarations[i];
        }
      }
      return _ParamDeclarations[_ParamDeclarations.Count - 1];
    }
    //##################################################
    private bool ParamCanBeSelected( Param param ) {
      // Per-parameter form of the same rule: any parameter in a function or getter, otherwise only
      // parameters that are neither ref nor out.
      if( (_MethodType == MethodTypeEnum.Function) || (_MethodType == MethodTypeEnum.Property_Get) ) {
        return true;
      } else {
        return (!param.IsReferenceParam && !param.IsOutParam);
      }
    }
    //##################################################
    private XmlDocComment CopyMethodXmlComment( Method method ) {
      if( (method == null) || (SourceModelUtils.ContainsSummary( method.DocComment ) == false) ) {
        return null;
      }
      return (XmlDocComment)method.DocComment.Clone();
    }
    //##################################################
    private void RemoveParamDeclarations() {
      _ParamDeclarations.Clear();
    }
    //##################################################
    private void RemoveBindings() {
      if( _CodeRange.IsBoundToCode ) {
        _CodeRange.RemoveBinding();
      }
    }
    //##################################################
    private string ProcessExpansion( string expansion ) {
      string delimiter = "\r\n";
      // Removes a single trailing CRLF, so "x\r\n\r\n" becomes "x\r\n"; text without one is
      // returned unchanged.
      if (expansion.EndsWith(delimiter))
      {
        int index = expansion.LastIndexOf(delimiter);
        return expansion.Remove(index, delimiter.Length);
      }
      else
        return expansion;
    }
    //##################################################
    private ElementBuilder GetBuilder() {
      // The builder is resolved from the language ID given at construction, not from the currently
      // active language.
      return SolriNex.Language.GetElementBuilder( _LanguageID );
    }
    //##################################################
    private LanguageElementCollection VariablesFromDeclarations() {
      LanguageElementCollection collection = new LanguageElementCollection();
      if( (_ParamDeclarations == null) || (_ParamDeclarations.Count == 0) ) {
        return collection;
      }
      for( int i = 0; i < _ParamDeclarations.Count; i++ ) {
        // Selected non-params-array declarations become local variables in the overload body,
        // since they are no longer passed in. A comment returned by ToVariable is attached to its
        // variable and is dropped when no variable is produced.
        if( _ParamDeclarations[i].IsSelected && (_ParamDeclarations[i].Direction != ArgumentDirection.ParamArray) ) {
          string comment;
          Variable variable = _ParamDeclarations[i].ToVariable(out comment);
          if (variable != null)
            collection.Add(variable);
          if (!string.IsNullOrEmpty(comment))
          {
            Comment vastaComment = new Comment();
            vastaComment.Name = comment;
            if (variable != null)
              variable.AddCommentNode(vastaComment);
          }
        }
      }
      return collection;
    }
    //##################################################
    private ExpressionCollection DirectionExpressionsFromDeclarations() {
      ExpressionCollection collection = new ExpressionCollection();
      if( (_ParamDeclarations == null) || (_ParamDeclarations.Count == 0) ) {
        return collection;
      }
      for( int i = 0; i < _ParamDeclarations.Count; i++ ) {
        // Only a selected params-array declaration is left out. Every other declaration, selected
        // or not, contributes its argument in declaration order, so the forwarded call matches the
        // original signature.
        if(!_ParamDeclarations[i].IsSelected || (_ParamDeclarations[i].Parameter.Direction != ArgumentDirection.ParamArray )) {
          Expression expression = _ParamDeclarations[i].ToDirectionExpression();
          if( expression != null ) {
            collection.Add( expression );
          }
        }
      }
      return collection;
    }
    //##################################################
    private ExpressionCollection ConstructorArgsFromDeclarations() {
      ExpressionCollection collection = new ExpressionCollection();
      if( (_ParamDeclarations == null) || (_ParamDeclarations.Count == 0) ) {
        return collection;
      }
      for( int i = 0; i < _ParamDeclarations.Count; i++ ) {
        // Every declaration is offered, whether selected or not; only declarations for which
        // ToConstructorArg returns null are left out.
        Expression expression = _ParamDeclarations[i].ToConstructorArg();
        if( expression != null ) {
          collection.Add( expression );
        }
      }
      return collection;
    }
    //##################################################
    private TypeReferenceExpression GetTypeArgumentFromTypeParameter( TypeParameter param ) {
      if( (param == null) || (param.Name == null) || (param.Name.Length == 0) ) {
        return null;
      }
      // Each type parameter name becomes a type argument, so a modifier <T, U> yields the
      // arguments T and U on the forwarded call. Unnamed parameters are skipped.
      return new TypeReferenceExpression( param.Name );
    }
    //##################################################
    private TypeReferenceExpressionCollection GetTypeArgumentsFromGenericModifier() {
      TypeReferenceExpressionCollection collection = new TypeReferenceExpressionCollection();
      if( (_GenericModifier == null) || (_GenericModifier.TypeParameters == null) || (_GenericModifier.TypeParameters.Count == 0) ) {
        return collection;
      }
      for( int i = 0; i < _GenericModifier.TypeParameters.Count; i++ ) {
        TypeReferenceExpression arg = GetTypeArgumentFromTypeParameter( _GenericModifier.TypeParameters[i] );
        if( arg != null ) {
          collection.Add( arg );
        }
      }
      return collection;
    }
    //##################################################
    private void AddComments( Param param, NodeList comments ) {
      if( (param == null) || (comments == null) ) {
        return;
      }

      int count = comments.Count;
      for( int i = 0; i < count; i++ ) {
        Comment currComment = comments[i] as Comment;
        if( currComment != null ) {
          // Comments are cloned so the same nodes are not moved out of the stored declaration into
          // the generated tree.
          Comment comment = currComment.Clone() as Comment;
          param.AddCommentNode( comment );
        }
      }
    }
    //##################################################
    private void AddParameters( ElementBuilder builder, Method method ) {
      AddParameters( builder, method, false );
    }
    //##################################################
    private void AddParameters( ElementBuilder builder, Method method, bool useAllDeclarations ) {
      for( int i = 0; i < _ParamDeclarations.Count; i++ ) {
        // By default only unselected declarations stay as parameters of the overload;
        // useAllDeclarations keeps every one.
        if( useAllDeclarations || !_ParamDeclarations[i].IsSelected ) {
          ParamDeclaration decl = _ParamDeclarations[i];
          Param param = decl.Parameter.Clone() as Param;
          if( param != null ) {
            // A cloned parameter with no name takes the declaration's name, so the generated
            // signature and the forwarded argument use the same identifier.
            if (SolriNex.StrUtil.IsNullOrEmpty(param.Name))
              param.Name = decl.Name;
            method.Parameters.Add( param );
            // The parameter is added to both the Parameters collection and the method's detail
            // nodes, followed by its own attributes and comments.
            method.AddDetailNode( param );
            AddAttributes( builder, param, _ParamDeclarations[i].AttributeSections );
            AddComments( param, _ParamDeclarations[i].Comments );
          }
        }
      }

    }
    //##################################################
    private void AddVariables( Method method ) {
      LanguageElementCollection varCollection = VariablesFromDeclarations();
      for(int i = 0; i < varCollection.Count; i++) {
        LanguageElement var = varCollection[i];
        if (null != var)
          method.AddNode(var);
      }
    }
    //##################################################
    private void AddParametersToMethodInvoke( LanguageElement methodInvoke ) {
      if( methodInvoke == null ) {
        return;
      }
      ExpressionCollection args = DirectionExpressionsFromDeclarations();
      ExpressionCollection methodInvokeArgs = null;
      if( methodInvoke is MethodCall ) {
        methodInvokeArgs = ( methodInvoke as MethodCall ).Arguments;
      } else if( methodInvoke is MethodCallExpression ) {
        methodInvokeArgs = ( methodInvoke as MethodCallExpression ).Arguments;
      }
      if( methodInvokeArgs == null ) {
        return;
      }
      // The direction expressions are appended after any arguments the call already has, keeping
      // declaration order.
      for( int i = 0; i < args.Count; i++ ) {
        methodInvokeArgs.Add( args[i] );
      }
    }
    //##################################################
    private MethodReferenceExpression GetMethodReference( LanguageElement methodInvoke ) {
      MethodReferenceExpression methodReference = null;
      if( methodInvoke is MethodCall ) {
        // Only a qualifier that is a MethodReferenceExpression is returned; any other qualifier or
        // invoke type gives null.
        methodReference = ( ( MethodCall ) methodInvoke ).Qualifier as MethodReferenceExpression;
      } else if( methodInvoke is MethodCallExpression ) {
        methodReference = ( ( MethodCallExpression ) methodInvoke ).Qualifier as MethodReferenceExpression;
      }
      return methodReference;
    }
    //##################################################
    private void AddTypeArgumentsToMethodInvoke( LanguageElement methodInvoke ) {
      if( methodInvoke == null ) {
        return;
      }
      MethodReferenceExpression methodReference = GetMethodReference( methodInvoke );
      if( methodReference == null ) {
        return;
      }
      TypeReferenceExpressionCollection args = GetTypeArgumentsFromGenericModifier();
      // Non-generic methods get no type argument list, so an empty TypeArguments is never
      // assigned.
      if( (args == null) || (args.Count == 0) ) {
        return;
      }
      methodReference.TypeArguments = args;
    }
    //##################################################
    private void AddChainedConstructorArgs( Method method ) {
      ExpressionCollection args = ConstructorArgsFromDeclarations();
      if( (args == null) || (args.Count == 0) ) {
        return;
      }
      ElementBuilder builder = GetBuilder();
      if( builder == null ) {
        return;
      }
      // C++ gets a call named after the method added as a body node; other languages get a
      // this-constructor initializer built from the same arguments. With no arguments, nothing is
      // added.
      if( SolriNex.Language.IsCPlusPlus ) {
        builder.AddNode( method, GetConstructorInvoke( args ) );
      } else {
        builder.AddThisConstructorInitializer( method, args );
      }
    }
    //##################################################
    private LanguageElement GetConstructorInvoke( ExpressionCollection args ) {
      // The call uses only the method's name without its name qualifier, and null arguments yield
      // a call with an empty argument list.
      MethodReferenceExpression methodReference = new MethodReferenceExpression( _MethodName, SourceRange.Empty );
      MethodCall methodCall = new MethodCall();
      methodCall.Qualifier = methodReference;
      if( args == null ) {
        return methodCall;
      }
      for( int i = 0; i < args.Count; i++ ) {
        methodCall.Arguments.Add( args[i] );
      }
      return methodCall;
    }
    //##################################################
    private LanguageElement GetMethodInvoke() {
      MethodReferenceExpression methodReference = new MethodReferenceExpression( _MethodName, SourceRange.Empty );
      LanguageElement methodInvoke = null;
      // A function's call is built as an expression so it can be returned. Every other method type
      // gets a stand-alone call statement.
      if( _MethodType == MethodTypeEnum.Function ) {
        methodInvoke = new MethodCallExpression( methodReference );
      } else {
        MethodCall methodCall = new MethodCall();
        methodCall.Qualifier = methodReference;
        methodInvoke = methodCall;
      }
      AddParametersToMethodInvoke( methodInvoke );
      AddTypeArgumentsToMethodInvoke( methodInvoke );
      return methodInvoke;
    }
    //##################################################
    private Return ReturnStatementFromExpression( Expression expression ) {
      if( expression == null ) {
        return null;
      }
      Return returnStmt = new Return();
      returnStmt.Expression = expression;
      return returnStmt;
    }
    //##################################################
    private void AddMethodInvoke( Method method ) {
      LanguageElement methodInvoke = GetMethodInvoke();
      // For a function the forwarded call is wrapped in a return statement, so the overload
      // returns the original method's result; the bare call is added only when no return could be
      // built.
      if( _MethodType == MethodTypeEnum.Function ) {
        Expression exprInvoke = methodInvoke as Expression;
        Return returnStmt = null;
        if( exprInvoke != null ) {
          returnStmt = ReturnStatementFromExpression( exprInvoke );
        }
        if( returnStmt != null ) {
          method.AddNode( returnStmt );
        } else {
          method.AddNode( methodInvoke );
        }
      } else {
        method.AddNode( methodInvoke );
      }
    }
    //##################################################
    private Method CreateMethod() {
      // The stored clones are assigned without cloning again, so every generated method shares the
      // same qualifier, type reference and specifier instances.
      Method method = new Method( _MemberType, _MethodName );
      method.NameQualifier = _NameQualifier;
      method.Visibility = _Visibility;
      method.IsDefaultVisibility = _IsDefaultVisibility;
      method.IsConstructor = (_MethodType == MethodTypeEnum.Constructor);
      method.MethodType  = _MethodType;
      method.MemberTypeReference = _MemberTypeReference;
      method.IsConst = _IsConst;
      method.IsMemberFunctionConst = _IsMemberFunctionConst;
      method.CallingConvention = _CallingConvention;
      method.AccessSpecifiers = _AccessSpecifiers;
      if( _GenericModifier != null ){
        method.SetGenericModifier( _GenericModifier );
      }
      return method;
    }
    //##################################################
    private Method GetMethod( ElementBuilder builder, bool useAllDeclarations ) {
      Method method = CreateMethod();
      AddParameters( builder, method, useAllDeclarations );
      // Constructors get only the chained initializer or call. Interface members get no body, and
      // other methods get the locals followed by the forwarding call.
      if( method.IsConstructor ) {
        AddChainedConstructorArgs( method );
      } else if( !_IsInInterface ) {
        AddVariables( method );
        AddMethodInvoke( method );
      }
      return method;
    }
    //##################################################
    private void AddTemplateModifier( ElementBuilder builder, ref LanguageElement parent ) {
      if( (builder == null) || (_Template == null) ) {
        return;
      }
      // A fresh clone is added at the root for each expansion, so _Template stays reusable; parent
      // is redirected so the method is nested inside the template.
      TemplateModifier template = _Template.Clone() as TemplateModifier;
      builder.AddNode( null, template );
      parent = template;
    }
    //##################################################
    private bool AddAttributes( ElementBuilder builder, Member member, NodeList attributes ) {
      if( (builder == null) || (member == null) || (attributes == null) || (attributes.Count == 0) ) {
        return false;
      }
      // All attributes go into one new section whose target is set from the section. The list is
      // assumed to hold only Attribute nodes, because a failed cast leaves a null reference. The
      // true result tells GetExpansion that a section was added.
      AttributeSection section = builder.AddAttributeSection( member );
      for( int i = 0; i < attributes.Count; i++ ) {
        Attribute currAttribute = attributes[i] as Attribute;
        Attribute attribute = currAttribute.Clone() as Attribute;
        section.AttributeCollection.Add( attribute );
        section.AddNode( attribute );
        attribute.SetTarget( section.TargetNode );
      }
      member.AttributeSections.Add( section );
      return true;
    }
    //##################################################
    private void AddMethod( ElementBuilder builder, LanguageElement methodScope, Method method ) {
      if( (builder == null) || (method == null) ) {
        return;
      }
      builder.AddNode( methodScope, method );            
    }
    //##################################################
    private bool ContanesAttribute( XmlElement element, string attributeValue ) {
      if( (element == null) || (attributeValue == null) ) {
        return false;
      }
      // Matches on any XML attribute value, so for <param name="count"> the value "count" matches.
      for( int i = 0; i < element.XmlAttributes.Count; i++ ) {
        XmlAttribute attribute = element.XmlAttributes[i] as XmlAttribute;
        if( (attribute != null) && (attribute.Value == attributeValue) ) {
          return true;
        }
      }
      return false;
    }
    //##################################################
    private bool RemoveXmlParam( LanguageElement element, string paramName ) {
      if( element == null ) {
        return false;
      }
      NodeList nodes = element.Nodes;
      if( (nodes == null) || (nodes.Count == 0) ) {
        return false;
      }
      // Searches depth-first through nested XML elements and removes only the first param element
      // whose attribute value matches, so a duplicated param tag loses just one copy per call.
      for( int i = 0; i < nodes.Count; i++ ) {
        if( nodes[i] is XmlElement ) {
          XmlElement xmlElement = nodes[i] as XmlElement;
          if( (xmlElement.XmlElementType == XmlElementType.Param) && (ContanesAttribute( xmlElement, paramName ) == true) ) {
            element.RemoveNode( xmlElement );
            return true;
          }
          bool removed = RemoveXmlParam( xmlElement, paramName );
          if( removed == true ) {
            return true;
          }
        }
      }
      return false;
    }
    //##################################################
    private void ExcludeParamFromComment( XmlDocComment xmlDocComment, ParamDeclaration declaration ) {
      if( (xmlDocComment == null) || (declaration == null ) || (xmlDocComment.NodeCount == 0) ) {
        return;
      }
      RemoveXmlParam( xmlDocComment, declaration.Name );
    }
    //##################################################
    private XmlDocComment GetXmlComment() {
      // Returns null when there is no doc comment or there are no parameters at all, so a method
      // without parameters gets no doc comment in the overload.
      if( (_XmlDocComment == null) || (_ParamDeclarations == null) || (_ParamDeclarations.Count == 0) ) {
        return null;
      }
      XmlDocComment xmlDocComment = (XmlDocComment)_XmlDocComment.Clone();
      // Param entries for selected declarations are removed, since those values become locals
      // rather than parameters.
      for( int i = 0; i < _ParamDeclarations.Count; i++ ) {
        if( _ParamDeclarations[i].IsSelected ) {
          ExcludeParamFromComment( xmlDocComment, _ParamDeclarations[i] );
        }
      }
      // A comment left with no nodes is dropped instead of being emitted empty.
      if( xmlDocComment.NodeCount > 0 ) {
        return xmlDocComment;
      }
      else
        return null;
    }
    //##################################################
    public void RefreshParamRanges( Method method ) {
      // Declarations are matched to parameters by position, so a count mismatch skips the whole
      // refresh rather than pairing the wrong items.
      if( ( method == null ) || ( method.Parameters.Count != _ParamDeclarations.Count ) ) {
        return;
      }
      for( int i = 0; i < method.Parameters.Count; i++ ) {
        Param param = method.Parameters[i] as Param;
        if( param != null ) {
          _ParamDeclarations[i].CorrectRange( param );
        }
      }
    }
    //##################################################
    public void ChangeActiveParam( MoveDirection direction ) {
      if( _ParamDeclarations.Count == 0 ) {
        return;
      }
      switch( direction ) {
        // Constructors move through the inner-parameter variants; other method types use plain
        // next and prior. Any other direction leaves the active parameter unchanged.
        case MoveDirection.Right:     if( _MethodType != MethodTypeEnum.Constructor ) {
                                        _ActiveParameter = _ParamDeclarations.GetNext( _ActiveParameter, true );
                                      } else {
                                        _ActiveParameter = _ParamDeclarations.GetNextInnerParam( _ActiveParameter, true );
                                      } return;
        case MoveDirection.Left:      if( _MethodType != MethodTypeEnum.Constructor ) {
                                        _ActiveParameter = _ParamDeclarations.GetPrior( _ActiveParameter, true );
                                      } else {
                                        _ActiveParameter = _ParamDeclarations.GetPriorInnerParam( _ActiveParameter, true );
                                      } return;
      }
    }
    //##################################################
    public void SetActiveParam( int paramNumber ) {
      // An out-of-range number is ignored, leaving the current active parameter in place.
      if( (_ParamDeclarations.Count == 0) || (paramNumber < 0) || (paramNumber >= _ParamDeclarations.Count) ) {
        return;
      }
      _ActiveParameter = _ParamDeclarations[paramNumber];
    }
    //##################################################
    public void RedrawParameters( EditorPaintEventArgs ea ) {
      for( int i = 0; i < _ParamDeclarations.Count; i++ ) {
        _ParamDeclarations[i].Draw( ea );
      }
    }
    //##################################################
    public void InvertLastSelectableParameter() {
      // Uses the same out, ref, function and getter rules as DefineActiveParameter, with no check
      // on an empty list.
      ParamDeclaration paramDeclaration = GetLastSelectableDeclaration();
      if( paramDeclaration == null ) {
        return;
      }
      paramDeclaration.InvertSelection();
    }
    //##################################################
    public string GetExpansion() {
      return GetExpansion( false );
    }
    //##################################################
    private void AddSnippet( ElementBuilder builder, string text ) {
      builder.AddNode( null, new SnippetExpression( text ) );
    }
    
    //##################################################
    public string GetExpansion( bool useAllDeclarations ) {
      ElementBuilder builder = GetBuilder();
      // The doc comment is computed before the method is built and is attached after the method is
      // added to the builder.
      XmlDocComment xmlDocComment = GetXmlComment();
      Method method = GetMethod( builder, useAllDeclarations );
      LanguageElement parent = null;
      AddTemplateModifier( builder, ref parent );
      // The start marker is added only when an attribute section was added, placing it between the
      // attributes and the method that follows.
      bool attributesShowStartMarker = AddAttributes( builder, method, _Attributes );
      if (attributesShowStartMarker)
        AddSnippet(builder, STR_MethodStartMarker);
      AddMethod( builder, parent, method );
      if( (method != null) && (xmlDocComment != null) ) {
        method.AddSupportElement( xmlDocComment );
      }
      if( _IsInInterface ) {
        // The generated method is given a new Interface as parent so that code generation sees it
        // as an interface member.
        Interface intrfc = new Interface();
        method.SetParent( intrfc );
      }
      return builder.GenerateCode( _LanguageID );
    }
    //##################################################
    public MethodPrototype GetMethodPrototype() {
      if( _Prototype == null ) {
        return null;
      }
      MethodPrototype prototype;
      prototype = _Prototype.Clone() as MethodPrototype;
      int paramsCount = prototype.ParameterCount;
      // Runs backwards because parameters are removed during the loop. Each parameter is matched
      // to a declaration by name and removed when that declaration is selected, so (a, b, c) with
      // b selected becomes (a, c). Parameters with no matching declaration stay.
      for( int i = paramsCount - 1; i >= 0; i-- ) {
        Param param = prototype.Parameters[i] as Param;
        if( param != null ) {
          int index = _ParamDeclarations.Find( param.Name );
          if( (index >= 0) && _ParamDeclarations[index].IsSelected ) {
            prototype.RemoveDetailNode( param );
          }
        }
      }
      return prototype;
    }
    //##################################################
    public void Cancel() {
      // The binding on the body range is removed before the declarations are cleared; other
      // captured fields are left as they are.
      RemoveBindings();
      RemoveParamDeclarations();
    }
    //##################################################
    protected static string StoreInsertionPoint {
      get { return SolriNex.TextCommands.Format( "StoreInsertionPoint" ); }
    }
    //##################################################
    public MethodTypeEnum MethodType {
      get { return _MethodType; }
    }
    //##################################################
    public ParamDeclarationCollection ParamDeclarations {
      get { return _ParamDeclarations; }
      // Replaces the list without updating ActiveParameter, which may still refer to a declaration
      // from the old list.
      set {
        if( _ParamDeclarations == value ) {
          return;
        }
        _ParamDeclarations = value;
      }
    }
    //##################################################
    public ParamDeclaration ActiveParameter {
      get { return _ActiveParameter; }
      set {
        if( _ActiveParameter == value ) {
          return;
        }
        _ActiveParameter = value;
      }
    }
    //##################################################
    public SourceRange ActiveParameterRange {
      get {
        if( ActiveParameter == null ) {
          // Returns SourceRange.Empty when no parameter is active, so callers need no null check.
          return SourceRange.Empty;
        }
        return _ActiveParameter.TextRange;
      }
    }
    //##################################################
    public SourceRange Range {
      get { return _Range; }
    }
  }

}
