/*
 * Parses the declarator-level parts of C++ and its managed extensions: pointer and reference
 * operators, declarator names, parameter lists, abstract declarators, initializers, class keys,
 * base clauses and whole member declarations. It turns them into language-element objects with
 * source ranges. Each method is a recursive-descent routine that tests the lookahead token la by
 * type or StartOf set, consumes tokens with Get or Expect, and reports unmatched input through
 * SynErr with its own number. Ranges are usually widened afterwards by joining a saved start token
 * or range with t, the token consumed last. The methods share parser state kept elsewhere in the
 * class: _Attributes, _VirtualToken, _StaticToken, _LiteralToken, _InitOnlyToken, _MethodType, the
 * visibility stacks and the open-context stack. MemberDeclaration resets part of that state on
 * entry and MemberDeclaratorList clears it on exit, so the order of calls matters.
 */
using System;
using DevExpress.SolriNex.StructuralParser;
using TelraTro.VariableParametrs;

namespace TelraTro.CppParser
{
    using System.Collections;

    public partial class ParserCpp : CppParserBase
    {
        /// <summary>
        /// Reads any leading pointer operators into ptrList and any prefix specifiers into
        /// variableEnum, then the name. The macro number is taken before any token is consumed and
        /// is attached to the name at the end through AddExpressionMacroName.
        /// </summary>
        void PropertyDeclarator(ref CppDeclarator variableEnum, out Expression nameVariable)
        {
            nameVariable = null;
            ArrayList ptrList = new ArrayList();
            uint macroNumber1 = SetMacroNumber();

            while (StartOf(19))
            {
                PtrOperator(ref ptrList);
            }

            while (StartOf(53))
            {
                DeclSpecifierPrefix(ref variableEnum);
            }

            DeclaratorId(out nameVariable);
            // ptrList is appended even when no pointer operator was read, so each call adds
            // exactly one entry to variableEnum.NestedList; GetFullType later reads this list.
            variableEnum.NestedList.Add(ptrList);

            AddExpressionMacroName(nameVariable, macroNumber1);
        }

        void DeclaratorId(out Expression nameVariable)
        {
            nameVariable = null;
            IdExpression(out nameVariable);
        }

        /// <summary>
        /// Parses the parameter list and then an optional trailing variadic marker, which becomes a
        /// Param named "..." with ParamArray direction. Two forms are accepted: token 173 right
        /// after the list, or token 7 followed by optional attributes and a required token 173.
        /// Only in the second form may one more ParameterDeclaration follow, and only when la is in
        /// set 67.
        /// </summary>
        void ParameterDeclarationClause(out LanguageElementCollection lCollection)
        {
            lCollection = new LanguageElementCollection();
            // ParameterDeclarationList builds its own collection, so lCollection ends up pointing
            // at that result and the empty collection created above is discarded.
            ParameterDeclarationList(out lCollection);

            if (la.Type == 7 || la.Type == 173)
            {
                if (la.Type == 173)
                {
                    Get();
                    Param elEll = new Param("...");
                    elEll.Direction = ArgumentDirection.ParamArray;
                    // The synthetic parameter's range is just the token consumed last, meaning the
                    // 173 token itself.
                    elEll.SetRange(GetRange(t));
                    lCollection.Add(elEll);
                }
                else
                {
                    Get();
                    if (la.Type == 8) Attributes();
                    Expect(173);
                    Param elEll = new Param("...");
                    elEll.Direction = ArgumentDirection.ParamArray;
                    elEll.SetRange(GetRange(t));
                    lCollection.Add(elEll);
                    // A parameter after the variadic marker goes into the same collection, after
                    // the "..." entry.
                    if (StartOf(67))
                    {
                        ParameterDeclaration(ref lCollection);

                    }
                }
            }
        }

        /// <summary>
        /// Expects token 82, then a list enclosed by tokens 12 and 13 whose items are separated by
        /// token 7. An item is added only when ExceptionSpecificationParam returns non-null. An
        /// empty list therefore gives an empty collection, never null.
        /// </summary>
        void ExceptionSpecification(out TypeReferenceExpressionCollection result)
        {
            TypeReferenceExpression s = null;
            result = new TypeReferenceExpressionCollection();

            Expect(82);
            Expect(12);

            if (StartOf(67))
            {
                ExceptionSpecificationParam(out s);
                if (s != null)
                    result.Add(s);

                while (la.Type == 7)
                {
                    Get();
                    ExceptionSpecificationParam(out s);
                    if (s != null)
                        result.Add(s);
                }
            }

            Expect(13);
        }

