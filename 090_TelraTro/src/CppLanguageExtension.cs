/*
 * Supplies a C++ language service to the DevExpress structural-parser plug-in framework:
 * tokenizing, parsing, type-name translation and generating or inserting inheritance code. Type
 * names move between framework form and C++ keyword form through hashtables that are filled in the
 * constructor. The full-to-keyword direction picks its table on every call, through an overridable
 * hook. Edits such as adding an interface or base class are written into the active text document
 * at points taken from the parsed tree. The C++/CLI subclass switches to managed keyword spellings
 * and a different null expression when the code is not native C++.
 */
using System;
using System.Collections;
using EnvDTE;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Core;
using ParserCpp = TelraTro.CppParser.ParserCpp;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.VSCore;
using TelraTro.CppParser;

namespace TelraTro {
    /// <summary>
    /// Language service for C++ code. Conversion tables are built once in the constructor, while
    /// the cached narrowing and widening tables are built on first request.
    /// </summary>
    public class CppLanguageExtension : DevExpress.SolriNex.StructuralParser.LanguageParserBase {
        /// <summary>
        /// Maps C++ keyword names to "System::" framework names; filled once by
        /// LoadPrimitiveToFullTypes and only read afterwards.
        /// </summary>
        protected Hashtable _PrimitiveToFullTypes;
        /// <summary>
        /// Active framework-to-keyword table; ChooseConversionTables sets it to the native or
        /// managed table. It is null until the first GetSimpleTypeName call.
        /// </summary>
        protected Hashtable _FullToPrimitiveTypes;
        protected Hashtable _FullToPrimitiveTypesNative;
        protected Hashtable _FullToPrimitiveTypesManaged;
        /// <summary>
        /// Lazily built caches of comma-separated lists of framework type names, keyed by a type's
        /// dotted full name.
        /// </summary>
        Hashtable _WideningConversionTable;
        Hashtable _NarrowingConversionTable;

        /// <summary>
        /// The virtual loaders run from here, so overrides in subclasses execute before the
        /// subclass constructor body.
        /// </summary>
        public CppLanguageExtension() {
            LoadTypeConversionTables();
        }

        /// <summary>
        /// Native C++ spellings, keyed by both dotted and "::" forms, so "System.Int32" and
        /// "System::Int32" both give "int".
        /// </summary>
        void LoadNativeFullTypes () {
			_FullToPrimitiveTypesNative = new Hashtable();
			_FullToPrimitiveTypesNative["System.SByte"] = "char";
			_FullToPrimitiveTypesNative["System.Int16"] = "short";
			_FullToPrimitiveTypesNative["System.Int32"] = "int";
			// 64-bit integers use the standard "long long int" form here, whereas the managed
			// table uses "__int64".
			_FullToPrimitiveTypesNative["System.Int64"] = "long long int";
			_FullToPrimitiveTypesNative["System.Byte"] = "unsigned char";
			_FullToPrimitiveTypesNative["System.UInt16"] = "unsigned short";
			_FullToPrimitiveTypesNative["System.UInt32"] = "unsigned int";
			_FullToPrimitiveTypesNative["System.UInt64"] = "unsigned long long int";
			_FullToPrimitiveTypesNative["System.Single"] = "float";
			_FullToPrimitiveTypesNative["System.Double"] = "double";
			_FullToPrimitiveTypesNative["System.Void"] = "void";
			_FullToPrimitiveTypesNative["System.Char"] = "wchar_t";
			_FullToPrimitiveTypesNative["System.Boolean"] = "bool";
			_FullToPrimitiveTypesNative["System.Decimal"] = "System::Decimal";
			_FullToPrimitiveTypesNative["System.Object"] = "System::Object";
			_FullToPrimitiveTypesNative["System.String"] = "System::String";

			_FullToPrimitiveTypesNative["System::SByte"] = "char";
			_FullToPrimitiveTypesNative["System::Int16"] = "short";
			_FullToPrimitiveTypesNative["System::Int32"] = "int";
			_FullToPrimitiveTypesNative["System::Int64"] = "long long int";
			_FullToPrimitiveTypesNative["System::Byte"] = "unsigned char";
			_FullToPrimitiveTypesNative["System::UInt16"] = "unsigned short";
			_FullToPrimitiveTypesNative["System::UInt32"] = "unsigned int";
			_FullToPrimitiveTypesNative["System::UInt64"] = "unsigned long long int";
			_FullToPrimitiveTypesNative["System::Single"] = "float";
			_FullToPrimitiveTypesNative["System::Double"] = "double";
			_FullToPrimitiveTypesNative["System::Void"] = "void";
			_FullToPrimitiveTypesNative["System::Char"] = "wchar_t";
			_FullToPrimitiveTypesNative["System::Boolean"] = "bool";
			_FullToPrimitiveTypesNative["System::Decimal"] = "System::Decimal";
			_FullToPrimitiveTypesNative["System::Object"] = "System::Object";
			_FullToPrimitiveTypesNative["System::String"] = "System::String";
		}

