/*
 * Parses C++ and C++/CLI class members, property and event accessors, base-class lists,
 * constructor member initializers, template parameters and arguments, and generic parameters with
 * their constraints, building structural-parser nodes as it goes. Each method is a
 * recursive-descent rule: it reads the lookahead token la, consumes tokens with Get or Expect, and
 * reads the consumed token through t. Alternatives are picked by token type or StartOf sets, and
 * SynErr is reported when none fits. The methods share parser state: the Context stack
 * (OpenContext and CloseContext), _MethodType, _MethodTypeRange, StorageClassRange, the current
 * visibility, _GenericModifier and _Attributes. ConstraintClause relies on _GenericModifier
 * already holding the parsed generic parameters.
 */
#pragma warning disable 1591

namespace TelraTro.CppParser {
using DevExpress.SolriNex.StructuralParser;

using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;



public partial class ParserCpp : CppParserBase {
	/// <summary>
	/// Reads an event's type: an optional token 170, an optional nested-name qualifier, an optional
	/// token 71 that becomes a TemplateExpression, and then the type name. A trailing token 26
	/// wraps the type in a managed pointer declarator.
	/// </summary>
	private void EventType(out TypeReferenceExpression result)
	{
		Expression nameExpr = null, qualifier = null;
		result = null;
		TemplateExpression templateExpression = null;
		if (la.Type == 170)
		{
			Get();
		}
		if (IsNestedNameSpecifier())
		{
			NestedNameSpecifier(out qualifier, true);
		}
		if (la.Type == 71)
		{
			Get();
			templateExpression = new TemplateExpression();
			templateExpression.SetRange(t.Range);
		}
		TypeName(out nameExpr, true);
		// Passes the template marker along with the parsed name; the marker is null when token 71
		// was absent.
		nameExpr = SetTemplateExpressionSource(templateExpression, nameExpr);
		result = (TypeReferenceExpression)nameExpr;
		if (qualifier != null)
		{
			((ReferenceExpressionBase) result).Qualifier = qualifier;
		}
		if (la.Type == 26)
		{
			Get();
			// Builds a one-element postfix list marked Managed, the list shape that
			// GetTypeFromPtrOperator takes for a declarator's postfixes.
			VariableParametrs.PostfixDeclarator postfix = new VariableParametrs.PostfixDeclarator();
			postfix.TypeValue = TypeReferenceType.Managed;
			postfix.IsManaged = true;
			ArrayList postfixList = new ArrayList();
			postfixList.Add(postfix);
			result = (TypeReferenceExpression)GetTypeFromPtrOperator(result, postfixList);
			result.SetRange(t.Range);
		}
	}

	/// <summary>
	/// Each call consumes one visibility label (an access specifier followed by token 16) or one
	/// accessor declaration. It then recurses while the next token is in set 75, so a mixed run of
	/// labels and accessors nests one call per item.
	/// </summary>
	private void AccessorSpecification()
	{
		if (StartOf(45))
		{
			MemberVisibilityAccessSpecifier();
			Expect(16);
			if (StartOf(75))
			{
				AccessorSpecification();
			}
		}
		else if (StartOf(76))
		{
			AccessorDeclaration();
			if (StartOf(75))
			{
				AccessorSpecification();
			}
		} else SynErr(346);
	}

	private void PropertyIndexes(out LanguageElementCollection indexers)
	{
		// PropertyIndexParameterList always replaces this null with a new collection, and tokens 8
		// and 9 enclose the list.
		indexers = null;	
		Expect(8);
		PropertyIndexParameterList(out indexers);
		Expect(9);
	}

