/*
 * Turns parsed member declarations into C++ text on the shared Code writer, with CppHelperCodeGen
 * supplying specifiers, types, qualified names and node lists. Declarators of one declaration are
 * chained through PreviousVariable and NextVariable: the first Variable writes specifiers and
 * type, later ones a comma, and the last non-detail one the semicolon. A type holding a function
 * pointer, found on the Qualifier chain, is written with the name inside "(*name)" and the
 * pointer's parameters after it. Several C#-only element kinds write nothing.
 */
using System;
using System.Collections;

using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.PlugInCore;

namespace TelraTro
{
	public class CppMemberCodeGen : MemberCodeGenBase
	{
		public CppMemberCodeGen(CodeGen codeGen) : base(codeGen)
		{
		}
		/// <summary>
		/// Writes a declaration's attribute sections above it (a parameter's stand in its list), then the declaration.
		/// </summary>
		public override bool GenerateElement(LanguageElement element)
		{
			CodeElement declaration = element as CodeElement;
			if (declaration != null && !(declaration is Param) && declaration.AttributeSectionsCount > 0)
				foreach (LanguageElement section in declaration.AttributeSections)
					CodeGen.GenerateElement(section);
			return base.GenerateElement(element);
		}

		/// <summary>
		/// Writes a method returning a function pointer as "&lt;type&gt;(Q::*name(params))(pointer
		/// params)", with Q the pointer's NameQualifier if any. Its only caller checks
		/// IsFunctionTypeReferenceMember first, so functionTypeRef is non-null.
		/// </summary>
		void GenerateFunctionTypeReferenceMethodHeader(Method method)
		{
			if (method == null)
				return;

			FunctionPointerTypeReference functionTypeRef = GetFunctionPointerTypeReference(method);
			GenerateMethodPrototypeType(method);

			Code.Write("(");
			if (functionTypeRef.NameQualifier != null)
			{
				CodeGen.GenerateElement(functionTypeRef.NameQualifier);
				Code.Write("::");
			}
			Code.Write("*{0}", method.Name);
			GenerateParameters(method.Parameters);
			Code.Write(")");
			// write out the prototype of the function pointer
			if (functionTypeRef.Parameters != null)
				GenerateParameters(functionTypeRef.Parameters);
			else
				GenerateParameters(LanguageElementCollection.Empty);

			// For const member functions the pointer's const/volatile specifiers are skipped;
			// GenerateMethodPrototype writes " const" right after this header returns.
			if (!method.IsMemberFunctionConst)
				CppHelperCodeGen.GenerateConstVolatileAccessSpecifiers(Code, functionTypeRef.AccessSpecifiers);
		}

		/// <summary>
		/// Writes the start of one declarator. Unless it is a later declarator, initonly (on its
		/// own line) and literal come first; only a Variable without PreviousVariable gets access
		/// specifiers and source type, and every other case, including a non-Variable BaseVariable,
		/// writes a comma. So "a, b" becomes "&lt;type&gt; a" then ", b".
		/// </summary>
		private void GenerateBaseVariable(BaseVariable var, bool isFixedSizeBuffer)
		{
			Variable variable = var as Variable;
			bool isLaterDeclarator = variable != null && variable.PreviousVariable != null;

			if (var.IsInitOnly && !isLaterDeclarator)
				Code.WriteLine("initonly");

			if (var.IsLiteral && !isLaterDeclarator)
				Code.Write("literal ");

			if (variable != null && variable.PreviousVariable == null)
			{
				CppHelperCodeGen.GenerateAccessSpecifiers(Code, var.AccessSpecifiers);
				CppHelperCodeGen.GetSourceType(CodeGen, var);
			}
			else
				Code.Write(",");

			Code.Write(" ");
			GenerateTypeAndName(var);
		}

		private bool IsFunctionTypeReferenceMember(Member member)
		{
			return (GetFunctionPointerTypeReference(member) != null);
		}

		/// <summary>
		/// Walks from the member's type reference down the Qualifier chain and returns the first
		/// FunctionPointerTypeReference, or null once the chain ends or a qualifier is not a
		/// TypeReferenceExpression; for A -&gt; B -&gt; fp it returns fp.
		/// </summary>
		private FunctionPointerTypeReference GetFunctionPointerTypeReference(Member member)
		{
			if (member == null || member.MemberTypeReference == null)
				return null;

			for (TypeReferenceExpression memberType = member.MemberTypeReference; memberType != null; memberType = memberType.Qualifier as TypeReferenceExpression)
			{
				FunctionPointerTypeReference typeRef = memberType as FunctionPointerTypeReference;
				if (typeRef != null)
					return typeRef;
			}
			return null;
		}

