/*
 * Parses C++ primary, postfix and name expressions into structural-parser expression nodes. The
 * methods are recursive-descent rules: they branch on the lookahead token `la`, consume tokens
 * with `Get` or `Expect`, and read the token just consumed from `t`. Most rules call
 * `SetMacroNumber` on entry and hand that number, together with their result, to
 * `AddExpressionMacroName` on exit. `PostfixExpression` parses a starting operand and then folds
 * suffixes onto it from left to right, while names go from `IdExpression` to `UnqualifiedId` or
 * `QualifiedId` and on to `NestedNameSpecifier`. Template argument lists are parsed with the
 * shared `_InTemplateArguments` flag set, and operator names set the shared `_IsClassOperator`
 * flag.
 */
using System;
using System.Collections;
using DevExpress.SolriNex.StructuralParser;
using DocumentElement = DevExpress.SolriNex.StructuralParser.LanguageElement;
using TelraTro;
using TelraTro.VariableParametrs;

namespace TelraTro.CppParser {
public partial class ParserCpp : CppParserBase {
	/// <summary>
	/// Picks one primary form from the lookahead. If `SynErr(251)` is reached, `result` stays null
	/// and that null is still passed to `AddExpressionMacroName`.
	/// </summary>
	void PrimaryExpression(out DevExpress.SolriNex.StructuralParser.Expression result) {
		result = null; uint macroNumberOfPrimaryExpression = SetMacroNumber(); 
		if (StartOf(12)) {
			Literal(out result);
		} else if (la.Type == 75) {
			Get();
			result = new ThisReferenceExpression(t.Value, t.Range); ((DocumentElement)result).SetRange(t.Range); 
		} else if (la.Type == 68 || la.Type == 133) {
			if (la.Type == 68) {
				Get();
			} else {
				Get();
			}
			result = new ElementReferenceExpression(t.Value, t.Range); ((DocumentElement)result).NameRange = t.Range; ((DocumentElement)result).SetRange(t.Range);
		} else if (la.Type == 12) {
			Get();
			// `startToken` is the opening token, so the range set below runs from it to the token
			// matched by `Expect(13)` and covers both delimiters around the inner expression.
			DevExpress.SolriNex.StructuralParser.Token startToken = t; DevExpress.SolriNex.StructuralParser.Expression atomExpr; 
			Expression(out atomExpr);
			Expect(13);
			ParenthesizedExpression parenExpr = new ParenthesizedExpression(atomExpr); parenExpr.SetRange(GetRange(startToken, t)); result = parenExpr; 
		} else if (StartOf(13)) {
			IdExpression(out result);
		} else SynErr(251);
		AddExpressionMacroName(result, macroNumberOfPrimaryExpression); 
	}

	/// <summary>
	/// Parses a sequence of assignment expressions joined by token 7. With one operand, `result` is
	/// that operand unchanged. With more, a `ComplexExpression` holds them in order, so three
	/// operands give a collection of three whose range spans from the first to the last.
	/// </summary>
	void Expression(out DevExpress.SolriNex.StructuralParser.Expression result) {
		result = null; DevExpress.SolriNex.StructuralParser.ComplexExpression complex = null; uint macroNumberOfExpression = SetMacroNumber(); 
		UpdateFirstExpressionToken(la);
		AssignmentExpression(out result);
		// When `ShouldSkipBadToken` accepts the lookahead, exactly one token is consumed so that
		// parsing resumes after it.
		if (ShouldSkipBadToken(la)) {
			Get();
		}
		
		while (la.Type == 7) {
			if (ShouldSkipBadToken(la)) {
				Get();
			}
			
			ExpectWeak(7, 14);
			// The `ComplexExpression` is created only on the first separator, so a lone operand is
			// never wrapped. It needs a non-null first operand; otherwise `complex` stays null and
			// `result` ends as the last operand alone.
			if (complex == null && result != null) {
			complex = new ComplexExpression();
			complex.Expressions.Add(result);
			complex.AddDetailNode(result);
			complex.SetRange(result.Range);
			}
			
			AssignmentExpression(out result);
			// Each later operand is appended both as a list item and as a detail node, and the
			// range is widened with `GetRange(complex, result)` to end at this operand.
			if (result != null && complex != null) {
			complex.Expressions.Add(result);
			complex.AddDetailNode(result);
			complex.SetRange(GetRange(complex, result));
			}
			
		}
		if (complex != null) { result = complex; }
		AddExpressionMacroName(result, macroNumberOfExpression);
		if (ShouldSkipBadToken(la)) {
			Get();
		}
		
	}

