/*
 * Static helpers for refactoring code that work over the structural parser's tree. They read
 * source text for elements and ranges, compute the ranges of method return types and variable
 * declarations, walk qualifier and type-modifier chains, generate code snippets through the active
 * language's ElementBuilder, and map between C++ method prototypes and implementations. Text comes
 * from the open TextDocument when there is one, else from the file on disk. The code generators
 * wrap names and expressions in tags, generate code, then strip the tags to report where the name
 * or expression starts in the output. Many methods return string.Empty, SourceRange.Empty or null
 * on null input instead of throwing.
 */
namespace Refactor_ReorderParams
{
    using System;
    using System.Collections;
    using System.IO;
    using DevExpress.SolriNex.Core;
    using DevExpress.SolriNex.StructuralParser;
    using DevExpress.SolriNex.Text;

    public class RefactorUtils
    {
        /// <summary>
        /// Private, so the class is used only through its static members.
        /// </summary>
        private RefactorUtils()
        {
        }

        /// <summary>
        /// Prefers the open document's text and otherwise reads the whole file from disk and slices
        /// the range out of it. The result is empty for an empty range, for no document and no
        /// file, or for a file name that does not exist on disk.
        /// </summary>
        public static string GetText(TextDocument document, SourceFile file, SourceRange range)
        {
            if ( range.IsEmpty == true )
            {
                return string.Empty;
            }

            if ( document != null )
            {
                return document.GetText(range);
            }

            if ( file == null )
            {
                return string.Empty;
            }

            string fileName = file.Name;
            
            if ( File.Exists(fileName) == false )
            {
                return string.Empty;
            }

            string result = string.Empty;

            // The using block disposes the reader even if reading or slicing throws.
            using ( StreamReader streamReader = new StreamReader(fileName) )
            {
                string fileText = streamReader.ReadToEnd();

                result = SolriNex.StrUtil.GetText(fileText, range);
            }

            return result;
        }

        /// <summary>
        /// Adjusts the declared type range of a C++ method. The start moves back to the outermost
        /// qualifier of the return type reference, and the end moves to the last qualifier link
        /// that starts at or before the method name. Qualifier parts beginning after the name
        /// therefore fall outside the range.
        /// </summary>
        private static SourceRange GetCPPMethodTypeRange(Method method)
        {
            if ((method == null))
            {
                return SourceRange.Empty;
            }

            Expression topQualifier = GetTopLevelQualifier(method.MemberTypeReference);
            Expression lastQualifier = GetLastQualifierBeforePoint(method.MemberTypeReference, method.NameRange.Start);

            SourceRange typeRange = method.TypeRange;

            // Either adjustment is skipped when its qualifier is null, leaving that end of
            // TypeRange as declared.
            if (topQualifier != null)
            {
                typeRange.Start = topQualifier.Range.Start;
            }

            if (lastQualifier != null)
            {
                typeRange.End = lastQualifier.Range.End;
            }

            return typeRange;
        }

        /// <summary>
        /// Spans from the variable's name to the end of its initializer, or covers just the name
        /// when there is none. For example, in 'x = 5' it covers 'x = 5', and for a bare 'y' it
        /// covers only 'y'. The var argument must not be null.
        /// </summary>
        private static SourceRange GetAssignmentRangeForVarible(Variable var)
        {
            SourcePoint start = var.NameRange.Start;
            SourcePoint end = var.NameRange.End;

            if (var is InitializedVariable)
            {
                InitializedVariable initializedVarible = (InitializedVariable)var;

                if (initializedVarible.Expression != null)
                {
                    end = initializedVarible.Expression.Range.End;
                }
            }

            return new SourceRange(start, end);
        }

        /// <summary>
        /// Uses the range of the type reference with its pointer and reference layers peeled off,
        /// falling back to the variable's TypeRange when peeling leaves no type reference.
        /// </summary>
        private static SourceRange GetTypeRangeWithoutModificator(Variable var)
        {
            SourceRange result = var.TypeRange;
            
            TypeReferenceExpression typeReferenceWithoutModificator = GetTypeReferenceWithoutModificator(var.MemberTypeReference);

            if (typeReferenceWithoutModificator != null)
            {
                result = typeReferenceWithoutModificator.Range;
            }

            return result;
        }

