/*
 * A recursive-descent C++ parser that builds a code tree from a token stream. Get advances a
 * one-token lookahead (t is the last consumed token, la the next one), skips end-of-line tokens,
 * feeds preprocessor directives into the source file's CompilerDirective node, and applies macro
 * replacement before any rule inspects la. Parser starts at TranslationUnit, which repeats
 * Declaration; Declaration switches on la.Type to build assembler statements, variables, methods,
 * namespaces, using declarations and templates, attaching them through AddNode and
 * OpenContext/CloseContext pairs. Expression rules bracket their work with SetMacroNumber and
 * AddExpressionMacroName so results from macro expansions get tagged. Syntax errors are recovered
 * by reporting SynErr and skipping tokens until a StartOf set matches.
 */
using System;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using System.Collections;
using TelraTro.NewPreprocessor;
using TelraTro.VariableParametrs;



namespace TelraTro.CppParser
{
	public partial class ParserCpp : CppParserBase {
		
		/// <summary>
		/// Builds the error collector and the set table that StartOf looks up, and fixes the token
		/// count the parser expects.
		/// </summary>
		public ParserCpp() {
			errors = new CppParserErrors();
			set = CreateSetArray();
			maxTokens = 232;
		}  
		
		///<summary>Override.</summary>
		protected override bool IsKeyword(int type) {
			// Linear scan of Tokens.Keywords; returns false when the type is not in the list.
			foreach (int key in Tokens.Keywords)
				if (key == type)
					return true;
			return false;
		}
		
		///<summary>Override.</summary>
		protected override void Get () {
			while (true) {
				t = la;
				la = scanner.Scan();
				while (la.Type == _EOL) la = scanner.Scan();  // pop _EOL tokens
				if (la.Type <= maxT) { ++errDist; break; }
				
				// ***For pragmas**
				HandlePragmas();
				la = t;
			}
			
			// ***For Scanning After Preprocessor***
			if (IsPreprocessorDirective(la) && RootNode != null)
			{
				CompilerDirective directives = ((SourceFile)RootNode).CompilerDirectiveRootNode;
				if (directives == null)
				{ directives = new CompilerDirective(); directives.SetParent(RootNode); }
				if (directives.Parent == null)
					directives.SetParent(RootNode);
				la = _Preprocessor.PreProcess(CppScanner, la, directives);
			}
			// ** Macros Preprocessings **
			ReplaceMacro(ref la, true);
			// Preprocessing and macro replacement can leave an end-of-line token in la, so these
			// tokens are skipped again before context tokens are checked.
			while (la.Type == _EOL)
				la = scanner.Scan();   // pop _EOL tokens
			CheckForContextTokens();
		}
		
		
		///<summary>Override.</summary>
		protected override void HandlePragmas() {
		}
		
		
		/// <summary>
		/// Skips tokens until one can start a translation unit, parses it, then drains every
		/// remaining token up to EOF.
		/// </summary>
		void Parser() {
			while (!StartOf(1)) {SynErr(233); Get();}
			TranslationUnit();
			while (la.Type != _EOF) { Get(); }
		}

		/// <summary>
		/// Requires at least one Declaration, then parses more while la can start one; in between,
		/// stray tokens are reported and skipped.
		/// </summary>
		void TranslationUnit() {
			Declaration();
			while (!StartOf(1)) {SynErr(234); Get();}
			while (StartOf(2)) {
				Declaration();
				while (!StartOf(1)) {SynErr(235); Get();}
			}
		}