	/// <summary>
	/// `IsUnqualifiedId` is tested before the `StartOf(13)` set, so a lookahead accepted by both
	/// goes to `UnqualifiedId`.
	/// </summary>
	void IdExpression(out DevExpress.SolriNex.StructuralParser.Expression result) {
		result = null; 
		if (IsUnqualifiedId()) {
			UnqualifiedId(out result);
		} else if (StartOf(13)) {
			QualifiedId(out result);
		} else SynErr(252);
	}

	/// <summary>
	/// Recognises five forms: a plain identifier, an identifier with an angle argument list, a name
	/// built from token 24 or 25 plus a class name, an operator function id, and token 119. Each
	/// non-null result carries a source range.
	/// </summary>
	void UnqualifiedId(out DevExpress.SolriNex.StructuralParser.Expression result) {
		result = null; DevExpress.SolriNex.StructuralParser.Expression exprClassName = null; ArrayList templateArgs = null; TypeReferenceExpression operatorFunctionTypeReference = null; string name = String.Empty; uint macroNumberOfUnqualifiedId = SetMacroNumber(); 
		// The `!IsTemplateId()` guard keeps identifiers that `IsTemplateId` accepts out of this
		// branch, so the next branch can parse their argument list.
		if (!IsTemplateId() && IsIdentifier(la.Type)) {
			Identifier();
			SourceRange nameRange = t.Range; ElementReferenceExpression elementReferenceExpression = new ElementReferenceExpression(t.Value, nameRange); elementReferenceExpression.SetRange(nameRange); result = elementReferenceExpression; 
		} else if (StartOf(8)) {
			Identifier();
			SourceRange nameRange = t.Range; ElementReferenceExpression elementReferenceExpression = new ElementReferenceExpression(t.Value, nameRange); elementReferenceExpression.SetRange(nameRange); result = elementReferenceExpression; 
			Expect(30);
			// The outer value of `_InTemplateArguments` is saved and restored, so nested argument
			// lists leave the flag as the enclosing list had it. The flag is true only while the
			// list is being parsed.
			bool outerInTemplateArguments = _InTemplateArguments;
			_InTemplateArguments = true; 
			if (StartOf(11)) {
				TEMPLATEArgumentList(out templateArgs);
			}
			Expect(29);
			// `SetTypeArguments` receives null when the list was empty, and the range is widened
			// from the identifier to the closing token.
			_InTemplateArguments = outerInTemplateArguments; SetTypeArguments(result as ReferenceExpressionBase, templateArgs); result.SetRange(GetRange(result, t)); 
		} else if (la.Type == 24 || la.Type == 25) {
			if (la.Type == 25) {
				Get();
			} else {
				Get();
			}
			// `startToken` is the token consumed by either branch above. Its text is joined
			// directly to the class name with no separator.
			DevExpress.SolriNex.StructuralParser.Token startToken = t; ClassName(out exprClassName, false); 
			if (exprClassName != null) {
			// When `ClassName` yields null, this is skipped and `result` stays null.
			string destructorName = startToken.Value + exprClassName.Name;
			result = new ElementReferenceExpression(destructorName, GetRange(startToken, exprClassName));
			}
			
		} else if (la.Type == 89) {
			Get();
			// `operatorNameRange` is taken from the token after `startToken`, so the `NameRange`
			// set later excludes the leading token while the full range includes it.
			DevExpress.SolriNex.StructuralParser.Token startToken = t; DevExpress.SolriNex.StructuralParser.SourceRange operatorNameRange = la.Range; 
			if (StartOf(15)) {
				Operator(out name);
				if (la.Type == 30) {
					Get();
					bool outerInTemplateArguments = _InTemplateArguments;
					_InTemplateArguments = true; 
					if (StartOf(11)) {
						TEMPLATEArgumentList(out templateArgs);
					}
					Expect(29);
					_InTemplateArguments = outerInTemplateArguments; 
				}
				// The name is `"operator "` plus the `Operator` text; for example, an `Operator`
				// name of `"[]"` gives `"operator []"`.
				result = new ElementReferenceExpression("operator " + name);
				result.SetRange(GetRange(startToken, t));
				SetTypeArguments(result as ReferenceExpressionBase, templateArgs);
				_IsClassOperator = true;
				
			} else if (StartOf(16)) {
				// In this branch the result is the type reference itself, not an
				// `ElementReferenceExpression`. `_IsConversionOperator` is set only when
				// `ContextIsTypeDeclarationOrSourceFile` holds.
				ConversionTypeId(out operatorFunctionTypeReference);
				if (ContextIsTypeDeclarationOrSourceFile()) {
				_IsConversionOperator = true;
				} 
				result = operatorFunctionTypeReference;
				result.SetRange(GetRange(startToken, operatorFunctionTypeReference));
				_IsClassOperator = true;
				
			} else SynErr(253);
			// This overwrites the name range only; the full range from `startToken` set above is
			// kept.
			if (result != null) { result.NameRange = operatorNameRange; }
			
		} else if (la.Type == 119) {
			Get();
			result = new ElementReferenceExpression(t.Value); result.SetRange(t.Range); 
		} else SynErr(254);
		AddExpressionMacroName(result, macroNumberOfUnqualifiedId); 
	}