        // Conditions
        public static bool IsParamArray(Param param)
        {
            // True when the parser flags a params array, or when the name with spaces removed is
            // exactly '...', the C/C++ ellipsis. For example, '. . .' also matches, while a null
            // or empty name gives false.
            if (param == null)
            {
                return false;
            }

            if (param.IsParamArray == true)
            {
                return true;
            }

            const string paramArrayTag = "...";

            string name = param.Name;

            if ( SolriNex.StrUtil.IsNullOrEmpty(name) == true )
            {
                return false;
            }

            name = name.Replace(" ", string.Empty);

            return ( name == paramArrayTag);
        }

        public static string GetElementText(LanguageElement element, SourceRange range)
        {
            if ( element == null || range.IsEmpty == true )
            {
                return string.Empty;
            }

            // The document is kept only when it is a TextDocument; GetText tries it first and
            // falls back to the file node.
            TextDocument textDocument = element.Document as TextDocument;
            SourceFile textFile = element.FileNode;

            return GetText(textDocument, textFile , range);
        }

        public static string GetElementText(LanguageElement element)
        {
            if ( element == null )
            {
                return string.Empty;
            }

            // Uses the element's whole range.
            return GetElementText(element, element.Range);
        }

        public static bool HasRefOutParameters(Method method)
        {
            if ( method == null )
            {
                return false;
            }

            // Stops at the first out or ref parameter; a null method, or one without parameters,
            // gives false.
            for ( int i = 0; i < method.Parameters.Count; i++ )
            {
                Param param = (Param)method.Parameters[i];

                if ( param.IsOutParam == true || param.IsReferenceParam == true )
                {
                    return true;
                }
            }

            return false;
        }

        // Getters
        public static Param GetActiveParam()
        {
            // Returns the active element itself when it is a parameter, otherwise the
            // Parameter-type parent found by GetParent. The 'as' cast turns any non-Param result
            // into null, as it does for a missing active element.
            LanguageElement le = SolriNex.Source.Active;

            if ( le == null )
            {
                return null;
            }

            if ( le is Param)
            {
                return (Param)le;
            }

            LanguageElement parent = le.GetParent(LanguageElementType.Parameter);

            return parent as Param;
        }

        /// <summary>
        /// Follows Qualifier links until one is missing or is not a ReferenceExpressionBase, and
        /// returns the last reference reached. If C is qualified by B and B by A, the result is A;
        /// an unqualified reference returns itself.
        /// </summary>
        public static ReferenceExpressionBase GetTopLevelQualifier(ReferenceExpressionBase expr)
        {
            if ( expr == null )
            {
                return null;
            }

            for (;;)
            {
                ReferenceExpressionBase qualifier = expr.Qualifier as ReferenceExpressionBase;

                if ( qualifier == null )
                {
                    break;
                }

                expr = qualifier;
            }

            return expr;
        }

        /// <summary>
        /// Walks the same qualifier chain from the full reference outward and returns the first
        /// link that starts at or before rightBorder, or null when every link starts after it. For
        /// links starting at columns 20, 15 and 10 with a border at 12, the first two are skipped
        /// and the link at 10 is returned. An empty border returns the input unchanged.
        /// </summary>
        public static ReferenceExpressionBase GetLastQualifierBeforePoint(ReferenceExpressionBase expr, SourcePoint rightBorder)
        {
            if ( expr == null )
            {
                return null;
            }

            if ( rightBorder.IsEmpty == true )
            {
                return expr;
            }

            ReferenceExpressionBase result = expr;

            while ( result != null && result.Range.Start > rightBorder )
            {
                result = result.Qualifier as ReferenceExpressionBase;
            }

            return result;
        }

        /// <summary>
        /// Returns the first type in the BaseType chain, beginning with the type itself, that is an
        /// array type; the result is null when no layer is.
        /// </summary>
        private static TypeReferenceExpression GetBaseArrayType(TypeReferenceExpression type)
        {
            if ( type == null )
            {
                return null;
            }

            for ( TypeReferenceExpression current = type; current != null; current = current.BaseType )
            {
                if ( current.IsArrayType == true )
                {
                    return current;
                }
            }

            return null;
        }