	/// <summary>
	/// Parses one declarator of a member declaration into a method, an accessor or a variable. A
	/// bit-field goes into a variable through a separate path. After the body, it sets the member's
	/// range and visibility: the default is Default inside a Struct and Private otherwise, and an
	/// explicit visibility token overrides it.
	/// </summary>
	private void MemberDeclarator(VariableParametrs.CppDeclarator variableEnum, TypeReferenceExpression type, out CodeElement result, ref CallingConventionSpecifier callingSpecifier, ref Token callingToken)
	{
		result = null;
		Expression initializer = null;
		Expression decl = null;
		Expression bitField = null;
		Token bitSizeToken = null;
		Token start = la;
		BaseVariable decl_var = null;
		Method method = null;
		Accessor accessor = null;
		TypeReferenceExpression methodType = null;
		ConstructorInitializer initConstructor = null;
		SourceRange rangeInitializer = SourceRange.Empty;
		if (type != null)
		{
			// Later steps adjust the declarator's type on a clone, so they work on a copy and not
			// on the type object passed in.
			methodType = (TypeReferenceExpression)type.Clone();
		}
		if (!IsBitField() ) 
		{
			while (StartOf(4)) {
				CallingConventionSpecifier(out callingToken, out callingSpecifier);
			}
			Declarator(ref variableEnum, out decl);
			// A calling convention found inside the declarator is used only when none came before
			// it.
			if (callingToken == null && variableEnum.CallingToken != null)
			{
				callingToken = variableEnum.CallingToken;
				callingSpecifier = variableEnum.CallingSpecifier;
				methodType = GetFullType(variableEnum,methodType);
			}
			if (decl != null)
			{
				methodType = GetFullType(variableEnum,methodType);
				if (IsFunctionDeclaration(variableEnum)) 
				{
					// Accessor names are recognized only inside a Property or Event context.
					// Elsewhere a member named get becomes an ordinary method.
					if (Context != null && (Context is Property || Context is Event))
					{
						if (decl.Name == "get")
						{
							accessor = GetAccessorGet(variableEnum, methodType, decl);
						}
						if (decl.Name == "set")
						{
							accessor = GetAccessorSet(variableEnum, methodType, decl);
						}
						if (decl.Name == "add")
						{
							accessor = GetAccessorAdd(variableEnum, methodType, decl);
						}
						if (decl.Name == "raise")
						{
							accessor = GetAccessorRaise(variableEnum, methodType, decl);
						}
						if (decl.Name == "remove")
						{
							accessor = GetAccessorRemove(variableEnum, methodType, decl);
						}
						if(accessor != null)
						{
							OpenContext(accessor);
							accessor.SetRange(type.Range);
							AddAttributes(accessor, variableEnum.Attributes);
						}
						// A token 15 right after the accessor means no body follows, so the
						// property accessor is flagged as a prototype.
						if (accessor is PropertyAccessor && (la != null) && la.Type == 15)
						{
							(accessor as PropertyAccessor).IsPrototype = true;
						}
					}
					else
					{
						if (!IsMethodPrototype())
						{
							method = GetMethod(variableEnum, methodType, decl);
						}
						else
						{
							method = GetMethodPrototype(variableEnum, methodType, decl);
						}
						method.CallingConvention = callingSpecifier;
						// A constructor's name equals the enclosing context's name and it has no
						// return type. For example, Foo(int) inside Foo, with methodType null,
						// sets IsConstructor and narrows the range to the declarator.
						if (decl.Name != null && Context != null && decl.Name == Context.Name && methodType == null)
						{
							method.IsConstructor = true;
							method.SetRange(decl.Range);
						}
						// A leading '~' marks a destructor and a leading '!' marks a finalizer.
						// Both also need no return type and must not be a class operator.
						if (decl.Name != null && Context != null && decl.Name != string.Empty && decl.Name.Length > 0 && decl.Name[0] == '~' && !method.IsClassOperator && methodType == null)
						{
							method.IsDestructor = true;
							method.SetRange(decl.Range);
						}
						if (decl.Name != null && Context != null && decl.Name != string.Empty && decl.Name.Length > 0 && decl.Name[0] == '!' && !method.IsClassOperator && methodType == null)
						{
							method.IsFinalizer = true;
							method.SetRange(decl.Range);
						}
						if (method is MethodPrototype && la.Type == 15)
						{
							method.SetRange(AdditionRange(method, la));
						}
						if (callingToken != null){
							SourceRange bodyMethodRange = method.InternalRange;
							// If the calling convention token lies before the method's range, the
							// range is widened to include it.
							if (bodyMethodRange.Bottom > callingToken.Range.Bottom)
							{
								method.SetRange(AdditionRange(callingToken, method));
							}
						}
						OpenContext(method);
						AddAttributes(method, variableEnum.Attributes);
						// StorageClassRange is merged into one method only and then cleared, so a
						// later member does not pick it up.
						if (StorageClassRange != SourceRange.Empty)
						{
							SourceRange bodyMethodRange = method.InternalRange;
							if (bodyMethodRange.Bottom > StorageClassRange.Bottom)
							{
								method.SetRange(AdditionRange(StorageClassRange, method));
								StorageClassRange = SourceRange.Empty;
							}
						}
					}
				}
			}
			// Neither a method nor an accessor was made, so the declarator is a variable, with an
			// optional initializer that starts at token 12 or 27.
			if (method == null && accessor == null)
			{
				if (la.Type == 12 || la.Type == 27) {
					Initializer(out initializer, ref variableEnum, out rangeInitializer);
				}
				if (decl != null && method == null && accessor == null)
				{
					decl_var = CreatorVariable(variableEnum, methodType, variableEnum.FullName.Trim(), decl, initializer, rangeInitializer);
					decl_var.NameRange = decl.NameRange;
					// The Event flag in _MethodType applies to the first variable only and is
					// reset to Common right after.
					if (_MethodType == MethodType.Event && decl_var is Variable)
					{
						(decl_var as Variable).IsEvent = true;
						_MethodType = MethodType.Common;
					}
				}
			} 
			else if (StartOf(77)) {
				// Members in set 77 but not in set 5 take no body here. Otherwise modifiers are
				// written to whichever of accessor or method exists, and they are written again
				// after an override specifier so the new flags are included.
				if (StartOf(5)) 
				{
					while (StartOf(6)) {
						FunctionModifier(ref variableEnum);
					}
					if (accessor != null)
					{
						WritePrefixFlags(variableEnum, accessor);
					}
					else
					{
						WritePrefixFlags(variableEnum, method);
					}
					if (la.Type == 27)
					{
						OverrideSpecifier(ref variableEnum);
						if (accessor != null)
						{
							WritePrefixFlags(variableEnum, accessor);
							AddOverridenList(accessor, variableEnum);
						}
						else
						{
							WritePrefixFlags(variableEnum, method);
							AddOverridenList(method, variableEnum);
						}
					}
					if (la.Type == 10 || la.Type == 16) {
						// A ctor-initializer list before the body is attached only to a method,
						// never to an accessor.
						if (la.Type == 16) {
							CtorInitializer(out initConstructor);
							if (initConstructor != null)
							{
								if (method != null)
								{
									method.AddNode(initConstructor);
								}
							}
						}
						FunctionBody();
					} else if (la.Type == 90 || la.Type == 94) {
						FunctionTryBlock();
					} else SynErr(347);
				}
			} else SynErr(348);
		} 
		else if (StartOf(78)) {
			if (StartOf(8)) {
				Identifier();
				bitSizeToken = t;
			}
			Expect(16);
			ConstantExpression(out bitField);
			decl_var = GetBitField(variableEnum, methodType, variableEnum.FullName.Trim(), bitSizeToken, bitField);
		} else SynErr(349);
		if (decl_var != null)
		{
			// The variable's range runs from the first lookahead of this declarator up to the
			// current lookahead.
			decl_var.SetRange(GetRange(start, la));
			result = decl_var;
			if (Context != null && Context is Struct) 
			{
				decl_var.Visibility = MemberVisibility.Default;   
			}
			else
			{
				decl_var.Visibility = MemberVisibility.Private;   
			}
			if (decl_var != null && CurrentVisibilityToken != null)
			{
				decl_var.SetVisibility(CurrentMemberVisibility, CurrentVisibilityToken);
			}
		}
		if (method != null)
		{
			// Closes the context opened for the method. The range ends at the last consumed token,
			// or at the lookahead when it is token 15, so the terminator is included.
			CloseContext();
			if(la.Type != 15)
				method.SetRange(AdditionRange(method, t));
			else
				method.SetRange(AdditionRange(method, la));
			LinkGeneric(method);
			SetStaticVirtualRanges(method, variableEnum);
			result = method;
			if (Context != null && Context is Struct) 
			{
				method.Visibility = MemberVisibility.Default;   
			}
			else
			{
				method.Visibility = MemberVisibility.Private;   
			}
			if (method != null && CurrentVisibilityToken != null)
			{
				method.SetVisibility(CurrentMemberVisibility, CurrentVisibilityToken);
			}
			// Widens the range to cover the method-type prefix and the declarator's prefix when
			// these lie outside it. _MethodTypeRange is then cleared so the next member starts
			// fresh.
			if (!_MethodTypeRange.IsEmpty)
			{
				SourceRange methodRange = method.Range;
				if (!methodRange.Contains(_MethodTypeRange))
				{
					method.SetRange(AdditionRange(_MethodTypeRange, method));
				}
			}
			if (!variableEnum.RangePrefix.IsEmpty)
			{
				if (!method.Range.Contains(variableEnum.RangePrefix))
				{
					method.SetRange(AdditionRange(variableEnum.RangePrefix, method));
				}
			}
			_MethodTypeRange = SourceRange.Empty;
		}
		if (accessor != null)
		{
			// Closes the accessor's context and sets its range from the declared type to the end
			// token. Visibility is assigned directly instead of through SetVisibility.
			CloseContext();
			if(la.Type != 15)
				accessor.SetRange(GetRange(type, t));
			else
				accessor.SetRange(GetRange(type, la));
			result = accessor;
			SetStaticVirtualRanges(accessor, variableEnum);
			if (Context != null && Context is Struct) 
			{
				accessor.Visibility = MemberVisibility.Default;   
			}
			else
			{
				accessor.Visibility = MemberVisibility.Private;   
			}
			if (CurrentVisibilityToken != null)
			{
				accessor.Visibility = CurrentMemberVisibility;
			}
		}
	}

