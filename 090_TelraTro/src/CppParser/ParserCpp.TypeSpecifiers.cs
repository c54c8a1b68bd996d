/*
 * Recursive-descent parsing of C++ declaration pieces into structural-parser nodes: generic and
 * using declarations, declaration prefixes, cv-qualifiers, type specifiers with class, struct and
 * enum bodies, elaborated type references, enumerators and direct declarators. Each method looks
 * at the lookahead token la, consumes it with Get or Expect so it becomes t, and reports
 * unexpected input through SynErr. Type bodies are built by opening the new declaration as the
 * current context, parsing members into it, closing it, and only then declaring the type's name in
 * the enclosing context. Parser fields carry state between calls, including _GenericModifier,
 * _IsGenericContext, the storage-class prefix string and range, and the visibility stacks.
 */
namespace TelraTro.CppParser
{
    using System;
    using System.Collections;
    using DevExpress.SolriNex.StructuralParser;
    using System.Windows.Forms;
    using TelraTro.VariableParametrs;

    public partial class ParserCpp : CppParserBase
    {
        /// <summary>
        /// Parses token 184, token 30, a parameter list and token 29, then any number of constraint
        /// clauses starting with token 223. Consecutive generic declarations accumulate in
        /// _GenericModifier: the first stands alone, the second wraps both in a
        /// ComplexGenericModifier, and a third is appended to that container, whose range grows to
        /// end at the newest modifier.
        /// </summary>
        void GenericDeclaration()
        {
             GenericModifier complex = null, result = null;
             Token start = la;
             TypeParameterCollection parameters = null;
             // Stays true only while the parameter list and constraint clauses are being read, and
             // is cleared before the merge below.
             _IsGenericContext = true;
            Expect(184);
            Expect(30);
            GenericParameterList(out parameters);
            Expect(29);
             result = new GenericModifier(parameters, GetRange(start, t));
             // The earlier modifier is kept in complex before _GenericModifier is replaced, so the
             // merge can still reach it.
             complex = _GenericModifier;
             _GenericModifier = result;
            
            while (la.Type == 223) {
            	ConstraintClause();
            }
             _IsGenericContext = false;
             // No earlier modifier: the new one is left in _GenericModifier as it is.
             if (complex == null) {
             }
             else if (complex is ComplexGenericModifier) {
                 ((ComplexGenericModifier)complex).GenericModifiers.Add(_GenericModifier);
                 // The existing container is reused and its range widened from its own start to
                 // the newly parsed modifier.
                 complex.AddDetailNode(_GenericModifier);
                 complex.SetRange(GetRange(complex, _GenericModifier));
                 _GenericModifier = complex;
             }
             else {
                 // A plain earlier modifier is wrapped with the new one, in source order, in a
                 // fresh container spanning both.
                 ComplexGenericModifier newContainer = new ComplexGenericModifier();
                 newContainer.GenericModifiers.Add(complex);
                 newContainer.GenericModifiers.Add(_GenericModifier);
                 newContainer.AddDetailNode(complex);
                 newContainer.AddDetailNode(_GenericModifier);
                 newContainer.SetRange(GetRange(complex, _GenericModifier));
                 _GenericModifier = newContainer;
             }
        }
        /// <summary>
        /// Reads token 116, an optional token 106, an optional token 170, an optional nested name
        /// qualifier, an unqualified id and a closing token 15, then adds one using-declaration
        /// node spanning from the token 116 to the token 15.
        /// </summary>
        void UsingDeclaration() {
            Expression qualifier = null;
            Token tokenTypeName = null;
            Expression unqualifiedId = null;
            Expect(116);
            Token tokenUsingDeclaration = t;
            // Token 106 is consumed but not recorded, so it has no effect on the node built below.
            if (la.Type == 106) {
                Get();
            }
            if (la.Type == 170) {
                Get();
                // Only token 170 is kept, and it is passed to GetElementReference with the
                // qualifier and the id.
                tokenTypeName = t;
            }
            if (IsNestedNameSpecifier()) {
                NestedNameSpecifier(out qualifier, false);
            }
            UnqualifiedId(out unqualifiedId);
            Expect(15);
             Expression result = GetElementReference(tokenTypeName, qualifier, unqualifiedId);
             UsingDeclaration usingDeclaration = GetUsingDeclaration(result);
             usingDeclaration.SetRange(GetRange(tokenUsingDeclaration, t));
             AddNode(usingDeclaration);
            
        }