        /// <summary>
        /// C++ uses its own rule. For other languages the end of the declared TypeRange is kept,
        /// and its start moves back to the outermost qualifier of the return type, so a qualified
        /// return type is covered from its first part.
        /// </summary>
        public static SourceRange GetMethodTypeRange(Method method)
        {
            if (method == null)
            {
                return SourceRange.Empty;
            }

            if ( SolriNex.Language.IsCPlusPlus == true )
            {
                return GetCPPMethodTypeRange(method);
            }

            SourceRange result = method.TypeRange;

            Expression topQualifier = GetTopLevelQualifier(method.MemberTypeReference);
            
            if (topQualifier != null)
            {
                result = new SourceRange(topQualifier.Range.Start, result.End);
            }

            return result;
        }

        /// <summary>
        /// Only for C++ methods whose return type reference is itself an array type, and then
        /// returns a clone of that reference; everything else gives null.
        /// </summary>
        public static TypeReferenceExpression GetMethodArrayReference(Method method)
        {
            if ((method == null) || (!DevExpress.SolriNex.Core.SolriNex.Language.IsCPlusPlus))
            {
                return null;
            }

            TypeReferenceExpression memberTypeRef = method.MemberTypeReference;

            if ((memberTypeRef == null) || (!memberTypeRef.IsArrayType))
            {
                return null;
            }

            TypeReferenceExpression clone = ((ICloneable)memberTypeRef).Clone() as TypeReferenceExpression;

            return clone;
        }

        /// <summary>
        /// Returns the variable's own range unless it sits in a multi-variable declaration.
        /// Otherwise the range lets the variable be cut out together with one separator. A first
        /// variable starts at the end of its type with pointer and reference modifiers removed,
        /// which takes in the space after the type and sets containsNecesserySpaces. A later
        /// variable starts at its own Range start. The range ends where the next variable begins,
        /// or, for the last variable, at the end of its initializer.
        /// </summary>
        public static SourceRange GetVariableRange(Variable var, out bool containsNecesserySpaces)
        {
            containsNecesserySpaces = false;

            if ( var == null )
            {
                return SourceRange.Empty;
            }

            // If it is not in multi-variable declaration list then return element range
            if ( var.IsInDeclarationList == false )
            {
                return var.Range;
            }

            // Need to take a careful look here. Not only the range of variable decl should be returned, but also
            // Additional spaces before or after it if it is not the last variable in the list.

            SourcePoint varStart = var.NameRange.Start;
            SourcePoint varEnd = var.NameRange.End;
            SourceRange typeRange = GetTypeRangeWithoutModificator(var);

            if ( var.PreviousVariable == null && typeRange.IsEmpty == false && typeRange.End < varStart )
			{
				// First variable has a lesser start point, so it will be taken
				varStart = typeRange.End;
				containsNecesserySpaces = true;
			}
			else if ( var.PreviousVariable != null )
			{
				// Take the range deliminter or previous part (which is ',' symbol)
				varStart = var.Range.Start;
			}

            if ( var.NextVariable != null )
            {
                varEnd = var.NextVariable.Range.Start;
            }
            else
            {
                varEnd = GetAssignmentRangeForVarible(var).End;

                if ( var.PreviousVariable != null )
                {
                    // The last variable instead starts at the end of the previous variable's name
                    // or initializer. In 'int a, b = 1, c;', c therefore spans from the end of 'b
                    // = 1' to the end of 'c', taking the comma before it along.
                    varStart = GetAssignmentRangeForVarible(var.PreviousVariable).End;
                }
            }

            return new SourceRange(varStart, varEnd);
        }

        // Conditions
        public static bool TypeHasModificator(TypeReferenceExpression type)
        {
            // True for pointer or reference types; a null type gives false.
            if ( type == null )
            {
                return false;
            }

            return type.IsPointerType || type.IsReferenceType;
        }