        /// <summary>
        /// Records on declarator the kind of one pointer-like operator. Token 19 alone, or token 76
        /// with a class name between tokens 12 and 13 followed by token 19, gives Pointer. Token 22
        /// gives Reference. Tokens 26 and 21 give Pointer and Reference with IsManaged set, and
        /// prefix specifiers may follow them.
        /// </summary>
        void PtrOperatorCore(ref PostfixDeclarator declarator)
        {
            Expression res = null;
            if (la.Type == 19 || la.Type == 76)
            {
                if (la.Type == 76)
                {
                    Get();
                    Expect(12);
                    ClassName(out res, true);
                    Expect(13);

                    // BasedTarget is set only when ClassName yields a TypeReferenceExpression;
                    // otherwise it keeps its previous value, but the Pointer kind is still set
                    // below.
                    if (res is TypeReferenceExpression)
                        declarator.BasedTarget = res as TypeReferenceExpression;
                }

                Expect(19);
                declarator.TypeValue = TypeReferenceType.Pointer;

            }
            else if (la.Type == 22)
            {
                Get();
                declarator.TypeValue = TypeReferenceType.Reference;
            }
            else if (la.Type == 21 || la.Type == 26)
            {
                if (la.Type == 26)
                {
                    Get();
                    declarator.TypeValue = TypeReferenceType.Pointer;
                }
                else
                {
                    Get();
                    declarator.TypeValue = TypeReferenceType.Reference;
                }

                declarator.IsManaged = true;

                // Each specifier is parsed into a local decl that starts as null and is dropped at
                // the end of the iteration, so nothing it collects is stored on declarator.
                while (StartOf(53))
                {
                    CppDeclarator decl = null;
                    DeclSpecifierPrefix(ref decl);
                }
            }
            else SynErr(329);
        }

        /// <summary>
        /// Builds a type with no declared name on top of result. With a leading pointer operator,
        /// GetTypeFromPtrOperator wraps result, and a nested abstract declarator may follow.
        /// Otherwise la 8 or 12 starts a direct abstract declarator. Macro information is attached
        /// to the final result.
        /// </summary>
        void AbstractDeclaratorCore(ref TypeReferenceExpression result, CppDeclarator prevDeclarator)
        {
            CppDeclarator localDeclarator = new CppDeclarator();
            ArrayList ptrList = new ArrayList();
            uint macroNumber2 = SetMacroNumber();

            if (StartOf(19))
            {
                PtrOperator(ref ptrList);
                result = GetTypeFromPtrOperator(result, ptrList);
                // When the caller's declarator saw const before the base type, the pointer-wrapped
                // type is marked const and its range is pulled back to start at that qualifier's
                // range.
                if (prevDeclarator.BackwardBaseType == CppDeclaratorType.Const && result != null)
                {
                    result.IsConst = true;
                    result.SetRange(GetRange(prevDeclarator.BackwardBaseTypeRange, result));
                }

                if (StartOf(25))
                {
                    AbstractDeclarator(ref result);
                }
            }
            else if (la.Type == 8 || la.Type == 12)
            {
                DirectAbstractDeclarator(ref result);
            }
            else SynErr(330);

            AddExpressionMacroName(result, macroNumber2);
            if (localDeclarator.ForwardBaseType == CppDeclaratorType.Const && result != null)
            {
                result.IsConst = true;
            }
        }

        /// <summary>
        /// Entry point for nested abstract declarators. A new CppDeclarator is passed as
        /// prevDeclarator, so no state from an enclosing declarator carries into this level.
        /// </summary>
        void AbstractDeclarator(ref TypeReferenceExpression result)
        {
            CppDeclarator localDeclarator = new CppDeclarator();
            AbstractDeclaratorCore(ref result, localDeclarator);
        }