        /// <summary>
        /// Managed spellings share most entries with the native table but differ for SByte, Int64
        /// and UInt64, which are added at the end.
        /// </summary>
        void LoadManagedFullTypes() {
            _FullToPrimitiveTypesManaged = new Hashtable();
            _FullToPrimitiveTypesManaged["System.Int16"] = "short";
            _FullToPrimitiveTypesManaged["System.Int32"] = "int";
            _FullToPrimitiveTypesManaged["System.Byte"] = "unsigned char";
            _FullToPrimitiveTypesManaged["System.UInt16"] = "unsigned short";
            _FullToPrimitiveTypesManaged["System.UInt32"] = "unsigned int";
            _FullToPrimitiveTypesManaged["System.Single"] = "float";
            _FullToPrimitiveTypesManaged["System.Double"] = "double";
            _FullToPrimitiveTypesManaged["System.Void"] = "void";
            _FullToPrimitiveTypesManaged["System.Char"] = "wchar_t";
            _FullToPrimitiveTypesManaged["System.Boolean"] = "bool";
            _FullToPrimitiveTypesManaged["System.Decimal"] = "System::Decimal";
            _FullToPrimitiveTypesManaged["System.Object"] = "System::Object";
            _FullToPrimitiveTypesManaged["System.String"] = "System::String";

            _FullToPrimitiveTypesManaged["System::Int16"] = "short";
            _FullToPrimitiveTypesManaged["System::Int32"] = "int";
            _FullToPrimitiveTypesManaged["System::Byte"] = "unsigned char";
            _FullToPrimitiveTypesManaged["System::UInt16"] = "unsigned short";
            _FullToPrimitiveTypesManaged["System::UInt32"] = "unsigned int";
            _FullToPrimitiveTypesManaged["System::Single"] = "float";
            _FullToPrimitiveTypesManaged["System::Double"] = "double";
            _FullToPrimitiveTypesManaged["System::Void"] = "void";
            _FullToPrimitiveTypesManaged["System::Char"] = "wchar_t";
            _FullToPrimitiveTypesManaged["System::Boolean"] = "bool";
            _FullToPrimitiveTypesManaged["System::Decimal"] = "System::Decimal";
            _FullToPrimitiveTypesManaged["System::Object"] = "System::Object";
            _FullToPrimitiveTypesManaged["System::String"] = "System::String";

            // These differ from the native table: "signed char" rather than "char", and "__int64"
            // rather than "long long int".
            _FullToPrimitiveTypesManaged["System.SByte"] = "signed char";
            _FullToPrimitiveTypesManaged["System::SByte"] = "signed char";
            _FullToPrimitiveTypesManaged["System.Int64"] = "__int64";
            _FullToPrimitiveTypesManaged["System::Int64"] = "__int64";
            _FullToPrimitiveTypesManaged["System.UInt64"] = "unsigned __int64";
            _FullToPrimitiveTypesManaged["System::UInt64"] = "unsigned __int64";
        }

        /// <summary>
        /// Called on every GetSimpleTypeName, so an override can switch tables according to the
        /// current language state; the base class always uses the native table.
        /// </summary>
        protected virtual void ChooseConversionTables() {
            _FullToPrimitiveTypes = _FullToPrimitiveTypesNative;
        }