		void Declaration() {
			// The same declarator object is passed by ref through every comma-separated
			// declarator. FieldsList collects the variables of one declaration so they can be
			// chained, and phantom keeps the first one as the ancestor of the rest.
			Expression e1 = null, e2 = null; BaseVariable var = null; NamespaceReference nr = null; Expression name=null;
			CppDeclarator  declarator = new CppDeclarator();
			TypeReferenceExpression returnType = null;
			Method mrec = null; TypeReferenceExpression enclosingType;
			ConstructorInitializer mInitializer = null;
			Token tok = null;
			CallingConventionSpecifier CallingSpecifier = 0;
			ArrayList FieldsList = null;
			Variable phantom = null; SourceRange InitializerRange = SourceRange.Empty;
			
			switch (la.Type) {
				case 177: {
					Get();
					// The statement's range starts at the keyword token and is widened to the
					// closing semicolon once it is consumed; the code text is the string literal's
					// value.
					AssemblerStatement asmStatement = new AssemblerStatement();
					asmStatement.StatementType = AssemblerStatementType.UnsafeAssemblerCode;
					asmStatement.SetRange(t.Range);
					Expect(_LPAR);
					Expect(_STRINGLITERAL);
					asmStatement.AssemblerCode = t.Value;
					Expect(_RPAR);
					Expect(_SEMI);
					asmStatement.SetRange(GetRange(asmStatement, t));
					AddNode(asmStatement);
					
					break;
				}
				
				case _SEMI: {
					Get();
					break;
				}
				
				case 184: {
					GenericDeclaration();
					break;
				}
				
				case _IDENTIFIER: case _LSQUARE: case 55: case 56: case 57: case 62: case 72: case 73: case 80: case 81:
				case 88: case 93: case 95: case 97: case 98: case 99: case 103: case 104: case 106: case 107: case 108:
				case 109: case 110: case 112: case 113: case 122: case 123: case 124: case 127: case 131: case 135:
				case 136: case 137: case 142: case 144: case 145: case 169: case 170: case 171: case 172: case 175:
				case 176: case 180: case 182: case 183: case 186: case 187: case 189: case 192: case 196: case 197:
				case 201: case 202: case 203: case 204: case 205: case 206: case 207: case 208: case 209: case 212:
				case 213: case 217: case 218: case 219: case 220: case 221: case 222: {
					while (!(StartOf(3))) {SynErr(236); Get();}
					if (la.Type == _LSQUARE) {
						Attributes();
					}
					// Attributes followed directly by ';' or EOF are attached to nothing, and the
					// terminating token is consumed.
					if (la.Type == _EOF || la.Type == _SEMI) {
						AddAttributes(null);
						Get();
						break;
					}
					
					while (StartOf(4)) {
						// A calling convention may come before or after the declaration
						// specifiers; each call overwrites tok and CallingSpecifier, so the last
						// one read wins.
						CallingConventionSpecifier(out tok, out CallingSpecifier);
					}
					DeclSpecifier(ref declarator, out enclosingType);
					// The enclosing type is cloned so it stays unchanged and can be cloned again
					// for each later comma-separated declarator.
					if (enclosingType!=null) returnType = (TypeReferenceExpression)enclosingType.Clone();
					while (StartOf(4)) {
						CallingConventionSpecifier(out tok, out CallingSpecifier);
					}
					Declarator(ref declarator, out name);
					// If no calling convention was read outside the declarator, the one the
					// Declarator captured is used instead.
					if (tok == null && declarator.CallingToken != null)
					{
						tok = declarator.CallingToken;
						CallingSpecifier = declarator.CallingSpecifier;
					}
					if (returnType != null)
						returnType = GetFullType(declarator, returnType);
					else if (name!=null && !declarator.IsPrefix)
					{
						declarator.RangeVariable = name.Range;
						
					}
					if (!IsFunctionDeclaration(declarator))
					{
						// An initializer may start with '=' or '(' (for example "int a = 1" or
						// "int a(1)").
						if (la.Type == _ASSIGN || la.Type == _LPAR) {
							Initializer(out e1, ref declarator, out InitializerRange );
						}
						if (name != null) {
							if (FieldsList == null) FieldsList = new ArrayList();
							var = CreatorVariable(declarator, returnType, declarator.SecondNameType.Trim(), name, e1, InitializerRange);
							var.NameRange = name.NameRange;
							var.SetRange(GetRange(declarator.RangeVariable,la.Range));
							// The storage-class range is merged into the first variable that is
							// built and then cleared. In "static int a, b;" only a's range grows
							// to cover the storage class.
							if (StorageClassRange!=SourceRange.Empty)
							{
								var.SetRange(SourceRange.Union(var.Range, StorageClassRange));
								StorageClassRange = SourceRange.Empty;
							}
							AddNode(var);
							AddAttributes(var);
							FieldsList.Add(var);
							phantom=var as Variable;
						}
						while (la.Type == _COMMA) {
							Get();
							// tok records where this declarator begins, so each later variable's
							// range starts there instead of at the declaration's start.
							tok = la; // Location where we're storing whitespace
							if (enclosingType != null) returnType = (TypeReferenceExpression)enclosingType.Clone();
							Declarator(ref declarator, out name);
							returnType = GetFullType(declarator,returnType);
							if (la.Type == _ASSIGN || la.Type == _LPAR) {
								Initializer(out e1, ref declarator, out InitializerRange );
							}
							if (name != null) {
								if (FieldsList == null) FieldsList = new ArrayList();
								var = CreatorVariable(declarator, returnType, declarator.SecondNameType.Trim(), name, e1, InitializerRange);
								var.NameRange = name.NameRange;
								var.SetRange(GetRange(tok.Range,la.Range));
								
								if (StorageClassRange!=SourceRange.Empty)
								{
									var.SetRange(SourceRange.Union(var.Range, StorageClassRange));
									StorageClassRange = SourceRange.Empty;
								}
								
								AddNode(var);
								AddAttributes(var);
								// Links the new variable with the last one collected. For "int a,
								// b, c;" this gives a<->b<->c, and b and c each get a as their
								// ancestor.
								if (declarator.Variable == CppDeclaratorType.Variable)
									if (FieldsList.Count>0)
								{
									Variable prevVar = (Variable)FieldsList[FieldsList.Count-1];
									prevVar.SetNextVariable(var);
									var.SetPreviousVariable(prevVar);
								}
								FieldsList.Add(var);
								if (var is Variable && phantom != null) //! Ancestor setting
									(var as Variable).SetAncestorVariable(phantom);
							}
						}
						// Tokens left before the semicolon are reported one by one and skipped,
						// then ';' is required.
						while (la.Type != _EOF && la.Type != _SEMI) {SynErr(237); Get();}
						Expect(_SEMI);
					}
					else if (StartOf(5)) {
						// This branch handles a function definition. Modifiers are read first,
						// then an '=' specifier, before the method node is created.
						if (StartOf(6)) {
							FunctionModifier(ref declarator);
							while (StartOf(6)) {
								FunctionModifier(ref declarator);
							}
						}
						if (la.Type ==  _ASSIGN)
						{
							OverrideSpecifier(ref declarator);
						}
						if (name != null) {
							// A prototype and a full method are built by different helpers. A
							// leading '~' in the name turns the method into a destructor and a
							// leading '!' into a finalizer; both clear IsConstructor.
							if (!IsMethodPrototype())
								mrec = GetMethod(declarator, returnType, name);
							else
								mrec = GetMethodPrototype(declarator, returnType, name);
							
							mrec.CallingConvention = CallingSpecifier;
							if (name.Name!= null && name.Name != string.Empty && name.Name[0] == '~')
							{
								mrec.IsConstructor = false;
								mrec.IsDestructor = true;
							}
							
							if (name.Name != null && name.Name != string.Empty && name.Name[0] == '!')
							{
								mrec.IsConstructor = false;
								mrec.IsFinalizer = true;
							}
							
							// The method stays the open context while the constructor initializer
							// and body are parsed, and it is closed after the optional trailing
							// ';'.
							OpenContext(mrec);
							AddAttributes(mrec,declarator.Attributes);
							////////////// CallingConventionLocation define
							if (tok != null)
							{
								// When the method's range Bottom lies past the calling-convention
								// token's, AdditionRange widens it to take in that token. The
								// storage-class range is handled the same way but cleared only
								// when it is used.
								SourceRange range = mrec.InternalRange;
								if (range.Bottom > tok.Range.Bottom)
									mrec.SetRange(AdditionRange(tok,mrec));
							}
							if (StorageClassRange!=SourceRange.Empty)
							{
								SourceRange range = mrec.InternalRange;
								if (range.Bottom > StorageClassRange.Bottom)
								{
									mrec.SetRange(AdditionRange(StorageClassRange,mrec));
									StorageClassRange = SourceRange.Empty;
								}
							}
							LinkGeneric(mrec);
						}
						// A ':' starts a constructor initializer that must be followed by a body;
						// two other token types lead to a function try block instead.
						if (la.Type == _LCURLY || la.Type == _COLON) {
							if (la.Type == _COLON) {   // ctor initializer
								CtorInitializer(out mInitializer);
								if (mInitializer!=null)
									mrec.AddNode(mInitializer);
							}
							FunctionBody();
						} else if (la.Type == 90 || la.Type == 94) {
							FunctionTryBlock();
						} else SynErr(238);
						if (la.Type == _SEMI) {
							Get();
						}
						// Closes the context only when it is still a method, because no context is
						// opened when the declarator has no name.
						if (Context is Method) {
							CloseContext(); // close the method
						}
						
					} else if (la.Type == _SEMI) {
						while (la.Type != _EOF && la.Type != _SEMI) {SynErr(239); Get();}
						// Consumes ';' so that t is the semicolon when the prototype's end is set.
						Get();
						if (name != null) {
							mrec = GetMethodPrototype(declarator, returnType, name);
							mrec.CallingConvention = CallingSpecifier;
							AddNode(mrec);
							AddAttributes(mrec, declarator.Attributes);
							mrec.SetEnd(t.Range);
							// Moves the prototype's start back to the calling-convention token
							// when that token comes earlier.
							if (tok != null && mrec.InternalRange.Start > tok.Range.Start) {
								mrec.SetRange(GetRange(tok, mrec));
							}
							if (StorageClassRange!=SourceRange.Empty)
							{
								mrec.SetRange(SourceRange.Union(mrec.Range, StorageClassRange));
								StorageClassRange = SourceRange.Empty;
							}
							LinkGeneric(mrec);
						}
					} else SynErr(240);
					// On every method path, the method ends at the last consumed token.
					if (mrec != null) {
						mrec.SetEnd(t.Range);
					}
					
					break;
				}
				
				case _NAMESPACE: {
					Get();
					// t1 keeps the 'namespace' keyword so the range of either form runs from there
					// to the closing '}' or ';'. tok stays null for an unnamed namespace.
					Token t1 = t; tok = null;
					while (!(StartOf(7))) {SynErr(241); Get();}
					if (StartOf(8)) {
						Identifier();
						tok = t;
					}
					if (la.Type == _LCURLY) {
						Get();
						// The namespace stays the open context while nested declarations are
						// parsed, so they attach to it, and it is registered after its range is
						// set.
						Namespace ns = GetNamespace(tok);
						OpenContext(ns);
						ReadBlockStart(t.Range);
						while (StartOf(2)) {
							Declaration();
						}
						Expect(_RCURLY);
						ReadBlockEnd(t.Range);
						CloseContext();
						ns.SetRange(GetRange(t1, t));
						AddNamespaceToDeclaredList(ns);
					} else if (la.Type == _ASSIGN) {
						// The '=' form defines a namespace alias; it registers the alias and adds
						// a NamespaceReference node instead of opening a scope.
						Get();
						string ns = ""; ElementReferenceExpression ns_spec =null;
						QualifiedNamespaceSpecifier(out ns, out ns_spec);
						Expect(_SEMI);
						SetAliases(ns, tok, ns_spec);
						if (tok != null)
							nr = GetNamespaceReference(tok, ns, ns_spec);
						else nr = GetNamespaceReference(null, ns, ns_spec);
						nr.SetRange(GetRange(t1, t));
						AddNode(nr);
					} else SynErr(242);
					break;
				}
				
				case _USING: {
					Get();
					Token t1 = t;
					Token ident = null;
					Expression rightOperand = null;
					UsingDeclaration udec;
					while (!(StartOf(9))) {SynErr(243); Get();}
					// This path builds a using declaration: two optional leading tokens, an
					// optional nested name specifier, then an unqualified id. Only the second
					// token is kept and passed on as ident.
					if (StartOf(10)) {
						if (la.Type == 106) {
							Get();
						}
						if (la.Type == 170) {
							Get();
							ident = t;
						}
						if (IsNestedNameSpecifier()) {
							NestedNameSpecifier(out e1, false);
						}
						UnqualifiedId(out e2 );
						Expect(_SEMI);
						rightOperand = GetElementReference(ident, e1, e2);
						udec = GetUsingDeclaration(rightOperand);
						udec.SetRange(GetRange(t1, t)); AddNode(udec);
					} else if (la.Type == _NAMESPACE) {
						// "using namespace X;" is handed as a whole to
						// ProcessUsingNamespaceDirective with the range start t1.
						Get();
						string ns = "";
						
						ElementReferenceExpression ns_spec =null;
						QualifiedNamespaceSpecifier(out ns,out ns_spec);
						Expect(_SEMI);
						ProcessUsingNamespaceDirective(ns, ns_spec, t1);
					} else SynErr(244);
					break;
				}
				
				case _EXPORT: case _TEMPLATE: {
					Token exportLocation  = null;
					if (la.Type == _EXPORT) {
						Get();
						exportLocation  = t;
					}
					Expect(_TEMPLATE);
					TemplateModifier reuseableTemplate = new TemplateModifier();
					// The TemplateModifier is opened as the context so the following Declaration
					// attaches under it. Its range starts at 'template', or at 'export' when
					// present, and ends at the last consumed token.
					OpenContext(reuseableTemplate); reuseableTemplate.SetRange(t.Range);
					LanguageElementCollection Template_Parameters=null;
					if (la.Type == _LESSTHAN) {
						Get();
						TEMPLATEParameterList(out Template_Parameters);
						Expect(_GREATERTHAN);
						SetTemplateParameters(Template_Parameters, reuseableTemplate);
						Declaration();
					} else if (StartOf(2)) {
						Declaration();
					} else if (la.Type == _LESSTHAN) {
						Get();
						Expect(_GREATERTHAN);
						Template_Parameters= new LanguageElementCollection();
						SetTemplateParameters(Template_Parameters, reuseableTemplate);
						Declaration();
					} else SynErr(245);
					if (exportLocation != null)
					{
						reuseableTemplate.IsExport = true;
						reuseableTemplate.SetRange(GetRange(exportLocation,t));
					}
					else reuseableTemplate.SetRange(GetRange(reuseableTemplate,t));
					CloseContext(); break;
				}
				
				case 65: {
					LinkageSpecification();
					break;
				}
				
				
				default: {SynErr(246); break;}
			}
		}
		