        /// <summary>
        /// Consumes exactly one prefix specifier and records its token on whichPrefix when
        /// whichPrefix is not null. If whichPrefix is null, tokens are still consumed but nothing
        /// is recorded.
        /// </summary>
        void DeclSpecifierPrefix(ref CppDeclarator whichPrefix) {
        	bool convert = false;
            if (StartOf(34)) {
            	StorageClassSpecifier(ref whichPrefix);
            	convert = true;
            } else if (la.Type == 62 || la.Type == 108 || la.Type == 124) {
            	FunctionSpecifier(ref whichPrefix);
            	convert = true;
            } else if (la.Type == 176) {
            	Get();
            	// Only the first token of this kind is stored; a repeated one is consumed and
            	// still widens the prefix range.
            	if (whichPrefix != null && whichPrefix.FriendToken == null) {
            	whichPrefix.FriendToken = t;
            }
            	convert = true;
            } else if (la.Type == 98) {
            	Get();
            	if (whichPrefix != null) {
            if (whichPrefix.TypeDefToken == null) {
            	whichPrefix.TypeDefToken = t;
            }
            		convert = true;
            	}
            } else SynErr(313);
             // The first prefix sets RangePrefix to its own token and marks IsPrefix. Later ones
             // widen the range, so two specifiers in a row give a range from the first token to
             // the second.
             if (convert && whichPrefix != null) {
                 if (whichPrefix.IsPrefix) {
                 	whichPrefix.RangePrefix = GetRange(whichPrefix.RangePrefix, t.Range);
                 }
                 else { 
                     whichPrefix.RangePrefix = GetRange(t);
                     whichPrefix.IsPrefix = true;
                 }
             }
        }

        /// <summary>
        /// Maps token 108 to InlineToken, 124 to VirtualToken and 62 to ExplicitToken. A repeat
        /// overwrites the earlier token, unlike the friend and typedef tokens in
        /// DeclSpecifierPrefix.
        /// </summary>
        void FunctionSpecifier(ref CppDeclarator whichPrefix) {
            if (la.Type == 108) {
            	Get();
            	if (whichPrefix != null) {
            whichPrefix.InlineToken = t;
            	}
            } else if (la.Type == 124) {
            	Get();
            	if (whichPrefix != null) {
            whichPrefix.VirtualToken = t;
            	}
            } else if (la.Type == 62) {
            	Get();
            	if (whichPrefix != null) {
            whichPrefix.ExplicitToken = t;
            	}
            } else SynErr(314);
        }

        /// <summary>
        /// Sets IsConst or IsVolatile on the shared qualifier, then recurses while qualifier tokens
        /// follow, so a whole run such as 107 135 107 is consumed by nested calls.
        /// </summary>
        void CvQualifier(ref ConstVolatileQualifier qualifier) {
             SourceRange range = la.Range;
            if (la.Type == 107) {
            	Get();
            	qualifier.IsConst = true;
            } else if (la.Type == 135) {
            	Get();
            	qualifier.IsVolatile = true;
            } else SynErr(315);
            while (la.Type == 107 || la.Type == 135) {
            	CvQualifier(ref qualifier);
            }
             // Each nested call sets a range, but the outermost call returns last, so the final
             // range runs from the first qualifier of the run to the last.
             qualifier.Range = GetRange(range, t.Range);
        }