        /// <summary>
        /// Strips pointer and reference layers through BaseType until a plain type is reached, or
        /// returns null if the chain runs out first.
        /// </summary>
        public static TypeReferenceExpression GetTypeReferenceWithoutModificator(TypeReferenceExpression type)
        {
            while( type != null && TypeHasModificator(type))
            {
                type = type.BaseType;
            }

            return type;
        }

        /// <summary>
        /// Peels array layers the same way and stops at the first non-array type.
        /// </summary>
        public static TypeReferenceExpression GetTypeReferenceWithoutArrayModificator(TypeReferenceExpression type)
        {
            while ( type != null && type.IsArrayType == true )
            {
                type = type.BaseType;
            }

            return type;
        }

        // Search
        public static bool ContainsYields(LanguageElement scope)
        {
            // Returns true as soon as the enumeration finds any Yield element in scope, so the
            // loop body runs at most once.
            if ( scope == null )
            {
                return false;
            }

            IEnumerable enumerable = new ElementEnumerable(scope, typeof(Yield), true);

            foreach ( Yield node in enumerable )
            {
                return true;
            }

            return false;
        }

        public static void TrimEndTerminators(ref string text)
        {
            // Removes every trailing line terminator. The terminator is guessed from the text, and
            // \r\n is used when the guess is empty or the text does not end with it. For example,
            // 'a;\r\n\r\n' becomes 'a;'.
            LineTerminator terminator = SolriNex.StrUtil.GuessLineTerminator(text);
            string terminatorText = SolriNex.StrUtil.GetLineTerminatorText(terminator);

            if ( terminatorText == null || terminatorText.Length == 0 || text.EndsWith(terminatorText) == false )
            {
                terminatorText = "\r\n";
            }

            bool found = false;

            while (found == false)
            {
                if ( text.EndsWith(terminatorText) )
                {
                    // Because the text ends with the terminator, LastIndexOf finds that final
                    // occurrence and Remove cuts exactly it.
                    int index = text.LastIndexOf(terminatorText);
                    text = text.Remove(index, text.Length - index);
                }
                else
                {
                    found = true;
                }
            }
        }

        /// <summary>
        /// Overload for callers that need only the name position; the expression position is
        /// discarded.
        /// </summary>
        public static void GetTags(ref string text, out int namePos)
        {
            int expressionPos = 0;

            GetTags(ref text, out namePos, out expressionPos);
        }

        public static void GetTags(ref string text, out int namePos, out int expressionPos)
        {
            // Both positions stay -1 when no tag of their kind is present. Type tags are only
            // stripped, while name and expression positions come from the StartIndex of the first
            // tag of each kind.
            namePos = -1;
            expressionPos = -1;

            SolriNex.StrUtil.RemoveTypeTags(ref text);

            ArrayList nameTags = SolriNex.StrUtil.RemoveNameTags(ref text);
            ArrayList expressionTags = SolriNex.StrUtil.RemoveExpressionTags(ref text);

            if ( nameTags != null && nameTags.Count > 0 )
            {
                TagText tagText = (TagText)nameTags[0];
                namePos = tagText.StartIndex;
            }

            if (expressionTags != null && expressionTags.Count > 0 )
            {
                TagText tagText = (TagText)expressionTags[0];
                expressionPos = tagText.StartIndex;
            }
        }

        /// <summary>
        /// Builds an assignment of expression to name in the active language with both parts
        /// tagged, so namePos and assignPos can be recovered from the generated text after the tags
        /// are removed.
        /// </summary>
        public static string GenerateAssignmentCode(string name, string expression, out int namePos, out int assignPos)
        {
            ElementBuilder eb = SolriNex.Language.GetActiveElementBuilder();

            string nameText = SolriNex.StrUtil.AddNameTagsToText(name);
            string exprText = SolriNex.StrUtil.AddExpressionTagsToText(expression);

            eb.AddAssignment(null, nameText, exprText);

            string code = eb.GenerateCode();

            GetTags(ref code, out namePos, out assignPos);

            return code;
        }

        /// <summary>
        /// Appends 'Var' to the type text, removes characters not allowed in an identifier, and
        /// formats the result with the FormatLocalName string. If '&lt;' and '&gt;' are not
        /// identifier characters in the active language, 'List&lt;int&gt;' becomes 'ListintVar'
        /// before formatting.
        /// </summary>
        public static string GenerateVarNameByType(string type)
        {
            string name = type + "Var";
            string goodName = ProcessName(name);

            return DevExpress.SolriNex.Core.SolriNex.Strings.Get("FormatLocalName", goodName);
        }