        /// <summary>
        /// Several keywords map to one framework name: "long" and "int" both give "System::Int32",
        /// and "char" and "signed char" both give "System::SByte". The results always use the "::"
        /// form.
        /// </summary>
        protected virtual void LoadPrimitiveToFullTypes() {
            _PrimitiveToFullTypes = new Hashtable();
            _PrimitiveToFullTypes["char"] = "System::SByte";
            _PrimitiveToFullTypes["signed char"] = "System::SByte";
            _PrimitiveToFullTypes["short"] = "System::Int16";
            _PrimitiveToFullTypes["int"] = "System::Int32";
            _PrimitiveToFullTypes["long"] = "System::Int32";
            _PrimitiveToFullTypes["long long int"] = "System::Int64";
            _PrimitiveToFullTypes["unsigned char"] = "System::Byte";
            _PrimitiveToFullTypes["unsigned short"] = "System::UInt16";
            _PrimitiveToFullTypes["unsigned int"] = "System::UInt32";
            _PrimitiveToFullTypes["unsigned long"] = "System::UInt32";
            _PrimitiveToFullTypes["unsigned long long int"] = "System::UInt64";
            _PrimitiveToFullTypes["float"] = "System::Single";
            _PrimitiveToFullTypes["double"] = "System::Double";
            _PrimitiveToFullTypes["void"] = "System::Void";
            _PrimitiveToFullTypes["bool"] = "System::Boolean";
            _PrimitiveToFullTypes["wchar_t"] = "System::Char";
            _PrimitiveToFullTypes["__int64"] = "System::Int64";
            _PrimitiveToFullTypes["unsigned __int64"] = "System::UInt64";
        }

        /// <summary>
        /// Fills both candidate tables so that ChooseConversionTables can later pick either one
        /// without rebuilding.
        /// </summary>
        protected virtual void LoadFullToPrimitiveTypes() {
            LoadManagedFullTypes();
            LoadNativeFullTypes();
        }

        void LoadTypeConversionTables() {
            LoadPrimitiveToFullTypes();
            LoadFullToPrimitiveTypes();
        }
        /// <summary>
        /// Returns the start of the member's range, which is where text such as "virtual " is
        /// inserted; a null member gives SourcePoint.Empty.
        /// </summary>
        SourcePoint GetMemberccessPoint(Member member) {
            if (member == null)
                return SourcePoint.Empty;
            return member.Range.Start;
        }
        /// <summary>
        /// Inserts the member prefix from GenerateImplementsCode ("virtual ") before a matching
        /// member. It does nothing when there is no active document or when the member is already
        /// virtual.
        /// </summary>
        void ImplementInterfaceForMember(Member member, Interface newInterface) {
            DevExpress.SolriNex.Core.TextDocument doc = DevExpress.SolriNex.Core.SolriNex.Documents.ActiveTextDocument;
            if (doc == null)
                return;
            bool isVirtual = member.AccessSpecifiers.IsVirtual;
            if (isVirtual)
                return;
            // Passing true as isFirstImplements makes GenerateImplementsCode return "virtual ";
            // with false it would return an empty string, and nothing would be inserted.
            SourcePoint point = GetMemberccessPoint(member);
            string code = GenerateImplementsCode(newInterface, member, true);
            if (!point.IsEmpty && !DevExpress.SolriNex.Core.SolriNex.StrUtil.IsNullOrEmpty(code))
                doc.InsertText(point, code);
        }
        /// <summary>
        /// For each member of the interface, including members from its own ancestors, finds the
        /// type member with the same signature and marks it virtual. Interface members with no
        /// match are skipped.
        /// </summary>
        void ImplementInterfaceForMembers(TypeDeclaration type, Interface newInterface) {
            foreach (Member member in newInterface.AllMembers) {
                // The lookup matches by signature part and resolved signature. The false argument
                // is passed through to FindMember unchanged.
                Member typeMember = type.FindMember(SourceModelUtils.GetSignaturePart(member), new MemberSignatureFilter(ParserServices.SourceTreeResolver, member), false) as Member;
                if (typeMember != null)
                    ImplementInterfaceForMember(typeMember, newInterface);
            }
        } 
        /// <summary>
        /// Converts a framework name into the name C++ code would write. A table hit gives a
        /// keyword, for example "System.Int32" to "int". Otherwise the last "::" segment is kept,
        /// for example "MyNs.Foo" becomes "MyNs::Foo" and then "Foo". Null or empty input returns
        /// an empty string.
        /// </summary>
        public override string GetSimpleTypeName(string fullName) {
            if (fullName == null || fullName.Length == 0)
                return String.Empty;
			// This must run before the lookup because _FullToPrimitiveTypes is null until it runs,
			// and a subclass may pick a different table each call.
			ChooseConversionTables();
            if (_FullToPrimitiveTypes.ContainsKey(fullName))
                return (string)_FullToPrimitiveTypes[fullName];
            // Dots are normalized first so that dotted and "::" names are both reduced by the
            // single LastIndexOf search below.
            fullName = fullName.Replace(".", "::");
            int lastDotPosition = fullName.LastIndexOf("::");
            if (lastDotPosition >= 0)
                fullName = fullName.Remove(0, lastDotPosition + "::".Length);
            return fullName;
        }
        /// <summary>
        /// A table hit returns the "System::" name, for example "unsigned long" gives
        /// "System::UInt32". Any other name only has its dots turned into "::", so "A.B.C" becomes
        /// "A::B::C" and is not looked up further. Null or empty input returns an empty string.
        /// </summary>
        public override string GetFullTypeName(string simpleName) {
            if (simpleName == null || simpleName.Length == 0)
                return String.Empty;
            if (_PrimitiveToFullTypes.ContainsKey(simpleName))
                return (string)_PrimitiveToFullTypes[simpleName];
            simpleName = simpleName.Replace(".", "::");
            return simpleName;
        }
        public override bool CheckKeyword(string keyword) {
            return Tokens.IsKeyword(keyword);
        }
        /// <summary>
        /// Tokenizes the text and checks only the first token's type. Text whose first token is a
        /// number counts as a number even if other tokens follow, and text that yields no tokens
        /// returns false.
        /// </summary>
        public override bool CheckNumber(string number) {
            TokenCollection tokens = GetTokenCollection(number);
            if (tokens == null || tokens.Count == 0)
                return false;
            Token token = tokens[0];
            return Tokens.IsNumber(token.Type);
        }
        /// <summary>
        /// A keyword type, or a framework type C++ writes as one (System.Int32 is int).
        /// </summary>
        public override bool IsStandardType(string typeName) {
            // The raw name is tried first; the second test catches framework names that the active
            // table maps to a keyword.
            return Tokens.IsStandardType(typeName) || Tokens.IsStandardType(GetSimpleTypeName(typeName));
        }
        protected override ParserBase CreateParser() {
            return new ParserCpp();
        }
        public override string GetContinueStatement() {
            return "continue";
        }
        /// <summary>
        /// Returns a new loader on each call.
        /// </summary>
        public override ProjectLoaderBase CreateProjectLoader() {
            return new CppProjectLoader();
        }