	/// <summary>
	/// One form is an optional nested name specifier, then an optional token 71, then an
	/// unqualified id. The other starts with token 170, which is passed as `accessToken` to
	/// `GetElementReference` or used to start the range.
	/// </summary>
	void QualifiedId(out DevExpress.SolriNex.StructuralParser.Expression result) {
		result = null; DevExpress.SolriNex.StructuralParser.Expression nestedNameSpecifier = null; DevExpress.SolriNex.StructuralParser.Expression idExpression = null; ArrayList templateArgs = null; DevExpress.SolriNex.StructuralParser.TemplateExpression templateExpression = null; uint macroNumberOfQualifiedId = SetMacroNumber(); 
		if (StartOf(17)) {
			if (IsNestedNameSpecifier()) {
				NestedNameSpecifier(out nestedNameSpecifier, false);
			}
			if (la.Type == 71) {
				Get();
				templateExpression = new DevExpress.SolriNex.StructuralParser.TemplateExpression(); templateExpression.SetRange(t.Range); 
			}
			UnqualifiedId(out idExpression);
			// When no token 71 was seen, `templateExpression` is null here.
			idExpression = SetTemplateExpressionSource(templateExpression, idExpression);
			result = GetElementReference(null, nestedNameSpecifier, idExpression);
			
		} else if (la.Type == 170) {
			Get();
			DevExpress.SolriNex.StructuralParser.Token accessToken = t; 
			if (StartOf(17)) {
				if (IsNestedNameSpecifier()) {
					NestedNameSpecifier(out nestedNameSpecifier, false);
				}
				if (la.Type == 71) {
					Get();
					templateExpression = new DevExpress.SolriNex.StructuralParser.TemplateExpression(); templateExpression.SetRange(t.Range); 
				}
				UnqualifiedId(out idExpression);
				idExpression = SetTemplateExpressionSource(templateExpression, idExpression);
				result = GetElementReference(accessToken, nestedNameSpecifier, idExpression);
				
			} else if (StartOf(8)) {
				// Both branches build the same reference, with a range starting at `accessToken`.
				// Only the else branch accepts an angle argument list after the identifier.
				if (!IsTemplateId() && la.Type == 6) {
					Identifier();
					result = new ElementReferenceExpression(t.Value); result.SetRange(GetRange(accessToken, t)); 
				} else {
					Identifier();
					result = new ElementReferenceExpression(t.Value); result.SetRange(GetRange(accessToken, t)); 
					if (la.Type == 30) {
						Get();
						bool outerInTemplateArguments = _InTemplateArguments;
						_InTemplateArguments = true; 
						if (StartOf(11)) {
							TEMPLATEArgumentList(out templateArgs);
						}
						Expect(29);
						_InTemplateArguments = outerInTemplateArguments; 
					}
					// `templateArgs` is still null when no argument list was read, and the range
					// is widened to the last consumed token.
					SetTypeArguments(result as ReferenceExpressionBase, templateArgs); result.SetRange(GetRange(result, t)); 
				}
			} else if (la.Type == 89) {
				OperatorFunctionId(out result);
			} else SynErr(255);
		} else SynErr(256);
		AddExpressionMacroName(result, macroNumberOfQualifiedId); 
	}