        /// <summary>
        /// Chooses among three forms. Set 22, when not a delegate, gives a simple type specifier.
        /// Set 57 gives a class-like body, an enum body or a token 183/196 declaration. Set 63
        /// gives an elaborated type reference. result stays null when nothing is built.
        /// </summary>
        void TypeSpecifierCore(out TypeReferenceExpression result, CppDeclarator prefixInfo) {
             result = null;
             Expression spec = null, name = null;
             TypeReferenceExpression incompleteType = null;
             MemberVisibility visibilityType = MemberVisibility.None;
             Token visibilityToken = null;
             TypeDeclaration curType = null;
             TemplateExpression exprTypePattern = null;
             // The macro number is taken before any token is consumed and is tied to result at the
             // end of the method.
             uint macroType = this.SetMacroNumber();
             InheritanceModel inheritance = InheritanceModel.Default;
             Token structOrClass = null;
             Token structOrClassForName = null;
            
            if (StartOf(22) && !IsDelegate(0)) {
            	SimpleTypeSpecifier(out result);
            } else if (StartOf(57)) {
            	if (la.Type == 8) {
            	Attributes();
            }
             if (!IsElaborated()) {
                 Token tokenClassOrEnum = la;
                 // The outer storage-class prefix is saved and cleared here. The class and enum
                 // branches later restore it after attaching it to the new type, so the prefix
                 // does not carry over into member declarations.
                 String prefix = this.StorageClassSpecifierString;
                 this.StorageClassSpecifierString = string.Empty;
                 SourceRange prefixRange = this.StorageClassRange;
                
                if (la.Type == 187) {
                    Get();
                }
                // Abstract or sealed markers are accepted both before and after the top-level
                // visibility. Each call resets both tokens, so only the last call's token
                // survives.
                while (StartOf(58)) {
                	AbstractSealed(out structOrClass, out structOrClassForName);
                }
                if (la.Type == 93 || la.Type == 109) {
                	TopLevelVisibility(out visibilityType, out visibilityToken);
                }
                while (StartOf(58)) {
                	AbstractSealed(out structOrClass, out structOrClassForName);
                }
                // Recovery: skips and reports each token until one in set 59 appears.
                while (!StartOf(59)) {
                	SynErr(316);
                	Get();
                }
                if (StartOf(60)) {
                	ClassHead(out curType, structOrClass, structOrClassForName);
                	// The context's current visibility is applied first, and an explicit top-level
                	// visibility overrides it and moves the range start to that token.
                	if ( this.CurrentVisibilityToken != null ) {
                		curType.SetVisibility( this.CurrentMemberVisibility, this.CurrentVisibilityToken );
                	}
                	if ( visibilityToken != null ) {
                		curType.SetVisibility( visibilityType, visibilityToken );
                		curType.SetRange(GetRange(visibilityToken, curType));
                	}
                    SetStorageClassSpecifier(curType);
                    StorageClassRange = prefixRange;
                    this.StorageClassSpecifierString = prefix;
                    // Skips anything before token 10, stopping at end of input (type 0) so the
                    // loop ends.
                    while (la.Type != 0 && la.Type != 10) {
                    	SynErr(317);
                    	Get();
                    }
                    Expect(10);
                    if ( curType != null ) {
                    	// element is read before OpenContext, so it is the enclosing context. A
                    	// type with no explicit visibility nested in a Class or Method becomes
                    	// private with no valid visibilities; otherwise it becomes public.
                    	LanguageElement element = this.Context;
                    	OpenContext( curType );
                        if (visibilityType == MemberVisibility.None) {
                            if (element != null && ( element is Class || element is Method)) {
                                curType.SetVisibility(MemberVisibility.Private);
                                curType.ValidVisibilities = new MemberVisibility[0];
                            }
                            else 
                                curType.SetVisibility(MemberVisibility.Public);
                        }
                        base.ReadBlockStart(t.Range);
                        this.AddAttributes(curType);
                        // Only the first token of the body is checked. An identifier spelled
                        // "event" is retyped to 181 so member parsing handles it as that token.
                        if (la.Type == (int)CppTokens.Identifier && la.Value == "event") {
                                la.Type = 181;
                            }
                    }
                    if (StartOf(61)) {
                    	MemberSpecification();
                    }
                    Expect(11);
                    if (curType!=null) {
                        base.ReadBlockEnd(t.Range);
                        // The range is first widened to the opening token, then to the following
                        // token 15 if one is next, otherwise to the closing token just consumed.
                        curType.IsTypeDef = HasTypedefPrefix(prefixInfo);
                        curType.SetRange(GetRange(curType, tokenClassOrEnum));
                        if (la.Type != 15) {
                        	curType.SetRange(GetRange(curType, t));
                        }
                        else {
                        	curType.SetRange(GetRange(curType, la));
                        }
                        result = new TypeReferenceExpression(curType.Name);
                        result.SetRange(curType.Range);
                        // Closing before DeclareType means the type's name is declared in the
                        // enclosing context, not inside its own body.
                        this.CloseContext();
                        this.DeclareType(curType.Name, this.Context);
                        // The top entry of each visibility stack is removed only when the stack is
                        // non-empty; empty stacks are left alone.
                        if ( _MemberVisibilities.Count > 0 ) {
                            _MemberVisibilities.Pop();
                        }
                        if ( _VisibilityTokens.Count > 0 ) {
                        	_VisibilityTokens.Pop();
                        }
                    }
                }
                else if (la.Type == 55) {
                    Get();
                    // Token 103 right after token 55 marks the enumeration as an enum class.
                    Boolean isClass = false;
                    if (la.Type == 103) {
                        Get();
                        isClass = true;
                    }
                    Enumeration en = new Enumeration();
                    this.SetStorageClassSpecifier(en);
                    this.StorageClassSpecifierString = prefix;
                    this.StorageClassRange = prefixRange;
                    en.IsEnumClass = isClass;
                    en.SetVisibility( MemberVisibility.Public );
                    en.SetAccessSpecifiers( new AccessSpecifiers() );
                    en.IsTypeDef = HasTypedefPrefix(prefixInfo);
                    if ( this.CurrentVisibilityToken != null ) {
                        en.SetVisibility( this.CurrentMemberVisibility, this.CurrentVisibilityToken );
                    }
                    // An enum with no name keeps the name "untagged enum" and an empty range; a
                    // following identifier replaces both.
                    result = new TypeReferenceExpression( "untagged enum" );
                    result.SetRange(SourceRange.Empty);

                    if (StartOf(8)) {
                    	Identifier();
                         en.Name = t.Value;
                         result.Name = t.Value;
                         result.SetRange(t.Range);;
                         en.NameRange = t.Range;
                    }
                    // The underlying type comes from EnumBase, which reads token 16 and then a
                    // type specifier sequence.
                    if (la.Type == 16) {
                        TypeReferenceExpression underlyingType = null;
                    	EnumBase(out underlyingType);
                         en.UnderlyingType = underlyingType.Name;
                         en.UnderlyingTypeRange = underlyingType.Range;
                    }
                    Expect(10);
                    this.OpenContext( en );
                     this.ReadBlockStart(t.Range);;
                    this.AddAttributes( en );
                    if (StartOf(62)) {
                    	EnumeratorList();
                    }
                    Expect(11);
                     this.ReadBlockEnd(t.Range);
                    this.CloseContext();
                    this.DeclareType( en.Name, this.Context );
                    // When token 15 follows, it is included in the enum's range, as in the class
                    // branch.
                    if (la.Type == 15) {
                        en.SetRange(GetRange(tokenClassOrEnum, la));
                    }
                    else {
                        en.SetRange(GetRange(tokenClassOrEnum, t));
                    }

                    // Applied after the range is set, so an explicit visibility moves the start of
                    // the range back to the visibility token.
                    if ( visibilityToken != null ) {
                    	en.SetVisibility( visibilityType, visibilityToken );
                    	en.SetRange(GetRange(visibilityToken, en));
                    }
                }
                else if (la.Type == 183 || la.Type == 196) {
                    if (la.Type == 183) {
                        Get();
                    }
                    else {
                        Get();
                    }
                     // The keyword token is the default start of the range. A fresh declarator
                     // collects the type and name, and GetFullType folds the declarator's
                     // modifiers into the type.
                     Token startTypedef = t;
                     CppDeclarator info = new CppDeclarator();;
                    TypeSpecifierSeq(out incompleteType);
                    Declarator(ref info, out name);
                     incompleteType = GetFullType(info,incompleteType);
                     // Nothing is built when the declarator yields no name, and result then stays
                     // null. Otherwise the range starts at the visibility token if there is one
                     // and ends at the lookahead.
                     if ( name != null ) {
                         SourceRange rangeTypedef = startTypedef.Range;
                         if ( visibilityToken != null ) {
                             rangeTypedef = visibilityToken.Range;
                         }
                         GetDelegate( incompleteType, name, info, visibilityToken, visibilityType, rangeTypedef, la.Range );
                         result = new TypeReferenceExpression(name.Name);
                         result.SetRange(name.Range);
                     }
                }
                else SynErr(318);
            } else if (StartOf(63)) {
                // Elaborated reference: an optional token 187 and visibility, then a kind keyword
                // mapped to ElaboratedKind. The inner default case cannot be reached because the
                // outer case admits only 103, 55 and 57.
                Token tokenClassOrEnum = la;
                Token nameToken = null;
                ElaboratedKind kindType = ElaboratedKind.Unknown;
            if (la.Type == 187) {
                Get();
            }
            if (la.Type == 93 || la.Type == 109) {
            	TopLevelVisibility(out visibilityType, out visibilityToken);
            }
            switch (la.Type) {
            case 103: case 55: case 57: {
					switch (la.Type) {
					case 103: {
						Get();
						 kindType = ElaboratedKind.Class; 
						break;
					}
					case 55: {
						Get();
						 kindType = ElaboratedKind.Enum; 
						break;
					}
					case 57: {
						Get();
						 kindType = ElaboratedKind.Struct; 
						break;
					}
					default: {
						SynErr(319);
						break;
					}
					}
					break;
				}
            case 110: {
            		Get();
            		 kindType = ElaboratedKind.Typename; 
            		break;
            	}
            case 219: {
            		Get();
            		 kindType = ElaboratedKind.Interface; 
            		break;
            	}
            case 220: {
            		Get();
            		 kindType = ElaboratedKind.Value; 
            		break;
            	}
            case 217: {
            		Get();
            		 kindType = ElaboratedKind.Nullable; 
            		break;
            	}
            case 218: {
            		Get();
            		 kindType = ElaboratedKind.Nogcholder; 
            		break;
            	}
            case 106: {
            		Get();
            		 kindType = ElaboratedKind.Union; 
            		break;
            	}
            default: SynErr(319); break;
            }
                // Tokens 141, 130 and 128 select the Virtual, Multiple and Single inheritance
                // models; with none of them the model stays Default.
                if (la.Type == 128 || la.Type == 130 || la.Type == 141) {
                    if (la.Type == 141) {
                        Get();
                         inheritance = InheritanceModel.Virtual; 
                    }
                    else if (la.Type == 130) {
                        Get();
                         inheritance = InheritanceModel.Multiple;
                    }
                    else {
                        Get();
                        inheritance = InheritanceModel.Single; 
                    }
                }
                // The optional token 170 is passed to GetTypeReference together with the
                // qualifier.
                if (la.Type == 170) {
                    Get();
                     nameToken = t; 
                }
                if (IsNestedNameSpecifier()) {
                    NestedNameSpecifier(out spec, true);
                }
                // Token 71 is consumed here without being recorded, unlike in ClassHead.
                if (la.Type == 71) {
                    Get();
                }
                ClassName(out name, true);
                             if ( name != null ) {
                                 name = SetTemplateExpressionSource(exprTypePattern, name);
                                 // result is named from the bare class name. name is then replaced
                                 // by the qualified reference, which becomes the source expression
                                 // and a detail node.
                                 result = new ElaboratedTypeReference(name.Name);
                                 name = GetTypeReference(nameToken, spec, name);
                                 ((ElaboratedTypeReference)result).SourceExpression = name;
                                 result.AddDetailNode(name);
                                 result.NameRange = name.NameRange;
                                 ((ElaboratedTypeReference)result).ElaboratedKind = kindType;
                                 ((ElaboratedTypeReference)result).InheritanceModel = inheritance;
                                 // When token 15 follows, the reference is marked as a statement,
                                 // added as a node, and its range includes the token 15.
                                 if (la.Type == 15) {
                                     result.IsStatement = true;
                                     this.AddNode(result);
                                     result.SetRange(GetRange(tokenClassOrEnum, la));
                                 }
                                 else {
                                     result.SetRange(GetRange(tokenClassOrEnum, t));
                                 }
                                 DeclareType(name.Name, Context);
                                 AddAttributes(result);
                             }
            }
            else SynErr(320);
            } else SynErr(321);
             // Links result, which may be null, to the macro number taken at the start.
             this.AddExpressionMacroName(result,macroType);
            
        }