	/// <summary>
	/// Reads a list of id expressions separated by token 7 and marks the declarator as overriding.
	/// </summary>
	private void OverriddenNameList(ref VariableParametrs.CppDeclarator whichOverride)
	{
		Expression tokenExpr = null;
		IdExpression(out tokenExpr);
		whichOverride.IsOverriding = true;
		whichOverride.OverrideList.Add(tokenExpr);
		while (la.Type == 7) {
			Get();
			IdExpression(out tokenExpr);
			whichOverride.OverrideList.Add(tokenExpr);
		}
	}

	/// <summary>
	/// Turns each type separated by token 7 into one indexer parameter, in source order.
	/// </summary>
	private void PropertyIndexParameterList(out LanguageElementCollection indexers)
	{
		TypeReferenceExpression typeToken = null;
		indexers = new LanguageElementCollection();
		TypeId(out typeToken);
		CreatePropertyIndexerParam(typeToken,indexers);
		while (la.Type == 7) {
			Get();
			TypeId(out typeToken);
			CreatePropertyIndexerParam(typeToken,indexers);
		}
	}

	/// <summary>
	/// Parses one accessor declaration up to token 15, with a fresh declarator. The
	/// calling-convention token and specifier go to MemberDeclaratorList by ref, so they are shared
	/// across its declarators.
	/// </summary>
	private void AccessorDeclaration()
	{
		TypeReferenceExpression declSpec = null;
		VariableParametrs.CppDeclarator variableEnum = new VariableParametrs.CppDeclarator();
		Token callingToken = null;
		CallingConventionSpecifier callingSpecifier = DevExpress.SolriNex.StructuralParser.CallingConventionSpecifier.None;
		if (la.Type == 8){
			Attributes();
		}
		while (la.Type == 124 || la.Type == 142) {
			VirtualStaticInMemberDeclaration(variableEnum);
		}
		while (StartOf(4)) {
			CallingConventionSpecifier(out callingToken, out callingSpecifier);
		}
		if (StartOf(16)) {
			DeclSpecifier( ref variableEnum, out declSpec);
		}
		if (StartOf(72)) {
			MemberDeclaratorList(variableEnum, declSpec, ref callingSpecifier, ref callingToken);
		}
		Expect(15);
	}