        /// <summary>
        /// Builds the name the same way, formatted with the FormatParamName string instead.
        /// </summary>
        public static string GenerateParamNameByType(string type)
        {
            string name = type + "Var";
            string goodName = ProcessName(name);

            return DevExpress.SolriNex.Core.SolriNex.Strings.Get("FormatParamName", goodName);
        }

        /// <summary>
        /// Declares a variable of the given type with no initializer, named after the type's
        /// generated text; both tag offsets are discarded.
        /// </summary>
        public static string GenerateVariableCode(TypeReferenceExpression type)
        {
            int offset1;
            int offset2;
            
            string typeString = GenerateType(type);
            string name = GenerateVarNameByType(typeString);

            return GenerateVariableCode(name, type, null, out offset1, out offset2);
        }

        public static string GenerateVariableCode(string name, TypeReferenceExpression type, out int namePos)
        {
            int exprPos;

            return GenerateVariableCode(name, type, null, out namePos, out exprPos);
        }

        /// <summary>
        /// A null type becomes object. With a non-empty expression an initialized declaration is
        /// built, otherwise a plain one, and in that case exprPos stays -1. One trailing line
        /// terminator is removed from the generated code.
        /// </summary>
        public static string GenerateVariableCode(string name, TypeReferenceExpression type, string expression, out int namePos, out int exprPos)
        {
            if (type == null)
            {
                type = new TypeReferenceExpression("object", SourceRange.Empty);
            }

            ElementBuilder eb = SolriNex.Language.GetActiveElementBuilder();

            string nameText = SolriNex.StrUtil.AddNameTagsToText(name);

            if (expression != null && expression.Length > 0)
            {
                string exprText = SolriNex.StrUtil.AddExpressionTagsToText(expression);

                InitializedVariable var = eb.AddInitializedVariable(null, string.Empty, nameText, exprText);
                var.MemberTypeReference = type;
            }
            else
            {
                Variable var = eb.AddVariable(null, string.Empty, nameText);
                var.MemberTypeReference = type;
            }

            string code = eb.GenerateCode();

            GetTags(ref code, out namePos, out exprPos);

            if( SolriNex.StrUtil.EndsWithLineTerminator(code) == true )
            {
                code = SolriNex.StrUtil.RemoveLastLineTerminator(code);
            }

            return code;
        }

        /// <summary>
        /// Language names are matched exactly, and any other language gives an empty string; the
        /// other Generate...Tag methods below follow the same scheme.
        /// </summary>
        public static string GenerateProcedureStartTag(string language)
        {
            switch ( language )
            {
                case "Basic":         return "Sub";
                case "CSharp":
                case "C/C++":
                case "JavaScript":    return "{";
            }

            return String.Empty;
        }

        public static string GenerateProcedureEndTag(string language)
        {
            switch ( language )
            {
                case "Basic":         return "End Sub";
                case "CSharp":
                case "C/C++":
                case "JavaScript":    return "}";
            }

            return String.Empty;
        }

        public static string GenerateFunctionStartTag(string language)
        {
            switch ( language )
            {
                case "Basic":         return "Function";
                case "CSharp":
                case "C/C++":
                case "JavaScript":    return "{";
            }

            return String.Empty;
        }

        public static string GenerateFunctionEndTag(string language)
        {
            switch ( language )
            {
                case "Basic":         return "End Function";
                case "CSharp":
                case "C/C++":
                case "JavaScript":    return "}";
            }

            return String.Empty;
        }

        /// <summary>
        /// Generates the type's text in the active language, then passes it through CheckSimpleName
        /// with '.' as the separator; a null type gives an empty string.
        /// </summary>
        public static string GenerateType(TypeReferenceExpression type)
        {
            if (type == null)
            {
                return string.Empty;
            }

            string name = SolriNex.Language.GenerateElement(type);
            name = SolriNex.Language.CheckSimpleName(name, ".");

            return name;
        }