		/// <summary>
		/// The literal kind comes from la.Type, and the result is tagged with the macro number
		/// captured before any token is consumed.
		/// </summary>
		void Literal(out Expression result) {
			result = null; string _Value = string.Empty; SourceRange _Location= SourceRange.Empty;
			uint macroNumber = SetMacroNumber();
			PrimitiveType pType= PrimitiveType.Undefined;
			switch (la.Type) {
				case _INTEGERLITERAL: {
					Get();
					pType= PrimitiveType.Int32;
					Boolean UO=false; Boolean LLO=false;
					// Integer suffixes are found by substring search. "10uLL" gives UInt64, "7i64"
					// gives Int64, "5u" gives UInt32 and "5L" gives Int32, because a single 'L'
					// matches neither test.
					if (t.Value.IndexOf('u')!=-1||t.Value.IndexOf('U')!=-1){ UO= true;}
					if (t.Value.IndexOf("ll")!=-1||t.Value.IndexOf("LL")!=-1 || t.Value.IndexOf("i64")!=-1)
					{ LLO = true; }
					if (LLO) {
						if (UO)
							pType = PrimitiveType.UInt64;
						else pType = PrimitiveType.Int64;
					}
					// Проверка на U
					else if (UO)
						pType = PrimitiveType.UInt32;
					else pType = PrimitiveType.Int32;
					result = GetPrimitiveExpression(t, pType);
					break;
				}
				
				case 4: {
					Get();
					pType= PrimitiveType.Char;
					result = GetPrimitiveExpression(t, pType);
					break;
				}
				
				case _FLOATINGLITERAL: {
					Get();
					pType= PrimitiveType.Double;
					// Any 'f' or 'F' in the text makes the literal Single, so "1.5f" is Single and
					// "1e5" stays Double.
					if (t.Value.IndexOf('f')!=-1||t.Value.IndexOf('F')!=-1){ pType= PrimitiveType.Single; }
					result = GetPrimitiveExpression(t, pType);
					break;
				}
				
				case _STRINGLITERAL: {
					Get();
					// Adjacent string literals are joined into one value. Each piece is recorded
					// through AddTextString, and the range grows from the first piece to the last.
					AddTextString(this.t);
					_Value = _Value + t.Value; _Location = this.t.Range;
					while (la.Type == _STRINGLITERAL) {
						Get();
						AddTextString(this.t);
						_Value = _Value + t.Value; _Location =  GetRange(_Location,t);
					}
					result = GetPrimitiveForStringLiteral(_Value, _Location); break;
				}
				
				case 86: {
					Get();
					// These two token types each yield a Boolean literal with a fixed value, true
					// here and false in the next case.
					result = GetPrimitiveExpression(t, PrimitiveType.Boolean);
					((PrimitiveExpression)result).PrimitiveValue = true;
					break;
				}
				
				case 69: {
					Get();
					result = GetPrimitiveExpression(t, PrimitiveType.Boolean);
					((PrimitiveExpression)result).PrimitiveValue = false;
					break;
				}
				
				case 145: {
					Get();
					// Yields a primitive typed Void.
					result = GetPrimitiveExpression(t, PrimitiveType.Void);
					break;
				}
				
				default: SynErr(247); break;
			}
			// Runs even after SynErr, when result is still null.
			AddExpressionMacroName(result, macroNumber);
		}