	/// <summary>
	/// Builds the text of an operator symbol. Tokens 66 and 121 may be followed by a bracket pair,
	/// so token text `T` gives `"T[]"`. Token 53 may be followed by token 19, which appends `"*"`.
	/// The paren and bracket pairs produce fixed names.
	/// </summary>
	void Operator(out string name) {
		name = String.Empty; 
		if (la.Type == 66 || la.Type == 121) {
			if (la.Type == 66) {
				Get();
			} else {
				Get();
			}
			name = t.Value; 
			if (la.Type == 8) {
				Get();
				Expect(9);
				name += "[]"; 
			}
		} else if (la.Type == 53) {
			Get();
			name = t.Value; 
			if (la.Type == 19) {
				Get();
				name += "*"; 
			}
		} else if (StartOf(18)) {
			// Each listed case consumes exactly one token, whose text then becomes the name.
			switch (la.Type) {
			case 19: {
				Get();
				break;
			}
			case 18: {
				Get();
				break;
			}
			case 20: {
				Get();
				break;
			}
			case 21: {
				Get();
				break;
			}
			case 26: {
				Get();
				break;
			}
			case 22: {
				Get();
				break;
			}
			case 25: {
				Get();
				break;
			}
			case 24: {
				Get();
				break;
			}
			case 27: {
				Get();
				break;
			}
			case 30: {
				Get();
				break;
			}
			case 29: {
				Get();
				break;
			}
			case 23: {
				Get();
				break;
			}
			case 31: {
				Get();
				break;
			}
			case 32: {
				Get();
				break;
			}
			case 33: {
				Get();
				break;
			}
			case 34: {
				Get();
				break;
			}
			case 36: {
				Get();
				break;
			}
			case 35: {
				Get();
				break;
			}
			case 37: {
				Get();
				break;
			}
			case 38: {
				Get();
				break;
			}
			case 39: {
				Get();
				break;
			}
			case 40: {
				Get();
				break;
			}
			case 41: {
				Get();
				break;
			}
			case 42: {
				Get();
				break;
			}
			case 43: {
				Get();
				break;
			}
			case 44: {
				Get();
				break;
			}
			case 46: {
				Get();
				break;
			}
			case 45: {
				Get();
				break;
			}
			case 47: {
				Get();
				break;
			}
			case 48: {
				Get();
				break;
			}
			case 51: {
				Get();
				break;
			}
			case 52: {
				Get();
				break;
			}
			case 7: {
				Get();
				break;
			}
			case 17: {
				Get();
				break;
			}
			}
			name = t.Value; 
		} else if (la.Type == 12) {
			Get();
			Expect(13);
			// A fixed string is used because `t` is now the closing token, and its text alone
			// would not name the pair.
			name = "()"; 
		} else if (la.Type == 8) {
			Get();
			Expect(9);
			name = "[]"; 
		} else SynErr(257);
	}