        /// <summary>
        /// Only Visual C++ projects are accepted; a null project returns false.
        /// </summary>
        public override bool IsProjectSupported(Project project) {
            if (project == null)
                return false;
            return DevExpress.SolriNex.VSCore.Manager.VCProject.IsVCProject(project);
        }
        public override string GetTokenCategory(Token token) {
            return CppTokens.GetTokenCategory(token);
        }
        /// <summary>
        /// Comments that the C++ tokenizer returns separately are merged into the token collection
        /// through AddComments, so callers get one collection.
        /// </summary>
        public override TokenCollection GetTokenCollection(string text) {
            // The cast holds because the Tokens property always returns a new CppTokens, which
            // also means each call here works on a fresh tokens object.
            CppTokens cppTokens = (CppTokens)Tokens;
            CommentCollection comments;
            TokenCollection result = cppTokens.GetTokenCollection(text, out comments);
            if (comments != null)
                AddComments(result, comments);
            return result;
        }
        /// <summary>
        /// Built on the first call and cached, so later calls return the same Hashtable object and
        /// any change a caller makes to it is kept. Keys come from typeof(...).FullName (dotted,
        /// for example "System.Char"). Values are single strings separated by ", ", and callers
        /// must split them; an empty string lists no types. Hashtable.Add would throw on a repeated
        /// key, so each key appears once.
        /// </summary>
        public Hashtable GetBuiltInTypeNarrowingConversionTable() {
            if (_NarrowingConversionTable != null)
                return _NarrowingConversionTable;
            _NarrowingConversionTable = new Hashtable();
            _NarrowingConversionTable.Add(typeof(DateTime).FullName, String.Empty);
            _NarrowingConversionTable.Add(typeof(char).FullName, "System.Char, System.Byte, System.SByte, System.UInt16, System.Int16, System.UInt32, System.Int32, System.UInt64, System.Int64, System.Single, System.Double, System.Decimal, System.String, System.Object");
            _NarrowingConversionTable.Add(typeof(string).FullName, String.Empty);
            _NarrowingConversionTable.Add(typeof(bool).FullName, "System.Byte, System.SByte, System.Int16, System.UInt16, System.Int32, System.UInt32, System.Int64, System.UInt64, System.Double, System.Decimal, System.Boolean, System.Char");
            _NarrowingConversionTable.Add(typeof(byte).FullName, "System.SByte, System.Boolean, System.Char");
            _NarrowingConversionTable.Add(typeof(sbyte).FullName, "System.Byte, System.UInt16, System.UInt32, System.UInt64, System.Boolean, System.Char");
            _NarrowingConversionTable.Add(typeof(short).FullName, "System.Byte, System.SByte, System.UInt16, System.UInt32, System.UInt64, System.Boolean, System.Char");
            _NarrowingConversionTable.Add(typeof(UInt16).FullName, "System.Byte, System.SByte, System.Int16, System.Boolean, System.Char");
            _NarrowingConversionTable.Add(typeof(Int32).FullName, "System.Byte, System.SByte, System.Int16, System.UInt16, System.UInt32, System.UInt64, System.Boolean, System.Char");
            _NarrowingConversionTable.Add(typeof(UInt32).FullName, "System.Byte, System.SByte, System.Int16, System.UInt16, System.Int32, System.Boolean, System.Char");
            _NarrowingConversionTable.Add(typeof(Int64).FullName, "System.Byte, System.SByte, System.Int16, System.UInt16, System.Int32, System.UInt32, System.UInt64, System.Boolean, System.Char");
            _NarrowingConversionTable.Add(typeof(UInt64).FullName, "System.Byte, System.SByte, System.Int16, System.UInt16, System.Int32, System.UInt32, System.Int64, System.Boolean, System.Char");
            _NarrowingConversionTable.Add(typeof(decimal).FullName, "System.Byte, System.SByte, System.Int16, System.UInt16, System.Int32, System.UInt32, System.Int64, System.Double, System.Boolean, System.Char");
            _NarrowingConversionTable.Add(typeof(float).FullName, "System.Byte, System.SByte, System.Int16, System.UInt16, System.Int32, System.UInt32, System.Int64, System.UInt64, System.Decimal, System.Boolean, System.Char");
            _NarrowingConversionTable.Add(typeof(double).FullName, "System.Byte, System.SByte, System.Int16, System.UInt16, System.Int32, System.UInt32, System.Int64, System.UInt64, System.Single, System.Decimal, System.Boolean, System.Char");
            return _NarrowingConversionTable;
        }
        /// <summary>
        /// Cached the same way as the narrowing table, with dotted keys and ", "-separated value
        /// strings. Most lists include the key type itself, for example Int64 lists System.Int64,
        /// but the Object entry lists only System.Char and System.Object.
        /// </summary>
        public Hashtable GetBuiltInTypeWideningConversionTable() {
            if (_WideningConversionTable != null)
                return _WideningConversionTable;
            _WideningConversionTable = new Hashtable();
            _WideningConversionTable.Add(typeof(Object).FullName, "System.Char, System.Object");
            _WideningConversionTable.Add(typeof(DateTime).FullName, "System.DateTime, System.Char, System.Object");
            _WideningConversionTable.Add(typeof(char).FullName, "System.Char, System.Byte, System.SByte, System.UInt16, System.Int16, System.UInt32, System.Int32, System.UInt64, System.Int64, System.Single, System.Double, System.Decimal, System.String, System.Object");
            _WideningConversionTable.Add(typeof(string).FullName, "System.String, System.Char, System.Object");
            _WideningConversionTable.Add(typeof(bool).FullName, "System.Boolean, System.Char, System.Object");
            _WideningConversionTable.Add(typeof(byte).FullName, "System.Char, System.Byte, System.UInt16, System.Int16, System.UInt32, System.Int32, System.UInt64, System.Int64, System.Single, System.Double, System.Decimal, System.Object");
            _WideningConversionTable.Add(typeof(sbyte).FullName, "System.Char, System.SByte, System.Int16, System.Int32, System.Int64, System.Single, System.Double, System.Decimal, System.Object");
            _WideningConversionTable.Add(typeof(short).FullName, "System.Char, System.Int16, System.Int32, System.Int64, System.Single, System.Double, System.Decimal, System.Object");
            _WideningConversionTable.Add(typeof(UInt16).FullName, "System.Char, System.UInt16, System.UInt32, System.Int32, System.UInt64, System.Int64, System.Single, System.Double, System.Decimal, System.Object, System.Int16, System.Int32, System.Int64");
            _WideningConversionTable.Add(typeof(Int32).FullName, "System.SByte, System.Char, System.Int32, System.Int64, System.Single, System.Double, System.Decimal, System.Object");
            _WideningConversionTable.Add(typeof(UInt32).FullName, "System.Char, System.UInt32, System.Int64, System.UInt64, System.Single, System.Double, System.Decimal, System.Object, System.Int16, System.Int32");
            _WideningConversionTable.Add(typeof(Int64).FullName, "System.Char, System.Int64, System.Single, System.Double, System.Decimal, System.Object");
            _WideningConversionTable.Add(typeof(UInt64).FullName, "System.Char, System.UInt64, System.Single, System.Double, System.Decimal, System.Object, System.Int16, System.Int32, System.Int64");
            _WideningConversionTable.Add(typeof(decimal).FullName, "System.Decimal, System.Single, System.Double, System.Char, System.Object");
            _WideningConversionTable.Add(typeof(float).FullName, "System.Single, System.Double, System.Char, System.Object");
            _WideningConversionTable.Add(typeof(double).FullName, "System.Double, System.Char, System.Object");
            return _WideningConversionTable;
        }
        /// <summary>
        /// The version check picks the element builder: Visual Studio 2005 or later gets
        /// Cpp20ElementBuilder, and older versions get CppElementBuilder. A new builder is created
        /// on every call.
        /// </summary>
        public override ElementBuilder GetElementBuilder() {
            if (SolriNex.VSSettings.VersionAtLeast(VisualStudioVersion.VS2005))
                return new Cpp20ElementBuilder();
            else
                return new CppElementBuilder();
        }
        /// <summary>
        /// Same version split as GetElementBuilder. GenerateImplementsCode and GenerateInheritsCode
        /// render type references through this method, so their output follows the chosen
        /// generator.
        /// </summary>
        public override CodeGen GetCodeGenerator() {
            if (SolriNex.VSSettings.VersionAtLeast(VisualStudioVersion.VS2005))
                return new CppCodeGen();
            else
                return new CppMeCodeGen();
        }
        /// <summary>
        /// Serves two roles. With no member, it builds the base-list text that adds the interface
        /// to a type declaration. With a member, it builds the prefix that marks that member as an
        /// implementation.
        /// </summary>
        public override string GenerateImplementsCode(Interface element, Member member, bool isFirstImplements) {
            if (element == null)
                return String.Empty;
            // The interface name is turned into a type reference, and any type parameters are
            // copied as arguments so that a generic or template interface is referred to with its
            // own parameter names.
            if (member == null) {
                TypeReferenceExpression tr = new TypeReferenceExpression(element.Name);
                // A managed generic interface keeps its parameters on GenericModifier; a template
                // interface keeps them on the enclosing TemplateModifier.
                if (element.IsGeneric || element.Parent is TemplateModifier) {
                    System.Collections.IEnumerable parameters;
                    if (element.IsGeneric)
                        parameters = element.GenericModifier.TypeParameters;
                    else
                        parameters = ((TemplateModifier)element.Parent).Parameters;
                    if (parameters != null) {
                        foreach (LanguageElement param in parameters) {
                            string paramName = param.Name;
                            TypeReferenceExpression paramReference = new TypeReferenceExpression(paramName);
                            tr.TypeArguments.Add(paramReference);
                        }
                    }
                }
                string trName = GetCodeGenerator().GenerateCode(tr);
                // The flag decides the separator. ImplementInterfaceForType passes "type already
                // has ancestors", so true appends ", public X" after the existing list, and false
                // starts a new list with " : public X".
                if (isFirstImplements)
                    return string.Format(", public {0}", trName);
                else
                    return string.Format(" : public {0}", trName);
            } else {
                // For a member, only the true case produces text; ImplementInterfaceForMember
                // always passes true and so always gets "virtual ".
                if (!isFirstImplements)
                    return string.Empty;
                return "virtual ";
            }
        }
        /// <summary>
        /// Member edits are made before the head edit. The members all sit below the type head, so
        /// the head insertion point lies before them.
        /// </summary>
        public override void ImplementInterfaceForType(TypeDeclaration type, Interface newInterface) {
            ImplementInterfaceForMembers(type, newInterface);
            DevExpress.SolriNex.Core.TextDocument doc = DevExpress.SolriNex.Core.SolriNex.Documents.ActiveTextDocument;
            if (doc == null)
                return;
            SourcePoint point = SourceModelUtils.GetTypeHeadEndPoint(type);
            // This flag becomes isFirstImplements, which chooses between a leading ", " and a
            // leading " : ".
            bool hasAncestors = SourceModelUtils.HasAncestors(type);
            string code = GenerateImplementsCode(newInterface, null, hasAncestors);
            if (!point.IsEmpty && !DevExpress.SolriNex.Core.SolriNex.StrUtil.IsNullOrEmpty(code))
                doc.InsertText(point, code);
        }