		void TypeName(out Expression result, bool shouldReturnTypeReference ) {
			result = null; Token tok = null;
			uint macroNumber = SetMacroNumber();
			// An optional leading token marks a type reference as GCReferenceType.Nested and
			// widens its range to start at that token.
			if (la.Type == 192) {
				Get();
				tok = t;
			}
			ClassName(out result, shouldReturnTypeReference);
			if (result is TypeReferenceExpression && tok != null)
			{
				(result as TypeReferenceExpression).GCType = GCReferenceType.Nested;
				result.SetRange(GetRange(tok,result));
			}
			AddExpressionMacroName(result, macroNumber);
		}
		
		void ClassName(out Expression result, bool shouldReturnTypeReference) {
			result = null; ArrayList Args1 = null;
			uint macroNumber = SetMacroNumber();
			// shouldReturnTypeReference picks between TypeReferenceExpression and
			// ElementReferenceExpression on both paths.
			if (IsTemplateId()) {
				if (StartOf(8)) {
					Identifier();
					if (shouldReturnTypeReference) result = new TypeReferenceExpression(t.Value);
					else result = new ElementReferenceExpression(t.Value);
					SourceRange _Location2 = t.Range; result.SetRange( _Location2 );
					result.NameRange = _Location2;
					Expect(_LESSTHAN);
					// The outer _InTemplateArguments value is saved and restored, so a nested
					// argument list such as A<B<C>> turns the flag back on for the outer list
					// after the inner '>'.
					bool outerInTemplateArguments = _InTemplateArguments;
					_InTemplateArguments = true;
					if (StartOf(11)) {
						TEMPLATEArgumentList(out Args1);
					}
					Expect(_GREATERTHAN);
					_InTemplateArguments = outerInTemplateArguments; SetTypeArguments(result as ReferenceExpressionBase, Args1); result.SetRange(GetRange(result, t));
				} else SynErr(248);
			} else {
				Identifier();
				SourceRange _Location = t.Range;
				if (shouldReturnTypeReference) result = new TypeReferenceExpression(t.Value);
				else result = new ElementReferenceExpression(t.Value);
				result.SetRange(_Location);
				result.NameRange = _Location;
			}
			AddExpressionMacroName(result, macroNumber);
		}