        /// <summary>
        /// Handles two forms and recurses so that groups can chain. After token 12, a parameter
        /// clause, possibly empty, turns result into a function pointer; alternatively a nested
        /// abstract declarator is parsed into res. Token 13, optional cv-qualifiers, an optional
        /// exception specification and a further direct declarator then follow. After token 8, an
        /// optional constant size and token 9 add an array level.
        /// </summary>
        void DirectAbstractDeclarator(ref TypeReferenceExpression result)
        {
            Expression size = null;
            TypeReferenceExpression res = null;
            LanguageElementCollection lCollection = null;

            ConstVolatileQualifier qualifier = new ConstVolatileQualifier();
            TypeReferenceExpressionCollection exceptionResult = null;

            if (la.Type == 12)
            {
                Get();
                if (StartOf(69))
                {
                    if (StartOf(67))
                    {
                        ParameterDeclarationClause(out lCollection);
                    }

                    // ConvertToFunctionPointer is called even when no parameter was parsed;
                    // lCollection is then still null.
                    result = ConvertToFunctionPointer(result, lCollection);
                }
                else if (StartOf(25))
                {
                    // The nested declarator is built from a null base into res and grafted onto
                    // result only after the rest of this level has been parsed.
                    AbstractDeclarator(ref res);
                }
                else SynErr(331);

                Expect(13);


                // Stretches the type's range to end at the token just matched by Expect(13).
                if (result != null)
                    result.SetRange(GetRange(result, t));

                if (la.Type == 107 || la.Type == 135)
                {
                    CvQualifier(ref qualifier);
                }

                if (la.Type == 82)
                {
                    ExceptionSpecification(out exceptionResult);
                }

                if (la.Type == 8 || la.Type == 12)
                {
                    // Recursing here lets a bracket or parameter group that follows apply to the
                    // type built so far.
                    DirectAbstractDeclarator(ref result);
                }

                // The cast yields null unless result is a FunctionPointerTypeReference. qualifier
                // keeps its default when no cv-qualifier was read.
                SetConstVolatileQualifier(result as FunctionPointerTypeReference, qualifier);
                // The nested type res becomes the outer type, with this level's type as its
                // BaseType. This swap is skipped when result became a function pointer.
                if (res != null && !(result is FunctionPointerTypeReference))
                {
                    res.BaseType = result;
                    result = res;
                }
            }
            else if (la.Type == 8)
            {
                Get();
                // r keeps the token 8 just consumed, so the array type's range starts at that
                // token and ends at token 9.
                Token r = t;
                if (StartOf(20))
                {
                    ConstantExpression(out size);
                }
                
                Expect(9);
                
                // Only a sized group wraps result. With no size expression, result is unchanged
                // and the group adds no array level.
                if (size != null)
                {
                    ExpressionCollection eCollection = new ExpressionCollection();
                    eCollection.Add(size);
                    // The constructor receives the previous type, the number 1 and a collection
                    // holding only this size. For example, a size expression 10 gives one bound
                    // entry, 10, around the previous result.
                    result = new TypeReferenceExpression(result, 1, eCollection);
                    result.SetRange(GetRange(r, t));
                }
                // Each later bracket group wraps the already-wrapped type and becomes the new
                // outermost layer. Two sized groups therefore give two nested array levels, with
                // the second as the outer one.
                if (la.Type == 8 || la.Type == 12)
                {
                    DirectAbstractDeclarator(ref result);
                }
                
            }
            else SynErr(332);
        }

        /// <summary>
        /// Parses one declaration, then more declarations separated by token 7. After each one,
        /// every token outside set 70 is reported with SynErr and skipped one at a time. Parsing
        /// thus resumes at a token in that set instead of failing on the first unexpected token.
        /// </summary>
        void ParameterDeclarationList(out LanguageElementCollection lCollection)
        {
            lCollection = new LanguageElementCollection();
            ParameterDeclaration(ref lCollection);

            while (!StartOf(70)) { SynErr(333); Get(); }
            while (la.Type == 7)
            {
                Get();
                ParameterDeclaration(ref lCollection);
                while (!StartOf(70)) { SynErr(334); Get(); }
            }
        }

