/*
 * Parses C++ declarations by recursive descent over a token stream, reading the lookahead token la
 * and the last consumed token t, and builds elements for types, variables, namespaces, using
 * declarations, linkage blocks, initializers and function bodies. DeclSpecifier and TypeSpecifier
 * gather specifiers into a CppDeclarator passed by reference, which InitDeclaratorList then hands
 * to InitDeclarator for each name of a list, so all names share one base type. Elements are
 * attached to the current Context node through AddNode, OpenContext and CloseContext, so each
 * context opened in a method is closed in that same method. Attributes read by Attributes wait in
 * the shared _Attributes field until the next Declarator moves them onto its CppDeclarator. Most
 * methods take a number from SetMacroNumber on entry and pass it to AddExpressionMacroName with an
 * expression on exit.
 */
using System;
using System.Collections;

using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core;
using EnvDTE;
using Expression = DevExpress.SolriNex.StructuralParser.Expression;
using TelraTro.VariableParametrs;
using DevExpress.SolriNex.PlugInCore;
using CallingConvention = DevExpress.SolriNex.StructuralParser.CallingConventionSpecifier;

namespace TelraTro.CppParser
{
  public partial class ParserCpp : CppParserBase
  {
    /// <summary>
    /// de = decl-specifier-seq
    /// </summary>
    private void DeclSpecifier(ref CppDeclarator whichVariable, out TypeReferenceExpression result)
    {
      // Stays null when the specifiers turn out to begin a constructor or destructor, because
      // those early returns skip TypeSpecifier.
      result = null;
      uint macroNumber = SetMacroNumber();
      // Leading prefix specifiers are consumed first, so the constructor and destructor checks
      // below look at the tokens that follow them.
      while (StartOf(53)) 
      {
        DeclSpecifierPrefix(ref whichVariable);
      }
      try
      {
        // Inside a class, the class name is passed to IsConstructor and IsDestructor, and the
        // parameterless IsDestructor is tried as well. Outside a class, only the parameterless
        // overloads are used. A match returns without a type and leaves the name to the
        // declarator.
        if (Context is Class)
        {//Это Class ?!
          if (IsConstructor(Context.Name))
          { //Проверить на конструктор
            return;
          }
          else if (IsDestructor(Context.Name))
          {//Проверить на деструктор
            return;
          }
          else
          { //Для костыльного парсинга области видимости
            if (IsDestructor())
            {
              return;
            }
          }
        }
        else
        {
          if (IsConstructor())
          {
            return;
          }
          else
          {//Для костыльного парсинга области видимости
            if (IsDestructor())
            {
              return;
            }
          }
        }
      }
      finally
      {
        // The finally block also runs on the early returns, so the variable range is widened to
        // include the prefix for constructors and destructors too.
        if (whichVariable.IsPrefix)
        {
          whichVariable.RangeVariable = GetRange(whichVariable.RangePrefix, whichVariable.RangeVariable);
        }
      }

      TypeSpecifier (ref whichVariable, out result);
      // Repeated after TypeSpecifier because that call reassigns RangeVariable from its own start
      // token, which would otherwise drop the prefix range.
      if (whichVariable.IsPrefix)
      {
        whichVariable.RangeVariable = GetRange(whichVariable.RangePrefix, whichVariable.RangeVariable);
      }
      AddExpressionMacroName(result, macroNumber);
      // Specifiers may also follow the type, so they are absorbed into the same declarator after
      // it.
      while (StartOf(53)) 
      {
        DeclSpecifierPrefix(ref whichVariable);
      }
    }