	/// <summary>
	/// Reads type specifiers, then any number of pointer operators collected in order into
	/// `declaratorItems`. `GetTypeFromPtrOperator` then applies those items to the base type.
	/// </summary>
	void ConversionTypeId(out DevExpress.SolriNex.StructuralParser.TypeReferenceExpression result) {
		result = null; 
		ArrayList declaratorItems = new ArrayList(); 
		
		TypeSpecifierSeq(out result);
		while (StartOf(19)) {
			PtrOperator(ref declaratorItems);
		}
		result = GetTypeFromPtrOperator(result, declaratorItems); 
	}

	/// <summary>
	/// Works like the operator branch of `UnqualifiedId`, but the name is the bare `Operator` text
	/// without the `"operator "` prefix, and `NameRange` is not set here. It also sets
	/// `_IsClassOperator`.
	/// </summary>
	void OperatorFunctionId(out DevExpress.SolriNex.StructuralParser.Expression result) {
		Expect(89);
		DevExpress.SolriNex.StructuralParser.Token startToken = t; ArrayList templateArgs = null; string name = String.Empty; result = null; 
		Operator(out name);
		if (la.Type == 30) {
			Get();
			bool outerInTemplateArguments = _InTemplateArguments;
			_InTemplateArguments = true; 
			if (StartOf(11)) {
				TEMPLATEArgumentList(out templateArgs);
			}
			Expect(29);
			_InTemplateArguments = outerInTemplateArguments; 
		}
		result = new ElementReferenceExpression(name);
		result.SetRange(GetRange(startToken, t));
		SetTypeArguments(result as ReferenceExpressionBase, templateArgs);
		_IsClassOperator = true;
		
	}

	/// <summary>
	/// Builds a left-nested chain of references. The first component has a null qualifier and each
	/// later one wraps the previous chain, so `A::B::` yields `B` qualified by `A`.
	/// `shouldReturnTypeReference` chooses type-reference nodes over plain nested references.
	/// </summary>
	void NestedNameSpecifier(out DevExpress.SolriNex.StructuralParser.Expression result, bool shouldReturnTypeReference) {
		result = null; DevExpress.SolriNex.StructuralParser.Expression expr = null; DevExpress.SolriNex.StructuralParser.Expression tempExpr = null; DevExpress.SolriNex.StructuralParser.Token templateToken = null; uint macroNumberOfNestedNameSpecifier = SetMacroNumber(); 
		ClassOrNamespaceName(out expr, shouldReturnTypeReference);
		Expect(170);
		// After each separator, a single optional token 19 is consumed and contributes nothing to
		// the node.
		if (la.Type == 19) {
			Get();
		}
		if (expr != null) {
			// Only the first component is compared with `"__super"`; a match produces a
			// `BaseReferenceExpression` that keeps the name range of `expr`.
			if (expr.Name != "__super") {
			if (!shouldReturnTypeReference) {
			result = new QualifiedNestedReference(null, expr.Name, expr.Range);
			} else {
			result = new QualifiedNestedTypeReference(null, expr.Name, expr.Range);
			}
			CopyTypeArguments(expr as ReferenceExpressionBase, result as ReferenceExpressionBase);
			result.SetRange(expr.Range);
			} else {
			result = new BaseReferenceExpression(expr.Name, expr.Range);
			result.NameRange = expr.NameRange;
			result.SetRange(expr.Range);
			} 
		}
		
		while (IsNestedNameSpecifier()) {
			if (la.Type == 71) {
				Get();
				templateToken = t; 
			}
			ClassOrNamespaceName(out expr, shouldReturnTypeReference);
			Expect(170);
			if (la.Type == 19) {
				Get();
			}
			// `tempExpr` holds the chain so far, which the new node wraps as its qualifier. If
			// `expr` is null, `result` keeps the previous chain.
			tempExpr = result; 
			if (expr != null) {
				  if (templateToken != null) {
					// The component name gets a `"template "` prefix, and its range is extended
					// back to start at `templateToken`.
					expr.Name = "template " + expr.Name;
					expr.SetRange(GetRange(templateToken, expr));
				  }
				  
				if (!shouldReturnTypeReference) {
				result = new QualifiedNestedReference(tempExpr, expr.Name, expr.Range);
				// Only the non-type branch adds the previous chain as a child node; the type
				// branch passes it to the constructor as a `TypeReferenceExpression`.
				result.AddNode(tempExpr);
				} else {
				result = new QualifiedNestedTypeReference(tempExpr as TypeReferenceExpression, expr.Name, expr.Range);
				}
				if (result is ReferenceExpressionBase) {
				(result as ReferenceExpressionBase).NameQualifier = tempExpr;
				}
				CopyTypeArguments(expr as ReferenceExpressionBase, result as ReferenceExpressionBase);
				result.SetRange(GetRange(tempExpr, expr));
				}
				}
				AddExpressionMacroName(result, macroNumberOfNestedNameSpecifier);
				}

