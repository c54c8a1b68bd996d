using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core;
using DevExpress.ZenmeRix.Constants;

namespace Refactor_AnonymousTypes
{
	/// <summary>
	/// Defines the <see cref="TypeBuilder"/> class, which
	/// actually builds our generated code (for the Anonymous 
	/// Type we're reifying).
	/// </summary>
	public sealed class TypeBuilder
	{
		#region Private Fields

		private const string STR_SystemBoolean	= "System.Boolean";
		private const string STR_SystemObject	= "System.Object";
		private const string STR_SystemString	= "System.String";
		private const string STR_SystemInt32	= "System.Int32";

		private const string STR_IEquatable		= "IEquatable";
		private const string STR_System			= "System";

		private const string STR_GetHashCode	= "GetHashCode";
		private const string STR_ToString		= "ToString";
		private const string STR_ObjParamName	= "obj";
		private const string STR_Equals			= "Equals";

		private const string STR_False			= "false";
		private const string STR_True			= "true";

		private const string STR_LineSeparator	= "\r\n";

		private const string STR_FormatStart	= "{{ ";
		private const string STR_FormatEnd		= " }}";
		private const string STR_CommaSpace		= ", ";

		private static ElementBuilder			_ElementBuilder;
		private static ObjectInitializerExpression _Initializer;

		#endregion Private Fields

		#region Ctor
		
		private TypeBuilder()
		{
		}

		#endregion Ctor

		#region Private Methods

		private static void AddLineSeparator(Class namedType)
		{
			// A raw snippet, used only to insert a blank line between generated member groups.
			namedType.AddNode(new SnippetCodeElement(STR_LineSeparator));
		}

		private static void AddMethodEqualsObject(Class namedType, string typeName)
		{
			// Like the other Add methods, bad input silently adds nothing rather than throwing.
			if (namedType == null || typeName == null || typeName.Length == 0)
				return;

			// Don't even create an Equals method, if no field is key.
			if (AllFieldsAreNonKey())
				return;

			// ObjectEquality Reference: http://msdn.microsoft.com/en-us/library/bsc2ak47.aspx
			//	Uses type-check pattern:
			/*
				public override bool Equals(object obj)
				{
					if (obj is TypeName)
						return this.Equals((TypeName) obj);
					return false;
				}
			*/
			//	Or, in VB:
			/*
				Public Overrides Function Equals( _ 
							obj As Object) As Boolean

					If TypeOf obj Is TypeName Then
						Return Me.Equals(CType(obj, TypeName))
					End If

					Return False
				End Function
			*/

			ElementBuilder.ClearTopLevelElements();
			// The builder is shared. Its top-level elements are cleared before each member is
			// built, so the generated code holds only that member.
			TypeBuilder.BuildMethodEqualsObject(typeName);
			string memberCode = ElementBuilder.GenerateCode();
			namedType.AddNode(new SnippetCodeElement(memberCode));
		}

		private static void AddMethodEqualsType(Class namedType, string typeName, NameValueCollection arguments)
		{
			if (namedType == null || SolriNex.StrUtil.IsNullOrEmpty(typeName))
				return;

			// Don't even create an Equals method, if no field is key.
			if (AllFieldsAreNonKey())
				return;

			ElementBuilder.ClearTopLevelElements();
			TypeBuilder.BuildMethodEqualsType(typeName, arguments);
			string memberCode = ElementBuilder.GenerateCode();
			namedType.AddNode(new SnippetCodeElement(memberCode));
		}

		private static void AddMethodGetHashCode(Class namedType, string typeName, NameValueCollection arguments)
		{
			if (namedType == null || SolriNex.StrUtil.IsNullOrEmpty(typeName))
				return;

			// Don't even create a GetHashCode method, if no field is key.
			if (AllFieldsAreNonKey())
				return;

			ElementBuilder.ClearTopLevelElements();
			TypeBuilder.BuildMethodGetHashCode(typeName, arguments);
			string memberCode = ElementBuilder.GenerateCode();
			namedType.AddNode(new SnippetCodeElement(memberCode));
		}