    private void InitDeclarator(CppDeclarator variableEnum, TypeReferenceExpression type, out BaseVariable variable)
    {
      variable = null;
      Expression nameVariable = null;
      Expression afterEqualToken = null;
      TypeReferenceExpression TypeRef = null;
      if (type != null)
      {
        // Cloned so that each declarator of a list gets its own type instance for GetFullType to
        // build on, while the caller's type object stays shared.
        TypeRef = (TypeReferenceExpression)type.Clone();
      }
      // First token of this declarator; it becomes the start of the variable's range.
      Token start = la;

      // Called because InitDeclaratorList reuses the same CppDeclarator instance for every name in
      // the list.
      variableEnum.ResetNestedList();
      uint macroNumber = SetMacroNumber();

      SourceRange initRange = SourceRange.Empty;

      SourceRange endTypeRange = SourceRange.Empty;
      Declarator (ref variableEnum, out nameVariable);

      // Combines the base type with what Declarator recorded in variableEnum.
      TypeRef = GetFullType(variableEnum, TypeRef);
      
      // Either token type 12 or 27 starts an initializer, and Initializer handles both forms.
      if (la.Type==12 || la.Type == 27)
      {
        Initializer (out afterEqualToken, ref variableEnum, out initRange);
      }

      if ((variableEnum != null) && (nameVariable != null))
      {
        // When a token of type 15 or 7 comes next, the variable's range is extended to include it;
        // otherwise the range stops at the last token read.
        if (la != null && (la.Type == 15 || la.Type == 7))
          endTypeRange = la.Range;
        else 
          endTypeRange = t.Range;

        variable = CreatorVariable(variableEnum, TypeRef, variableEnum.SecondNameType.Trim(), nameVariable, afterEqualToken, initRange);

        variable.SetRange(GetRange(start, endTypeRange));

        // A storage class range left by earlier parsing is merged into this variable once and then
        // cleared, so later declarators of the same list do not receive it again.
        if (StorageClassRange != SourceRange.Empty)
        {
          variable.SetRange(SourceRange.Union(variable.Range, StorageClassRange));
          StorageClassRange = SourceRange.Empty;
        }
        variable.NameRange = nameVariable.NameRange;
      }
      AddExpressionMacroName(type, macroNumber);
    }

    private void Condition(out Expression result)
    {
      result = null;
      TypeReferenceExpression typeExpression = null;
      Expression nameVariable = null;
      CppDeclarator variableEnum = new CppDeclarator();
      uint macroNumber = SetMacroNumber(); 
      // StartOf(20) is tested first, so input that fits both sets is parsed as an expression. In
      // the declaration form, only the expression after token type 27 is returned as the result.
      if (StartOf(20)) 
      {
        Expression (out result);
      }
      else if (StartOf(16)) 
      {
        TypeSpecifierSeq (out typeExpression);
        Declarator (ref variableEnum, out nameVariable);
        typeExpression = GetFullType(variableEnum, typeExpression);
        Expect (27);
        AssignmentExpression (out result);
        AddExpressionMacroName(result, macroNumber);
      } 
      else SynErr(300);
    }

    private void Declarator(ref CppDeclarator variableEnum, out Expression nameVariable)
    {
      nameVariable = null;
      ArrayList ptrOperators = new ArrayList();
      // Pending attributes move onto this declarator and the field is cleared, so they are
      // consumed only once.
      if (_Attributes != null)
      {
        variableEnum.Attributes = _Attributes;
        _Attributes = null;
      }
      uint macroNumber = SetMacroNumber();

      // Pointer operators are read before prefix specifiers and the name, collected in order, and
      // handed to DirectDeclarator.
      while (StartOf(19)) 
      {
        PtrOperator (ref ptrOperators);
      }

      while (StartOf(53))
      {
        DeclSpecifierPrefix(ref variableEnum);
      }
      
      DirectDeclarator (ref variableEnum, ptrOperators, out nameVariable);
      // The declarator's attributes, which may be null, are copied back into the shared field once
      // the name has been parsed.
      _Attributes = variableEnum.Attributes;
      AddExpressionMacroName(nameVariable, macroNumber);

    }

    private void ForInitStatement (out LanguageElement lResult) 
    {
      Expression lToBeResult = null;
      lResult = null;
      TypeReferenceExpression typeExpression = null;
      CppDeclarator variableEnum = new CppDeclarator();
      ArrayList initDeclarators = new ArrayList();
      // An expression statement is tried before a declaration.
      if (IsExpressionStatement ()) 
      {
        Expression (out lToBeResult);
        lResult = lToBeResult;
      } 
      else if (StartOf(16)) 
      {
        if (la.Type == 8) 
        {
          Attributes();
        }
        // InitDeclaratorList first adds each variable to the current context. The loop below
        // removes it again and re-adds it as an initializer of the For context, or as a detail
        // node when the context is not a For.
        DeclSpecifier (ref variableEnum, out typeExpression);
        InitDeclaratorList (variableEnum, typeExpression, out initDeclarators);
        if (initDeclarators != null)
        {
          for(int i = 0; i < initDeclarators.Count; i++)
          {
            Context.RemoveNode ((LanguageElement)initDeclarators[i]);
            if (Context is For)
            {
              For folr = (For)Context;
              folr.AddInitializer((LanguageElement)initDeclarators[i]);
            }
            else
              AddDetailNode((LanguageElement)initDeclarators[i]);
          }
        }
      } 
      else SynErr(301);
      // Token type 15 is expected after both forms, and also after a syntax error.
      Expect(15);
    }