        public static string GenerateBlockOpenTag(string language)
        {
            switch ( language )
            {
                case "Basic":         return ":";
                case "CSharp":
                case "C/C++":
                case "JavaScript":    return "{";
            }

            return String.Empty;
        }

        public static string GenerateBlockCloseTag(string language)
        {
            switch ( language )
            {
                case "Basic":         return ":";
                case "CSharp":
                case "C/C++":
                case "JavaScript":    return "}";
            }

            return String.Empty;
        }

        /// <summary>
        /// Scans from the end so that removing a character does not shift the indexes still to be
        /// checked. Every character the active language does not accept as a trailing identifier
        /// character is removed. Null or empty input gives 'SomeIdentifier', but input whose
        /// characters are all removed comes back empty.
        /// </summary>
        public static string ProcessIdentifier(string identifier)
        {
            if (identifier == null || identifier.Length == 0)
            {
                return "SomeIdentifier";
            }

            for (int i = identifier.Length - 1; i >= 0; i--)
            {
                if (SolriNex.Language.IsTrailingIdentifierChar(identifier[i]) == false)
                {
                    identifier = identifier.Remove(i, 1);
                }
            }

            return identifier;
        }

        /// <summary>
        /// Null or empty input gives 'SomeType'; the fallback for empty input differs from
        /// ProcessIdentifier's.
        /// </summary>
        public static string ProcessType(string type)
        {
            if (type == null || type.Length == 0)
            {
                return "SomeType";
            }

            return ProcessIdentifier(type);
        }

        public static string ProcessName(string name)
        {
            if (name == null || name.Length == 0)
            {
                return "SomeName";
            }

            return ProcessIdentifier(name);
        }

        /// <summary>
        /// Returns an empty string, with nameOffset -1, for a missing name or type. Out takes
        /// priority over ref when both flags are set. nameOffset is the StartIndex of the first
        /// name tag found in the generated text.
        /// </summary>
        public static string GenerateParamText(string name, TypeReferenceExpression type, bool isConst, bool isOut, bool isRef, out int nameOffset)
        {
            nameOffset = -1;

            if (name == null || name.Length == 0 || type == null)
            {
                return string.Empty;
            }

            ElementBuilder eb = SolriNex.Language.GetActiveElementBuilder();

            Param param = null;
            
            string nameText = SolriNex.StrUtil.AddNameTagsToText(name);

            if (isOut == true)
            {
                param = eb.AddOutParam(null, type.Name, nameText);
            }
            else if (isRef == true)
            {
                param = eb.AddRefParam(null, type.Name, nameText);
            }
            else
            {
                param = eb.AddInParam(null, type.Name, nameText);
            }

            if (isConst == true)
            {
                param.IsConst = true;
            }

            param.MemberTypeReference = type;

            // In C++ an out parameter's type is replaced by a reference type wrapping the given
            // type.
            if (isOut == true && SolriNex.Language.IsCPlusPlus)
            {
                param.MemberTypeReference = SourceModelUtils.CreateReferenceType(type);
            }

            string code = eb.GenerateCode();
            ArrayList nameList = SolriNex.StrUtil.RemoveNameTags(ref code);

            if (nameList != null && nameList.Count > 0)
            {
                nameOffset = ((TagText)nameList[0]).StartIndex;
            }

            return code;
        }

        /// <summary>
        /// The expression is wrapped in name tags, not expression tags, and those name tags are
        /// removed after generation to find expressionPos. With no expression a bare return is
        /// generated and expressionPos stays -1. One trailing line terminator is removed.
        /// </summary>
        public static string GenerateReturnStatement(string expression, out int expressionPos)
        {
            expressionPos = -1;

            if (SolriNex.StrUtil.IsNullOrEmpty(expression) == false)
            {
                expression = SolriNex.StrUtil.AddNameTagsToText(expression);
            }

            ElementBuilder eb = SolriNex.Language.GetActiveElementBuilder();
            
            eb.AddReturn(null, expression);
            
            string code = eb.GenerateCode();

            if ( SolriNex.StrUtil.IsNullOrEmpty(expression) == false )
            {
                ArrayList expressionTags = SolriNex.StrUtil.RemoveNameTags(ref code);

                if ( expressionTags != null && expressionTags.Count > 0 )
                {
                    expressionPos = ((TagText)expressionTags[0]).StartIndex;
                }
            }

            if ( SolriNex.StrUtil.EndsWithLineTerminator(code) == true )
            {
                code = SolriNex.StrUtil.RemoveLastLineTerminator(code);
            }

            return code;
        }