		private static void AddMethodToString(Class namedType, NameValueCollection arguments)
		{
			if (namedType == null)
				return;

			ElementBuilder.ClearTopLevelElements();
			TypeBuilder.BuildMethodToString(arguments);
			string memberCode = ElementBuilder.GenerateCode();
			namedType.AddNode(new SnippetCodeElement(memberCode));
		}

		private static void AddTypeConstructor(Class namedType, 
			string typeName, NameValueCollection arguments)
		{
			if (namedType == null || SolriNex.StrUtil.IsNullOrEmpty(typeName) || arguments == null)
				return;

			// Looks like:
			/*
				public AnonymousType1(int p, int o, string c)
				{
					this.P = p;
					this.O = o;
					this.C = c;
				}
			*/

			Method stdMethod = new Method(typeName);

			stdMethod.Visibility = MemberVisibility.Public;
			stdMethod.MethodType = MethodTypeEnum.Constructor;

			foreach (string argName in arguments.Keys)
			{
				string argType = arguments[argName];
				string fieldName = SolriNex.Strings.Get("FormatFieldName", argName);
				string paramName = SolriNex.Strings.Get("FormatParamName", argName);

				// Change Assignment, so that if paramName matches the fieldName, it looks 
				//	like: this.A = a, instead of A = a
				object assignLeft;
				// The comparison follows the language's case sensitivity. In VB, "P" and "p"
				// collide, so the field must be qualified with Me to avoid assigning the parameter
				// to itself.
				if (String.Compare(fieldName, paramName, !SolriNex.Language.IsCaseSensitive) == 0)
					assignLeft = new QualifiedElementReference(new ThisReferenceExpression(), fieldName, SourceRange.Empty);
				else
					assignLeft = fieldName;

				// Resulting in assignment statements like:
				//	this.a = a
				Param param = TypeBuilder.ElementBuilder.BuildParameter(argType, paramName, ArgumentDirection.In);
				Assignment assign = TypeBuilder.ElementBuilder.BuildAssignment(assignLeft, paramName);
				stdMethod.Parameters.Add(param);
				stdMethod.AddNode(assign);
			}

			namedType.AddNode(stdMethod);
		}

		private static void AddTypeFields(Class namedType, 
			NameValueCollection arguments)
		{
			if (namedType == null || arguments == null)
				return;

			// Looks like:
			/*
				private int p;
				private int o;
				private string c;
			*/

			foreach (string argName in arguments.Keys)
			{
				string argType = arguments[argName];
				Variable field = BuildFieldElement(argName, argType);
				namedType.AddNode(field);
			}
		}

		private static void AddTypeMembers(
			ObjectInitializerExpression active, 
			Class namedType, 
			string typeName,
			NameValueCollection arguments)
		{
			if (active == null || namedType == null ||	
				SolriNex.StrUtil.IsNullOrEmpty(typeName) || arguments == null)
				return;

			string namedTypeName = GetNamedTypeName(active, typeName);

			// Add fields for each argument: e.g. int a;
			AddTypeFields(namedType, arguments);
			AddLineSeparator(namedType);

			// Add constructor for the same set of arguments
			AddTypeConstructor(namedType, typeName, arguments);
			AddLineSeparator(namedType);

			// Add method members next
			AddTypeMethods(namedType, namedTypeName, arguments);
			AddLineSeparator(namedType);

			// Add public properties for each argument.
			AddTypeProperties(namedType, arguments);
		}

		private static void AddTypeMethods(Class namedType, string typeName, NameValueCollection arguments)
		{
			if (namedType == null || SolriNex.StrUtil.IsNullOrEmpty(typeName) || arguments == null)
				return;

			AddMethodEqualsObject(namedType, typeName);
			AddMethodEqualsType(namedType, typeName, arguments);
			AddMethodGetHashCode(namedType, typeName, arguments);
			AddMethodToString(namedType, arguments);
		}

		private static void AddTypeProperties(Class namedType, NameValueCollection arguments)
		{
			if (namedType == null || arguments == null)
				return;

			foreach (string argName in arguments.Keys)
			{
				string argType = arguments[argName];
				Property argProps = BuildPropertyElement(argType, argName);
				namedType.AddNode(argProps);
			}
		}