	/// <summary>
	/// Accepts virtual before or after the access specifier. For example, "public virtual B, C"
	/// makes B the primary ancestor with Public and IsVirtual set, and C a secondary ancestor with
	/// Default.
	/// </summary>
	private void BaseSpecifier(TypeDeclaration result)
	{
		Expression classNameExpr = null, name = null;
		AncestorVisibilityType visibility = AncestorVisibilityType.Default;
		bool isVirtual = false; Token start = la; 
		if (StartOf(79))
		{
			if (la.Type == 124) {
				Get();
				isVirtual = true;
				if (StartOf(45)) {
					AccessSpecifier(out visibility);
				}
			} else {
				AccessSpecifier(out visibility);
				if (la.Type == 124) {
					Get();
					isVirtual = true;
				}
			}
		}
		if (la.Type == 170) {
			Get();
		}
		if (IsNestedNameSpecifier()) {
			NestedNameSpecifier(out name, true);
		}
		ClassName(out classNameExpr, true);
		if (classNameExpr != null)
		{
			// A qualifier that is a type reference becomes the ancestor's base type. Any other
			// qualifier is attached as a detail node and as the Qualifier.
			AncestorTypeReference ancestor = new AncestorTypeReference(classNameExpr.Name);
			CopyTypeArguments(classNameExpr as ReferenceExpressionBase, ancestor);
			if (name != null)
			{
				if (name is TypeReferenceExpression) 
				{
					ancestor.SetBaseTypeAfterCreation(name as TypeReferenceExpression);
				}
				else
				{
					ancestor.AddDetailNode(name);
					(ancestor as ReferenceExpressionBase).Qualifier = name;
				}
			}
			ancestor.NameRange = classNameExpr.Range;
			ancestor.AncestorVisibility = visibility;
			ancestor.IsVirtual = isVirtual;
			ancestor.SetRange(GetRange(start, t));
			// The first base becomes the primary ancestor and later ones are secondary. For a
			// Class, every base name, including the primary one, is also added to Implements.
			if (result.PrimaryAncestorType is AncestorTypeReference) 
			{
				result.AddSecondaryAncestorType(ancestor);
			}
			else
			{
				result.PrimaryAncestorType = ancestor;
			}
			if (result is Class) 
			{
				((result as Class).Implements).Add(ancestor.Name);
			}
		}
	}