		/// <summary>
		/// Accepts the identifier token and several other token types as names. It only consumes
		/// the token; callers read its text from t.
		/// </summary>
		void Identifier() {
			switch (la.Type) {
				case _IDENTIFIER: {
					Get();
					break;
				}
				
				case 171: {
					Get();
					break;
				}
				
				case 183: {
					Get();
					break;
				}
				
				case 175: {
					Get();
					break;
				}
				
				case 182: {
					Get();
					break;
				}
				
				case 145: {
					Get();
					break;
				}
				
				case 97: {
					Get();
					break;
				}
				
				case 180: {
					Get();
					break;
				}
				
				case 172: {
					Get();
					break;
				}
				
				case 201: {
					Get();
					break;
				}
				
				
				default: SynErr(249); break;
			}
		}

		void TEMPLATEArgumentList(out ArrayList arguments) {
			Expression exp = null; arguments = new ArrayList(); 
			TEMPLATEArgument(out exp);
			// Arguments that come back null are left out, so the list can be shorter than the
			// number of commas plus one.
			if (exp != null) arguments.Add(exp); 
			while (la.Type == _COMMA) {
				Get();
				TEMPLATEArgument(out exp);
				if (exp != null) arguments.Add(exp);
			}
		}

		void ClassOrNamespaceName(out Expression result, bool shouldReturnTypeReference) {
			result = null;
			uint macroNumber = SetMacroNumber();
			if (StartOf(8)) {
				ClassName(out result, shouldReturnTypeReference);
			} else if (la.Type == 119) {
				Get();
				result = new ElementReferenceExpression(t.Value);
				SourceRange _Location = t.Range;
				result.NameRange = _Location; result.SetRange( _Location );
			} else SynErr(250);
			AddExpressionMacroName(result, macroNumber);
		}
		
		
	} // end Parser
}