		private static void BuildMethodEqualsObject(string typeName)
		{
			// Member has form:
			/*
				public override bool Equals(object obj)
				{
					if (obj is typeName)
						return this.Equals((typeName) obj);
					return false;
				}
			*/

			// Starting building method
			string booleanShortName = SolriNex.Language.GetSimpleTypeName(STR_SystemBoolean);
			Method method = TypeBuilder.ElementBuilder.AddMethod(null, booleanShortName, STR_Equals);

			method.Visibility = MemberVisibility.Public;
			// This method overrides object.Equals
			method.IsOverride = true;

			// Setup parameters
			string objShortName = SolriNex.Language.GetSimpleTypeName(STR_SystemObject);
			Param param = TypeBuilder.ElementBuilder.BuildParameter(objShortName, STR_ObjParamName, ArgumentDirection.In);
			method.Parameters.Add(param);

			// Setup if (obj is typeName)
			Expression ifCondition = null;
			if (SolriNex.Language.IsBasic)
				ifCondition = new TypeOfIsExpression(new SnippetExpression(STR_ObjParamName), new TypeReferenceExpression(typeName));
			else
				ifCondition = new TypeCheck(new SnippetExpression(STR_ObjParamName), new SnippetExpression(typeName));

			If ifObjectIs = TypeBuilder.ElementBuilder.AddIf(method, ifCondition);

			// Create return statement inside if (in AddIf, above), that
			//		returns: this.Equals((AnonymousType1) obj)
			MethodCallExpression callExpression = TypeBuilder.ElementBuilder.BuildMethodCallExpression(STR_Equals);
			// The cast picks the typed Equals overload instead of recursing into Equals(Object).
			callExpression.AddArgument(new TypeCastExpression(new TypeReferenceExpression(typeName), new SnippetExpression(STR_ObjParamName)));

			// Return statement
			TypeBuilder.ElementBuilder.AddReturn(ifObjectIs, callExpression);

			// Return: return false;
			TypeBuilder.ElementBuilder.AddReturn(method, GetFalseExpression());
		}

		private static void BuildMethodEqualsType(string typeName, NameValueCollection arguments)
		{
			// Member has form:
			/*
				public bool Equals(AnonymousType1 obj)	// implements IEquatable<AnonymousType1>.Equals
				{
					if (obj == null)
						return false;
					if (!EqualityComparer<int>.Default.Equals(p, obj.p))
						return false;
					if (!EqualityComparer<string>.Default.Equals(c, obj.c))
						return false;

					return true;
				}
			*/

			// Starting building method
			string booleanShortName = SolriNex.Language.GetSimpleTypeName(STR_SystemBoolean);
			Method method = TypeBuilder.ElementBuilder.AddMethod(null, booleanShortName, STR_Equals);

			method.Visibility = MemberVisibility.Public;
			// Marked as an overload, because in VB it sits beside the Overrides Equals(Object)
			// with the same name.
			method.IsOverloads = true;

			// Setup IEquatable<AnonymousType>.Equals interface
			QualifiedElementReference equatableTypeRef = new QualifiedElementReference(STR_IEquatable);
			equatableTypeRef.TypeArguments.Add(new TypeReferenceExpression(typeName));

			QualifiedElementReference interfaceEquals = new QualifiedElementReference(equatableTypeRef, STR_Equals, SourceRange.Empty);
			method.AddImplementsExpression(interfaceEquals);

			// Setup parameters
			Param param = TypeBuilder.ElementBuilder.BuildParameter(typeName, STR_ObjParamName, ArgumentDirection.In);
			method.Parameters.Add(param);

			// Setup if (obj == null)
			RelationalOperation relationalOperation = new RelationalOperation(new ElementReferenceExpression(STR_ObjParamName), RelationalOperator.StrictEquality, SolriNex.Language.GetNullReferenceExpression());
			// The null check uses reference equality, so a user-defined equality operator on the
			// type is not called here.
			If ifNull = TypeBuilder.ElementBuilder.BuildIf(relationalOperation);

			// Return statement
			TypeBuilder.ElementBuilder.AddReturn(ifNull, GetFalseExpression());

			// Add If's to method
			TypeBuilder.ElementBuilder.AddNode(method, ifNull);

			// Loop for each argument
			foreach (string argName in arguments.Keys)
			{
				// Don't create an If statement for properties that aren't key
				if (IsKeyField(argName))
				{
					string argType = arguments[argName];
					If ifArg = TypeBuilder.ElementBuilder.AddIf(method, GetEqualityComparerEqualsCall(argType, argName));
					TypeBuilder.ElementBuilder.AddReturn(ifArg, GetFalseExpression());
				}
			}

			// Return: return true;
			TypeBuilder.ElementBuilder.AddReturn(method, GetTrueExpression());
		}