        /// <summary>
        /// Adds one parameter to parametrsCollection, or handles the variadic token 173. On the
        /// ordinary path the type from DeclSpecifier is cloned, so GetFullType can add declarator
        /// parts without touching prevType. A function declarator then turns the type into a
        /// function pointer, and after token 27 an assignment expression becomes the default value.
        /// </summary>
        void ParameterDeclaration(ref LanguageElementCollection parametrsCollection)
        {
            Expression initializer = null;
            Expression localExpression = null;
            TypeReferenceExpression localTypeReferenceExpression = null;
            TypeReferenceExpression prevType = null;

            CppDeclarator varPrototype = new CppDeclarator();

            if (StartOf(16))
            {
                if (la.Type == 8)
                {
                    Attributes();
                }
                
                DeclSpecifier(ref varPrototype, out prevType);
                
                // When DeclSpecifier gives no type, the method returns before the declarator is
                // parsed and adds no parameter.
                if (prevType != null)
                {
                    localTypeReferenceExpression = (TypeReferenceExpression)prevType.Clone();
                }
                else return;

                Declarator(ref varPrototype, out localExpression);
                
                localTypeReferenceExpression = GetFullType(varPrototype, localTypeReferenceExpression);
                if (varPrototype.IsFunction)
                {
                    localTypeReferenceExpression = ConvertToFunctionPointer(varPrototype, localTypeReferenceExpression);
                }


                if (la.Type == 27)
                {
                    Get();
                    AssignmentExpression(out initializer);

                }

                Param p;

                if (localExpression != null)
                {
                    // A named parameter gets its trimmed name and the name expression, and
                    // NameRange comes from that expression. An unnamed parameter gets String.Empty
                    // and null.
                    p = CreateParameter(varPrototype, localTypeReferenceExpression, localTypeReferenceExpression.ToString(), localExpression.Name.Trim(), initializer, localExpression);
                    p.NameRange = localExpression.Range;
                }
                else
                {
                    p = CreateParameter(varPrototype, localTypeReferenceExpression, localTypeReferenceExpression.ToString(), String.Empty, initializer, null);
                }
                p.TypeRange = localTypeReferenceExpression.Range;
                parametrsCollection.Add(p);

                
                // The range runs from the start stored in varPrototype.RangeVariable to the token
                // consumed last, so it includes any default value.
                p.SetRange(GetRange(varPrototype.RangeVariable, t.Range));

                // Attributes left pending in _Attributes are moved onto this parameter and
                // cleared, so they are not attached again to a later element.
                if (_Attributes != null)
                {
                    p.AttributeSections.AddRange(_Attributes);
                    _Attributes = null;
                }
            }
            else if (la.Type == 173)
            {
                // Variadic form. A parameter that follows token 173 is parsed into a separate
                // collection. Each Param in it is then marked ParamArray and its range is
                // stretched back to the 173 token before it is added; other entries are dropped.
                // When nothing follows, a bare "..." Param covering only the 173 token is added.
                Get();
                LanguageElementCollection lCol = new LanguageElementCollection();
                SourceRange range = t.Range;
                if (StartOf(67))
                {
                    ParameterDeclaration(ref lCol);
                }

                if (lCol.Count > 0)
                {
                    for (int i = 0; i < lCol.Count; i++)
                    {
                        if (lCol[i] is Param)
                        {
                            (lCol[i] as Param).Direction = ArgumentDirection.ParamArray;
                            (lCol[i] as Param).SetRange(GetRange(range, lCol[i]));
                            parametrsCollection.Add(lCol[i]);
                        }
                    }
                }
                else
                {
                    Param en = new Param("...");
                    en.Direction = ArgumentDirection.ParamArray;
                    en.SetRange(range);
                    if (_Attributes != null)
                    {
                        // Pending attributes are copied onto the "..." parameter; _Attributes
                        // itself is not reset on this path.
                        en.AttributeSections.AddRange(_Attributes);
                    }
                    parametrsCollection.Add(en);
                }
            }
            else SynErr(335);
        }

        /// <summary>
        /// Yields either an assignment expression or a list enclosed by tokens 10 and 11. In the
        /// list form the result's range covers both tokens, NameRange copies InternalRange and
        /// macro information is attached. An empty list leaves lResult null, and then none of these
        /// steps run.
        /// </summary>
        void InitializerClause(ref Expression lResult)
        {
            lResult = null;
            uint macroNumber3 = SetMacroNumber();

            if (StartOf(20))
            {
                AssignmentExpression(out lResult);
            }
            else if (la.Type == 10)
            {
                Get();
                Token initToken = t;
                if (StartOf(37))
                {
                    InitializerList(ref lResult);
                    // One token 7 directly after the list is accepted and dropped.
                    if (la.Type == 7)
                    {
                        Get();
                    }
                }
                
                Expect(11);


                if (lResult != null)
                {
                    lResult.SetRange(GetRange(initToken, t));
                    lResult.NameRange = lResult.InternalRange;

                    AddExpressionMacroName(lResult, macroNumber3);

                }
            }
            else SynErr(336);
        }