        /// <summary>
        /// Produces only the array part of a type's text. On a clone of the first array layer, the
        /// loop walks down consecutive array layers and replaces the first non-array base with an
        /// empty-named type before generating. The result is empty when the type has no array
        /// layer.
        /// </summary>
        public static string GenerateTypeArrayModifiers(TypeReferenceExpression type)
        {
            type = GetBaseArrayType(type);

            if (type == null)
            {
                return string.Empty;
            }

            TypeReferenceExpression clonedType = ((ICloneable)type).Clone() as TypeReferenceExpression;
            TypeReferenceExpression current = clonedType;
            // Go to last array modifier in list
            while (current.BaseType != null)
            {
                TypeReferenceExpression next = current.BaseType;

                if (next.IsArrayType == true)
                {
                    current = next;
                }
                else
                {
                    current.BaseType = new TypeReferenceExpression(string.Empty);
                    current.Rank = current.Rank;
                    break;
                }
            }

            string result = SolriNex.Language.GenerateElement(clonedType);
            
            return result;
        }


        /// <summary>
        /// Outside C++ the method is returned as given. In C++ a prototype, or a null method, is
        /// returned as is; otherwise the resolver looks up the prototype and converts it to a
        /// Method. The result is null when no prototype is found or the conversion does not yield a
        /// Method.
        /// </summary>
        public static Method GetMethodPrototype(Method method)
        {
            if ((!DevExpress.SolriNex.Core.SolriNex.Language.IsCPlusPlus))
            {
                return method;
            }

            if ((method == null) || (method.ElementType == LanguageElementType.MethodPrototype))
            {
                return method;
            }

            SourceTreeResolverOptions opt = new SourceTreeResolverOptions();
            SourceTreeResolver resolver = new SourceTreeResolver();

            IElement prototype = resolver.FindPrototype(method);

            if (prototype == null)
            {
                return null;
            }

            Method res = LanguageElementRestorer.ConvertToLanguageElement(prototype) as Method;

            return res;
        }

        /// <summary>
        /// An implementation is returned on its own in a new collection; for a prototype the active
        /// solution is searched, and the result is null when there is no solution.
        /// </summary>
        public static IElementCollection GetMethodImplementations(Method method)
        {
            if (method == null)
            {
                return null;
            }

            // A method that is no prototype (every C# and Visual Basic method) is its own implementation.
            if (method.ElementType == LanguageElementType.MethodImplementation || !(method is MethodPrototype))
            {
                IElementCollection res = new IElementCollection();
                res.Add(method);

                return res;
            }

            LanguageElement activeSolution = SolriNex.Source.ActiveSolution;

            // A prototype is searched for across the active solution; without an open solution the
            // result is null.
            if ((method == null) || (activeSolution == null))
            {
                return null;
            }

            SourceTreeResolver resolver = new SourceTreeResolver();
            MethodImplementationSearcher searcher = new MethodImplementationSearcher(resolver);

            IElementCollection implementations = searcher.Search(activeSolution, method);

            return implementations;
        }

        /// <summary>
        /// Takes the first element of GetMethodImplementations and converts it to a Method; null
        /// when nothing is found or the conversion does not yield a Method.
        /// </summary>
        public static Method GetFirstMethodImplementation(Method method)
        {
            IElementCollection implementations = GetMethodImplementations(method);

            if (implementations == null || implementations.Count == 0)
            {
                return null;
            }

            IElement impl = implementations[0];

            Method res = LanguageElementRestorer.ConvertToLanguageElement(impl) as Method;

            return res;
        }

        /// <summary>
        /// The method the caret is in; null outside any.
        /// </summary>
        public static Method GetActiveMethod()
        {
            return SolriNex.Source.ActiveMethod;
        }
    }
}