		private static void BuildMethodGetHashCode(string typeName, NameValueCollection arguments)
		{
			// Member has form:
			/*
				public override int GetHashCode()
				{
					int hash = 0;
					hash ^= EqualityComparer<int>.Default.GetHashCode(p);
					hash ^= EqualityComparer<int>.Default.GetHashCode(o);
					hash ^= EqualityComparer<string>.Default.GetHashCode(c);
					return hash;
				}
			*/

			if (SolriNex.StrUtil.IsNullOrEmpty(typeName) || arguments == null)
				return;

			// Starting building method
			string integerShortName = SolriNex.Language.GetSimpleTypeName(STR_SystemInt32);
			Method method = TypeBuilder.ElementBuilder.AddMethod(null, integerShortName, STR_GetHashCode);

			method.Visibility = MemberVisibility.Public;
			// This method overrides object.GetHashCode
			method.IsOverride = true;

			// int hash = 0;
			string hashVarName = SolriNex.Strings.Get("FormatLocalName", "hash");
			// The hash starts at 0, and every term is combined into it with xor, which cannot
			// overflow (Visual Basic checks integer overflow).
			TypeBuilder.ElementBuilder.AddInitializedVariable(method,
				integerShortName, hashVarName, GetZeroExpression());

			// Loop for each argument
			foreach (string argName in arguments.Keys)
			{
				// Skip properties that aren't key
				if (IsKeyField(argName))
				{
					string argType = arguments[argName];

					// Basic is different than C#
					//	Binary operator with ACA (aggregated compound assignment) doesn't reparse 
					//	back as BinaryOperatorExpression, but rather an Assignment?

					if (SolriNex.Language.IsBasic)
					{
						// Setup hash = hash Xor EqualityComparer(Of T).Default.GetHashCode(arg)
						BinaryOperatorExpression expr = new BinaryOperatorExpression(
							new SnippetExpression(hashVarName),
							BinaryOperatorType.LogicalXOr,
							GetEqualityComparerGetHashCodeCall(argType, argName));
						Assignment assign = TypeBuilder.ElementBuilder.AddAssignment(method, hashVarName, expr);
					}
					else
					{
						// Setup hash ^= EqualityComparer<T>.Default.GetHashCode(arg)
						Assignment assign = TypeBuilder.ElementBuilder.AddAssignment(method, hashVarName, 
							GetEqualityComparerGetHashCodeCall(argType, argName));
						assign.AssignmentOperator = AssignmentOperatorType.XorEquals;
					}
				}
			}

			// Return: return hash;
			TypeBuilder.ElementBuilder.AddReturn(method, new SnippetExpression(hashVarName));
		}

		private static void BuildMethodToString(NameValueCollection arguments)
		{
			// Member has form:
			/*
				public override string ToString()
				{
					return String.Format("{{ Field1 = {0}, Field2 = {1} }}", Field1, Field2);
				}
			*/

			if (arguments == null)
				return;

			// Starting building method
			string stringShortName = SolriNex.Language.GetSimpleTypeName(STR_SystemString);
			Method method = TypeBuilder.ElementBuilder.AddMethod(null, stringShortName, STR_ToString);

			method.Visibility = MemberVisibility.Public;
			// This method overrides object.ToString
			method.IsOverride = true;
				
			string formatString = STR_FormatStart;
			int count = arguments.Keys.Count;
			ExpressionCollection formatArgs = new ExpressionCollection();
			for (int i=0; i<count; i++)
			{
				// Always add variable name to three strings
				string argName = arguments.Keys[i];
				string formatEnd = (i == count-1 ? STR_FormatEnd : STR_CommaSpace);	// 1. Only add End format once, at end
				// For the argument at index 1 of 2, "{{{1}}}" yields "B = {1}" followed by " }}".
				// The doubled braces in the start and end markers survive as literal braces in the
				// String.Format output. With zero arguments, the string is just "{{ ", with no
				// closing marker.
				formatString += String.Format("{0} = {{{1}}}{2}", argName, i, formatEnd); // 2. {0}, {1}
				string fieldName = SolriNex.Strings.Get("FormatFieldName", argName);
				formatArgs.Add(new SnippetExpression(fieldName));					// 3. Field1
			}

			// String.Format("Field1 = {0}, Field2 = {1}", Field1, Field2)
			formatArgs.Insert(0, new SnippetExpression(SolriNex.StrUtil.AddQuotes(formatString)));
			MethodCallExpression strFormatCall = TypeBuilder.ElementBuilder.BuildMethodCallExpression("String" + SolriNex.Language.TypeAccessOperator + "Format", formatArgs);

			// Return: return String.Format("...
			TypeBuilder.ElementBuilder.AddReturn(method, strFormatCall);
		}