        /// <summary>
        /// Token 171 or 189 sets abstractToken, and token 172 or 197 sets sealedToken. Both outputs
        /// are reset on every call. In a loop, an abstract marker followed by a sealed one leaves
        /// abstractToken null and only sealedToken set.
        /// </summary>
        void AbstractSealed(out Token abstractToken, out Token sealedToken) {
             abstractToken = null;
             sealedToken = null;
            if (la.Type == 171 || la.Type == 189) {
                if (la.Type == 171) {
                    Get();
                }
                else {
                    Get();
                }
                 abstractToken = t; 
            } else if (la.Type == 172 || la.Type == 197) {
                if (la.Type == 172) {
                    Get();
                }
                else {
                    Get();
                }
                 sealedToken = t; 
            } else SynErr(322);
        }

        /// <summary>
        /// ClassKey creates the declaration. An optional qualifier, an optional token 71 and the
        /// class name follow, then trailing abstract or sealed markers and a base clause when token
        /// 16 comes next.
        /// </summary>
        void ClassHead(out TypeDeclaration result, Token abstractToken, Token sealedToken) {
            Expression qualifier = null;
             result = null;
             string name = "";
             Expression qualifiedId = null;
             Token gcToken = null;
            ClassKey(out result);
            if (IsNestedNameSpecifier()) {
                NestedNameSpecifier(out qualifier, false);
            }
            if (la.Type == 71) {
                Get();
                 gcToken = t; 
            }
            // If token 10 comes right away, no name is read and the type gets an empty name and
            // empty name range.
            if (la.Type != 10) {
                ClassName(out qualifiedId, true);
            }
            if (qualifiedId != null) {
            	result.NameRange = qualifiedId.Range;
                if ( gcToken != null ) {
                    name = qualifiedId.Name;
                    qualifiedId.SetRange(GetRange(gcToken, name));
                }
                else {
                    name = qualifiedId.Name;
                }
            }
            // The qualifier is stored only for a named type.
            if (name != "") {
            	if (qualifier != null) {
            		result.NameQualifier = qualifier;
            	}
                result.Name = name;
            }
            else {
            	result.Name = string.Empty;
            	result.NameRange = SourceRange.Empty;
            }
            // If this loop runs, the tokens passed in are replaced by the last call's results;
            // otherwise the caller's tokens decide the flags below.
            while (StartOf(58)) {
                AbstractSealed(out abstractToken, out sealedToken);
            }
            if ( abstractToken != null ) {
                result.IsAbstract = true;
                result.SetVirtualOverrideAbstractRange( abstractToken );
            }
            if ( sealedToken != null ) {
                result.IsSealed = true;
                result.SetSealedRange( sealedToken );
            }
            if (la.Type == 16) {
                BaseClause(result);
            }
        }
        /// <summary>
        /// Parses one or more items while set 61 matches. Each item is either an access specifier
        /// that must end with token 16, with skipped tokens reported, or a member declaration.
        /// </summary>
        void MemberSpecification() {
            if (StartOf(45)) {
                MemberVisibilityAccessSpecifier();
                while (la.Type != 0 && la.Type != 16) {
                	SynErr(324);
                	Get();
                }
                Expect(16);
            }
            else if (StartOf(64)) {
                MemberDeclaration();
            }
            else SynErr(325);
            while (StartOf(61)) {
                if (StartOf(45)) {
                    MemberVisibilityAccessSpecifier();
                    while (la.Type != 0 && la.Type != 16) {
                    	SynErr(326);
                    	Get();
                    }
                    Expect(16);
                }
                else {
                    MemberDeclaration();
                }
            }
        }