				/// <summary>
				/// Parses one starting operand: a token 102/191 form, a special cast, a primary
				/// expression, a simple type specifier followed by call arguments, or a token 106
				/// form. It then folds index, call, member and increment/decrement suffixes onto it
				/// from left to right; for example, an index suffix then a call suffix gives a call
				/// whose target is the `IndexerExpression`.
				/// </summary>
				void PostfixExpression(out DevExpress.SolriNex.StructuralParser.Expression result) {
				result = null; 
				  DevExpress.SolriNex.StructuralParser.TypeReferenceExpression typeReference = null; 
				bool isMul = false; DevExpress.SolriNex.StructuralParser.Expression expr = null; DevExpress.SolriNex.StructuralParser.ExpressionCollection exprs = null; 
				  DevExpress.SolriNex.StructuralParser.Expression expressionRightOper = null; 
				DevExpress.SolriNex.StructuralParser.Expression expressionFirstOper = null; DevExpress.SolriNex.StructuralParser.Expression expressionMethod = null; DevExpress.SolriNex.StructuralParser.TemplateExpression templateExpr = null; SourceRange anglesRange = SourceRange.Empty; 
				uint macroNumberOfPostfixExpression = SetMacroNumber(); 
				
				if (la.Type == 102 || la.Type == 191) {
					if (la.Type == 102) {
						Get();
					} else {
						Get();
					}
					DevExpress.SolriNex.StructuralParser.Token staticInitToken = t; 
					Expect(12);
					if (StartOf(20)) {
						Expression(out result);
					} else if (StartOf(16)) {
						TypeId(out typeReference);
					} else SynErr(258);
					Expect(13);
					// `typeReference` is set only when the `TypeId` branch ran, so it decides
					// whether the node wraps a type or the parsed expression.
					if (typeReference != null)
					result = new TypeOfExpression(typeReference);
					else
					result = new TypeOfExpression(result);
					result.SetRange(GetRange(staticInitToken, t));
					
				} else if (IsSpecialCastExpression()) {
					// Each listed token creates its own cast node type. The range set afterwards
					// starts at `castToken`, the cast token itself, and ends after the closing
					// token matched by `Expect(13)`.
					switch (la.Type) {
						case 199: {
							Get();
							result = new TryCastExpression(); 
							break;
						}
						case 201: {
							Get();
							result = new SafeCastExpression(); 
							break;
						}
						case 138: {
							Get();
							result = new StaticCastExpression(); 
							break;
						}
						case 140: {
							Get();
							result = new DynamicCastExpression(); 
							break;
						}
						case 115: {
							Get();
							result = new ReinterpretCastExpression(); 
							break;
						}
						case 111: {
							Get();
							result = new ConstCastExpression(); 
							break;
						}
						default: SynErr(259); break;
					}
					DevExpress.SolriNex.StructuralParser.Token castToken = t; 
					Expect(30);
					TypeId(out typeReference);
					Expect(29);
					Expect(12);
					Expression(out expr);
					(result as TypeCastExpression).SetTypeReference(typeReference);(result as TypeCastExpression).SetTarget(expr);
					Expect(13);
					result.SetRange(GetRange(castToken, t));
					
				} else if (StartOf(21)) {
					PrimaryExpression(out result);
				} else if (StartOf(22)) {
					SimpleTypeSpecifier(out typeReference);
					MethodCallParams(out anglesRange, out exprs);
					result = GetMethodCallExpression(typeReference, exprs, t, anglesRange);
					
				} else if (la.Type == 106) {
					Get();
					// `resolverToken` is non-null only when token 170 directly follows, and it is
					// passed to `GetElementReference`. The call's range is then reset to start at
					// `constCastToken`.
					DevExpress.SolriNex.StructuralParser.Token constCastToken = t; DevExpress.SolriNex.StructuralParser.Token resolverToken = null; 
					if (la.Type == 170) {
						Get();
						resolverToken = t; 
					}
					if (IsNestedNameSpecifier()) {
						NestedNameSpecifier(out expr, false);
					}
					if (la.Type == 71) {
						Get();
						templateExpr = new DevExpress.SolriNex.StructuralParser.TemplateExpression(); templateExpr.SetRange(t.Range); 
					}
					ClassName(out expressionMethod, false);
					expressionMethod = SetTemplateExpressionSource(templateExpr, expressionMethod);
					expressionMethod = GetElementReference(resolverToken, expr, expressionMethod);
					MethodCallParams(out anglesRange, out exprs);
					result = GetMethodCallExpression(expressionMethod, exprs, t, anglesRange);
					result.SetRange(GetRange(constCastToken, t));
					
				} else SynErr(260);
				// `expressionFirstOper` accumulates the chain: each suffix wraps it, and it
				// becomes `result` after the loop.
				expressionFirstOper = result; 
				while (StartOf(23)) {
					switch (la.Type) {
						case 8: {
							
							// `exprs` may still hold the arguments of the previous call or index
							// suffix, so it is emptied before the next suffix fills it again.
							if (exprs != null)
							exprs.Clear();
							
							Get();
							ExpressionList(out exprs);
							Expect(9);
							// Each index expression is added both as a detail node and as an
							// argument, so two list items give two arguments. The range runs from
							// the operand to the closing bracket.
							IndexerExpression indexerExpr = new IndexerExpression(expressionFirstOper); indexerExpr.SetRange(GetRange(expressionFirstOper, t)); 
							indexerExpr.Arguments = new ExpressionCollection();
							int i = 0;
							while (i < exprs.Count) {
							indexerExpr.AddDetailNode(exprs[i]);
							indexerExpr.Arguments.Add(exprs[i]);
							i++;
							}
							expressionFirstOper = indexerExpr;
							
							break;
						}
						case 12: {
							
							if (exprs != null)
							exprs.Clear();
							
							// Resetting `isMul` keeps a call suffix from carrying the flag into a
							// later member-access suffix.
							isMul = false;
							MethodCallParams(out anglesRange, out exprs);
							expressionFirstOper = GetMethodCallExpression(expressionFirstOper, exprs, t, anglesRange);
							break;
						}
						// Tokens 14 and 49 both produce a `QualifiedElementReference`. Only token
						// 49 sets `IsMulOperator`, and the flag is cleared once it has been
						// copied.
						case 14: case 49: {
							if (la.Type == 14) {
								Get();
							} else if (la.Type == 49) {
								Get();
								isMul = true; 
							} else SynErr(261);
							if (StartOf(13)) {
								if (la.Type == 71) {
									Get();
									templateExpr = new DevExpress.SolriNex.StructuralParser.TemplateExpression(); templateExpr.SetRange(t.Range); 
								}
								IdExpression(out expressionRightOper);
							} else if (StartOf(24)) {
								PseudoDestructorName(out expressionRightOper);
							} else SynErr(262);
							expressionRightOper = SetTemplateExpressionSource(templateExpr, expressionRightOper);
							DevExpress.SolriNex.StructuralParser.QualifiedElementReference elementReferenceExpr = null;
							// If no member name was parsed, the reference stays null and the chain
							// continues from null.
							if (expressionRightOper != null) {
								elementReferenceExpr = new QualifiedElementReference(expressionFirstOper, expressionRightOper.Name, expressionRightOper.NameRange);
								// The member's own qualifier is copied, so a qualified member name
								// keeps its `NameQualifier` on the new node.
								elementReferenceExpr.NameQualifier = (expressionRightOper as ReferenceExpressionBase).NameQualifier;
								elementReferenceExpr.SetRange(GetRange(expressionFirstOper, expressionRightOper));
								elementReferenceExpr.AddNode(GetUnderlyingExpression(expressionFirstOper, expressionRightOper as ReferenceExpressionBase));
								elementReferenceExpr.IsMulOperator = isMul;
								isMul = false;
							}
							expressionFirstOper = elementReferenceExpr;
							
							break;
						}
						// Same as the qualified case, but the node is a `PointerElementReference`,
						// and only token 50 sets `IsMulOperator`.
						case 50: case 53: {
							if (la.Type == 53) {
								Get();
							} else if (la.Type == 50) {
								Get();
								isMul = true; 
							} else SynErr(263);
							if (StartOf(13)) {
								if (la.Type == 71) {
									Get();
									templateExpr = new DevExpress.SolriNex.StructuralParser.TemplateExpression(); templateExpr.SetRange(t.Range); 
								}
								IdExpression(out expressionRightOper);
							} else if (StartOf(24)) {
								PseudoDestructorName(out expressionRightOper);
							} else SynErr(264);
							expressionRightOper = SetTemplateExpressionSource(templateExpr, expressionRightOper);
							DevExpress.SolriNex.StructuralParser.PointerElementReference pointerElementReferenceExpr = null;
							if (expressionRightOper != null) {
								pointerElementReferenceExpr = new PointerElementReference(expressionFirstOper, expressionRightOper.Name, expressionRightOper.NameRange);
								pointerElementReferenceExpr.NameQualifier = (expressionRightOper as ReferenceExpressionBase).NameQualifier;
								pointerElementReferenceExpr.SetRange(GetRange(expressionFirstOper, expressionRightOper));
								pointerElementReferenceExpr.AddNode(GetUnderlyingExpression(expressionFirstOper, expressionRightOper as ReferenceExpressionBase));
								pointerElementReferenceExpr.IsMulOperator = isMul;
								isMul = false;
							}
							expressionFirstOper = pointerElementReferenceExpr;
							
							break;
						}
						case 51: {
							Get();
							// The postfix form passes `true` to the constructor and takes `Name`
							// from the token text. The operand is passed to
							// `SetElementReferenceModified` before it is wrapped.
							UnaryIncrement unaryIncrementExpr = new UnaryIncrement(expressionFirstOper, true); unaryIncrementExpr.Name = t.Value; unaryIncrementExpr.SetRange(GetRange(expressionFirstOper, t)); SetElementReferenceModified(expressionFirstOper); expressionFirstOper = unaryIncrementExpr; 
							break;
						}
						case 52: {
							Get();
							UnaryDecrement unaryDecrementExpr = new UnaryDecrement(expressionFirstOper, true); unaryDecrementExpr.Name = t.Value; unaryDecrementExpr.SetRange(GetRange(expressionFirstOper, t)); SetElementReferenceModified(expressionFirstOper); expressionFirstOper = unaryDecrementExpr; 
							break;
						}
					}
				}
				result = expressionFirstOper;
				AddExpressionMacroName(result, macroNumberOfPostfixExpression);
				}

				/// <summary>
				/// `TypeSpecifier` fills both the declarator and `result`, and an optional abstract
				/// declarator refines `result`. `IsConst` is set only when the declarator's
				/// `ForwardBaseType` is `Const` and a type was produced.
				/// </summary>
				void TypeId(out DevExpress.SolriNex.StructuralParser.TypeReferenceExpression result) {
				result = null; 
				  CppDeclarator declarator = new CppDeclarator(); 
				
				TypeSpecifier(ref declarator, out result);
				if (StartOf(25)) {
					AbstractDeclaratorCore(ref result, declarator);
				}
				if (declarator.ForwardBaseType == CppDeclaratorType.Const && result != null)
				result.IsConst = true; 
				
				}
				}
				}