		/// <summary>
		/// Collects the type references above the function pointer and writes them in reverse: for
		/// A qualified by B qualified by a pointer, the list is [A, B] and B is written before A.
		/// </summary>
		private void GenerateTypeModifiersIfNeeded(TypeReferenceExpression memberType)
		{
			if (memberType == null || memberType is FunctionPointerTypeReference)
				return;

			TypeReferenceExpressionCollection typeList = new TypeReferenceExpressionCollection();
			for (TypeReferenceExpression typeExp = memberType; typeExp != null && !(typeExp is FunctionPointerTypeReference); typeExp = typeExp.Qualifier as TypeReferenceExpression)
				typeList.Add(typeExp);

			for (int index = typeList.Count - 1; index >= 0; index --)
				CppHelperCodeGen.GenerateWithoutSourceType(CodeGen, typeList[index]);
		}

		/// <summary>
		/// Writes a function-pointer variable as "R (Q::*name mods)(params) cv". Q is the pointer's
		/// own NameQualifier or else the variable type's; MemberTypeReference is non-null here,
		/// because the pointer lookup returns null without it.
		/// </summary>
		private void GenerateTypeAndVarNameForFunctionTypeReference(BaseVariable baseVariable)
		{
			if (baseVariable == null)
				return;

			FunctionPointerTypeReference typeReference = GetFunctionPointerTypeReference(baseVariable);
			if (typeReference == null)
				return;

			CppHelperCodeGen.GenerateWithoutSourceType(CodeGen, typeReference.ReturnType);

			Code.Write("(");
			Expression nameQualifier = null;
			if (typeReference.NameQualifier != null)
				nameQualifier = typeReference.NameQualifier;
			else if (baseVariable.MemberTypeReference.NameQualifier != null)
				nameQualifier = baseVariable.MemberTypeReference.NameQualifier;

			if (nameQualifier != null)
			{
				CodeGen.GenerateElement(nameQualifier);
				Code.Write("::");
			}

			Code.Write("*{0}", baseVariable.Name);
			GenerateTypeModifiersIfNeeded(baseVariable.MemberTypeReference);
			Code.Write(")");
			// write out the prototype of the function pointer
			if (typeReference.Parameters != null)
				GenerateParameters(typeReference.Parameters);
			else
				GenerateParameters(LanguageElementCollection.Empty);

			CppHelperCodeGen.GenerateConstVolatileAccessSpecifiers(Code, typeReference.AccessSpecifiers);
		}

		/// <summary>
		/// Chooses the function-pointer form, the helper's type-and-name output when a type
		/// reference exists, or just the name when only a MemberType string is known; with neither,
		/// nothing is written.
		/// </summary>
		private void GenerateTypeAndName(BaseVariable bv)
		{
			if (IsFunctionTypeReferenceMember(bv))
				GenerateTypeAndVarNameForFunctionTypeReference(bv);
			else if (bv.MemberTypeReference != null)
				CppHelperCodeGen.GenerateWithoutSourceType(CodeGen, bv);
			else if (bv.MemberType != null && bv.MemberType != string.Empty)
				Code.Write(bv.Name);
		}

		private void GenerateBaseVariable(BaseVariable var)
		{
			GenerateBaseVariable(var, false);
		}

		/// <summary>
		/// Writes only the types of the Param entries, without names, joined by delimiter, as in an
		/// indexer's "[int, String]"; non-Param entries are skipped.
		/// </summary>
		private void GenerateParameterTypes(LanguageElementCollection parameters, string delimiter)
		{
			if (parameters == null)
				return;

			int count = parameters.Count;
			for (int i = 0; i < count; i ++)
			{
				Param param = parameters[i] as Param;
				if (param == null)
					continue;
				GenerateMemberType(param, false);
				if (i < count - 1)
					Code.Write(delimiter);
			}
		}