	/// <summary>
	/// Maps an access keyword (public 109, protected 101, private 93, internal 182), or two of them
	/// as C++/CLI combines them, to one AncestorVisibilityType. The order matters: protected public
	/// gives ProtectedPublic, and public protected gives PublicProtected.
	/// </summary>
	private void AccessSpecifier(out AncestorVisibilityType result)
	{
		// Stays Default when no keyword matches and error 350 is reported.
		result = AncestorVisibilityType.Default;
		if (la.Type == 93) {
			Get();
			result = AncestorVisibilityType.Private;
			if (la.Type == 101) {
				Get();
				result = AncestorVisibilityType.PrivateProtected;
			}
		} else if (la.Type == 109) {
			Get();
			result = AncestorVisibilityType.Public;
			if (la.Type == 101) {
				Get();
				result = AncestorVisibilityType.PublicProtected;
			}
		} else if (la.Type == 101) {
			Get();
			result = AncestorVisibilityType.Protected;
			if (la.Type == 93 || la.Type == 109) {
				if (la.Type == 109) {
					Get();
					result = AncestorVisibilityType.ProtectedPublic;
				} else {
					Get();
					result = AncestorVisibilityType.ProtectedPrivate;
				}
			}
		} else if (la.Type == 182) {
			Get();
			result = AncestorVisibilityType.Internal;
		} else SynErr(350);
	}