    private void TypeSpecifier(ref CppDeclarator whichVariable, out TypeReferenceExpression result)
    {
      result = null;
      Token start = la;
      uint macroNumber = SetMacroNumber(); 

      // One qualifier object collects both the leading and the trailing qualifiers. Its range
      // after the leading call is used below when the type defaults to int.
      ConstVolatileQualifier constQualifier = new ConstVolatileQualifier();

      // Qualifiers of token type 107 or 135 before the type go to ForwardBaseType, and those after
      // it go to BackwardBaseType.
      if ((la.Type == 107 || la.Type == 135))
      {
        CvQualifier (ref constQualifier);
        
        whichVariable.ForwardBaseType = SetDeclarator(constQualifier);
      }

      while (StartOf(53)) 
      {
        DeclSpecifierPrefix(ref whichVariable);
      }
      if (HasType(whichVariable))
      {
        TypeSpecifierCore (out result, whichVariable);
      }
      else
      {
        // With no type name present, the type defaults to int. Its range is the prefix range, the
        // qualifier range, or both joined; when neither is set, it is the start token's range.
        result = new TypeReferenceExpression("int");
        if (whichVariable.RangePrefix != SourceRange.Empty || constQualifier.Range != SourceRange.Empty)
        {
          if (whichVariable.RangePrefix == SourceRange.Empty)
          {
            result.SetRange(constQualifier.Range);
          }
          else if (constQualifier.Range == SourceRange.Empty)
          {
            result.SetRange(whichVariable.RangePrefix);
          }
          else
          {
            result.SetRange(GetRange(constQualifier.Range, whichVariable.RangePrefix));
          }
        }
        else
        {
          result.SetRange(start.Range);
        }
      }
      if(result!=null)
      {
        // When the type begins at the start token, only its name is appended. Otherwise the text
        // of the start token, read before the type, is appended first: an empty FullName, start
        // text A and type name B give " A B".
        if (start.Range.Start == result.Range.Start)
        {
          whichVariable.FullName = whichVariable.FullName + " " + result.Name.Trim();
        }
        else
        {
          whichVariable.FullName = whichVariable.FullName + " " + start.Value.Trim() + " " + result.Name.Trim();
        }
        // With HasType, the range from the start token through the type is applied to both the
        // declarator and the type expression; otherwise the declarator keeps only the start
        // token's range.
        if (whichVariable.HasType)
        {
          whichVariable.RangeVariable = GetRange(start.Range, result.Range);
          result.SetRange(GetRange(start.Range, result.Range));
        }
        else
          whichVariable.RangeVariable = start.Range;
        // start moves to the lookahead so that the trailing qualifier range below begins after the
        // type.
        start = la;
      }
      while (StartOf(53))
      {
        DeclSpecifierPrefix(ref whichVariable);
      }

      if (la.Type == 107 || la.Type == 135)
      {
        CvQualifier (ref constQualifier);        
        
        whichVariable.BackwardBaseType = SetDeclarator(constQualifier);
        whichVariable.BackwardBaseTypeRange = GetRange(start.Range, t.Range);
      }
      while (StartOf(53))
      {
        DeclSpecifierPrefix(ref whichVariable);
      }

      AddExpressionMacroName(result, macroNumber);
    }

    private void Attributes() 
    {
      CppAttributeSection section = null;
      // A fresh collection replaces any attributes not yet consumed. _IsAttributeContext is true
      // only while the sections are parsed, and sections repeat while the lookahead has type 8.
      _Attributes = new LanguageElementCollection();
      _IsAttributeContext = true;
      AttributeSection (out section);
      _Attributes.Add(section);
      while (la.Type == 8) 
      {
        AttributeSection (out section);
        _Attributes.Add(section);
      }
      _IsAttributeContext = false;
    }