        /// <summary>
        /// Produces only the ancestor's type text, with generic parameter names as arguments; the
        /// separators are added by InheritType. A null ancestor gives an empty string.
        /// </summary>
        public override string GenerateInheritsCode(TypeDeclaration ancestor) {
            if (ancestor == null)
                return String.Empty;
            TypeReferenceExpression tr = new TypeReferenceExpression(ancestor.Name);
            if (ancestor.IsGeneric) {
                int count = ancestor.GenericModifier.TypeParameters.Count;
                for (int i = 0; i < count; i++) {
                    string paramName = ancestor.GenericModifier.TypeParameters[i].Name;
                    TypeReferenceExpression paramReference = new TypeReferenceExpression(paramName);
                    tr.TypeArguments.Add(paramReference);
                }
            }
            return GetCodeGenerator().GenerateCode(tr);
        }
        /// <summary>
        /// Adds an ancestor to a type's base list in the active document. Nothing happens when
        /// there is no document or when GenerateInheritsCode returns nothing.
        /// </summary>
        public override void InheritType(TypeDeclaration type, TypeDeclaration ancestor) {
            DevExpress.SolriNex.Core.TextDocument doc = DevExpress.SolriNex.Core.SolriNex.Documents.ActiveTextDocument;
            if (doc == null)
                return;
            string code = GenerateInheritsCode(ancestor);
            if (!DevExpress.SolriNex.Core.SolriNex.StrUtil.IsNullOrEmpty(code)) {
                SourcePoint point;
                // If a primary ancestor already exists, the new one is inserted just before it,
                // followed by ", ". For example, "class A : B" inheriting C becomes "class A : C,
                // B".
                TypeReferenceExpression ancestorType = type.PrimaryAncestorType;
                if (ancestorType != null) {
                    point = ancestorType.Range.Start;
                    code += ", ";
                } else {
                    // With no base list, " : C" is placed right after the type name.
                    point = type.NameRange.End;
                    code = " : " + code;
                }
                DevExpress.SolriNex.Core.SolriNex.TextExpansions.Insert(doc, point, code, false, true);
            }
        }
        /// <summary>
        /// Builds an Int32 literal 0 that stands for a null reference in native C++ code; it is
        /// shared by both classes' GetNullReferenceExpression.
        /// </summary>
        public DevExpress.SolriNex.StructuralParser.Expression GetZeroExpression() {
            PrimitiveExpression expression = new DevExpress.SolriNex.StructuralParser.PrimitiveExpression(null);
            expression.PrimitiveValue = 0;
            expression.PrimitiveType = PrimitiveType.Int32;
            return expression;
        }
        public override DevExpress.SolriNex.StructuralParser.Expression GetNullReferenceExpression() {
            return GetZeroExpression();
        }
        /// <summary>
        /// Builds the type reference for "object" in the active project. It defaults to managed
        /// when there is no active project, and counts as native only when the project has native
        /// compile options.
        /// </summary>
        public override TypeReferenceExpression GetObjectTypeReferenceExpression() {
            bool isManaged = true;
            ProjectElement project = SolriNex.Source.ActiveProject;
            if (project != null)
                isManaged = !project.HasNativeCompileOptions;
            if (isManaged) {
                TypeReferenceExpression system = new TypeReferenceExpression("System");
                TypeReferenceExpression obj = new TypeReferenceExpression("Object", SourceRange.Empty, system);
                TypeReferenceExpression result = new TypeReferenceExpression(obj);
                // The managed flag on System::Object is set only for Visual Studio versions later
                // than 2003; older versions get the same reference with IsManaged left at its
                // default.
                result.IsManaged = SolriNex.VSSettings.VersionGreaterThan(VisualStudioVersion.VS2003);
                result.TypeReferenceType = TypeReferenceType.Reference;
                return result;
            } else {
                // The native case is a Reference-kind type reference qualified by "void", and it
                // is never marked managed.
                TypeReferenceExpression result = new TypeReferenceExpression();
                result.IsManaged = false;
                result.TypeReferenceType = TypeReferenceType.Reference;
                result.Qualifier = new TypeReferenceExpression("void");
                return result;
            }
        }
        /// <summary>
        /// Qualified references use the C++-specific node so that the code generator emits C++
        /// access syntax rather than the framework default.
        /// </summary>
        protected override DevExpress.SolriNex.StructuralParser.Expression GetQualifiedElementReferernce(string qualifier, string reference) {
            ElementReferenceExpression elementReference = new ElementReferenceExpression(qualifier);
            return new CppQualifiedElementReference(elementReference, reference, SourceRange.Empty);
        }
        protected internal ITypeLinkClient GetTypeLinkClient() {
            return new TypeLinkClient();
        }
        /// <summary>
        /// Checks type names character by character for the type-link feature.
        /// </summary>
        protected class TypeLinkClient : ITypeLinkClient {