		/// <summary>
		/// The semicolon waits for the last declarator (NextVariable null) and is never written for
		/// detail nodes, so "a, b" stays one statement.
		/// </summary>
		protected override void GenerateVariable(Variable var)
		{			
			GenerateBaseVariable(var, var.IsFixedSizeBuffer);

			if (!var.IsDetailNode && var.NextVariable == null)
				Code.WriteLine(";");
		}

		protected override void GenerateInitializedVariable(InitializedVariable var)
		{
			if (var == null)
				return;

			GenerateBaseVariable(var);

			// With a short initializer no " = " is written and the expression follows the name
			// directly.
			bool shortInitializer = var.IsShortInitialize;

			if (!shortInitializer)
				Code.Write(" = ");

			CodeGen.GenerateCode(Code, var.Expression);

			if (!var.IsDetailNode && var.NextVariable == null)
				Code.WriteLine(";");
		}

    protected override void GenerateConst(Const var)
		{
			GenerateBaseVariable(var);
      if (var.Value != null)
      {
        Code.Write(" = ");
        CodeGen.GenerateCode(Code, var.Value);        
      }

      if (!var.IsDetailNode && var.NextVariable == null)
        Code.WriteLine(";");
		}

		protected override void GenerateInitializedVolatile(InitializedVolatile var)
		{
			GenerateBaseVariable(var);
			if (var.Value != null)
			{
				Code.Write(" = ");
				CodeGen.GenerateCode(Code, var.Value);
			}

			if (!var.IsDetailNode && var.NextVariable == null)
				Code.WriteLine(";");
		}

		/// <summary>
		/// ConstVolatile is handled as a Const: optional " = value", then the same semicolon rule.
		/// </summary>
		protected override void GenerateConstVolatile(ConstVolatile var)
		{
			GenerateConst(var);
		}

    protected override void GenerateVolatile(Volatile var)
		{			
			GenerateVariable(var);
		}

		/// <summary>
		/// These overloads default addSpace to true and the generator to this CodeGen before
		/// delegating to CppHelperCodeGen.
		/// </summary>
		protected void GenerateMemberType(Member member)
		{
			GenerateMemberType(member, true);
		}

		protected void GenerateMemberType(Member member, bool addSpace)
		{
			GenerateMemberType(member, addSpace, CodeGen);
		}

		protected void GenerateMemberType(Member member, bool addSpace, CodeGen codeGen)
		{
			CppHelperCodeGen.GenerateMemberType(codeGen, member, addSpace);
		}

		/// <summary>
		/// Writes what precedes the name: the member type for functions, "void " for void methods,
		/// nothing for other kinds such as constructors, then "const " and the calling convention
		/// if its name is non-empty.
		/// </summary>
		protected virtual void GenerateMethodPrototypeType(Method method)
		{
			if (method == null)
				return;

			if (method.MethodType == MethodTypeEnum.Function)
				GenerateMemberType(method);
			else if (method.MethodType == MethodTypeEnum.Void)
				Code.Write("void ");

			if (method.IsConst)
				Code.Write("const ");


			string callingConventionStr = CppHelperCodeGen.GetCallingConventionSpecifierName(method.CallingConvention);
			if (callingConventionStr != null && callingConventionStr != string.Empty)
				Code.Write(callingConventionStr);
		}

    protected override void GenerateMethodPrototype(MethodPrototype member)
		{
			GenerateMethodPrototype(member, true);
		}

		/// <summary>
		/// Order is fixed: prefix flags, type, name and parameters (or the function-pointer
		/// header), " const", the array part of the return type, function modifiers, optional
		/// semicolon. Prefix flags and modifiers are dropped for a method nested inside a method.
		/// </summary>
		protected void GenerateMethodPrototype(Method method, bool endWithSemicolon)
		{
			if (method.Parent == null || method.Parent.ElementType != LanguageElementType.Method)
			{
				if (method.AccessSpecifiers != null) 
					CppHelperCodeGen.WritePrefixFlags(Code, method.AccessSpecifiers);
			}

			if (IsFunctionTypeReferenceMember(method))
				GenerateFunctionTypeReferenceMethodHeader(method);
			else
			{
				GenerateMethodPrototypeType(method);
				CppHelperCodeGen.GenerateQualifiedName(CodeGen, method);
				CppHelperCodeGen.GenerateParameters(this, method.Parameters);
			}

			if (method.IsMemberFunctionConst)
				Code.Write(" const");

			ArrayList typeInfo = CppHelperCodeGen.GetInfoForTypeGeneration(CodeGen, method.MemberTypeReference);
			Code.Write(CppHelperCodeGen.GetArrayTypeWithoutPriority(typeInfo));

			if (method.Parent == null || method.Parent.ElementType != LanguageElementType.Method)
			{
				if (method.AccessSpecifiers != null) 
					CppHelperCodeGen.WriteFunctionModifier(Code, method.AccessSpecifiers);
			}
			if (endWithSemicolon)
				Code.WriteLine(";");
		}