        /// <summary>
        /// Creates the TypeDeclaration subclass that matches the key token: 103 Class, 57 Struct,
        /// 110 Union, 219 ManagedClass, 220 ManagedStruct, 217 ValueClass, 218 ValueStruct, 222
        /// InterfaceClass, 221 InterfaceStruct. The new type gets fresh AccessSpecifiers, a range,
        /// and a null pushed onto both visibility stacks, which opens a visibility scope that this
        /// method does not pop. LinkGeneric then runs on the result.
        /// </summary>
        void ClassKey(out TypeDeclaration result)
        {
            result = null;
            Token t1 = la;
            
            switch (la.Type)
            {
                case 103:
                    Get();
                    result = new Class();
                    break;
                case 57:
                    Get();
                    result = new Struct();
                    break;
                case 110:
                    Get();
                    result = new Union();
                    break;
                case 219:
                    Get();
                    result = new ManagedClass();
                    break;
                case 220:
                    Get();
                    result = new ManagedStruct();
                    break;
                case 217:
                    Get();
                    result = new ValueClass();
                    break;
                case 218:
                    Get();
                    result = new ValueStruct();
                    break;
                case 222:
                    Get();
                    result = new InterfaceClass();
                    break;
                case 221:
                    Get();
                    result = new InterfaceStruct();
                    break;
                default:
                    SynErr(337);
                    break;
            }
            
            AccessSpecifiers aSpecifier = new AccessSpecifiers();
            result.SetAccessSpecifiers(aSpecifier);
            // t1 holds la as it was before the switch. If it differs from the token consumed last,
            // the range spans from t1 to t; otherwise it is t's range alone.
            if (t1 != t)
            {
                result.SetRange(GetRange(t1, t));
            }
            else
            {
                result.SetRange(t.Range);
            }

            _MemberVisibilities.Push(null);
            _VisibilityTokens.Push(null);

            LinkGeneric(result);
        }

        /// <summary>
        /// Clears PrimaryAncestorType, then after token 16 reads base specifiers separated by token
        /// 7. Each BaseSpecifier call receives result so it can record its base on the type.
        /// </summary>
        void BaseClause(TypeDeclaration result)
        {
            result.PrimaryAncestorType = null;

            Expect(16);
            BaseSpecifier(result);
            while (la.Type == 7)
            {
                Get();
                BaseSpecifier(result);
            }
        }

