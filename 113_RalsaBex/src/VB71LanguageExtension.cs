/*
 * Gives the SolriNex framework its Visual Basic support, set to the VS2003 level. It builds the
 * parser and decides which elements fold and over what range. Keyword, number and standard-type
 * checks go through the shared VB71Tokens singleton. The two conversion tables are built on first
 * request and kept in instance fields, so later calls get the same Hashtable. A binary operator's
 * result type is worked out here only when one operand is signed and the other unsigned; every
 * other pair goes to PromoteTypes. Two nested link clients find the first character a typed name
 * may not contain.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using System;
using System.Collections;

namespace RalsaBex {
    public class VB71LanguageExtension : VBLanguageExtensionBase {
        /// <summary>
        /// Built by GetBuiltInTypeNarrowingConversionTable on its first call and returned as is
        /// afterwards; null until then.
        /// </summary>
        private Hashtable _NarrowingConversionTable;
        /// <summary>
        /// Built by GetBuiltInTypeWideningConversionTable on its first call and returned as is
        /// afterwards; null until then.
        /// </summary>
        private Hashtable _WideningConversionTable;

        #region Overrides
        /// <summary>
        /// Each call returns a new VB90 parser, pinned to VS2003 so that it accepts only the syntax
        /// of that version.
        /// </summary>
        protected override ParserBase CreateParser() {
            VB90.VB90Parser parser = new VB90.VB90Parser();
            parser.VsVersion = VisualStudioVersion.VS2003;
            return parser;
        }

        /// <summary>
        /// A null element, or any type not listed here, cannot be folded.
        /// </summary>
        protected internal override bool IsLanguageElementCollapsible(LanguageElement element) {
            if (element == null)
                return false;
            switch (element.ElementType) {
                case LanguageElementType.Namespace:
                case LanguageElementType.Class:
                case LanguageElementType.Struct:
                case LanguageElementType.Enum:
                case LanguageElementType.Event:
                case LanguageElementType.Property:
                case LanguageElementType.Declare:
                case LanguageElementType.Method:
                case LanguageElementType.Region:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Folding a declaration keeps its first line visible, while regions and comments fold over
        /// their whole range. A null element, or a type not listed, returns SourceRange.Empty.
        /// </summary>
        protected internal override SourceRange GetCollapsibleRangeFromLanguageElement(LanguageElement element) {
            if (element == null)
                return SourceRange.Empty;
            switch (element.ElementType) {
                case LanguageElementType.Region:
                case LanguageElementType.Comment:
                    return element.Range;
                case LanguageElementType.Namespace:
                case LanguageElementType.Class:
                case LanguageElementType.Struct:
                case LanguageElementType.Enum:
                case LanguageElementType.Event:
                case LanguageElementType.Property:
                case LanguageElementType.Declare:
                case LanguageElementType.Method: {
                        // Line lengths come from the document, so with no document the header line
                        // cannot be measured and nothing folds.
                        if (element.Document == null)
                            return SourceRange.Empty;
                        SourceRange sourceRange = element.Range;
                        int startLine = sourceRange.Start.Line;
                        int startOffset = element.Document.LengthOfLine(startLine) + 1;
                        int endLine = sourceRange.End.Line;
                        int endOffset = sourceRange.End.Offset;
                        return new SourceRange(startLine, startOffset, endLine, endOffset);
                    }

            }
            return SourceRange.Empty;
        }

        protected internal override ITypeLinkClient GetTypeLinkClient() {
            return new TypeLinkClient();
        }

        protected internal override ILinkClient GetLinkClient() {
            return new LinkClient();
        }

        public override string GetFullTypeName(string simpleName) {
            // Resolution is left to the current parser.
            return Parser.GetFullTypeName(simpleName);
        }

        public override string GetSimpleTypeName(string fullName) {
            return VB71Tokens.Instance.GetSimpleTypeName(fullName);
        }

        public override bool CheckKeyword(string keyword) {
            // A word counts as a keyword only if it is not also a standard type name, so a name
            // that is both returns false.
            return VB71Tokens.Instance.IsKeyword(keyword) && !VB71Tokens.Instance.IsStandardType(keyword);
        }

        public override bool CheckNumber(string number) {
            // The text is tokenized and only the first token is checked, so any tokens after it do
            // not affect the result; empty or untokenizable input returns false.
            TokenCollection tokens = GetTokenCollection(number);
            if (tokens == null || tokens.Count == 0)
                return false;
            Token firstToken = tokens[0];
            return VB71Tokens.Instance.IsNumber(firstToken.Type);
        }

        public override bool IsStandardType(string typeName) {
            return VB71Tokens.Instance.IsStandardType(typeName);
        }

        public override string GetContinueStatement() {
            // An empty string signals that this language level has no continue statement text.
            return string.Empty;
        }

        public override ProjectLoaderBase CreateProjectLoader() {
            return new VBProjectLoader();
        }

        public override bool IsProjectSupported(EnvDTE.Project project) {
            if (project == null)
                return false;
            // An exact, case-sensitive string match against one fixed project-kind identifier; a
            // null project is rejected above.
            return project.Kind == "{F184B08F-C81C-45F6-A57F-5ABD9991F28F}";
        }

        /// <summary>
        /// Each key is a source type's full name. Its value is one string of target type names
        /// joined by ", ", and callers must split that string themselves. For example,
        /// "System.Char" maps only to "System.String".
        /// </summary>
        public override Hashtable GetBuiltInTypeNarrowingConversionTable() {
            if (_NarrowingConversionTable != null)
                return _NarrowingConversionTable;
            // The field is set before the entries are added, and the finished table is returned on
            // every later call.
            _NarrowingConversionTable = new Hashtable();
            _NarrowingConversionTable.Add("System.Byte", "System.SByte, System.String, System.Boolean");
            _NarrowingConversionTable.Add("System.SByte", "System.Byte, System.UInt16, System.UInt32, System.UInt64, System.String, System.Boolean");
            _NarrowingConversionTable.Add("System.Int16", "System.Byte, System.SByte, System.UInt16, System.UInt32, System.UInt64, System.String, System.Boolean");
            _NarrowingConversionTable.Add("System.UInt16", "System.Byte, System.SByte, System.Int16, System.String, System.Boolean");
            _NarrowingConversionTable.Add("System.Int32", "System.Byte, System.SByte, System.Int16, System.UInt16, System.UInt32, System.UInt64, System.String, System.Boolean");
            _NarrowingConversionTable.Add("System.UInt32", "System.Byte, System.SByte, System.Int16, System.UInt16, System.Int32, System.String, System.Boolean");
            _NarrowingConversionTable.Add("System.Int64", "System.Byte, System.SByte, System.Int16, System.UInt16, System.Int32, System.UInt32, System.UInt64, System.String, System.Boolean");
            _NarrowingConversionTable.Add("System.UInt64", "System.Byte, System.SByte, System.Int16, System.UInt16, System.Int32, System.UInt32, System.Int64, System.String, System.Boolean");
            _NarrowingConversionTable.Add("System.Single", "System.Byte, System.SByte, System.Int16, System.UInt16, System.Int32, System.UInt32, System.Int64, System.UInt64, System.Decimal, System.Boolean, System.String");
            _NarrowingConversionTable.Add("System.Double", "System.Byte, System.SByte, System.Int16, System.UInt16, System.Int32, System.UInt32, System.Int64, System.UInt64, System.Decimal, System.Single, System.Boolean, System.String");
            _NarrowingConversionTable.Add("System.Decimal", "System.Byte, System.SByte, System.Int16, System.UInt16, System.Int32, System.UInt32, System.Int64, System.UInt64, System.Boolean, System.String");
            _NarrowingConversionTable.Add("System.Char", "System.String");
            _NarrowingConversionTable.Add("System.String", "System.Byte, System.SByte, System.UInt16, System.Int16, System.UInt32, System.Int32, System.UInt64, System.Int64, System.Single, System.Double, System.Decimal, System.DateTime, System.Boolean, System.Char");
            _NarrowingConversionTable.Add("System.Boolean", "System.Byte, System.SByte, System.Int16, System.UInt16, System.Int32, System.UInt32, System.Int64, System.UInt64, System.Decimal, System.Single, System.Double, System.String");
            _NarrowingConversionTable.Add("System.DateTime", "System.String");
            return _NarrowingConversionTable;
        }

        /// <summary>
        /// Same key and value layout as the narrowing table. Every value starts with the key type
        /// itself and ends with System.Object, so each type counts as widening to itself and to
        /// Object; for example, Single gives "System.Single, System.Double, System.Object".
        /// </summary>
        public override Hashtable GetBuiltInTypeWideningConversionTable() {
            if (_WideningConversionTable != null)
                return _WideningConversionTable;
            _WideningConversionTable = new Hashtable();
            _WideningConversionTable.Add("System.Object", "System.Object");
            _WideningConversionTable.Add("System.DateTime", "System.DateTime, System.Object");
            _WideningConversionTable.Add("System.Char", "System.Char, System.String, System.Object");
            _WideningConversionTable.Add("System.String", "System.String, System.Object");
            _WideningConversionTable.Add("System.Boolean", "System.Boolean, System.Object");
            _WideningConversionTable.Add("System.Byte", "System.Byte, System.UInt16, System.Int16, System.UInt32, System.Int32, System.UInt64, System.Int64, System.Single, System.Double, System.Decimal, System.Object");
            _WideningConversionTable.Add("System.SByte", "System.SByte, System.Int16, System.Int32, System.Int64, System.Single, System.Double, System.Decimal, System.Object");
            _WideningConversionTable.Add("System.Int16", "System.Int16, System.Int32, System.Int64, System.Single, System.Double, System.Decimal, System.Object");
            _WideningConversionTable.Add("System.UInt16", "System.UInt16, System.UInt32, System.Int32, System.UInt64, System.Int64, System.Single, System.Double, System.Decimal, System.Object");
            _WideningConversionTable.Add("System.Int32", "System.Int32, System.Int64, System.Single, System.Double, System.Decimal, System.Object");
            _WideningConversionTable.Add("System.UInt32", "System.UInt32, System.Int64, System.UInt64, System.Single, System.Double, System.Decimal, System.Object");
            _WideningConversionTable.Add("System.Int64", "System.Int64, System.Single, System.Double, System.Decimal, System.Object");
            _WideningConversionTable.Add("System.UInt64", "System.UInt64, System.Single, System.Double, System.Decimal, System.Object");
            _WideningConversionTable.Add("System.Decimal", "System.Decimal, System.Single, System.Double, System.Object");
            _WideningConversionTable.Add("System.Single", "System.Single, System.Double, System.Object");
            _WideningConversionTable.Add("System.Double", "System.Double, System.Object");
            return _WideningConversionTable;
        }

        /// <summary>
        /// Decimal is neither signed nor unsigned in these two checks, so any pair that includes it
        /// skips the local rule and goes to PromoteTypes.
        /// </summary>
        private bool IsUnsignedType(PrimitiveType type) {
            switch (type) {
                case PrimitiveType.Byte:
                case PrimitiveType.UInt16:
                case PrimitiveType.UInt32:
                case PrimitiveType.UInt64:
                    return true;
            }
            return false;
        }

        private bool IsSignedType(PrimitiveType type) {
            switch (type) {
                case PrimitiveType.SByte:
                case PrimitiveType.Int16:
                case PrimitiveType.Int32:
                case PrimitiveType.Int64:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Maps each unsigned type to the narrowest signed type that can hold all its values.
        /// UInt64 maps to Decimal because no wider integer exists, and any other input returns
        /// Undefined.
        /// </summary>
        private PrimitiveType GetNextSignedType(PrimitiveType type) {
            if (type == PrimitiveType.Byte)
                return PrimitiveType.Int16;
            if (type == PrimitiveType.UInt16)
                return PrimitiveType.Int32;
            if (type == PrimitiveType.UInt32)
                return PrimitiveType.Int64;
            if (type == PrimitiveType.UInt64)
                return PrimitiveType.Decimal;
            return PrimitiveType.Undefined;
        }

        /// <summary>
        /// Handles only one unsigned and one signed operand; the result is the wider of the signed
        /// operand and the next signed type of the unsigned one, e.g. Byte with Int64 yields Int64
        /// and Byte with SByte Int16. Any other pairing returns Unknown.
        /// </summary>
        private PrimitiveType GetUnsignedBinaryType(PrimitiveType first, PrimitiveType second) {
            // Worked example: UInt32 with Int16 gives Int64 for the UInt32, and the wider of Int64
            // and Int16 is Int64. UInt64 with Int32 gives Decimal. Two unsigned or two signed
            // operands fall through to Undefined.
            if (IsUnsignedType(first) && IsSignedType(second))
                return GetWiderSignedType(GetNextSignedType(first), second);
            if (IsUnsignedType(second) && IsSignedType(first))
                return GetWiderSignedType(GetNextSignedType(second), first);
            return PrimitiveType.Undefined;
        }

        /// <summary>
        /// SByte, Int16, Int32, Int64 and Decimal stand in the enumeration in the order of their width.
        /// </summary>
        private PrimitiveType GetWiderSignedType(PrimitiveType first, PrimitiveType second) {
            // Works only because of the enum ordering described above; equal inputs return the
            // second argument, which has the same value.
            return first > second ? first : second;
        }

        public override string GetTokenCategory(Token token) {
            // Token categories are always looked up at the VS2003 level, matching the parser.
            return VBTokensHelper.GetTokenCategory(token, VisualStudioVersion.VS2003);
        }

        /// <summary>
        /// Undefined from the local rule means the pair is not one signed and one unsigned integer.
        /// Byte with SByte gives Int16 here without calling PromoteTypes, while Int32 with Double
        /// is settled by PromoteTypes.
        /// </summary>
        public override PrimitiveType GetBinaryOperatorType(PrimitiveType first, PrimitiveType second) {
            PrimitiveType result = GetUnsignedBinaryType(first, second);
            if (result == PrimitiveType.Undefined)
                result = DevExpress.SolriNex.StructuralParser.PrimitiveTypeUtils.PromoteTypes(first, second);
            return result;
        }

        #endregion

        #region Properties

        public VBTokensBase VBTokens {
            // The "as" cast returns null, rather than throwing, if the token set is not a
            // VBTokensBase.
            get { return Tokens as VBTokensBase; }
        }

        public override LanguageTokensBase Tokens {
            // Returns the same singleton that CheckKeyword, CheckNumber and the type-name methods
            // use directly.
            get { return VB71Tokens.Instance; }
        }

        public override string MemberAccessOperator {
            get { return "."; }
        }

        #endregion

        #region Link Clients
        /// <summary>
        /// Validates type names, so it allows space, dot, comma, question mark, brackets,
        /// parentheses, apostrophe and backslash, which qualified or decorated names can contain.
        /// </summary>
        protected class TypeLinkClient : ITypeLinkClient {
            /// <summary>
            /// Returns the index of the first rejected character, or -1 when the name is null,
            /// empty or fully valid. For example, "List&lt;int&gt;" returns 4, because '&lt;' is a
            /// Unicode symbol.
            /// </summary>
            public int GetFirstInvaldCharIndex(string typeName) {
                if (SolriNex.StrUtil.IsNullOrEmpty(typeName))
                    return -1;
                for (int i = 0; i < typeName.Length; i++) {
                    if (!IsValidInsert(typeName[i], typeName, i))
                        return i;
                }
                return -1;
            }

            public virtual bool IsValidInsert(char ch, string typeName, int position) {
                // The explicit list comes first because most of these characters are punctuation
                // (and space is a separator), so the category tests below would reject them.
                // Letters and digits pass those tests.
                if (ch == '_' ||
                    ch == ' ' ||
                    ch == '(' ||
                    ch == ')' ||
                    ch == '[' ||
                    ch == ']' ||
                    ch == '.' ||
                    ch == ',' ||
                    ch == '?' ||
                    ch == '\'' ||
                    ch == '\\')
                    return true;
                else
                    return !char.IsControl(ch) &&
                        !char.IsPunctuation(ch) &&
                        !char.IsSeparator(ch) &&
                        !char.IsSymbol(ch) &&
                        !char.IsWhiteSpace(ch);
            }
        }

        /// <summary>
        /// Allows a narrower set than TypeLinkClient: space, dot, comma and question mark are
        /// rejected here.
        /// </summary>
        protected class LinkClient : ILinkClient {
            /// <summary>
            /// Same scan as the type client. For example, "System.String" returns 6, because '.' is
            /// punctuation and is not in this client's allowed list.
            /// </summary>
            public int GetFirstInvaldCharIndex(string typeName) {
                if (SolriNex.StrUtil.IsNullOrEmpty(typeName))
                    return -1;
                for (int i = 0; i < typeName.Length; i++) {
                    if (!IsValidInsert(typeName[i], typeName, i))
                        return i;
                }
                return -1;
            }

            public virtual bool IsValidInsert(char ch, string typeName, int position) {
                if (ch == '_' ||
                    ch == '(' ||
                    ch == ')' ||
                    ch == '[' ||
                    ch == ']' ||
                    ch == '\\' ||
                    ch == '\'')
                    return true;
                // Anything not listed above passes only if it is not a control, punctuation,
                // separator, symbol or whitespace character.
                return !char.IsControl(ch) &&
                    !char.IsPunctuation(ch) &&
                    !char.IsSeparator(ch) &&
                    !char.IsSymbol(ch) &&
                    !char.IsWhiteSpace(ch);
            }
        }
        #endregion
    }
}