    /// <summary>
    /// Only a non-abstract method without an interface parent and with GenerateCodeBlock set gets a
    /// body; others end as prototypes with ";". A constructor initializer is generated from
    /// Nodes[0], so it must be the first node.
    /// </summary>
    protected override void GenerateMethod(Method method)
		{
			if (method == null)
				return;

			if (!CppHelperCodeGen.IsInterfaceParent(method.Parent) && !method.IsAbstract && method.GenerateCodeBlock)
				GenerateMethodPrototype(method, false);
			else
			{
				GenerateMethodPrototype(method, true);
				return;
			}
			
			if (method.MethodType == MethodTypeEnum.Constructor && method.HasInitializer)
				CodeGen.GenerateElement(method.Nodes[0] as LanguageElement);
	
			CppHelperCodeGen.GenerateNodeList(this, method.Nodes);
		}

    /// <summary>
    /// Produces "property &lt;specifiers&gt; &lt;type&gt; Name", or "Name[types]" for an indexer
    /// with "default" replacing the name for the default one; accessors come from the node list.
    /// </summary>
    protected override void GenerateProperty(Property property)
		{
			if (property == null)
				return;

			Code.Write("property ");
			CppHelperCodeGen.GenerateAccessSpecifiers(Code, property.AccessSpecifiers);
			GenerateMemberType(property);

			if (property.IsIndexed)
			{
				if (property.IsDefault)
					Code.Write("default");
				else
					CppHelperCodeGen.GenerateQualifiedName(CodeGen, property);
				Code.Write("[");
				GenerateParameterTypes(property.Parameters, ", ");
				Code.Write("]");
			}
			else
				CppHelperCodeGen.GenerateQualifiedName(CodeGen, property);

			CppHelperCodeGen.GenerateNodeList(this, property.Nodes);
		}

    protected override void GenerateEvent(Event member)
		{
			if (member.Parent == null || member.Parent.ElementType != LanguageElementType.Method)
				CppHelperCodeGen.GenerateAccessSpecifiers(Code, member.AccessSpecifiers);

			Code.Write("event ");
			GenerateMemberType(member);
			Code.Write(member.Name);
			if (member.Adder != null || member.Remover != null)
			{
				// Precedence makes this IsAbstract || (parent is a method), so such events end
				// with ";" and their accessors are not written.
				if (member.IsAbstract || member.Parent != null && member.Parent.ElementType == LanguageElementType.Method)
				{
					Code.WriteLine(";");
					return;
				}
				Code.WriteLine();
				Code.WriteLine("{");
				Code.IncreaseIndent();
				GenerateElementCollection(member.Nodes, string.Empty);
				Code.DecreaseIndent();
				Code.WriteLine("}");
			}
			else
				Code.WriteLine(";");
		}

    protected override void GenerateDelegate(DelegateDefinition member)
		{
			CppHelperCodeGen.GenerateMemberVisibility(Code, member.Visibility);
			CppHelperCodeGen.GenerateAccessSpecifiers(Code, member.AccessSpecifiers);
			Code.Write("delegate ");
			GenerateMemberType(member);
			Code.Write(member.Name);
			Code.Write("(");
			GenerateParameters(member.Parameters, ", ");
			Code.Write(")");
			Code.WriteLine(";");
		}


		/// <summary>
		/// Each element but the last sibling gets a trailing comma; lines end with CR LF written
		/// directly, and Value is written as stored text.
		/// </summary>
		protected override void GenerateEnumElement(EnumElement element)
		{
			Code.Write(element.Name);
			if (element.Value != null && element.Value.Length > 0)
			{
				Code.Write(" = ");
				Code.Write(element.Value);
			}
			if (element.NextSibling != null)
				Code.Write(",\r\n");
			else
				Code.Write("\r\n");
		}