    private void InitDeclaratorList(CppDeclarator whichVariable, TypeReferenceExpression type, out ArrayList declarators)
    {
      BaseVariable variable = null;
      declarators = new ArrayList();
      Variable firstVariable = null;
      InitDeclarator (whichVariable, type, out variable);
      if (variable != null)
      {
        // Only the first variable's range is widened to include the specifier range in
        // RangeVariable; later variables keep the range InitDeclarator gave them.
        variable.SetRange(GetRange(whichVariable.RangeVariable, variable.Range));
        AddNode(variable);
        AddAttributes(variable);
        declarators.Add(variable);
        firstVariable = variable as Variable;
      }
      // Each further declarator follows a token of type 7. Tokens of type 107 or 135 right after
      // it are skipped without being recorded.
      while (la.Type == 7)
      {
        Get ();
        while (la.Type == 107 || la.Type == 135)
        {
          Get ();
        }
        InitDeclarator (whichVariable, type, out variable);
        if (variable != null)
        {
          AddNode(variable);
          AddAttributes(variable);
          // When the declarator kind is Variable, neighbours are linked both ways, and each later
          // Variable records the first one as its ancestor. For names a, b, c this gives a<->b and
          // b<->c, and a is the ancestor of b and c.
          if (whichVariable.Variable == CppDeclaratorType.Variable && declarators.Count > 0)
          {
            Variable previousVariable = (Variable)declarators[declarators.Count - 1];
            previousVariable.SetNextVariable((Variable)variable);
            ((Variable)variable).SetPreviousVariable(previousVariable);
          }
          declarators.Add(variable);
          if (variable is Variable && firstVariable != null)
          {
            (variable as Variable).SetAncestorVariable(firstVariable);
          }
        }
      }
    }

    private void BlockDeclaration()
    {
      Expression qualifier = null;
      NamespaceReference namespaceReference = null;
      TypeReferenceExpression typeExpression = null;
      CppDeclarator variableEnum = new CppDeclarator();
      ArrayList initDeclarators = new ArrayList();
      // Simple declaration: optional attributes, optional specifiers and optional declarators,
      // after which token type 15 is required.
      if (StartOf(54))
      {
        if (la.Type == 8)
        {
          Attributes();
        }
        if (StartOf(16))
        {
          DeclSpecifier (ref variableEnum, out typeExpression);
        }
        if (StartOf(55))
        {
          InitDeclaratorList (variableEnum, typeExpression, out initDeclarators);
        }
        Expect (15);
      }
      else if (la.Type == 63)
      {
        // Namespace branch: an optional name, then either a body between token types 10 and 11, or
        // token type 27 and a qualified name that is passed to SetAliases and
        // GetNamespaceReference.
        Get ();
        Token start = t;
        Token nameToken = null;
        if (StartOf(8))
        {
          Identifier ();
          nameToken = t;
        }
        if (la.Type == 10)
        {
          Get ();
          Namespace lSpace = GetNamespace(nameToken);
          // The namespace becomes the context so that nested declarations attach to it. Its range,
          // from the keyword through the last token, is set after CloseContext.
          OpenContext(lSpace);
          ReadBlockStart(t.Range);
          while (StartOf(2))
          {
            Declaration ();
          }
          Expect (11);
          ReadBlockEnd(t.Range);
          CloseContext();
          lSpace.SetRange(GetRange(start, t));
          AddNamespaceToDeclaredList(lSpace);
        }
        else if (la.Type == 27)
        {
          Get ();
          string aliasName = "";
          ElementReferenceExpression aliasExpression = null;
          QualifiedNamespaceSpecifier (out aliasName, out aliasExpression);
          Expect (15);
          SetAliases(aliasName, nameToken, aliasExpression);
          namespaceReference = GetNamespaceReference(nameToken, aliasName, aliasExpression);
          namespaceReference.SetRange(GetRange(start, t));
          AddNode(namespaceReference);
        }
        else SynErr(302);
      }
      else if (la.Type == 116)
      {
        // Using branch. With StartOf(10), a using declaration is built from an optional typename
        // token, an optional nested qualifier and an unqualified id. With token type 63, the
        // namespace form goes to ProcessUsingNamespaceDirective.
        Get ();
        Token usingToken = t;
        Token typenameToken = null;
        Expression unqualifiedId = null;
        if (StartOf(10))
        {
          if (la.Type == 106)
          {
            Get ();
          }
          if (la.Type == 170)
          {
            Get ();
            typenameToken = t;
          }
          if (IsNestedNameSpecifier())
          {
            NestedNameSpecifier (out qualifier, false);
          }
          UnqualifiedId (out unqualifiedId);
          Expect (15);
          Expression reference = GetElementReference(typenameToken, qualifier, unqualifiedId);
          UsingDeclaration usingDeclaration = GetUsingDeclaration(reference);
          usingDeclaration.SetRange(GetRange(usingToken, t));
          AddNode(usingDeclaration);
        }
        else if (la.Type == 63)
        {
          Get ();
          string namespaceName = "";
          ElementReferenceExpression namespaceExpression = null;
          QualifiedNamespaceSpecifier (out namespaceName, out namespaceExpression);
          Expect (15);
          ProcessUsingNamespaceDirective(namespaceName, namespaceExpression, usingToken);
        }
        else SynErr(303);
      }
      else if (la.Type == 65)
      {
        LinkageSpecification ();
      }
      else if (la.Type == 177)
      {
        // Token type 177 must be followed by token types 12, 5, 13 and 15 in that order. They are
        // checked, but no element is built.
        Get ();
        Expect (12);
        Expect (5);
        Expect (13);
        Expect (15);
      }
      else SynErr(304);
    }