        /// <summary>
        /// Parses one member declaration by choosing among these alternatives: an ordinary
        /// declaration (when IsFirstAlternativeOfMemberDeclaration holds), an event after token
        /// 181, a property after token 97, a delegate after 183 or 196, a using declaration, a
        /// generic declaration, a template after 71 (optionally preceded by 185) and an extern
        /// block after 65. Per-member state is reset first, so values from the previous member
        /// cannot carry over.
        /// </summary>
        void MemberDeclaration()
        {
            Token start = la;
            TypeReferenceExpression baseTypes = null;
            CppDeclarator prevVariable = new CppDeclarator();
            Expression locProperty = null;
            Token virtualToken2 = null;
            CallingConventionSpecifier accessToken = default(CallingConventionSpecifier);
            _MethodType = MethodType.Common;
            _MethodTypeRange = SourceRange.Empty;
            Event locEvent = null;

            // === Clear temp values
            _InitOnlyToken = null;
            _LiteralToken = null;
            
            if (la.Type == 8)
            {
                Attributes();
            }

            // Token 194 marks the member as a property and 198 as an event. The keyword's range is
            // kept in _MethodTypeRange.
            if (la.Type == 194 || la.Type == 198)
            {
                if (la.Type == 194)
                {
                    Get();
                    _MethodType = MethodType.Property;
                }
                else
                {
                    Get();
                    _MethodType = MethodType.Event;
                }

                _MethodTypeRange = t.Range;
            }

            // Each token 124 or 142 sets one shared token field and clears the other, so when both
            // appear only the last is kept in the shared fields.
            while (la.Type == 124 || la.Type == 142)
            {
                VirtualStaticInMemberDeclaration(prevVariable);
            }


            if (IsFirstAlternativeOfMemberDeclaration())
            {
                if (la.Type == 178 || la.Type == 179)
                {
                    if (la.Type == 178)
                    {
                        Get();
                        _InitOnlyToken = t;
                    }
                    else
                    {
                        Get();
                        _LiteralToken = t;
                    }
                }

                // Error recovery: every token outside set 71 is reported and skipped before the
                // declaration proper starts.
                while (!StartOf(71)) { SynErr(338); Get(); }
                
                
                while (StartOf(4))
                {
                    CallingConventionSpecifier(out virtualToken2, out accessToken);
                }

                
                
                if (StartOf(16))
                {
                    DeclSpecifier(ref prevVariable, out baseTypes);
                }

                // A qualified type followed directly by token 15, with no declarator, becomes an
                // AccessDeclaration. Its visibility is copied only when a visibility token is
                // current, and its range ends at the 15 token that is still in la.
                if (la.Type == 15 && baseTypes is QualifiedTypeReferenceExpression)
                {
                    AccessDeclaration aessDecl = new AccessDeclaration(baseTypes);
                    if (aessDecl != null && CurrentVisibilityToken != null)
                        aessDecl.Visibility = CurrentMemberVisibility;
                    aessDecl.SetRange(GetRange(baseTypes, la));
                    AddNode(aessDecl);
                }
                


                if (StartOf(72))
                {
                    MemberDeclaratorList(prevVariable, baseTypes, ref accessToken, ref virtualToken2);
                }

                Expect(15);
            }
            else if (la.Type == 97 || la.Type == 181)
            {
                Token eventStart = la;

                if (la.Type == 181)
                {
                    Get();
                    
                    while (la.Type == 124 || la.Type == 142)
                    {
                        VirtualStaticInMemberDeclaration(prevVariable);
                    }

                    if (StartOf(73))
                    {
                        // Typed event: the name comes from Identifier, and the type, when present,
                        // is attached both as a detail node and as MemberTypeReference.
                        EventType(out baseTypes);

                        Identifier();
                        locEvent = new Event(t.Value);
                        locEvent.NameRange = t.Range;
                        if (baseTypes != null)
                        {
                            locEvent.AddDetailNode(baseTypes);
                            locEvent.MemberTypeReference = baseTypes;
                        }
                    }
                    else if (la.Type == 222)
                    {
                        // After token 222 the event has no type and is flagged IsInterfaceEvent.
                        Get();
                        Identifier();
                        locEvent = new Event(t.Value);
                        locEvent.NameRange = t.Range;
                        locEvent.IsInterfaceEvent = true;
                    }
                    else SynErr(339);

                    if (locEvent != null && CurrentVisibilityToken != null)
                        locEvent.SetVisibility(CurrentMemberVisibility, CurrentVisibilityToken);

                    // While its accessors are parsed, the event is the open context and has its
                    // own visibility scope. These pushes are popped and the context is closed
                    // after the accessor block or the token 15.
                    OpenContext(locEvent);
                    AddAttributes(locEvent);
                    _MemberVisibilities.Push(null);
                    _VisibilityTokens.Push(null);

                    if (la.Type == 10)
                    {
                        Get();
                        ReadBlockStart(t.Range);

                        AccessorSpecification();


                        Expect(11);
                        ReadBlockEnd(t.Range);
                    }
                    else if (la.Type == 15)
                    {
                        Get();
                    }
                    else SynErr(340);

                    // The event's range runs from eventStart, the 181 token, to the token consumed
                    // last.
                    locEvent.SetRange(GetRange(eventStart, t));
                    SetStaticVirtual(locEvent);
                    _MemberVisibilities.Pop();
                    _VisibilityTokens.Pop();
                    CloseContext();
                }
                else
                {
                    // Property path. This path pushes nothing itself; the pops and CloseContext at
                    // its end run only when CreateProperty returned a property.
                    Get();
                    while (la.Type == 124 || la.Type == 142)
                    {
                        VirtualStaticInMemberDeclaration(prevVariable);
                    }
                    TypeSpecifierSeq(out baseTypes);
                    PropertyDeclarator(ref prevVariable, out locProperty);
                    baseTypes = GetFullType(prevVariable, baseTypes);

                    Property locProp = null;
                    LanguageElementCollection properties = null;

                    locProp = CreateProperty(baseTypes, locProperty, eventStart.Range);

                    if (la.Type == 8 || la.Type == 10)
                    {
                        if (la.Type == 8)
                        {
                            // Index parameters between brackets are passed to the property only
                            // when CreateProperty returned one.
                            PropertyIndexes(out properties);
                            if (locProp != null)
                                locProp.SetParameters(properties);
                        }

                        Expect(10);
                        ReadBlockStart(t.Range);
                        AccessorSpecification();
                        Expect(11);
                        ReadBlockEnd(t.Range);
                    }
                    else if (la.Type == 15)
                    {
                        Get();
                    }
                    else SynErr(341);


                    if (locProp != null)
                    {
                        locProp.SetRange(GetRange(locProp, t));
                        CheckPropertyForAbstract(locProp);
                        _MemberVisibilities.Pop();
                        _VisibilityTokens.Pop();
                        CloseContext();
                    }
                }
            }
            else if (la.Type == 183 || la.Type == 196)
            {
                if (la.Type == 183)
                {
                    Get();
                }
                else
                {
                    Get();
                }

                // tStart is the 183 or 196 token, so GetDelegate receives a range from the keyword
                // to the closing token 15, along with the current visibility.
                Token tStart = t;
                TypeSpecifierSeq(out baseTypes);
                Declarator(ref prevVariable, out locProperty);
                
                baseTypes = GetFullType(prevVariable, baseTypes);

                Expect(15);
                
                GetDelegate(baseTypes, locProperty, prevVariable, CurrentVisibilityToken, CurrentMemberVisibility, tStart.Range, t.Range);
            }
            else if (la.Type == 116)
            {
                UsingDeclaration();
            }
            else if (la.Type == 184)
            {
                GenericDeclaration();
            }
            else if (la.Type == 71 || la.Type == 185)
            {
                Token exportInclude = null;
                
                if (la.Type == 185)
                {
                    Get();
                    exportInclude = t;
                }

                Expect(71);

                // The template modifier is opened as the context before its parameter list. The
                // templated member is then parsed by a recursive MemberDeclaration while that
                // context is open, which places the member under the modifier.
                TemplateModifier modifier = new TemplateModifier();
                OpenContext(modifier);
                modifier.SetRange(t.Range);
                
                // Tokens 30 and 29 enclose the template parameter list.
                Expect(30);

                LanguageElementCollection identifiers;
                TEMPLATEParameterList(out identifiers);

                Expect(29);

                SetTemplateParameters(identifiers, modifier);

                MemberDeclaration();
                // After the member, the modifier's range is extended to the member's last token.
                // It starts at the 185 token when one was present, and that case also sets
                // IsExport.
                if (exportInclude != null)
                {
                    modifier.IsExport = true;
                    modifier.SetRange(GetRange(exportInclude, t));
                }
                else
                    modifier.SetRange(GetRange(modifier, t));
                CloseContext();
            }
            else if (la.Type == 65)
            {
                // Extern block: an ExternDeclaration is opened as the context and an optional
                // token 5 is consumed without being stored. Then comes either a group of members
                // between tokens 10 and 11, flagged HasBrackets, or a single member. Its range is
                // then extended to the last token.
                Get();
                ExternDeclaration extern1 = null;
                extern1 = new ExternDeclaration();

                extern1.SetRange(t.Range);
                OpenContext(extern1);

                if (la.Type == 5)
                {
                    Get();
                }

                while (!StartOf(74)) { SynErr(342); Get(); }

                if (la.Type == 10)
                {
                    Get();
                    extern1.HasBrackets = true;
                    while (StartOf(64))
                    {
                        MemberDeclaration();
                    }

                    Expect(11);
                }
                else if (StartOf(64))
                {
                    MemberDeclaration();
                }
                else SynErr(343);

                extern1.SetRange(GetRange(extern1, t));
                CloseContext();
            }
            else
            {
                SynErr(344);
            }

            // Progress guard: if no alternative consumed anything (la is still the start token)
            // and la.Type is not 0, one token is skipped so that a caller looping over members
            // always advances.
            if (la != null && la.Type != 0 && la == start)
            {
                Get();
            }
        }