        /// <summary>
        /// Consumes token 16 and reads the underlying type as a type specifier sequence.
        /// </summary>
        void EnumBase(out TypeReferenceExpression result) {
        	result = null;
            Expect(16);
            TypeSpecifierSeq(out result);
        }

        /// <summary>
        /// Token 7 separates definitions; an empty list is never parsed because the caller checks
        /// set 62 first.
        /// </summary>
        void EnumeratorList() {
            EnumeratorDefinition();
            while (la.Type == 7) {
                Get();
                EnumeratorDefinition();
            }
        }

        /// <summary>
        /// Reads optional attributes, an identifier and an optional token 27 with a constant value.
        /// An element is added only when the consumed token is really an identifier.
        /// </summary>
        void EnumeratorDefinition() {
            Expression value = null;
             string name = "";
             Token nameToken = null;
             EnumElement enumElem = null;
             SourceRange nameRange = SourceRange.Empty;
            if (la.Type == 8) {
            	Attributes();
            }
            Identifier();
            // If Identifier did not consume an identifier, name stays empty, and no element is
            // created even though a value may still be parsed.
            if (t.Type == (int)CppTokens.Identifier) {
                name = t.Value;
                nameToken = t;
                nameRange = t.Range;
            }
            if (la.Type == 27) {
                Get();
                ConstantExpression(out value);
            }
            if (name != "") {
                if (value != null) {
                    enumElem = new EnumElement(name, value);
                    // With a value, the range spans from the name to the end of the value
                    // expression; without one, it covers only the name.
                    enumElem.SetRange(GetRange(nameToken, value));
                    enumElem.NameRange = nameRange;
                }
                else {
                    enumElem = new EnumElement(name, value);
                    enumElem.SetRange(nameToken.Range);
                    enumElem.NameRange = nameRange;
                }
                if (enumElem != null) {
                    AddNode(enumElem);
                }
                this.AddAttributes( enumElem );
            }
        }