    private void CallingConventionSpecifier(out Token callingToken, out CallingConventionSpecifier callingSpecifier)
    {
      // Taken before anything is consumed, so on an unrecognised token it still points at that
      // token while callingSpecifier stays None. Two token types each map to Stdcall, and two to
      // Syscall.
      callingToken = la;
      callingSpecifier = CallingConvention.None;
      switch (la.Type)
      {
        case 144:
          Get ();
          callingSpecifier = CallingConvention.Cdecl;
          break;
        case 95:
          Get ();
          callingSpecifier = CallingConvention.Clrcall;
          break;
        case 73:
        case 202:
          Get ();
          callingSpecifier = CallingConvention.Stdcall;
          break;
        case 203:
          Get ();
          callingSpecifier = CallingConvention.Fastcall;
          break;
        case 204:
          Get ();
          callingSpecifier = CallingConvention.Thiscall;
          break;
        case 205:
          Get ();
          callingSpecifier = CallingConvention.Vectorcall;
          break;
        case 206:
          Get ();
          callingSpecifier = CallingConvention.Pascal;
          break;
        case 207:
          Get ();
          callingSpecifier = CallingConvention.Fortran;
          break;
        case 208:
        case 209:
          Get ();
          callingSpecifier = CallingConvention.Syscall;
          break;
        case 186:
          Get ();
          callingSpecifier = CallingConvention.Far;
          break;
        case 104:
          Get ();
          callingSpecifier = CallingConvention.Near;
          break;
        case 88:
          Get ();
          callingSpecifier = CallingConvention.Export;
          break;
        default:
          SynErr(305);
          break;
      }
    }

    private void Initializer(out Expression afterEqualToken, ref CppDeclarator declorator, out SourceRange operatorRange)
    {
      afterEqualToken = null;
      uint macroNumber = SetMacroNumber();
      operatorRange = SourceRange.Empty;
      Token openParen = null;
      Token closeParen = null;
      ExpressionCollection arguments = null;
      // Token type 27 form: operatorRange records that token, and the clause after it becomes the
      // result.
      if (la.Type == 27)
      {
        Get ();
        operatorRange = t.Range;
        InitializerClause (ref afterEqualToken);
        AddExpressionMacroName(afterEqualToken, macroNumber);
      }
      else if (la.Type == 12)
      {
        // Parenthesised form: the argument list becomes a ShortInitializeExpression whose range
        // and parens range both span the parentheses, and the declarator is flagged
        // IsShortInitializer.
        Get ();
        openParen = t;
        ExpressionList (out arguments);
        Expect (13);
        closeParen = t;
        ShortInitializeExpression shortInitializer = new ShortInitializeExpression();
        afterEqualToken = shortInitializer;
        shortInitializer.SetRange(GetRange(openParen, closeParen));
        shortInitializer.SetParensRange(shortInitializer.Range);
        if (arguments != null)
        {
          for (int i = 0; i < arguments.Count; i++)
          {
            shortInitializer.AddArgument(arguments[i]);
          }
        }
        declorator.IsShortInitializer = true;
      }
      else SynErr(306);
    }

