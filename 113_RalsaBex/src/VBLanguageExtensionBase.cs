/*
 * Abstract base for VB language services that turns interfaces and ancestor types into VB
 * Implements and Inherits clause text and inserts it into the active text document. Clause text is
 * not written by hand: the code builds reference expressions and renders them with the VB code
 * generator from GetCodeGenerator. ImplementInterfaceForType first adds member-level clauses to
 * each type member that matches an interface member, then inserts the type-level clause and
 * reformats it. The class also supplies VB forms of the null and Object expressions, forwards
 * token work to VBTokensHelper, and picks a concrete subclass from the Visual Studio version.
 */
using System;
using System.Collections;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core;

namespace RalsaBex
{
    public abstract class VBLanguageExtensionBase : LanguageParserBase
    {
        // Language Extension Abstracts
        protected internal abstract bool IsLanguageElementCollapsible(LanguageElement element);
        protected internal abstract SourceRange GetCollapsibleRangeFromLanguageElement(LanguageElement element);
        protected internal abstract ITypeLinkClient GetTypeLinkClient();
        protected internal abstract ILinkClient GetLinkClient();
        public abstract Hashtable GetBuiltInTypeNarrowingConversionTable();
        public abstract Hashtable GetBuiltInTypeWideningConversionTable();
        public abstract PrimitiveType GetBinaryOperatorType(PrimitiveType first, PrimitiveType second);

        // Private methods ------------------------------------

        private void AddTypeArgumentsFromGeneric(ReferenceExpressionBase expression, TypeDeclaration source)
        {
            // Non-generic sources add nothing. For a generic declaration with type parameters T
            // and U, the expression gains two type arguments named T and U, in declaration order,
            // reusing the declaration's own parameter names.
            if (!source.IsGeneric)
                return;

            int count = source.GenericModifier.TypeParameters.Count;
            for (int i = 0; i < count; i++)
            {
                string typeParameterName = source.GenericModifier.TypeParameters[i].Name;
                TypeReferenceExpression typeArgument = new TypeReferenceExpression(typeParameterName);
                expression.TypeArguments.Add(typeArgument);
            }
        }

        /// <summary>
        /// Appends a member-level clause at the end of the member's head. If the member already has
        /// an Implements expression, the false flag makes GenerateImplementsCode return a comma
        /// continuation instead of a new Implements keyword.
        /// </summary>
        private void ImplementInterfaceForMember(Member member, Interface newInterface)
        {
            TextDocument doc = SolriNex.Documents.ActiveTextDocument;
            // With no active document there is nowhere to insert, so the member is left untouched.
            if (doc == null)
                return;

            SourcePoint implementInsertionPoint = SourceModelUtils.GetMemberHeadEndPoint(member);
            bool alreadyHasImplements = SourceModelUtils.HasImplementExpression(member);
            string codeToInsert = GenerateImplementsCode(newInterface, member, !alreadyHasImplements);

            // Insertion is skipped when the head end point is empty or the generated text is
            // empty, for example when newInterface is null and GenerateImplementsCode returns
            // string.Empty.
            if (!implementInsertionPoint.IsEmpty && !SolriNex.StrUtil.IsNullOrEmpty(codeToInsert))
                doc.InsertText(implementInsertionPoint, codeToInsert);
        }

        /// <summary>
        /// Each interface member in AllMembers is matched to a type member by signature part and
        /// MemberSignatureFilter. Interface members that have no match in the type are skipped
        /// rather than created.
        /// </summary>
        private void ImplementInterfaceForMembers(TypeDeclaration type, Interface newInterface)
        {
            foreach (Member interfaceMember in newInterface.AllMembers)
            {
                Member Member = type.FindMember(SourceModelUtils.GetSignaturePart(interfaceMember),
                    new MemberSignatureFilter(ParserServices.SourceTreeResolver, interfaceMember),
                    false) as Member;

                if (Member != null)
                    ImplementInterfaceForMember(Member, newInterface);
            }
        }

        public override ElementBuilder GetElementBuilder()
        {
            return new VBElementBuilder();
        }

        public override CodeGen GetCodeGenerator()
        {
            return new VBCodeGen();
        }

        /// <summary>
        /// With a member, the result is member-level text: for interface IFoo and member Bar it is
        /// " Implements IFoo.Bar" on the first clause, or ", IFoo.Bar" when one already exists.
        /// With member null, the result is a type-level clause that starts on a new line, and
        /// isFirstImplements is not consulted in that branch.
        /// </summary>
        public override string GenerateImplementsCode(Interface element, Member member, bool isFirstImplements)
        {
            if (element == null)
                return string.Empty;

            if (member != null)
            {
                ElementReferenceExpression e = new ElementReferenceExpression(element.Name);
                AddTypeArgumentsFromGeneric(e, element);
                QualifiedElementReference expression = new QualifiedElementReference(e, member.Name, SourceRange.Empty);
                CodeGen generator = GetCodeGenerator();
                string generatedCode = generator.GenerateCode(expression);
                if (!isFirstImplements)
                    return String.Format(", {0}", generatedCode);
                return String.Format(" Implements {0}", generatedCode);
            }
            else
            {
                TypeReferenceExpression expression = new TypeReferenceExpression(element.Name);
                AddTypeArgumentsFromGeneric(expression, element);
                CodeGen generator = GetCodeGenerator();
                string generatedCode = generator.GenerateCode(expression);
                return String.Format("\r\nImplements {0}", generatedCode);
            }
        }