		private static Variable BuildFieldElement(string name, string type)
		{
			if (SolriNex.StrUtil.IsNullOrEmpty(name) || SolriNex.StrUtil.IsNullOrEmpty(type))
				return null;

			string fieldName = SolriNex.Strings.Get("FormatFieldName", name);

			// Builds private field, e.g. private int p;
			//	Key fields are read-only, so they must be initialized in the constructor.

			Variable retVal = TypeBuilder.ElementBuilder.BuildVariable(type, fieldName);
			retVal.Visibility = MemberVisibility.Private;
			// Key fields are read-only, so their value can only come from the constructor. Mutable
			// non-key fields can change after equality or hashing has been taken.
			retVal.IsReadOnly = IsKeyField(name);

			return retVal;
		}

		private static Property BuildPropertyElement(string type, string name)
		{
			if (SolriNex.StrUtil.IsNullOrEmpty(type) || SolriNex.StrUtil.IsNullOrEmpty(name))
				return null;

			string fieldName = SolriNex.Strings.Get("FormatFieldName", name);

			// Build Getter in Property: e.g. Get(Return(this.p); 
			Get getter = TypeBuilder.ElementBuilder.BuildGetter();
			getter.AddNode(TypeBuilder.ElementBuilder.BuildReturn(fieldName));

			// Build Setter in Property: e.g. Set(Assign(this.p, value))
			Set setter = TypeBuilder.ElementBuilder.BuildSetter();
			setter.AddNode(TypeBuilder.ElementBuilder.BuildAssignment(fieldName, "value"));

			// Build Visible Property: e.g. public int P { get; set; }, key fields get no setter
			Property retVal = TypeBuilder.ElementBuilder.BuildProperty(type, name, getter, IsKeyField(name) ? null : setter);

			// Default visiblity of properties is Public
			retVal.Visibility = MemberVisibility.Public;

			return retVal;
		}

		/// <summary>
		/// Only Visual Basic can mark initializer members with Key. C# always counts as having key
		/// fields. An initializer with no expression nodes at all counts as all non-key in VB, so
		/// no equality members or interface are emitted.
		/// </summary>
		private static bool AllFieldsAreNonKey()
		{
			if (!SolriNex.Language.IsBasic)
				return false;

			for (int i=0; i<_Initializer.DetailNodeCount; i++)
			{ 
				// Expressions are either MemberInitializerExpressions
				//	for binding expressions, e.g. a: parmA
				//	or object initializers, e.g. a = a,
				//	or ElementReferenceExpressions
				//	for shorthand binding expressions, e.g. parmA

				Expression expression = _Initializer.DetailNodes[i] as Expression;
				if (expression != null)
				{
					// Handle MemberInitializerExpression, e.g. a: parmA
					if (expression is MemberInitializerExpression && ((MemberInitializerExpression) expression).IsKey)
						return false;

					// Handle ElementReferenceExpression, e.g. parmA
					if (expression is ElementReferenceExpression && ((ElementReferenceExpression) expression).IsKey)
						return false;
				}
			}

			return true;
		}

		private static PrimitiveExpression GetFalseExpression()
		{
			PrimitiveExpression retVal = new PrimitiveExpression(STR_False);
			retVal.PrimitiveType = PrimitiveType.Boolean;
			return retVal;
		}