		protected override void GenerateParameter(Param param)
		{
			if (param == null)
				return;

			// A parameter named "..." is the variadic marker and is written alone.
			if (param.Name == "...")
			{
				Code.Write("...");
				return;
			}

			CppHelperCodeGen.GenerateAccessSpecifiers(Code, param.AccessSpecifiers);
			CppHelperCodeGen.GetSourceType(CodeGen, param);
			// The space is written only when there is a name or base type, so an unnamed parameter
			// without a base type gets no trailing space.
			if ((param.Name != null && param.Name != string.Empty) ||
				(param.MemberTypeReference != null && param.MemberTypeReference.BaseType != null))
				Code.Write(" ");
			GenerateTypeAndName(param);
			if (param.DefaultValueExpression != null || (param.DefaultValue != null && param.DefaultValue != string.Empty))
			{
				Code.Write(" = ");
				if (param.DefaultValueExpression != null)
				{
					CodeGen.GenerateCode(Code, param.DefaultValueExpression);
				}
				else if (param.DefaultValue != null && param.DefaultValue != String.Empty)
					Code.Write(param.DefaultValue);
			}
		}

		protected LanguageElementCollection GetParameters(LanguageElement element)
		{
			return CppHelperCodeGen.GetParameters(element);
		}

		/// <summary>
		/// ImplicitVariable, ExtensionMethodParam, LambdaImplicitlyTypedParam, QueryIdent and
		/// GenericModifier elements produce no text here.
		/// </summary>
		protected override void GenerateImplicitVariable(ImplicitVariable member)
		{
		}

		protected override void GenerateExtensionMethodParam(ExtensionMethodParam member)
		{
		}

		protected override void GenerateLambdaImplicitlyTypedParam(LambdaImplicitlyTypedParam member)
		{
		}

		protected override void GenerateQueryIdent(QueryIdent expression)
		{
		}

    public  override void GenerateGenericModifier(GenericModifier generic)
		{
    }

    public  override void GenerateTypeParameter(TypeParameter parameter)
    {
      if (parameter == null)
        return;
      Code.Write(parameter.Name);
    }

    public  override void GenerateTypeParameterConstraints(GenericModifier generic, bool addLastNewLine)
    {
      if (generic == null)
        return;
      Code.IncreaseIndent();
      GenerateTypeParameterConstraints(generic.TypeParameters, addLastNewLine);
      Code.DecreaseIndent();
    }

    public  override void GenerateTypeParameters(GenericModifier generic)
    {
      if (generic == null)
        return;
      Code.Write("<");
      GenerateTypeParameterCollection(generic.TypeParameters);
      Code.Write(">");
    }

    /// <summary>
    /// Only constrained parameters produce "where T : ..."; a newline follows each clause except
    /// one on the collection's last parameter when addLastNewLine is false.
    /// </summary>
    public  override void GenerateTypeParameterConstraints(TypeParameterCollection collection, bool addLastNewLine)
    {
      if (collection == null)
        return;
      int count = collection.Count;
      for (int i = 0; i < count; i ++)
      {
        TypeParameter param = collection[i];
        if (CppHelperCodeGen.HasTypeParameterConstraints(param))
        {
          Code.Write("where ");
          Code.Write(param.Name);
          Code.Write(" : ");
          GenerateTypeParameterConstraintCollection(param.Constraints);
          if (i < count - 1 || addLastNewLine)
            Code.WriteLine();
        }
      }
    }

    public  override void GenerateTypeParameterConstraint(TypeParameterConstraint constraint)
    {
      if (constraint == null)
        return;

      // Class, struct and new() constraints map to keywords, a named constraint writes its type
      // reference, and any other kind writes its Name.
      switch (constraint.ElementType)
      {
        case LanguageElementType.ClassTypeParameterConstraint:
          Code.Write("class");
          break;
        case LanguageElementType.StructTypeParameterConstraint:
          Code.Write("struct");
          break;
        case LanguageElementType.NewTypeParameterConstraint:
          Code.Write("new()");
          break;
        case LanguageElementType.NamedTypeParameterConstraint:
          CodeGen.GenerateCode(Code, ((NamedTypeParameterConstraint) constraint).TypeReference);
          break;
        default:
          Code.Write(constraint.Name);
          break;
      }
      
    }
  }
}