	/// <summary>
	/// Parses one entry of a constructor's member-initializer list. Its Name is the text of the
	/// class name, the opening token, each argument's trimmed name, and the closing token. For
	/// example, Base with arguments a and b gives Base, the opening token, "ab", and the closing
	/// token, with no separator between arguments.
	/// </summary>
	private void MemInitializer(out ConstructorInitializer initConstrucor)
	{
		Expression qualifier = null ;
		ExpressionCollection codeCollectionExpr= null;
		initConstrucor = null;
		string parensValue = string.Empty;
		Expression decl = null;
		Token t_ops = null;
		SourceRange parensRange = SourceRange.Empty;
		SourceRange initRange = la.Range;
		if (la.Type == 170) {
			Get();
			t_ops = t;
		}
		if (IsNestedNameSpecifier()) {
			NestedNameSpecifier(out qualifier, false);
		}
		ClassName(out decl, false);
		if (decl != null)
		{
			ElementReferenceExpression elemRef = (ElementReferenceExpression)GetElementReference(t_ops, qualifier, decl);
			initConstrucor = new ConstructorInitializer();
			initConstrucor.NameRange = elemRef.NameRange;
			initConstrucor.AddNode(elemRef);
			parensValue = elemRef.Name;
		}
		Expect(12);
		parensRange.Start = t.Range.Start;
		parensValue += t.Value;
		if (StartOf(20)) {
			ExpressionList(out codeCollectionExpr);
			if (codeCollectionExpr != null)
			{
				for (int i = 0; i < codeCollectionExpr.Count; i++)
				{
					if (codeCollectionExpr[i] != null && initConstrucor != null)
					{
						initConstrucor.AddDetailNode(codeCollectionExpr[i]);
						if (codeCollectionExpr[i].Name !=null)
						{
							parensValue += codeCollectionExpr[i].Name.Trim();
						}
					}
				}
			}
		}
		Expect(13);
		parensRange.End = t.Range.End;
		parensValue +=t.Value;
		if (initConstrucor == null)
		{
			return;
		}
		if (codeCollectionExpr != null)
		{
			initConstrucor.Arguments = codeCollectionExpr;
		}
		initConstrucor.ParensRange = parensRange;
		// The range runs from the first token of the entry to the closing token.
		initConstrucor.SetRange(GetRange(initRange, t.Range));
		initConstrucor.Name = parensValue;
	}

	/// <summary>
	/// A type parameter is added directly. A non-type parameter declaration may yield several
	/// elements, and all of them are copied into the caller's collection, which must not be null.
	/// </summary>
	private void TEMPLATEParameter(ref LanguageElementCollection result)
	{
		LanguageElementCollection coll = new LanguageElementCollection();
		TemplateParameter param = null;
		if (la.Type == 71 || la.Type == 103 || la.Type == 106) {
			TypeParameter(out param);
			if (param != null)
			{
				result.Add(param);
			}
		} else if (StartOf(67)) {
			ParameterDeclaration(ref coll);
			if (coll != null)
			{
				for (int i = 0 ; i < coll.Count ; i ++) 
				{
					result.Add(coll[i]);
				}
			}
		} else SynErr(351);
	}

	/// <summary>
	/// Token 103 gives a ClassTemplateParameter and token 106 a NamedTemplateParameter, each with
	/// an optional default type after token 27. The name stays empty when no identifier follows.
	/// </summary>
	private void TypeParameter(out TemplateParameter result)
	{
		result = null;
		Expression templateIdentifier = null;
		TypeReferenceExpression templateType = null;		
		LanguageElementCollection templateParameters = null;
		Token start = la; string name = string.Empty;
		if (la.Type == 103) {
			Get();
			if (StartOf(8)) {
				Identifier();
				name = t.Value;
			}
			if (la.Type == 27) {
				Get();
				TypeId(out templateType);
			}
			result = new ClassTemplateParameter(name, templateType);
		} else if (la.Type == 106) {
			Get();
			if (StartOf(8)) {
				Identifier();
				name = t.Value;
			}
			if (la.Type == 27) {
				Get();
				TypeId(out templateType);
			}
			result = new NamedTemplateParameter(name, templateType);
		} else if (la.Type == 71) {
			Get();
			Expect(30);
			TEMPLATEParameterList(out templateParameters);
			Expect(29);
			Expect(103);
			if (StartOf(8)) {
				Identifier();
				name = t.Value;
			}
			if (la.Type == 27) {
				Get();
				IdExpression(out templateIdentifier);
			}
			result = new NestedTemplateParameter(name, templateIdentifier, templateParameters);
			SetTemplateParameters(templateParameters, result as TemplateParameter);
		} else SynErr(352);
		result.SetRange(GetRange(start, t));
	}