		private static MethodCallExpression GetEqualityComparerGetHashCodeCall(string type, string name)
		{
			// Method call has form:
			//	EqualityComparer<T>.Default.GetHashCode(name)
			//	where T == type, e.g. int, string

			if (SolriNex.StrUtil.IsNullOrEmpty(type) || SolriNex.StrUtil.IsNullOrEmpty(name))
				return null;

			// <T> (type)
			QualifiedElementReference typeArgs = new QualifiedElementReference("EqualityComparer");
			typeArgs.TypeArguments.Add(new TypeReferenceExpression(type));

			// .Default.GetHashCode(Property)
			MethodReferenceExpression member = new MethodReferenceExpression(STR_GetHashCode, SourceRange.Empty);
			// The qualifier chain is built as EqualityComparer<T> → Default → GetHashCode, with
			// the generic type innermost.
			member.Qualifier = new QualifiedElementReference("Default");
			((IHasQualifier) member.Qualifier).Qualifier = typeArgs;

			// Final string
			string fieldName = SolriNex.Strings.Get("FormatFieldName", name);
			MethodCallExpression retVal = TypeBuilder.ElementBuilder.BuildMethodCallExpression(member);
			retVal.AddArgument(new SnippetExpression(fieldName));

			return retVal;
		}

		private static LogicalInversion GetEqualityComparerEqualsCall(string type, string name)
		{
			// !EqualityComparer<T>.Default.Equals(p, obj.p)
			if (SolriNex.StrUtil.IsNullOrEmpty(type) || SolriNex.StrUtil.IsNullOrEmpty(name))
				return null;

			// <T> (type)
			QualifiedElementReference typeArgs = new QualifiedElementReference("EqualityComparer");
			typeArgs.TypeArguments.Add(new TypeReferenceExpression(type));

			// .Default.Equals(Property, obj.Property)
			MethodReferenceExpression member = new MethodReferenceExpression(STR_Equals, SourceRange.Empty);
			member.Qualifier = new QualifiedElementReference("Default");
			((IHasQualifier) member.Qualifier).Qualifier = typeArgs;

			string fieldName = SolriNex.Strings.Get("FormatFieldName", name);
			QualifiedElementReference otherObj = new QualifiedElementReference(fieldName);
			// Produces "obj.field", reading the other instance's field directly, which works
			// because both are the same class.
			otherObj.Qualifier = new QualifiedElementReference(STR_ObjParamName);

			// Final string
			MethodCallExpression retVal = TypeBuilder.ElementBuilder.BuildMethodCallExpression(member);
			retVal.AddArgument(new SnippetExpression(fieldName));
			retVal.AddArgument(otherObj);

			// We want if (!Equals(p, obj.p)) return false;
			return new LogicalInversion(retVal);
		}

		private static TypeReferenceExpression GetEquatableTypeReference(string typeName)
		{
			TypeReferenceExpression retVal = new TypeReferenceExpression(STR_IEquatable);
			retVal.TypeArguments.Add(new TypeReferenceExpression(typeName));

			return retVal;
		}

		/// <summary>
		/// Returns the first initializer node whose Name equals the given name, compared
		/// case-sensitively, even in VB. Returns null if nothing matches.
		/// </summary>
		private static Expression GetInitializerExpresssion(string name)
		{
			if (name == null || name.Length == 0)
				return null;

			for (int i=0; i<_Initializer.DetailNodeCount; i++)
			{ 
				// Expressions are either MemberInitializerExpressions
				//	for binding expressions, e.g. a: parmA
				//	or object initializers, e.g. a = a,
				//	or ElementReferenceExpressions
				//	for shorthand binding expressions, e.g. parmA
				if (_Initializer.DetailNodes[i] is Expression)
				{
					Expression expression = (Expression) _Initializer.DetailNodes[i];

					// Should match our name
					if (expression.Name == name)
						return expression;
				}
			}

			return null;
		}

		private static PrimitiveExpression GetTrueExpression()
		{
			PrimitiveExpression retVal = new PrimitiveExpression(STR_True);
			retVal.PrimitiveType = PrimitiveType.Boolean;
			return retVal;
		}