        /// <summary>
        /// Token 124 stores itself in _VirtualToken and clears _StaticToken; token 142 does the
        /// reverse. decl, when given, receives the token in its matching field, and nothing on decl
        /// is cleared, so decl can hold both while the shared fields keep only the latest.
        /// </summary>
        void VirtualStaticInMemberDeclaration(CppDeclarator decl)
        {
            if (la.Type == 124)
            {
                Get();
                _VirtualToken = t;
                _StaticToken = null;
                if (decl != null)
                    decl.VirtualToken = t;
            }
            else if (la.Type == 142)
            {
                Get();
                _VirtualToken = null;
                _StaticToken = t;
                if (decl != null)
                    decl.StaticToken = t;
            }
            else SynErr(345);
        }

        /// <summary>
        /// Parses the declarators that share one set of specifiers, separated by token 7. Each
        /// BaseVariable result is added as a node with pending attributes. When
        /// whichVariable.Variable is Variable, consecutive variables are linked both ways. All
        /// shared token fields are cleared at the end so they cannot apply to the next member.
        /// </summary>
        void MemberDeclaratorList(CppDeclarator whichVariable, TypeReferenceExpression type, ref CallingConventionSpecifier callingSpecifier, ref Token callingToken)
        {
            CodeElement firstVariable = null;
            ArrayList variables = new ArrayList();
            Variable prevVar = null;

            // === Start parsing
            MemberDeclarator(whichVariable, type, out firstVariable, ref callingSpecifier, ref callingToken);
            
            //check if not null:
            if (firstVariable != null && firstVariable is BaseVariable)
            {
                // The first variable's range is pulled back to the start of the whole declaration
                // stored in whichVariable.RangeVariable.
                firstVariable.SetRange(GetRange(whichVariable.RangeVariable, firstVariable.Range));

                AddNode(firstVariable);
                // A pending storage-class range is folded in only when the parent starts before it
                // and the variable's internal range has a Bottom beyond the storage-class range's
                // Bottom. It is then cleared so it is used once.
                if (StorageClassRange != SourceRange.Empty && firstVariable.Parent.Range.Start < StorageClassRange.Start)
                {
                    SourceRange internalRange = firstVariable.InternalRange;
                    if (internalRange.Bottom > StorageClassRange.Bottom)
                    {
                        firstVariable.SetRange(GetRange(StorageClassRange, firstVariable));
                        StorageClassRange = SourceRange.Empty;
                    }
                }
                
                AddAttributes(firstVariable);

                SetStaticVirtualRanges(firstVariable, whichVariable);

                variables.Add(firstVariable);

                prevVar = firstVariable as Variable;

                // Only the first variable's range is extended to the literal or initonly token;
                // later variables receive just the flags.
                if (_LiteralToken != null)
                {
                    (firstVariable as BaseVariable).IsLiteral = true;
                    firstVariable.SetRange(AdditionRange(_LiteralToken, firstVariable));
                }

                if (_InitOnlyToken != null)
                {
                    (firstVariable as BaseVariable).IsInitOnly = true;
                    firstVariable.SetRange(AdditionRange(_InitOnlyToken, firstVariable));
                }
            }

            CodeElement newRegion;

            while (la.Type == 7)
            {
                Get();
                MemberDeclarator(whichVariable, type, out newRegion, ref callingSpecifier, ref callingToken);

                if (newRegion != null && newRegion is BaseVariable)
                {
                    // The new variable is chained after the entry added last, so each variable's
                    // next link points to the one that follows it in the source.
                    if (whichVariable.Variable == CppDeclaratorType.Variable && variables.Count > 0)
                    {
                        Variable locVar = (Variable)variables[variables.Count - 1];
                        locVar.SetNextVariable((Variable)newRegion);
                        (newRegion as Variable).SetPreviousVariable(locVar);
                    }

                    AddNode(newRegion);
                    AddAttributes(newRegion);

                    variables.Add(newRegion);

                    // prevVar is never reassigned after the first declarator, so every later
                    // variable names the first one as its ancestor.
                    if (prevVar != null && newRegion is Variable)
                        (newRegion as Variable).SetAncestorVariable(prevVar);

                    if (_LiteralToken != null)
                        (newRegion as BaseVariable).IsLiteral = true;
                    if (_InitOnlyToken != null)
                        (newRegion as BaseVariable).IsInitOnly = true;
                }
            }

            _VirtualToken = null;
            _LiteralToken = null;
            _InitOnlyToken = null;
            _StaticToken = null;

        }

    }
}