            #region ITypeLinkClient Members
            /// <summary>
            /// Returns the index of the first character IsValidInsert rejects, or -1 if all pass or
            /// the name is null or empty. For example, "Foo.Bar" gives 3, because "." is
            /// punctuation and is not on the allow list.
            /// </summary>
            public int GetFirstInvaldCharIndex(string typeName) {
                if (DevExpress.SolriNex.Core.SolriNex.StrUtil.IsNullOrEmpty(typeName))
                    return -1;
                for (int i = 0; i < typeName.Length; i++) {
                    if (!IsValidInsert(typeName[i], typeName, i)) {
                        return i;
                    }
                }
                return -1;
            }
			/// <summary>
			/// The result depends only on ch, not on the other arguments. Characters used in C++
			/// type syntax (pointers, references, handles, templates, scopes, arrays) are allowed
			/// before the general test, which would otherwise reject most of them as punctuation or
			/// symbols.
			/// </summary>
			public virtual bool IsValidInsert(char ch, string typeName, int position) {
				if (ch == ' ' || ch == '*' || ch == '&' || ch == '%' || ch == '^' || ch == '<' || ch == '>' || ch == '_' ||
					ch == ':' || ch == ',' || ch == '[' || ch == ']' || ch == '\\')
					return true;
				// Beyond the allow list, a character passes only if it is not control,
				// punctuation, separator, symbol or whitespace. Letters and digits pass, while "."
				// and "-" fail.
				return !char.IsControl(ch) && !char.IsPunctuation(ch) && !char.IsSeparator(ch) && !char.IsSymbol(ch) && !char.IsWhiteSpace(ch);
			}
            #endregion
        }
        /// <summary>
        /// Three access operators, separated by semicolons.
        /// </summary>
        public override string MemberAccessOperator { get { return ".;->;::"; } }
        /// <summary>
        /// Returns a new CppTokens on every access.
        /// </summary>
        public override LanguageTokensBase Tokens { get { return new CppTokens(); } }
        public override bool SupportsMacroses { get { return true; } }
    }
	/// <summary>
	/// C++/CLI variant that changes the type-name table and the null expression depending on
	/// whether the code is native C++.
	/// </summary>
	public class CppCLILanguageExtension : CppLanguageExtension {
		/// <summary>
		/// The base call sets the native table first, so the managed table replaces it only when
		/// the language service reports non-native C++. This runs on every GetSimpleTypeName, so
		/// the choice follows the current language state.
		/// </summary>
		protected override void ChooseConversionTables() {
			base.ChooseConversionTables();
            if (!ParserServices.LanguageService.IsNativeCPlusPlus)
                _FullToPrimitiveTypes = _FullToPrimitiveTypesManaged;
		}
		/// <summary>
		/// With no active project, or with native compile options, null is the literal 0.
		/// </summary>
		public override DevExpress.SolriNex.StructuralParser.Expression GetNullReferenceExpression() {
			ProjectElement project = SolriNex.Source.ActiveProject;
			if (project == null || project.HasNativeCompileOptions)
                return GetZeroExpression();
            // For managed code it returns a Void-typed primitive expression with no value
            // assigned, in place of the Int32 zero.
            PrimitiveExpression expression = new DevExpress.SolriNex.StructuralParser.PrimitiveExpression(null);
            expression.PrimitiveType = PrimitiveType.Void;
            return expression;
		}
	}
}