	private void TEMPLATEArgument(out Expression result)
	{
		result = null;
		TypeReferenceExpression typeReference = null;
		ArrayStorageClassQualifier arrayQualifier = ArrayStorageClassQualifier.None;
		// The alternatives are tried in order: assignment expression, then a type id with leading
		// array storage qualifiers, then an id expression. The result stays null after error 353.
		if (IsAssignmentExpression()) {
			AssignmentExpression(out result);
		} else if (StartOf(80)) {
			while (StartOf(33)) {
				ParamStartSpecifier(ref arrayQualifier);
			}
			TypeId(out typeReference);
			result = typeReference;
			if (typeReference != null) typeReference.ArrayStorageClass = arrayQualifier;
		}
		else if (StartOf(13)) {
			IdExpression(out result);
		} else SynErr(353);
	}

	/// <summary>
	/// Reads generic parameters separated by token 7. A null parameter, from a failed parse, is
	/// skipped.
	/// </summary>
	private void GenericParameterList (out TypeParameterCollection result)
	{
		TypeParameter genericParam;
		result = new TypeParameterCollection();
		GenericParameter (out genericParam);
		if(genericParam != null)
			result.Add(genericParam);
		while (la.Type == 7) {
			Get();
			GenericParameter(out genericParam);
			if(genericParam != null)
				result.Add(genericParam);
		}
	}

	/// <summary>
	/// Assigns the parsed constraints to the first type parameter in _GenericModifier with the same
	/// name. A clause for an unknown name is dropped, and a second clause for the same name
	/// replaces the first.
	/// </summary>
	private void ConstraintClause()
	{
		TypeParameterConstraintCollection decl = null;
		string typeName = string.Empty;
		Expect(223);
		Identifier();
		typeName = t.Value;
		Expect(16);
		ConstraintItemList (out decl);
		if (_GenericModifier != null && decl != null && typeName != string.Empty)
		{
			for (int i = 0 ; i < _GenericModifier.TypeParameters.Count ; i ++) 
			{
				if (_GenericModifier.TypeParameters[i].Name == typeName)
				{
					_GenericModifier.TypeParameters[i].Constraints = decl;
					break;
				}
			}
		}
	}

	private void GenericParameter(out TypeParameter result)
	{
		result = null;
		if (la.Type == 8) {
			Attributes();
		}
		if (la.Type == 103) {
			Get();
			result = new ClassTypeParameter();
		} else if (la.Type == 106) {
			Get();
			result = new TypenameTypeParameter();
		} else SynErr(354);
		// The range starts at the class or typename keyword and is widened to the identifier
		// below.
		if (result != null)
		{
			result.SetRange(t.Range);
		}		
		Identifier();
		if (result != null)
		{
			result.Name = t.Value;
			result.NameRange = t.Range;
			result.SetRange(GetRange(result, t));
			// Whatever _Attributes holds at this point is copied onto the parameter.
			if (_Attributes != null)
			{
				result.AttributeSections.AddRange(_Attributes);
			}
		}
	}

	/// <summary>
	/// Collects constraints separated by token 7. Each result, including a null one, is added.
	/// </summary>
	private void ConstraintItemList (out TypeParameterConstraintCollection result)
	{
		TypeParameterConstraint constrain;
		result = new TypeParameterConstraintCollection();
		ConstraintItem(out constrain);
		result.Add(constrain);
		while (la.Type == 7) {
			Get();
			ConstraintItem(out constrain);
			result.Add(constrain);
		}
	}
}

#pragma warning restore 1591
}