		private static void AddTypeArgument(TypeReferenceExpression genericTypeReference, TypeReferenceExpression typeArg, List<string> addedArgs)
		{
			string key = SolriNex.Language.GenerateElement(typeArg);
			if (addedArgs.Contains(key))
				return;
			addedArgs.Add(key);
			genericTypeReference.TypeArguments.Add(typeArg);
		}

		private static PrimitiveExpression GetZeroExpression()
		{
			PrimitiveExpression retVal = new PrimitiveExpression("0");
			retVal.PrimitiveType = PrimitiveType.AnonymousInteger;
			return retVal;
		}

		/// <summary>
		/// Empty names, C#, unmatched names and other expression kinds all default to key. Only an
		/// explicit non-Key VB member makes a field mutable and excludes it from equality and
		/// hashing.
		/// </summary>
		private static bool IsKeyField(string name)
		{
			if (name == null || name.Length == 0)
				return true;

			// C# cannot have non-key fields
			if (!SolriNex.Language.IsBasic)
				return true;

			Expression initExpression = GetInitializerExpresssion(name);
			if (initExpression == null)
				return true;

			// Handle MemberInitializerExpressions, e.g. a: parmA
			if (initExpression is MemberInitializerExpression)
				return ((MemberInitializerExpression) initExpression).IsKey;

			// Handle ElementReferenceExpressions, e.g. parmA
			if (initExpression is ElementReferenceExpression)
				return ((ElementReferenceExpression) initExpression).IsKey;

			return true;
		}

		private static void SetupTypeAttributes(Class namedType, string newTypeName)
		{
			if (namedType == null || newTypeName == null)
				return;

			namedType.IsSealed = true;
			// The class visibility follows the user's code style scope setting rather than a fixed
			// value.
			namedType.Visibility = SolriNex.CodeStyle.ScopeType;

			// Types from: AnonymousType : IEquatable<AnonymousType>
			//	Only add namedType equatable, when there are any key fields,
			//  because if not, there won't be an Equals() method implemented.
			if (!AllFieldsAreNonKey())
				namedType.SecondaryAncestorTypes.Add(GetEquatableTypeReference(newTypeName));
		}

		private static void SetupTypeAttributeSection(NameValueCollection arguments, out string attributeCode)
		{
			attributeCode = String.Empty;
			if (arguments == null)
				return;

			// Builds Attribute section:
			/*
				[DebuggerDisplay("\{ P = {P}, O = {O}, C = {C} \}")]
			*/

			// This will have form: [DebuggerDisplay("\{ Field1 = {Field1}, Field2 = {Field2} \}")]

			AttributeSection attrSection = new AttributeSection();
			DevExpress.SolriNex.StructuralParser.Attribute attr = new DevExpress.SolriNex.StructuralParser.Attribute();
			attr.Name = "DebuggerDisplay";

			string formatStart;
			if (SolriNex.Language.IsBasic)
				formatStart = @"\{ ";	// Escape it so that '{' character is allowed
			else
				formatStart = @"\\{ ";	// Double-escape it so that '{' character is allowed

			string formatEnd;
			if (SolriNex.Language.IsBasic)
				formatEnd = @" \}";	// Escape it so that '}' character is allowed
			else
				formatEnd = @" \\}";	// Double-escape it so that '}' character is allowed

			string formatString = formatStart;
			int count = arguments.Keys.Count;
			for (int i=0; i<count; i++)
			{
				// Always add variable name to three strings
				string argName = arguments.Keys[i];
				string formatEnd2 = (i == count-1 ? formatEnd : STR_CommaSpace);	// 1. Only add End format once, at end
				// Unlike ToString, the property name itself goes inside the braces, for example "P
				// = {P}", so the debugger evaluates the member by name.
				formatString += String.Format("{0} = {{{0}}}{1}", argName, formatEnd2); // 2. {0}
			}

			attr.Arguments.Add(new SnippetExpression(SolriNex.StrUtil.AddQuotes(formatString)));	// 3. Field1
			attrSection.AttributeCollection.Add(attr);

			attributeCode = SolriNex.Language.GenerateElement(attrSection);
		}

		private static void CleanUp()
		{
			_Initializer = null;
			_ElementBuilder = null;
		}

		#endregion Private Methods