        /// <summary>
        /// Reads calling-convention specifiers, then a name or a parenthesised nested declarator,
        /// then postfix groups. A parameter list marks a function or function pointer; brackets add
        /// array-like entries to BranchTree. BranchTree is then appended to NestedList.
        /// </summary>
        void DirectDeclarator(ref CppDeclarator whichVariable, ArrayList BranchTree, out Expression nameVariable) {
             Expression constant = null;
             nameVariable = null;
             LanguageElementCollection paramList = null;
             Token start = null;
             ConstVolatileQualifier curVolatile = new ConstVolatileQualifier();
             TypeReferenceExpressionCollection exceptions = null;
             Boolean convert;
             GCReferenceType typeGcReferenceModifier = GCReferenceType.None;
             int numberOfDimension = 0;
            // Dimension counting starts at 1. A bracket whose content is not a constant adds one
            // for its first token and one per token 7, so one token and two token 7s give 4. The
            // count is not reset between groups.
            numberOfDimension = 1;
             Token dotAccessor = null;
             CallingConventionSpecifier currentCallingSpecifier = DevExpress.SolriNex.StructuralParser.CallingConventionSpecifier.None;
             // The NestedList size on entry lets the function-pointer case tell this call's
             // entries from those added by the nested Declarator.
             int startSubtree = whichVariable.NestedList.Count;
             Boolean isFunctionPointer = false;
             uint macroDeclaratorId = this.SetMacroNumber();
            
            while (StartOf(4)) {
            	CallingConventionSpecifier(out dotAccessor, out currentCallingSpecifier);
            }
             whichVariable.CallingToken = dotAccessor;
             whichVariable.CallingSpecifier = currentCallingSpecifier;
            if (StartOf(13)) {
            	// With ParseWithoutVarName the id tokens are left unread and nameVariable stays
            	// null.
            	if (!whichVariable.ParseWithoutVarName) {
            	DeclaratorId(out nameVariable);
            	while (StartOf(13)) {
            		DeclaratorId(out nameVariable);
            	}
            }
            } else if (la.Type == 12) {
            	// Token 12 starts a nested declarator in parentheses. The function-pointer flag
            	// makes postfix parsing run even where IsConstructorCall would skip it.
            	Get();
            	isFunctionPointer = true;
            	while (StartOf(4)) {
            	CallingConventionSpecifier(out dotAccessor, out currentCallingSpecifier);
            }
            	whichVariable.CallingToken = dotAccessor;
            	whichVariable.CallingSpecifier = currentCallingSpecifier;
            	Declarator(ref whichVariable, out nameVariable);
            	Expect(13);
            	// The variable range is widened to the closing token 13.
            	whichVariable.RangeVariable = GetRange(whichVariable.RangeVariable, t.Range);
            } else SynErr(327);
             if (isFunctionPointer || !IsConstructorCall()) {
                while (!StartOf(65)) {
                    SynErr(328);
                    Get();
                }
             	while (StartOf(66)) {
             		if (la.Type == 12) {
             			Get();
             			
             			whichVariable.ParamOpenRange = t.Range;
             			// For a function pointer, either the entries after startSubtree are
             			// trimmed, or, when the list was empty on entry, the whole list becomes
             			// the pointer's modifiers and is cleared.
             			if (isFunctionPointer){
                        whichVariable.IsFunctionPointer = true;
                        if (startSubtree > 0) {
                            whichVariable.NestedList.RemoveRange(startSubtree - 1, whichVariable.NestedList.Count - startSubtree);
                        }
                        else {
                            whichVariable.FunctionPointerModifiers = GetFunctionPointerModifiers(whichVariable.NestedList);
                            whichVariable.NestedList.Clear();
                        }
                     }
                     else {
                     	  whichVariable.IsFunction = true;
                     }
             			
            if (StartOf(67)) {
            	ParameterDeclarationClause(out paramList);
            	whichVariable.ParameterCollection = paramList;
            }
            	Expect(13);
            	whichVariable.ParamCloseRange = t.Range;
            	// The same qualifier object collects every trailing cv-qualifier. A const marks
            	// the member function const, and ConstRange is set to the last consumed token.
            	while (la.Type == 107 || la.Type == 135) {
            		CvQualifier(ref curVolatile);
            		if (curVolatile != null) { 
            		whichVariable.ConstVolatileQualifier = curVolatile;
            		}
            		if (curVolatile.IsConst) {
            			whichVariable.IsMemberFunctionConst = true;  
            			whichVariable.ConstRange = t.Range;
            		}
            	}
            	if (la.Type == 82) {
            		ExceptionSpecification(out exceptions);
            		whichVariable.ExceptionSpecification = exceptions;
            	}
            } else {
            	// Token 187 gives a Pointer modifier and token 188 a Handle modifier; with
            	// neither, it stays None.
            	if (la.Type == 187 || la.Type == 188) {
            		if (la.Type == 187) {
            			Get();
            			 typeGcReferenceModifier = GCReferenceType.Pointer; 
            		}
            		else {
            			Get();
            			 typeGcReferenceModifier = GCReferenceType.Handle; 
            		}
            	}
            	Expect(8);
            	start = t;
            	// convert stays true unless a non-null constant expression is parsed inside the
            	// brackets.
            	convert = true;
            	if (StartOf(68)) {
            		if (StartOf(20)) {
            		ConstantExpression(out constant);
            		if (constant !=null)
            		convert = false;
            		
            		} else {
            			Get();
            			numberOfDimension++; 
            			while (la.Type == 7) {
            				Get();
            				numberOfDimension++; 
            			}
            		}
            	}
            	Expect(9);
            	BranchTree.Add(CreatePostfixDeclarator(typeGcReferenceModifier, numberOfDimension, start, constant, convert));
            	}
            	} 
            	// BranchTree is appended once per call, even when no postfix group was parsed.
            	whichVariable.NestedList.Add(BranchTree);
            this.AddExpressionMacroName(nameVariable,macroDeclaratorId);
            }
            
        }
    }
}