    private void FunctionModifier(ref CppDeclarator whichMethod)
    {
      // Each accepted token is stored in its own slot of the declarator, and token types 171 and
      // 189 both go to AbstractToken. IsPostfix is set only when a token was accepted, so a syntax
      // error leaves it unchanged.
      bool isModifier = false;
      if (la.Type == 171 || la.Type == 189)
      {
        Get ();
        whichMethod.AbstractToken = t;
        isModifier = true;
      }
      else if (la.Type == 66)
      {
        Get ();
        whichMethod.NewToken = t;
        isModifier = true;
      }
      else if (la.Type == 180)
      {
        Get ();
        whichMethod.OverrideToken = t;
        isModifier = true;
      }
      else if (la.Type == 172)
      {
        Get ();
        whichMethod.SealedToken = t;
        isModifier = true;
      }
      else SynErr(307);
      if (isModifier)
      {
        whichMethod.IsPostfix = true;
      }
    }

    private void OverrideSpecifier(ref CppDeclarator whichOverride)
    {
      // After token type 27, either a name list follows or a token of type 2, which sets
      // IsNullBody.
      base.Expect(27);
      if (StartOf(13)) 
      {
        OverriddenNameList(ref whichOverride);
      }
      else if (la.Type == 2) 
      {
        Get();
        whichOverride.IsNullBody = true;
      } 
      else SynErr(308);
    }

    private void CtorInitializer(out ConstructorInitializer lComplex)
    {
      ConstructorInitializer initializer = null;
      // The range starts at the lookahead and is extended to the last token read once all
      // initializers have been parsed.
      lComplex = new ComplexConstructorInitializer();
      lComplex.SetRange(la.Range);
      Token colonToken = null;
      string name = string.Empty;
      Expect (16);
      colonToken = t;
      MemInitializer (out initializer);
      if (initializer != null)
      {
        // Only the first initializer's range is widened back to colonToken, and NameRange is taken
        // from that first initializer.
        initializer.SetRange(GetRange(colonToken.Range, initializer.Range));
        lComplex.NameRange = initializer.Range;
        ((ComplexConstructorInitializer)lComplex).AddDetailNode(initializer);
        name += initializer.Name;
      }
      while (la.Type == 7)
      {
        Get ();
        // Name joins each initializer's name with the text of the separating token, so names A and
        // B with separator S give "ASB".
        name += t.Value;
        MemInitializer (out initializer);
        if (initializer != null)
        {
          ((ComplexConstructorInitializer)lComplex).AddDetailNode(initializer);
          name += initializer.Name;
        }
      }
      lComplex.Name = name;
      lComplex.SetRange(GetRange(lComplex, t));
    }

    private void FunctionBody()
    {
      Token bodyStart = null;
      Token bodyEnd = null;
      // When include files are being parsed inside a method, SkipMethodBody passes over the body
      // instead of parsing it. The method's range is then extended to the closing token, or to a
      // following token of type 15 when one comes next.
      if (_IncludeFilesParsing && Context != null && Context is Method)
      {
        Expect (10);
        ReadBlockStart(t.Range);
        bodyStart = la;
        SkipMethodBody();
        bodyEnd = t;
        Expect (11);
        ReadBlockEnd(t.Range);
        if (Context != null && _Reader != null)
        {
          if (la.Type == 15)
            Context.SetRange(GetRange(Context, la));
          else
            Context.SetRange(GetRange(Context, t));
          if (!_IncludeFilesParsing)
          {
            Context.PrepareOnDemandParsing(this, _Reader, ConcatTokens(bodyStart, bodyEnd), Comments);
          }
        }
      }
      else if (la.Type == 10)
      {
        CompoundStatement ();
      }
      else SynErr(309);
    }