		#region Public Methods

		/// <summary>
		/// Entry point: stores the initializer in a static field that the key-field checks read,
		/// and always clears it and the cached builder in finally, so each call starts from a fresh
		/// active element builder. Calls are not reentrant, because the state is static and shared.
		/// </summary>
		public static Class Build(ObjectInitializerExpression active, string typeName, out string attributeCode)
		{
			attributeCode = String.Empty;
			if (active == null || SolriNex.StrUtil.IsNullOrEmpty(typeName))
				return null;

			_Initializer = active;
			try
			{
				// The name is linked for text-field editing. The class name adds the caret and
				// block anchor markers, while the equatable interface argument uses the name
				// without them, so the markers appear only once.
				typeName = TextCommands.MultiLink(typeName);
				Class namedType = new Class(GetNamedTypeName(active, TextCommands.Caret + typeName + TextCommands.BlockAnchor));
				// Argument order in this collection drives the order of fields, constructor
				// parameters, properties, Equals checks, hash terms and both format strings, so
				// they all line up.
				NameValueCollection arguments = AnonymousHelper.GetTypeArguments(_Initializer);
				SetupTypeAttributes(namedType, GetNamedTypeName(active, typeName));
				SetupTypeAttributeSection(arguments, out attributeCode);
				// Members are added only after the attributes and interfaces are set, and in a
				// fixed order: fields, constructor, methods, then properties, with a blank line
				// between groups.
				AddTypeMembers(active, namedType, typeName, arguments);
				return namedType;
			}
			finally
			{
				CleanUp();
			}
		}

		/// <summary>
		/// Appends type arguments for initializers that use a type parameter. For example, "Pair"
		/// with "Value = default(T)" and a reference to a U-typed local becomes "Pair&lt;T, U&gt;".
		/// A type parameter used twice is added only once.
		/// </summary>
		public static string GetNamedTypeName(ObjectInitializerExpression active, string typeName)
		{
			if (active == null || SolriNex.StrUtil.IsNullOrEmpty(typeName))
				return String.Empty;

			// E.g. from  "Dictionary" to "Dictionary<T, U>"
			TypeReferenceExpression genericTypeReference = new TypeReferenceExpression(typeName);
			List<string> addedArgs = new List<string>();

			// Grab all generic TypeArguments
			foreach (Expression expr in active.Initializers)
			{
				// Only default(...) values contribute from named initializers; other values in
				// them are not inspected for type parameters.
				if (expr is MemberInitializerExpression)
				{
					// Handle, e.g. Value = default(T)
					DefaultValueExpression defaultExpr =  ((MemberInitializerExpression) expr).Value as DefaultValueExpression;
					if (defaultExpr != null)
						AddTypeArgument(genericTypeReference, defaultExpr.TypeReference, addedArgs);
				}
				else
				{
					// Handle references to a type parameter, or to a declaration typed by one
					IElement decl = SolriNex.Source.GetDeclaration(expr);
					if (decl is ITypeParameter)
						AddTypeArgument(genericTypeReference, new TypeReferenceExpression(decl.Name), addedArgs);
					else if (decl is IHasType && ((IHasType) decl).Type != null)
					{
						IElement typeDecl = SolriNex.Source.GetDeclaration(((IHasType) decl).Type);
						if (typeDecl is ITypeParameter)
							AddTypeArgument(genericTypeReference, new TypeReferenceExpression(typeDecl.Name), addedArgs);
					}
				}
			}

			// The generated text may end with a line terminator, which is stripped so the name can
			// be embedded in other code.
			string retVal = SolriNex.Language.GenerateElement(genericTypeReference);
			return SolriNex.StrUtil.RemoveLastLineTerminator(retVal);
		}

		#endregion Public Methods

		#region Private Properties

		/// <summary>
		/// Created lazily from the active language and reset by CleanUp, so the builder matches the
		/// language at build time.
		/// </summary>
		private static ElementBuilder ElementBuilder
		{
			get
			{
				if (TypeBuilder._ElementBuilder == null)
					TypeBuilder._ElementBuilder = SolriNex.Language.GetActiveElementBuilder();

				return TypeBuilder._ElementBuilder;
			}
		}

		#endregion Private Properties
	}
}