        /// <summary>
        /// Member clauses are inserted before the type-level clause. The type's head end point is
        /// read only after those insertions.
        /// </summary>
        public override void ImplementInterfaceForType(TypeDeclaration type, Interface newInterface)
        {
            ImplementInterfaceForMembers(type, newInterface);

            TextDocument Doc = SolriNex.Documents.ActiveTextDocument;
            if (Doc == null)
                return;

            SourcePoint implementInsertionPoint = SourceModelUtils.GetTypeHeadEndPoint(type);
            bool alreadyHasImplements = SourceModelUtils.HasAncestors(type);
            // This goes through SolriNex.Language rather than calling GenerateImplementsCode here,
            // so the result comes from whichever language service is active.
            string codeToInsert = SolriNex.Language.GetImplementsCode(newInterface, null, alreadyHasImplements);

            if (!implementInsertionPoint.IsEmpty && !SolriNex.StrUtil.IsNullOrEmpty(codeToInsert))
            {
                SourceRange InsertedRange = Doc.InsertText(implementInsertionPoint, codeToInsert);
                // The inserted text is reformatted only when InsertText reports a non-empty range.
                if (!InsertedRange.IsEmpty)
                    Doc.Format(InsertedRange);
            }
        }

        /// <summary>
        /// Returns only the rendered type reference, without the Inherits keyword, which
        /// InheritType adds. Generic ancestors get their own type parameter names as arguments, in
        /// the same way AddTypeArgumentsFromGeneric handles interfaces. A null ancestor yields
        /// string.Empty.
        /// </summary>
        public override string GenerateInheritsCode(TypeDeclaration ancestor)
        {
            if (ancestor == null)
                return string.Empty;

            TypeReferenceExpression expression = new TypeReferenceExpression(ancestor.Name);
            if (ancestor.IsGeneric)
            {
                int count = ancestor.GenericModifier.TypeParameters.Count;
                for (int i = 0; i < count; i++)
                {
                    string typeParameterName = ancestor.GenericModifier.TypeParameters[i].Name;
                    TypeReferenceExpression typeArgument = new TypeReferenceExpression(typeParameterName);
                    expression.TypeArguments.Add(typeArgument);
                }
            }
            CodeGen generator = GetCodeGenerator();
            return generator.GenerateCode(expression);
        }

        public override void InheritType(TypeDeclaration type, TypeDeclaration ancestor)
        {
            TextDocument Doc = SolriNex.Documents.ActiveTextDocument;
            if (Doc == null)
                return;

            string codeToInsert = GenerateInheritsCode(ancestor);

            // An empty result, as with a null ancestor, leaves the document unchanged.
            if (!SolriNex.StrUtil.IsNullOrEmpty(codeToInsert))
            {
                // The clause is placed after the type name and its type parameter list with a leading
                // line break, so it lands on the line below the declaration head.
                SourcePoint currentPosition = type.GenericModifier != null ? type.GenericModifier.Range.End : type.NameRange.End;
                string formattedCode = "\r\nInherits " + codeToInsert;
                SolriNex.TextExpansions.Insert(Doc, currentPosition, formattedCode, false, true);
            }
        }

        /// <summary>
        /// VB Nothing is represented as a primitive expression with a null value whose primitive
        /// type is Void.
        /// </summary>
        public override Expression GetNullReferenceExpression()
        {
            PrimitiveExpression expression = new PrimitiveExpression(null);
            expression.PrimitiveType = PrimitiveType.Void;
            return expression;
        }

        /// <summary>
        /// Builds the qualified reference System.Object by attaching System as the qualifier of an
        /// Object reference.
        /// </summary>
        public override TypeReferenceExpression GetObjectTypeReferenceExpression()
        {
            TypeReferenceExpression type = new TypeReferenceExpression("Object");
            type.Qualifier = new TypeReferenceExpression("System");
            return type;
        }

        public override string GetTokenCategory(Token token)
        {
            return VBTokensHelper.GetTokenCategory(token);
        }

        /// <summary>
        /// Same as the override above, but it categorizes the token against a specific Visual
        /// Studio version.
        /// </summary>
        public string GetTokenCategory(Token token, VisualStudioVersion version)
        {
            return VBTokensHelper.GetTokenCategory(token, version);
        }

        public override TokenCollection GetTokenCollection(string text)
        {
            return VBTokensHelper.GetTokens(text);
        }

        /// <summary>
        /// VS2002 and VS2003 map to the VB 7.1 extension, VS2005 maps to VB 8.0, and VS2008 maps to
        /// VB 9.0. Any other version falls through to null, so callers must check the result.
        /// </summary>
        public static VBLanguageExtensionBase FromVisualStudioVersion(VisualStudioVersion vsVersion)
        {
            switch (vsVersion)
            {
                case VisualStudioVersion.VS2002:
                case VisualStudioVersion.VS2003:
                    return new VB71LanguageExtension();
                case VisualStudioVersion.VS2005:
                    return new VB80LanguageExtension();
                case VisualStudioVersion.VS2008:
                    return new VB90.VB90LanguageExtension();
            }
            return null;
        }
    }
}