    private void FunctionTryBlock()
    {
      ConstructorInitializer ctorInitializer = null;
      // Either token type 94 or 90 starts the block.
      if (la.Type == 94)
      {
        Get ();
      }
      else if (la.Type == 90)
      {
        Get ();
      }
      else SynErr(310);
      if (la.Type == 16)
      {
        CtorInitializer (out ctorInitializer);
      }
      if (Context is Method)
      {
        (Context as Method).MethodHasTryBlock = true;
      }
      // The Try node is opened as the context so that the constructor initializer and the body
      // attach to it. Handlers and the finally clause are parsed after that context is closed.
      Try LCurrent = new Try();
      OpenContext(LCurrent);
      // Starts at the last consumed token and is extended to the end of the body after
      // CloseContext.
      LCurrent.SetRange(t.Range);
      if (ctorInitializer != null)
      {
        AddNode(ctorInitializer);
      }
      FunctionBody ();
      CloseContext();
      LCurrent.SetRange(GetRange(LCurrent, t));
      while (la.Type == 59 || la.Type == 91)
      {
        Handler ();
      }
      // A finally clause is recognised either by token type 77 or by a token of type 6 whose text
      // is finally.
      if (la.Type == 6 && la.Value == "finally" || la.Type == 77)
      {
        FinallyClause();
      }
    }

    private void QualifiedNamespaceSpecifier(out string name, out ElementReferenceExpression expression)
    {
      Expression qualifier = null;
      name = "";
      expression = null;
      Token start = la;
      if (la.Type == 170)
      {
        Get ();
      }
      if (IsNestedNameSpecifier())
      {
        NestedNameSpecifier (out qualifier, false);
      }
      Identifier ();
      // A qualified reference is built only when a nested qualifier was read.
      if (qualifier != null)
        expression = new QualifiedElementReference(t.Value);
      else
        expression = new ElementReferenceExpression(t.Value);
      expression.NameRange = t.Range;
      expression.SetRange(GetRange(start, t));
      if (qualifier != null)
      {
        expression.Qualifier = qualifier;
      }
      // Walks the qualifier chain through each node's first child, prepending each name with "::".
      // With qualifier B whose first node is A, and identifier C, name goes "B::", then "A::B::",
      // and ends as "A::B::C".
      while (qualifier != null)
      {
        name = qualifier.Name + "::" + name;
        if (qualifier.Nodes.Count > 0)
          qualifier = qualifier.Nodes[0] as Expression;
        else
          qualifier = null;
      }
      if (name != "")
        name = name + t.Value;
      else
        name = t.Value;
    }

    private void TEMPLATEParameterList(out LanguageElementCollection result)
    {
      // At least one parameter is always parsed, and further ones follow tokens of type 7.
      result = new LanguageElementCollection ();
      TEMPLATEParameter(ref result);
      while (la.Type == 7) 
      {
        Get ();
        TEMPLATEParameter(ref result);
      }
    }

    private void LinkageSpecification()
    {
      ExternDeclaration externDeclaration = null;
      Expect (65);
      externDeclaration = new ExternDeclaration();
      externDeclaration.SetRange(t.Range);
      // Opened as the context so that the declarations parsed below become its nodes.
      OpenContext(externDeclaration);
      if (la.Type == 5)
      {
        Get ();
      }
      // Each token outside set 56 is reported and skipped until the lookahead is in that set.
      while (!StartOf(56))
      {
        SynErr(311);
        Get ();
      }
      // Braced form: HasBrackets is set, and declarations repeat until token type 11.
      if (la.Type == 10)
      {
        Get ();
        externDeclaration.HasBrackets = true;
        while (StartOf(2))
        {
          Declaration ();
        }
        Expect (11);
      }
      else if (StartOf(2))
      {
        Declaration ();
        // Single-declaration form: each AccessSpecifiedElement node is marked IsExtern, and the
        // range of the first Member node is widened back to the start of the extern declaration.
        for (int i = 0; i < externDeclaration.NodeCount; i++)
        {
          if (externDeclaration.Nodes[i] is AccessSpecifiedElement)
          {
            (externDeclaration.Nodes[i] as AccessSpecifiedElement).IsExtern = true;
          }
        }
        for (int i = 0; i < externDeclaration.NodeCount; i++)
        {
          if (externDeclaration.Nodes[i] is Member)
          {
            (externDeclaration.Nodes[i] as Member).SetRange(GetRange(externDeclaration, externDeclaration.Nodes[i]));
            break;
          }
        }
      }
      else SynErr(312);
      // The range ends at the last token read, and is set before the context is closed.
      externDeclaration.SetRange(GetRange(externDeclaration, t));
      CloseContext();
    }
  }
}
