using System;
using System.Collections;
using System.ComponentModel;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.StructuralParser.CodeAnalysis;
using DevExpress.SolriNex.Extensions;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.VSCore;
using TelraTro.CppParser;

namespace TelraTro {
    public class CppLanguagePlugIn : StandardPlugIn {
        private LanguageExtension leCpp;
        private CppLanguageExtension _Language;

        #region PlugIn Designer generated code

        public CppLanguagePlugIn() : base() {
            InitializeComponent();
        }

        public override void InitializePlugIn() {
            base.InitializePlugIn();
            SolriNex.HookVCProjectEvents();
        }

        public override void FinalizePlugIn() {
            SolriNex.UnHookVCProjectEvents();
            base.FinalizePlugIn();
        }

        private IContainer components;
        private ContextProvider ctxRefType;
        private ContextProvider ctxValueType;
        private ContextProvider ctxInManagedClass;
        private ContextProvider ctxInManagedStruct;
        private ContextProvider ctxInValueClass;
        private ContextProvider ctxInValueStruct;
        private ContextProvider ctxInNativeClass;
        private ContextProvider ctxInNativeStruct;
        private ContextProvider ctxIsRefType;

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            DevExpress.SolriNex.Core.Parameter parameter1 = new DevExpress.SolriNex.Core.Parameter(new DevExpress.SolriNex.Core.StringParameterType());
            #region Plug-in initialization
            //
            // leCpp
            //
            this.leCpp = new DevExpress.SolriNex.Extensions.LanguageExtension(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.leCpp)).BeginInit();
            // 
            // ctxInRefType
            // 
            this.ctxRefType = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            // 
            // ctxValueType
            // 
            this.ctxValueType = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            // 
            // ctxInManagedClass
            // 
            this.ctxInManagedClass = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            // 
            // ctxInManagedStruct
            // 
            this.ctxInManagedStruct = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            // 
            // ctxInValueClass
            // 
            this.ctxInValueClass = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            // 
            // ctxInValueStruct
            // 
            this.ctxInValueStruct = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            // 
            // ctxInNativeClass
            // 
            this.ctxInNativeClass = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            // 
            // ctxInNativeStruct
            // 
            this.ctxInNativeStruct = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            // 
            // ctxIsRefType
            // 
            this.ctxIsRefType = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.ctxRefType)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxValueType)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInManagedClass)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInManagedStruct)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInValueClass)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInValueStruct)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInNativeClass)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInNativeStruct)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxIsRefType)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // leCpp
            // 
            this.leCpp.BaseInstanceKeyword = "base";
            this.leCpp.CheckBaseMemberVirtualModifier = false;
            this.leCpp.ClassInstanceKeyword = "this";
            this.leCpp.DeclaresTypeBeforeName = true;
            this.leCpp.Description = "C++ Language Extension.";
            this.leCpp.DotNetLanguageType = DevExpress.SolriNex.StructuralParser.DotNetLanguageType.Cpp;
            this.leCpp.ExtensionName = "CppLanguage";
            this.leCpp.HasSerialMembersOrder = true;
            this.leCpp.IsCaseSensitive = true;
            this.leCpp.LanguageID = "C/C++";
            this.leCpp.LineContinuationCharacter = null;
            this.leCpp.MemberAccessOperator = ".";
            this.leCpp.PointerAccessOperator = "->";
            this.leCpp.RegionKeywords.End = "#pragma endregion";
            this.leCpp.RegionKeywords.Start = "#pragma region";
            this.leCpp.Register = true;
            this.leCpp.SingleLineCommentBegin = "//";
            this.leCpp.StatementTerminator = ";";
            this.leCpp.SupportedFileExtensions = ".cpp;.c;.h;.hpp;.cc";
            this.leCpp.SupportsCLRSettings = true;
            this.leCpp.SupportsConstantDeclarations = true;
            this.leCpp.SupportsDecoupledForeachDeclaration = false;
            this.leCpp.SupportsFileBuildAction = false;
            this.leCpp.SupportsImplicitPointers = false;
            this.leCpp.SupportsIncrementalParsing = true;
            this.leCpp.SupportsMacroses = true;
            this.leCpp.SupportsMultiLineComments = true;
            this.leCpp.SupportsNestedLanguages = false;
            this.leCpp.SupportsNestedNamespaceSearch = true;
            this.leCpp.SupportsObjectCreationFromMethod = false;
            this.leCpp.SupportsOutParameters = false;
            this.leCpp.SupportsParenslessCalls = false;
            this.leCpp.SupportsPrototypesAndImplementations = true;
            this.leCpp.SupportsPrototypesAndImplementions = true;
            this.leCpp.SupportsRootMembers = true;
            this.leCpp.SupportsRootNamespace = false;
            this.leCpp.SupportsTernaryExpressions = true;
            this.leCpp.SupportsTypes = true;
            this.leCpp.SupportsVisibilitySections = true;
            this.leCpp.SupportsWithStatement = false;
            this.leCpp.TypeAccessOperator = "::";
            this.leCpp.VariableModifier = "";
            this.leCpp.XMLDocCommentBegin = "///";
            this.leCpp.XMLMultilineDocCommentBegin = "/**";
            this.leCpp.XMLMultilineDocCommentEnd = "*/";
            this.leCpp.GetLanguageElementCollapsibleRange += new DevExpress.SolriNex.Core.GetLanguageElementCollapsibleRangeEventHandler(this.leCpp_GetLanguageElementCollapsibleRange);
            this.leCpp.FormatUsingDirective += new DevExpress.SolriNex.Core.FormatUsingDirectiveEventHandler(this.lngExtCpp_FormatUsingDirective);
            this.leCpp.GetProjectLoader += new DevExpress.SolriNex.Core.GetProjectLoaderEventHandler(this.leCpp_GetProjectLoader);
            this.leCpp.GetTypeSuffix += new DevExpress.SolriNex.Core.GetTypeSuffixEventHandler(this.leCpp_GetTypeSuffix);
            this.leCpp.GetImplementsCode += new DevExpress.SolriNex.Core.GetImplementsCodeEventHandler(this.leCpp_GetImplementsCode);
            this.leCpp.GetVariableRemoveRanges += new DevExpress.SolriNex.Core.GetVariableRemoveRangesEventHandler(this.leCpp_GetVariableRemoveRanges);
            this.leCpp.GetBuiltInTypeWideningConversionTable += new DevExpress.SolriNex.Core.GetBuiltInTypeWideningConversionTableEventHandler(this.leCpp_GetBuiltInTypeWideningConversionTable);
            this.leCpp.GetCaretLocation += new DevExpress.SolriNex.Core.GetCaretLocationEventHandler(this.leCpp_GetCaretLocation);
            this.leCpp.GetFullTypeName += new DevExpress.SolriNex.Core.GetFullTypeNameEventHandler(this.leCpp_GetFullTypeName);
            this.leCpp.CheckProject += new DevExpress.SolriNex.Core.CheckProjectEventHandler(this.leCpp_CheckProject);
            this.leCpp.GetLanguageElementCodeGenerator += new DevExpress.SolriNex.Core.GetLanguageElementCodeGeneratorEventHandler(this.leCpp_GetLanguageElementCodeGenerator);
            this.leCpp.GetContinueStatement += new DevExpress.SolriNex.Core.GetContinueStatementEventHandler(this.leCpp_GetContinueStatement);
            this.leCpp.CheckBuiltInType += new DevExpress.SolriNex.Core.CheckBuiltInTypeEventHandler(this.leCpp_CheckBuiltInType);
            this.leCpp.GetExpressionCodeGenerator += new DevExpress.SolriNex.Core.GetExpressionCodeGeneratorEventHandler(this.leCpp_GetExpressionCodeGenerator);
            this.leCpp.GetTypeParameterInitializer += new DevExpress.SolriNex.Core.GetTypeParameterInitializerEventHandler(this.leCpp_GetTypeParameterInitializer);
            this.leCpp.GetIdentifierFromKeyword += new DevExpress.SolriNex.Core.GetIdentifierFromKeywordEventHandler(this.leCpp_GetIdentifierFromKeyword);
            this.leCpp.GetObjectTypeReferenceExpression += new DevExpress.SolriNex.Core.GetObjectTypeReferenceExpressionEventHandler(this.leCpp_GetObjectTypeReferenceExpression);
            this.leCpp.GetBlockNecessityInformation += new DevExpress.SolriNex.Core.GetBlockNecessityInformationEventHandler(this.leCpp_GetBlockNecessityInformation);
            this.leCpp.GetDefaultValueExpression += new DevExpress.SolriNex.Core.GetDefaultValueExpressionHandler(this.leCpp_GetDefaultValueExpression);
            this.leCpp.ChangeElementSectionVisibility += new DevExpress.SolriNex.Core.ChangeElementSectionVisibilityEventHandler(this.leCpp_ChangeElementSectionVisibility);
            this.leCpp.CheckKeyword += new DevExpress.SolriNex.Core.CheckKeywordEventHandler(this.leCpp_CheckKeyword);
            this.leCpp.InheritType += new DevExpress.SolriNex.Core.InheritTypeEventHandler(this.leCpp_InheritType);
            this.leCpp.FormatRegion += new DevExpress.SolriNex.Core.FormatRegionEventHandler(this.leCpp_FormatRegion);
            this.leCpp.AddTypeSuffix += new DevExpress.SolriNex.Core.AddTypeSuffixEventHandler(this.leCpp_AddTypeSuffix);
            this.leCpp.GetTokenCategory += new DevExpress.SolriNex.Core.GetTokenCategoryEventHandler(this.leCpp_GetTokenCategory);
            this.leCpp.GetXmlCodeGenerator += new DevExpress.SolriNex.Core.GetXmlCodeGeneratorEventHandler(this.leCpp_GetXmlCodeGenerator);
            this.leCpp.GetParser += new DevExpress.SolriNex.Core.GetParserEventHandler(this.leCpp_GetParser);
            this.leCpp.GetCodeBlockStart += new DevExpress.SolriNex.Core.GetCodeBlockStartEventHandler(this.leCpp_GetCodeBlockStart);
            this.leCpp.GetElementFullName += new DevExpress.SolriNex.Core.GetElementFullNameEventHandler(this.leCpp_GetElementFullName);
            this.leCpp.GetCodeGenerator += new DevExpress.SolriNex.Core.GetCodeGeneratorEventHandler(this.leCpp_GetCodeGenerator);
            this.leCpp.GetSimpleTypeName += new DevExpress.SolriNex.Core.GetSimpleTypeNameEventHandler(this.leCpp_GetSimpleTypeName);
            this.leCpp.ImplementInterface += new DevExpress.SolriNex.Core.ImplementInterfaceEventHandler(this.leCpp_ImplementInterface);
            this.leCpp.GetLanguageElementIsCollapsible += new DevExpress.SolriNex.Core.GetLanguageElementIsCollapsibleEventHandler(this.leCpp_GetLanguageElementIsCollapsible);
            this.leCpp.GetTokens += new DevExpress.SolriNex.Core.GetTokensEventHandler(this.leCpp_GetTokens);
            this.leCpp.ProvideTypeLinkClient += new DevExpress.SolriNex.Core.ProvideTypeLinkClientEventHandler(this.leCpp_ProvideTypeLinkClient);
            this.leCpp.GetNullCheckExpression += new DevExpress.SolriNex.Core.GetNullCheckExpressionHandler(this.leCpp_GetNullCheckExpression);
            this.leCpp.GetElementBuilder += new DevExpress.SolriNex.Core.GetElementBuilderEventHandler(this.leCpp_GetElementBuilder);
            this.leCpp.CheckNativeType += new DevExpress.SolriNex.Core.CheckNativeTypeEventHandler(this.leCpp_CheckNativeType);
            this.leCpp.GetVisibility += new DevExpress.SolriNex.Core.GetVisibilityEventHandler(this.leCpp_GetVisibility);
            this.leCpp.GetNullReferenceExpression += new DevExpress.SolriNex.Core.GetNullReferenceExpressionEventHandler(this.leCpp_GetNullReferenceExpression);
            this.leCpp.GetMacroExpansion += new DevExpress.SolriNex.Core.GetMacroExpansionEventHandler(this.leCpp_GetMacroExpansion);
            this.leCpp.GetBuiltInTypeNarrowingConversionTable += new DevExpress.SolriNex.Core.GetBuiltInTypeNarrowingConversionTableEventHandler(this.leCpp_GetBuiltInTypeNarrowingConversionTable);
            // 
            // ctxInRefType
            // 
            this.ctxRefType.Description = "";
            this.ctxRefType.ProviderName = "Editor\\Code\\InRefType";
            this.ctxRefType.Register = true;
            this.ctxRefType.LanguageSupported += new LanguageSupportedEventHandler(this.contextInRefType_LanguageSupported);
            this.ctxRefType.ContextSatisfied += new ContextSatisfiedEventHandler(this.contextInRefType_ContextSatisfied);
            // 
            // ctxValueType
            // 
            this.ctxValueType.Description = "Satisfied if the active type is an unmanaged type. Useful in languages that allow both managed and unmanaged types to co-exist (like C++).";
            this.ctxValueType.ProviderName = "Editor\\Code\\InValueType";
            this.ctxValueType.Register = true;
            this.ctxValueType.LanguageSupported += new LanguageSupportedEventHandler(this.ctxValueType_LanguageSupported);
            this.ctxValueType.ContextSatisfied += new ContextSatisfiedEventHandler(this.ctxValueType_ContextSatisfied);
            // 
            // ctxInManagedClass
            // 
            this.ctxInManagedClass.Description = "Satisfied if the active class is a managed class. Useful in languages that allow both managed and unmanaged types to co-exist (like C++).";
            this.ctxInManagedClass.ProviderName = "Editor\\Code\\InManagedClass";
            this.ctxInManagedClass.Register = true;
            this.ctxInManagedClass.LanguageSupported += new LanguageSupportedEventHandler(this.ctxInManagedClass_LanguageSupported);
            this.ctxInManagedClass.ContextSatisfied += new ContextSatisfiedEventHandler(this.ctxInManagedClass_ContextSatisfied);
            // 
            // ctxInManagedStruct
            // 
            this.ctxInManagedStruct.Description = "Satisfied if the active struct is a managed struct. Useful in languages that allow both managed and unmanaged types to co-exist (like C++).";
            this.ctxInManagedStruct.ProviderName = "Editor\\Code\\InManagedStruct";
            this.ctxInManagedStruct.Register = true;
            this.ctxInManagedStruct.LanguageSupported += new LanguageSupportedEventHandler(this.ctxInManagedStruct_LanguageSupported);
            this.ctxInManagedStruct.ContextSatisfied += new ContextSatisfiedEventHandler(this.ctxInManagedStruct_ContextSatisfied);
            // 
            // ctxInValueClass
            // 
            this.ctxInValueClass.Description = "Satisfied if the active class is an unmanaged class. Useful in languages that allow both managed and unmanaged types to co-exist (like C++).";
            this.ctxInValueClass.ProviderName = "Editor\\Code\\InValueClass";
            this.ctxInValueClass.Register = true;
            this.ctxInValueClass.LanguageSupported += new LanguageSupportedEventHandler(this.ctxInValueClass_LanguageSupported);
            this.ctxInValueClass.ContextSatisfied += new ContextSatisfiedEventHandler(this.ctxInValueClass_ContextSatisfied);
            // 
            // ctxInValueStruct
            // 
            this.ctxInValueStruct.Description = "Satisfied if the active struct is an unmanaged struct. Useful in languages that allow both managed and unmanaged types to co-exist (like C++).";
            this.ctxInValueStruct.ProviderName = "Editor\\Code\\InValueStruct";
            this.ctxInValueStruct.Register = true;
            this.ctxInValueStruct.LanguageSupported += new LanguageSupportedEventHandler(this.ctxInValueStruct_LanguageSupported);
            this.ctxInValueStruct.ContextSatisfied += new ContextSatisfiedEventHandler(this.ctxInValueStruct_ContextSatisfied);
            // 
            // ctxInNativeClass
            // 
            this.ctxInNativeClass.Description = "";
            this.ctxInNativeClass.ProviderName = "Editor\\Code\\InNativeClass";
            this.ctxInNativeClass.Register = true;
            this.ctxInNativeClass.LanguageSupported += new LanguageSupportedEventHandler(this.ctxInNativeClass_LanguageSupported);
            this.ctxInNativeClass.ContextSatisfied += new ContextSatisfiedEventHandler(this.ctxInNativeClass_ContextSatisfied);
            // 
            // ctxInNativeStruct
            // 
            this.ctxInNativeStruct.Description = "";
            this.ctxInNativeStruct.ProviderName = "Editor\\Code\\InNativeStruct";
            this.ctxInNativeStruct.Register = true;
            this.ctxInNativeStruct.LanguageSupported += new LanguageSupportedEventHandler(this.ctxInNativeStruct_LanguageSupported);
            this.ctxInNativeStruct.ContextSatisfied += new ContextSatisfiedEventHandler(this.ctxInNativeStruct_ContextSatisfied);
            // 
            // ctxIsRefType
            // 
            this.ctxIsRefType.Description = "";
            parameter1.DefaultValue = "";
            parameter1.Description = null;
            parameter1.Name = "Name";
            parameter1.Optional = false;
            this.ctxIsRefType.Parameters.Add(parameter1);
            this.ctxIsRefType.ProviderName = "Editor\\Code\\IsRefType";
            this.ctxIsRefType.Register = true;
            this.ctxIsRefType.LanguageSupported += this.ctxIsRefType_LanguageSupported;
            this.ctxIsRefType.ContextSatisfied += new ContextSatisfiedEventHandler(this.ctxIsRefType_ContextSatisfied);
            ((System.ComponentModel.ISupportInitialize)(this.leCpp)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxRefType)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxValueType)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInManagedClass)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInManagedStruct)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInValueClass)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInValueStruct)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInNativeClass)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInNativeStruct)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxIsRefType)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            #endregion

        }
        #endregion

        private CppLanguageExtension Language {
            get {
                if (_Language == null) {
                    if (SolriNex.VSSettings.VersionAtLeast(VisualStudioVersion.VS2005))
                        _Language = new CppCLILanguageExtension();
                    else
                        _Language = new CppLanguageExtension();
                }
                return _Language;
            }
        }

        private CodeGen GetCodeGenerator() {
            if (SolriNex.VSSettings.VersionAtLeast(VisualStudioVersion.VS2005)) {
                ProjectElement project = SolriNex.Source.ActiveProject;
                if ((project != null) && project.HasOldSyntaxCompileOptions)
                    return new CppMeCodeGen();
                return new CppCodeGen();
            }
            return new CppMeCodeGen();
        }

        private Expression GetZeroExpression() {
            PrimitiveExpression zero = new PrimitiveExpression((string)null);
            zero.PrimitiveValue = 0;
            zero.PrimitiveType = PrimitiveType.Int32;
            return zero;
        }

        private ParserBase GetParser() {
            ParserCpp parser = new ParserCpp();
            parser.VsVersion = SolriNex.VSSettings.VisualStudioVersion;
            return parser;
        }

        private void leCpp_GetParser(ref ParserBase parser) {
            parser = GetParser();
        }

        private TokenCollection leCpp_GetTokens(string text) {
            return Language.GetTokenCollection(text);
        }

        private void leCpp_GetProjectLoader(ref ProjectLoaderBase loader) {
            loader = Language.CreateProjectLoader();
        }

        private void leCpp_CheckProject(EnvDTE.Project project, ref bool isSupported) {
            isSupported = Language.IsProjectSupported(project);
        }

        private void leCpp_GetCodeGenerator(ref CodeGen generator) {
            generator = GetCodeGenerator();
        }

        private void leCpp_GetExpressionCodeGenerator(ref ExpressionCodeGenBase generator) {
            generator = new CppExpressionCodeGen(new CppCodeGen());
        }

        private void leCpp_GetLanguageElementCodeGenerator(LanguageElement element, ref LanguageElementCodeGenBase generator) {
            generator = null;
            if (element == null)
                return;

            if (element is Expression) {
                generator = new CppExpressionCodeGen(new CppCodeGen());
                return;
            }
            if (element is Member) {
                generator = new CppMemberCodeGen(new CppCodeGen());
                return;
            }
            if (element is Statement) {
                generator = new CppStatementCodeGen(new CppCodeGen());
                return;
            }
            if (element is XmlDocComment)
                generator = new CppXmlCodeGen(new CppCodeGen());
        }

        private void leCpp_GetXmlCodeGenerator(ref XmlCodeGenBase generator) {
            generator = new CppXmlCodeGen(new CppCodeGen());
        }

        private void leCpp_GetVisibility(MemberVisibility visibility, ref string name, ref bool supported) {
            supported = true;
            switch (visibility) {
                case MemberVisibility.Private:
                    name = "private";
                    return;
                case MemberVisibility.Protected:
                    name = "protected";
                    return;
                case MemberVisibility.Public:
                    name = "public";
                    return;
                case MemberVisibility.Internal:
                    name = "internal";
                    return;
                default:
                    name = string.Empty;
                    supported = false;
                    return;
            }
        }

        private void lngExtCpp_FormatUsingDirective(string aNamespace, ref string aUsingDirective) {
            if (aNamespace.IndexOf("#") == 0) {
                aNamespace = aNamespace.Remove(0, 1).Trim();
                if (aNamespace.IndexOf("include") == 0)
                    aNamespace = aNamespace.Remove(0, 7).Trim();
                aUsingDirective = string.Format("#include {0}", aNamespace);
                return;
            }

            if (aNamespace.IndexOf("include") == 0) {
                aNamespace = aNamespace.Remove(0, 7).Trim();
                aUsingDirective = string.Format("#include {0}", aNamespace);
                return;
            }

            aUsingDirective = string.Format("using namespace {0};", aNamespace);
        }

        private SourcePoint GetVariableEndPoint(Variable variable) {
            if (variable is InitializedVariable)
                return (variable as InitializedVariable).Expression.Range.End;
            return variable.NameRange.End;
        }

        private void leCpp_CheckBuiltInType(string typeName, ref bool result) {
            result = Language.IsStandardType(typeName);
        }

        private void contextInRefType_ContextSatisfied(ContextSatisfiedEventArgs ea) {
            ea.Satisfied = SolriNex.Source.ActiveRefType != null;
        }

        private void contextInRefType_LanguageSupported(LanguageSupportedEventArgs ea) {
            ea.Handled = true;
        }

        private void ctxValueType_ContextSatisfied(ContextSatisfiedEventArgs ea) {
            ea.Satisfied = SolriNex.Source.ActiveValueType != null;
        }

        private void ctxValueType_LanguageSupported(LanguageSupportedEventArgs ea) {
            ea.Handled = true;
        }

        private void ctxInManagedClass_ContextSatisfied(ContextSatisfiedEventArgs ea) {
            ea.Satisfied = ((SolriNex.Source.ActiveRefType != null) && (SolriNex.Source.ActiveRefType is ManagedClass));
        }

        private void ctxInManagedClass_LanguageSupported(LanguageSupportedEventArgs ea) {
            ea.Handled = true;
        }

        private void ctxInManagedStruct_ContextSatisfied(ContextSatisfiedEventArgs ea) {
            ea.Satisfied = ((SolriNex.Source.ActiveRefType != null) && (SolriNex.Source.ActiveRefType is ManagedStruct));
        }

        private void ctxInManagedStruct_LanguageSupported(LanguageSupportedEventArgs ea) {
            ea.Handled = true;
        }

        private void ctxInValueClass_ContextSatisfied(ContextSatisfiedEventArgs ea) {
            ea.Satisfied = ((SolriNex.Source.ActiveValueType != null) && (SolriNex.Source.ActiveValueType is ValueClass));
        }

        private void ctxInValueClass_LanguageSupported(LanguageSupportedEventArgs ea) {
            ea.Handled = true;
        }

        private void ctxInValueStruct_ContextSatisfied(ContextSatisfiedEventArgs ea) {
            ea.Satisfied = ((SolriNex.Source.ActiveValueType != null) && (SolriNex.Source.ActiveValueType is ValueStruct));
        }

        private void ctxInValueStruct_LanguageSupported(LanguageSupportedEventArgs ea) {
            ea.Handled = true;
        }

        private void ctxInNativeClass_ContextSatisfied(ContextSatisfiedEventArgs ea) {
            ea.Satisfied = ((SolriNex.Source.ActiveType != null) && (SolriNex.Source.ActiveType.ElementType == LanguageElementType.Class));
        }

        private void ctxInNativeClass_LanguageSupported(LanguageSupportedEventArgs ea) {
            ea.Handled = true;
        }

        private void ctxInNativeStruct_ContextSatisfied(ContextSatisfiedEventArgs ea) {
            ea.Satisfied = ((SolriNex.Source.ActiveType != null) && (SolriNex.Source.ActiveType.ElementType == LanguageElementType.Struct));
        }

        private void ctxInNativeStruct_LanguageSupported(LanguageSupportedEventArgs ea) {
            ea.Handled = true;
        }

        private void leCpp_GetSimpleTypeName(string fullTypeName, ref string simpleTypeName) {
            simpleTypeName = Language.GetSimpleTypeName(fullTypeName);
        }

        private void leCpp_GetFullTypeName(string simpleTypeName, ref string fullTypeName) {
            fullTypeName = Language.GetFullTypeName(simpleTypeName);
        }

        private string leCpp_GetContinueStatement() {
            return Language.GetContinueStatement();
        }

        private void leCpp_CheckKeyword(string keyword, ref bool result) {
            result = Language.CheckKeyword(keyword);
        }

        private void leCpp_GetBlockNecessityInformation(ParentingStatement statement, BlockInformationArgs ea) {
            ea.BlockStartTag = string.Empty;
            ea.BlockEndTag = string.Empty;
            ea.BlockStartPoint = SourcePoint.Empty;
            ea.BlockEndPoint = SourcePoint.Empty;

            if ((statement == null) || statement.HasBlock || (statement.NodeCount == 0))
                return;

            // Note: When a Case (in VC#) has a single statement, that statement appears to be "in the case". We cannot detect the braces since none exist.
            if (statement is Case)
                return;
            
            SourceRange blockDelimiters = SourceModelUtils.GetBlockDelimitersRange(statement);
            if (blockDelimiters.IsEmpty)
                return;

            ea.BlockStartTag = "{";
            ea.BlockEndTag = "}";
            ea.BlockStartPoint = blockDelimiters.Start;
            ea.BlockEndPoint = blockDelimiters.End;
        }

        private void leCpp_GetVariableRemoveRanges(Variable variable, ArrayList ranges) {
            if (variable == null)
                return;

            if (!variable.IsInDeclarationList) {
                ranges.Add(variable.Range);
                return;
            }

            if (variable.IsStart || variable.IsMiddle) {
                Variable next = variable.NextVariable;
                ranges.Add(new SourceRange(variable.NameRange.Start, next.NameRange.Start));
                return;
            }

            if (variable.IsEnd) {
                Variable previous = variable.PreviousVariable;
                ranges.Add(new SourceRange(GetVariableEndPoint(previous), GetVariableEndPoint(variable)));
            }
        }
        
        private void leCpp_GetCodeBlockStart(LanguageElement element, ref SourcePoint start) {
            if (element == null) {
                start = SourcePoint.Empty;
                return;
            }
            
            start = element.Range.Start;

            if (!(element is DelimiterCapableBlock))
                return;

            DelimiterCapableBlock codeBlock = (DelimiterCapableBlock)element;
            if (codeBlock.BlockStart.Start.Line == codeBlock.BlockEnd.Start.Line)
                start = new SourcePoint(codeBlock.BlockStart.Start.Line, codeBlock.BlockStart.Start.Offset + 1);
            else
                start = new SourcePoint(codeBlock.BlockStart.Start.Line + 1, 1);
        }

        private CaretLocation leCpp_GetCaretLocation(string leftText, string rightText, LanguageElement activeElement) {
            return CaretLocationHelper.GetCaretLocation(leftText, rightText);
        }

        private void leCpp_GetElementBuilder(ref ElementBuilder builder) {
            builder = Language.GetElementBuilder();
        }

        private void leCpp_FormatRegion(string caption, ref string header, ref string footer) {
            header = string.Format("#pragma region {0}", caption);
            footer = "#pragma endregion";
        }

        private void leCpp_GetIdentifierFromKeyword(ref string keyword) {
            if ((keyword == null) || (keyword.Length == 0))
                return;

            bool insertUnderscore = Language.CheckKeyword(keyword) || Language.IsStandardType(keyword);
            if (!insertUnderscore)
                return;

            keyword = "_" + keyword;
        }
        
        private void leCpp_ImplementInterface(TypeDeclaration type, Interface newInterface) {
            Language.ImplementInterfaceForType(type, newInterface);
        }

        private string leCpp_GetImplementsCode(Interface element, Member member, bool isFirstImplement) {
            return Language.GenerateImplementsCode(element, member, isFirstImplement);
        }

        private string leCpp_GetTokenCategory(Token token) {
            return Language.GetTokenCategory(token);             
        }
        
        private string leCpp_GetElementFullName(IElement element) {
            if (element == null)
                return string.Empty;

            string fullName = element.FullName;
            if ((fullName == null) || (fullName.Length == 0))
                return string.Empty;

            return fullName.Replace(".", "::");
        }
        
        private ITypeLinkClient leCpp_ProvideTypeLinkClient() {
            return Language.GetTypeLinkClient();
        }

        private void leCpp_GetTypeParameterInitializer(string name, ref Expression initializer) {
            if (SolriNex.StrUtil.IsNullOrEmpty(name))
                return;

            Expression zeroExpression = Language.GetZeroExpression();
            TypeCastExpression cast = new TypeCastExpression(new TypeReferenceExpression(name), zeroExpression);
            initializer = cast;
        }

        private void ctxIsRefType_ContextSatisfied(ContextSatisfiedEventArgs ea) {
            if (!ea.Parameters.Contains("Name")) {
                ea.Satisfied = false;
                return;
            }

            string typeName = ea.Parameters["Name"].ValueAsStr;
            typeName = SolriNex.Strings.Expand(typeName);
            if (typeName == null) {
                ea.Satisfied = false;
                return;
            }

            ea.Satisfied = DefaultValueGenerator.IsReferenceType(typeName);
        }

        private void ctxIsRefType_LanguageSupported(LanguageSupportedEventArgs ea) {
            ea.Handled = true;
        }

        private void leCpp_GetNullReferenceExpression(ref Expression expr) {
            expr = Language.GetNullReferenceExpression();
        }

        private string GetReferenceTypeSuffix() {
            if (SolriNex.VSSettings.VersionGreaterThan(VisualStudioVersion.VS2003))
                return "^";
            return "*";
        }

        private string leCpp_GetTypeSuffix(Expression expression, string type) {
            bool isRefType = DefaultValueGenerator.IsReferenceType(type);
            string referenceTypeSuffix = GetReferenceTypeSuffix();
            if (isRefType)
                return referenceTypeSuffix;

            if (expression == null)
                return string.Empty;

            if (expression is ObjectCreationExpression)
                return referenceTypeSuffix;

            return string.Empty;
        }
        
        private Expression leCpp_GetDefaultValueExpression(PrimitiveExpression primitive) {
            return Language.GetDefaultValueExpression(primitive);
        }

        private string leCpp_GetMacroExpansion(SourceFile file, TextDocument document, SourceRange range) {
            if ((file == null) || (file.Project == null) || !(file.Project is CppProjectElement) || (document == null))
                return null;

            string snippet = document.GetText(range);
            string fullPath = document.Path;

            if (snippet == null || snippet == string.Empty)
                return null;

            ISourceReader reader = document.GetSourceReader();
            return MacroExpander.GetMacroText(reader, range.Top, snippet, file, fullPath);
        }

        private void leCpp_ChangeElementSectionVisibility(AccessSpecifiedElement element, MemberVisibility newVisibility) {
            if (element == null)
                return;

            if ((element.Parent != null) && (element.Parent is TypeDeclaration) && element is Member) {
                CppVisibility visibilityHelper = new CppVisibility();
                visibilityHelper.ChangeElementSectionVisibility(element, newVisibility);
            }
            else
                SolriNex.Source.ChangeVisibility(element, newVisibility);
        }

        private void leCpp_CheckNativeType(TypeDeclaration type, ref bool isNative) {
            isNative = (type.ElementType == LanguageElementType.Class) || (type.ElementType == LanguageElementType.Struct);
        }

        private void leCpp_GetObjectTypeReferenceExpression(ref TypeReferenceExpression expr) {
            expr = Language.GetObjectTypeReferenceExpression();
        }

        private static bool IsPointerTypeReference(Expression exp, string fullTypeName) {
            if (exp == null)
                return false;

            if (fullTypeName == "System::String")
                return true;

            if (exp is ObjectCreationExpression)
                return true;

            PrimitiveExpression primitiveExpression = exp as PrimitiveExpression;
            return ((primitiveExpression != null) && primitiveExpression.IsStringLiteral);
        }

        private string leCpp_AddTypeSuffix(LanguageElement element, string fullTypeName, string typeName) {
            Expression exp = element as Expression;
            if (exp == null)
                return typeName;

            string typeSuffix = SolriNex.Language.GetTypeSuffix(exp, fullTypeName);
            ProjectElement proj = SolriNex.Source.ActiveProject;
            if ((proj != null) && proj.HasNativeCompileOptions) {
                if (fullTypeName == "System::String") {
                    typeName = "char";
                }
                typeSuffix = "*";
            }
            bool isReferenceType = IsPointerTypeReference(exp, fullTypeName);
            if (!string.IsNullOrEmpty(typeSuffix) && isReferenceType) {
                bool isRefType = DefaultValueGenerator.IsReferenceType(exp, fullTypeName);
                if (isRefType)
                    return typeName + typeSuffix;
            }
            return typeName;
        }
        
        private SourceRange leCpp_GetLanguageElementCollapsibleRange(LanguageElement element) {
            if (element == null)
                return SourceRange.Empty;

            switch (element.ElementType) {
                case LanguageElementType.Class:
                case LanguageElementType.Struct:
                case LanguageElementType.Method:
                case LanguageElementType.MethodImplementation:
                case LanguageElementType.MethodPrototype:
                case LanguageElementType.Property:
                case LanguageElementType.PropertyAccessorGet:
                case LanguageElementType.PropertyAccessorSet:
                case LanguageElementType.Region:
                    {                    
                        if (element.Document == null)
                            return SourceRange.Empty;
                        SourceRange range = element.NameRange;
                        int startLine = range.End.Line;
                        int startOffset = range.End.Offset;
                        range = element.Range;
                        int endLine = range.End.Line;
                        int endOffset = range.End.Offset;

                        if (element is Method)
                        {
                            SourcePoint paramsEnd = (element as Method).ParamCloseRange.End;
                            startOffset = paramsEnd.Offset;
                        }
                        LanguageElement notInSectionElement = element.NextSibling;
                        if (notInSectionElement != null)
                        {
                            int next = notInSectionElement.Range.Start.Line;
                            if (next - endLine > 1)
                            {
                                endLine = next - 1;
                                endOffset = element.Document.LengthOfLine(endLine) + 1;
                            }
                        }
                        else
                        {
                            LanguageElement parent = element.Parent;
                            if (parent != null)
                            {
                                int next = parent.Range.End.Line;
                                if (next - endLine > 1)
                                {
                                    endLine = next - 1;
                                    endOffset = element.Document.LengthOfLine(endLine) + 1;
                                }
                            }
                        }

                        return new SourceRange(startLine, startOffset, endLine, endOffset);
                    }
                case LanguageElementType.Comment:
                {
                    Comment comment = element as Comment;
                    if (comment == null)
                        return SourceRange.Empty;
                    if (comment.CommentType != CommentType.MultiLine)
                        return SourceRange.Empty;
                    return element.Range;
                }
                case LanguageElementType.XmlDocComment:
                    {
                        return element.Range;
                    }
                default:
                    return SourceRange.Empty;
            }
        }

        private bool leCpp_GetLanguageElementIsCollapsible(LanguageElement element) {
            if (element == null || element.Range.LineCount < 2)
                return false;
            switch (element.ElementType) {
                case LanguageElementType.Class:
                case LanguageElementType.Struct:
                case LanguageElementType.Method:
                case LanguageElementType.MethodImplementation:
                case LanguageElementType.MethodPrototype:
                case LanguageElementType.Property:
                case LanguageElementType.Region:
                case LanguageElementType.XmlDocComment:
                    return true;
                case LanguageElementType.PropertyAccessorGet:
                case LanguageElementType.PropertyAccessorSet:
                    {
                        return element.NodeCount > 0;
                    }
                case LanguageElementType.Comment:
                {
                    Comment comment = element as Comment;
                    if (comment == null)
                        return false;
                    if (comment.CommentType != CommentType.MultiLine)
                        return false;
                    return true;
                }

                default:
                    return false;
            }
        }

        private void leCpp_GetBuiltInTypeWideningConversionTable(out System.Collections.Hashtable conversionTable) {
            conversionTable = Language.GetBuiltInTypeWideningConversionTable();
        }

        private Expression leCpp_GetNullCheckExpression(string valueName) {
            ElementReferenceExpression refExp = new ElementReferenceExpression(valueName);
            Expression nullReferenceExpression = Language.GetNullReferenceExpression();
            Expression nullEqualsValue = new RelationalOperation(refExp, RelationalOperator.Equality, nullReferenceExpression);

            return nullEqualsValue;
        }

        private void leCpp_GetBuiltInTypeNarrowingConversionTable(out System.Collections.Hashtable conversionTable) {
            conversionTable = Language.GetBuiltInTypeNarrowingConversionTable();
        }

        private void leCpp_InheritType(TypeDeclaration type, TypeDeclaration ancestor) {
            Language.InheritType(type, ancestor);
        }
    }
}
