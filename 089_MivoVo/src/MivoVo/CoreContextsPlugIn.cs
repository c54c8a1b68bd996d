/*
 * Creates the plug-in's context providers and sets their descriptions, provider names, parameters,
 * registration flags and ContextSatisfied handlers.
 */
using System;

using System.Windows.Forms;
using System.ComponentModel;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Extensions;
using DevExpress.SolriNex.StructuralParser;
using Debug = System.Diagnostics.Debug;
using System.Runtime.InteropServices;

namespace MivoVo
{
    public partial class CoreContextsPlugIn : StandardPlugIn
    {
        /// <summary>
        /// Providers and the plug-in stay between BeginInit and EndInit while their properties and
        /// parameters are set.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CoreContextsPlugIn));
            Parameter parameter1 = new Parameter(new BooleanParameterType());
            Parameter parameter2 = new Parameter(new BooleanParameterType());
            Parameter parameter3 = new Parameter(new StringParameterType());
            Parameter parameter4 = new Parameter(new StringParameterType());
            Parameter parameter5 = new Parameter(new StringParameterType());
            Parameter parameter6 = new Parameter(new StringParameterType());
            Parameter parameter7 = new Parameter(new StringParameterType());
            Parameter parameter8 = new Parameter(new StringParameterType());
            Parameter parameter9 = new Parameter(new StringParameterType());
            Parameter parameter10 = new Parameter(new StringParameterType());
            Parameter parameter11 = new Parameter(new StringParameterType());
            Parameter parameter12 = new Parameter(new StringParameterType());
            Parameter parameter13 = new Parameter(new StringParameterType());
            Parameter parameter14 = new Parameter(new StringParameterType());
            Parameter parameter15 = new Parameter(new StringParameterType());
            Parameter parameter16 = new Parameter(new StringParameterType());
            Parameter parameter17 = new Parameter(new StringParameterType());
            Parameter parameter18 = new Parameter(new StringParameterType());
            Parameter parameter19 = new Parameter(new StringParameterType());
            Parameter parameter20 = new Parameter(new StringParameterType());
            Parameter parameter21 = new Parameter(new StringParameterType());
            Parameter parameter22 = new Parameter(new StringParameterType());
            Parameter parameter23 = new Parameter(new StringParameterType());
            Parameter parameter24 = new Parameter(new StringParameterType());
            Parameter parameter25 = new Parameter(new StringParameterType());
            Parameter parameter26 = new Parameter(new StringParameterType());
            Parameter parameter27 = new Parameter(new StringParameterType());
            Parameter parameter28 = new Parameter(new StringParameterType());
            Parameter parameter29 = new Parameter(new StringParameterType());
            Parameter parameter30 = new Parameter(new StringParameterType());
            Parameter parameter31 = new Parameter(new StringParameterType());
            Parameter parameter32 = new Parameter(new StringParameterType());
            Parameter parameter33 = new Parameter(new BooleanParameterType());
            Parameter parameter34 = new Parameter(new StringParameterType());
            Parameter parameter35 = new Parameter(new StringParameterType());
            Parameter parameter36 = new Parameter(new StringParameterType());
            Parameter parameter37 = new Parameter(new StringParameterType());
            Parameter parameter38 = new Parameter(new StringParameterType());
            Parameter parameter39 = new Parameter(new StringParameterType());
            Parameter parameter40 = new Parameter(new StringParameterType());
            Parameter parameter41 = new Parameter(new StringParameterType());
            Parameter parameter42 = new Parameter(new StringParameterType());
            Parameter parameter43 = new Parameter(new StringParameterType());
            Parameter parameter44 = new Parameter(new StringParameterType());
            Parameter parameter45 = new Parameter(new StringParameterType());
            Parameter parameter46 = new Parameter(new StringParameterType());
            Parameter parameter47 = new Parameter(new StringParameterType());
            Parameter parameter48 = new Parameter(new StringParameterType());
            Parameter parameter49 = new Parameter(new StringParameterType());
            Parameter parameter50 = new Parameter(new StringParameterType());
            this.ctxCodeInClass = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxCodeInMethod = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxEndOfLine = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxInString = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxInComment = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxInConstructor = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxInDestructor = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxInProperty = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxEmptyLine = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxInCodeBlock = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxInPropertyAccessor = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxInStruct = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxInInterface = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxInClassStructOrInterface = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxFocusToolClassView = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxFocusToolAutos = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxFocusToolOther = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxFocusToolSolution = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxFocusToolOutput = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxFocusToolTaskList = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxFocusToolProperty = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxFocusToolFindResults = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxFocusToolWatch = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxFocusToolLocals = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxFocusToolCallStack = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxFocusToolBreakpoints = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxFocusToolCommand = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxFocusDocCodeEditor = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxFocusDocFormDesigner = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxFocusDocHTMLView = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxFocusDocHTMLDesigner = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxFocusDocXMLView = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxFocusDocXMLDataView = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxFocusDocXmlSchemaView = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxFocusDocWebBrowser = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxFocusDocImages = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxFocusDocOther = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxIntellassistActive = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxFocusModalDialog = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxToolDocumentOutline = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxFocusToolRunningDocuments = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxFocusToolThreadView = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxToolToolBox = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxSelectionNone = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxSelectionPartial = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxSelectionWholeLine = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxSelectionMultiLine = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxInParameter = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxInAttribute = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxIsIdentifierDeclared = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxIsIntellisenseActive = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxIsMethodDeclared = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxIsPropertyDeclared = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxInParens = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxIsTipWindowActive = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxInEnum = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxIsMenuActive = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxCharRightIs = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxCharLeftis = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxRightTextContains = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxLeftTextContains = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxCursorInWhiteSpace = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxCSharpActive = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxBasicActive = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxCPlusCPlus = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxXmlHtml = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxLanguageMatches = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxTypesMatch = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxHasBoolean = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxHasString = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxHasInteger = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxHasType = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxHasIdentifier = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxLeftTextMatchesRegEx = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxRightTextMatchesRegEx = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxInXmlDocComment = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxActiveLanguageSupported = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxCaretInVirtualSpace = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxInExpression = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxIsKeyword = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxWaitingForSecondKeyOfChord = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxDesignMode = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxDebugMode = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxVSVersion2002 = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxVSVersion2003 = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxVSVersion2005 = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxInDelegateDeclaration = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxInDelegateParameters = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxInParameterBlock = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxAfterNonWhiteSpace = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxAtRegionStart = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxAtRegionEnd = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxHasEnum = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxInCodeSnippetField = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxIncrementalSearchActive = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxOnFirstLine = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxOnLastLine = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxHasIdentifierWithProperty = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxDeclaresLocal = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxDeclaresMember = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxHasMember = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxInheritsFrom = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxClipboardImplements = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxEnumerableTypeIsObject = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxInStaticClass = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxHasStaticInitializer = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxConstructorHasParameter = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxInMethodBlock = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxHasStaticMember = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxIsNamespaceReferenced = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxIsBuiltInType = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxIsDisposable = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxIsValueType = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxInSwitch = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxInCase = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxDeclaresLocalOfType = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxBlockFollowsCaret = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxImeCompositionActive = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxIsNativeApp = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxIsManagedApp = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxHasArrayType = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxAssemblyReferenced = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxInStaticMember = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxFirstCharacterIsUppercase = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxInIdentifier = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxSelectionName = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxBeforeFirstChar = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxAtCompilerDirective = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxNeedsIndenting = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxInEvent = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxInEventAccessor = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxInUsingExpression = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxInXPOPersistentClass = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxInFieldInitializer = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxProjectIsWPF = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxFileIsWPF = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxAppearsToDeclare = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxSelectionEquals = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxVSVersion2008 = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxReferences = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxParentIs = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxXmlInSection = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxInBreakableLoop = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxHasMultipleLines = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxHasMethodName = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxHasImplicitVariableName = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxInStaticType = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxAnalysisTypeImplements = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxInsideMember = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxInsideType = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxInsideNamespace = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxHasIdentifierWithMethod = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxIsSealedType = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxAnalysisAssignmentExist = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxCodeFixUIIsActive = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxInPreprocessorDirective = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxAnalysisExpectingAssignment = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxInStyleCss = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxIsNAntProjectFile = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxCodeIssuesZoomWindowIsActive = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxInNAntProject = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxInNAntTarget = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxInNAntTask = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxInNAntTaskAttribute = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.ctxCodeInClass)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxCodeInMethod)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxEndOfLine)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInString)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInComment)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInConstructor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInDestructor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInProperty)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxEmptyLine)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInCodeBlock)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInPropertyAccessor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInStruct)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInInterface)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInClassStructOrInterface)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxFocusToolClassView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxFocusToolAutos)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxFocusToolOther)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxFocusToolSolution)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxFocusToolOutput)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxFocusToolTaskList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxFocusToolProperty)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxFocusToolFindResults)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxFocusToolWatch)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxFocusToolLocals)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxFocusToolCallStack)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxFocusToolBreakpoints)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxFocusToolCommand)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxFocusDocCodeEditor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxFocusDocFormDesigner)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxFocusDocHTMLView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxFocusDocHTMLDesigner)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxFocusDocXMLView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxFocusDocXMLDataView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxFocusDocXmlSchemaView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxFocusDocWebBrowser)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxFocusDocImages)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxFocusDocOther)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxIntellassistActive)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxFocusModalDialog)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxToolDocumentOutline)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxFocusToolRunningDocuments)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxFocusToolThreadView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxToolToolBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxSelectionNone)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxSelectionPartial)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxSelectionWholeLine)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxSelectionMultiLine)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInParameter)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInAttribute)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxIsIdentifierDeclared)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxIsIntellisenseActive)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxIsMethodDeclared)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxIsPropertyDeclared)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInParens)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxIsTipWindowActive)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInEnum)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxIsMenuActive)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxCharRightIs)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxCharLeftis)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxRightTextContains)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxLeftTextContains)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxCursorInWhiteSpace)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxCSharpActive)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxBasicActive)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxCPlusCPlus)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxXmlHtml)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxLanguageMatches)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxTypesMatch)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxHasBoolean)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxHasString)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxHasInteger)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxHasType)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxHasIdentifier)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxLeftTextMatchesRegEx)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxRightTextMatchesRegEx)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInXmlDocComment)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxActiveLanguageSupported)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxCaretInVirtualSpace)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInExpression)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxIsKeyword)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxWaitingForSecondKeyOfChord)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxDesignMode)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxDebugMode)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxVSVersion2002)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxVSVersion2003)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxVSVersion2005)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInDelegateDeclaration)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInDelegateParameters)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInParameterBlock)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxAfterNonWhiteSpace)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxAtRegionStart)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxAtRegionEnd)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxHasEnum)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInCodeSnippetField)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxIncrementalSearchActive)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxOnFirstLine)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxOnLastLine)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxHasIdentifierWithProperty)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxDeclaresLocal)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxDeclaresMember)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxHasMember)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInheritsFrom)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxClipboardImplements)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxEnumerableTypeIsObject)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInStaticClass)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxHasStaticInitializer)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxConstructorHasParameter)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInMethodBlock)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxHasStaticMember)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxIsNamespaceReferenced)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxIsBuiltInType)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxIsDisposable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxIsValueType)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInSwitch)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInCase)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxDeclaresLocalOfType)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxBlockFollowsCaret)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxImeCompositionActive)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxIsNativeApp)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxIsManagedApp)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxHasArrayType)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxAssemblyReferenced)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInStaticMember)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxFirstCharacterIsUppercase)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInIdentifier)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxSelectionName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxBeforeFirstChar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxAtCompilerDirective)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxNeedsIndenting)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInEvent)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInEventAccessor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInUsingExpression)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInXPOPersistentClass)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInFieldInitializer)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxProjectIsWPF)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxFileIsWPF)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxAppearsToDeclare)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxSelectionEquals)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxVSVersion2008)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxReferences)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxParentIs)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxXmlInSection)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInBreakableLoop)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxHasMultipleLines)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxHasMethodName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxHasImplicitVariableName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInStaticType)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxAnalysisTypeImplements)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInsideMember)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInsideType)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInsideNamespace)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxHasIdentifierWithMethod)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxIsSealedType)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxAnalysisAssignmentExist)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxCodeFixUIIsActive)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInPreprocessorDirective)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxAnalysisExpectingAssignment)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInStyleCss)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxIsNAntProjectFile)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxCodeIssuesZoomWindowIsActive)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInNAntProject)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInNAntTarget)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInNAntTask)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInNAntTaskAttribute)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // ctxCodeInClass
            // 
            this.ctxCodeInClass.Description = "Satisfied when the editor caret is inside a class.";
            this.ctxCodeInClass.ProviderName = "Editor\\Code\\InClass";
            this.ctxCodeInClass.Register = true;
            this.ctxCodeInClass.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxCodeInClass_ContextSatisfied);
            // 
            // ctxCodeInMethod
            // 
            this.ctxCodeInMethod.Description = "Satisfied when the editor caret is inside a method.";
            this.ctxCodeInMethod.ProviderName = "Editor\\Code\\InMethod";
            this.ctxCodeInMethod.Register = true;
            this.ctxCodeInMethod.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxCodeInMethod_ContextSatisfied);
            // 
            // ctxEndOfLine
            // 
            this.ctxEndOfLine.Description = resources.GetString("ctxEndOfLine.Description");
            this.ctxEndOfLine.DisplayName = "Editor\\Line\\At End Of Line";
            parameter1.DefaultValue = true;
            parameter1.Description = null;
            parameter1.Name = "TreatSelectionAsEmptyText";
            parameter1.Optional = true;
            this.ctxEndOfLine.Parameters.Add(parameter1);
            this.ctxEndOfLine.ProviderName = "Editor\\Line\\AtEndOfLine";
            this.ctxEndOfLine.Register = true;
            this.ctxEndOfLine.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxEndOfLine_ContextSatisfied);
            // 
            // ctxInString
            // 
            this.ctxInString.Description = "Satisfied when the editor caret is inside a string.";
            this.ctxInString.ProviderName = "Editor\\Code\\InString";
            this.ctxInString.Register = true;
            this.ctxInString.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxInString_ContextSatisfied);
            // 
            // ctxInComment
            // 
            this.ctxInComment.Description = "Satisfied when the editor caret is inside a comment.";
            this.ctxInComment.ProviderName = "Editor\\Code\\InComment";
            this.ctxInComment.Register = true;
            this.ctxInComment.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxInComment_ContextSatisfied);
            // 
            // ctxInConstructor
            // 
            this.ctxInConstructor.Description = "Satisfied when the editor caret is inside a constructor.";
            this.ctxInConstructor.ProviderName = "Editor\\Code\\InConstructor";
            this.ctxInConstructor.Register = true;
            this.ctxInConstructor.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxInConstructor_ContextSatisfied);
            // 
            // ctxInDestructor
            // 
            this.ctxInDestructor.Description = "Satisfied when the editor caret is inside a destructor.";
            this.ctxInDestructor.ProviderName = "Editor\\Code\\InDestructor";
            this.ctxInDestructor.Register = true;
            this.ctxInDestructor.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxInDestructor_ContextSatisfied);
            // 
            // ctxInProperty
            // 
            this.ctxInProperty.Description = "Satisfied when the editor caret is inside a property.";
            this.ctxInProperty.ProviderName = "Editor\\Code\\InProperty";
            this.ctxInProperty.Register = true;
            this.ctxInProperty.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxInProperty_ContextSatisfied);
            // 
            // ctxEmptyLine
            // 
            this.ctxEmptyLine.Description = resources.GetString("ctxEmptyLine.Description");
            this.ctxEmptyLine.DisplayName = "Editor\\Line\\On Empty Line";
            parameter2.DefaultValue = true;
            parameter2.Description = null;
            parameter2.Name = "TreatSelectionAsEmptyText";
            parameter2.Optional = true;
            this.ctxEmptyLine.Parameters.Add(parameter2);
            this.ctxEmptyLine.ProviderName = "Editor\\Line\\OnEmptyLine";
            this.ctxEmptyLine.Register = true;
            this.ctxEmptyLine.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxEmptyLine_ContextSatisfied);
            // 
            // ctxInCodeBlock
            // 
            this.ctxInCodeBlock.Description = "Satisfied when the editor caret is inside a method or property, but not inside a" +
                " string or comment.";
            this.ctxInCodeBlock.ProviderName = "Editor\\Code\\InCodeBlock";
            this.ctxInCodeBlock.Register = true;
            this.ctxInCodeBlock.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxInCodeBlock_ContextSatisfied);
            // 
            // ctxInPropertyAccessor
            // 
            this.ctxInPropertyAccessor.Description = "Satisfied when the editor caret is inside a property get or set accessor.";
            this.ctxInPropertyAccessor.ProviderName = "Editor\\Code\\InPropertyAccessor";
            this.ctxInPropertyAccessor.Register = true;
            this.ctxInPropertyAccessor.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxInPropertyAccessor_ContextSatisfied);
            // 
            // ctxInStruct
            // 
            this.ctxInStruct.Description = "Satisfied when the editor caret is inside a struct.";
            this.ctxInStruct.ProviderName = "Editor\\Code\\InStruct";
            this.ctxInStruct.Register = true;
            this.ctxInStruct.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxInStruct_ContextSatisfied);
            // 
            // ctxInInterface
            // 
            this.ctxInInterface.Description = "Satisfied when the editor caret is inside an interface.";
            this.ctxInInterface.ProviderName = "Editor\\Code\\InInterface";
            this.ctxInInterface.Register = true;
            this.ctxInInterface.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxInInterface_ContextSatisfied);
            // 
            // ctxInClassStructOrInterface
            // 
            this.ctxInClassStructOrInterface.Description = "Satisfied when the editor caret is inside a class, struct, or interface.";
            this.ctxInClassStructOrInterface.ProviderName = "Editor\\Code\\InType";
            this.ctxInClassStructOrInterface.Register = true;
            this.ctxInClassStructOrInterface.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxInClassStructOrInterface_ContextSatisfied);
            // 
            // ctxFocusToolClassView
            // 
            this.ctxFocusToolClassView.Description = "Satisfied when the Class View window has focus.";
            this.ctxFocusToolClassView.ProviderName = "Focus\\Tool Windows\\Class View";
            this.ctxFocusToolClassView.Register = false;
            this.ctxFocusToolClassView.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxFocusToolClassView_ContextSatisfied);
            // 
            // ctxFocusToolAutos
            // 
            this.ctxFocusToolAutos.Description = "Satisfied when the Autos window has focus.";
            this.ctxFocusToolAutos.ProviderName = "Focus\\Tool Windows\\Autos";
            this.ctxFocusToolAutos.Register = true;
            this.ctxFocusToolAutos.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxFocusToolAutos_ContextSatisfied);
            // 
            // ctxFocusToolOther
            // 
            this.ctxFocusToolOther.Description = "Satisfied when an unidentified tool window has focus.";
            this.ctxFocusToolOther.ProviderName = "Focus\\Tool Windows\\Other ToolWindow";
            this.ctxFocusToolOther.Register = true;
            this.ctxFocusToolOther.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxFocusToolOther_ContextSatisfied);
            // 
            // ctxFocusToolSolution
            // 
            this.ctxFocusToolSolution.Description = "Satisfied when the Solution Explorer has focus.";
            this.ctxFocusToolSolution.ProviderName = "Focus\\Tool Windows\\Solution Explorer";
            this.ctxFocusToolSolution.Register = true;
            this.ctxFocusToolSolution.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxFocusToolSolution_ContextSatisfied);
            // 
            // ctxFocusToolOutput
            // 
            this.ctxFocusToolOutput.Description = "Satisfied when the Output window has focus.";
            this.ctxFocusToolOutput.ProviderName = "Focus\\Tool Windows\\Output";
            this.ctxFocusToolOutput.Register = true;
            this.ctxFocusToolOutput.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxFocusToolOutput_ContextSatisfied);
            // 
            // ctxFocusToolTaskList
            // 
            this.ctxFocusToolTaskList.Description = "Satisfied when the Task List window has focus.";
            this.ctxFocusToolTaskList.ProviderName = "Focus\\Tool Windows\\Task List";
            this.ctxFocusToolTaskList.Register = true;
            this.ctxFocusToolTaskList.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxFocusToolTaskList_ContextSatisfied);
            // 
            // ctxFocusToolProperty
            // 
            this.ctxFocusToolProperty.Description = "Satisfied when the Property Browser has focus.";
            this.ctxFocusToolProperty.ProviderName = "Focus\\Tool Windows\\Property Inspector";
            this.ctxFocusToolProperty.Register = true;
            this.ctxFocusToolProperty.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxFocusToolProperty_ContextSatisfied);
            // 
            // ctxFocusToolFindResults
            // 
            this.ctxFocusToolFindResults.Description = "Satisfied when the Find Results window has focus.";
            this.ctxFocusToolFindResults.ProviderName = "Focus\\Tool Windows\\Find Results";
            this.ctxFocusToolFindResults.Register = true;
            this.ctxFocusToolFindResults.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxFocusToolFindResults_ContextSatisfied);
            // 
            // ctxFocusToolWatch
            // 
            this.ctxFocusToolWatch.Description = "Satisfied when the Watch window has focus.";
            this.ctxFocusToolWatch.ProviderName = "Focus\\Tool Windows\\Debug Windows\\Watch";
            this.ctxFocusToolWatch.Register = true;
            this.ctxFocusToolWatch.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxFocusToolWatch_ContextSatisfied);
            // 
            // ctxFocusToolLocals
            // 
            this.ctxFocusToolLocals.Description = "Satisfied when the Locals window has focus.";
            this.ctxFocusToolLocals.ProviderName = "Focus\\Tool Windows\\Debug Windows\\Locals";
            this.ctxFocusToolLocals.Register = true;
            this.ctxFocusToolLocals.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxFocusToolLocals_ContextSatisfied);
            // 
            // ctxFocusToolCallStack
            // 
            this.ctxFocusToolCallStack.Description = "Satisfied when the Call Stack has focus.";
            this.ctxFocusToolCallStack.ProviderName = "Focus\\Tool Windows\\Debug Windows\\Call Stack";
            this.ctxFocusToolCallStack.Register = true;
            this.ctxFocusToolCallStack.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxFocusToolCallStack_ContextSatisfied);
            // 
            // ctxFocusToolBreakpoints
            // 
            this.ctxFocusToolBreakpoints.Description = "Satisfied when the Breakpoints tool window has focus.";
            this.ctxFocusToolBreakpoints.ProviderName = "Focus\\Tool Windows\\Debug Windows\\Breakpoints";
            this.ctxFocusToolBreakpoints.Register = false;
            this.ctxFocusToolBreakpoints.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxFocusToolBreakpoints_ContextSatisfied);
            // 
            // ctxFocusToolCommand
            // 
            this.ctxFocusToolCommand.Description = "Satisfied when the Command window has focus.";
            this.ctxFocusToolCommand.ProviderName = "Focus\\Tool Windows\\Debug Windows\\Command";
            this.ctxFocusToolCommand.Register = true;
            this.ctxFocusToolCommand.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxFocusToolCommand_ContextSatisfied);
            // 
            // ctxFocusDocCodeEditor
            // 
            this.ctxFocusDocCodeEditor.Description = "Satisfied when the source code editor has focus.";
            this.ctxFocusDocCodeEditor.ProviderName = "Focus\\Documents\\Source\\Code Editor";
            this.ctxFocusDocCodeEditor.Register = true;
            this.ctxFocusDocCodeEditor.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxFocusDocCodeEditor_ContextSatisfied);
            // 
            // ctxFocusDocFormDesigner
            // 
            this.ctxFocusDocFormDesigner.Description = "Satisfied when the Form Designer has focus.";
            this.ctxFocusDocFormDesigner.ProviderName = "Focus\\Documents\\Source\\Form Designer";
            this.ctxFocusDocFormDesigner.Register = true;
            this.ctxFocusDocFormDesigner.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxFocusDocFormDesigner_ContextSatisfied);
            // 
            // ctxFocusDocHTMLView
            // 
            this.ctxFocusDocHTMLView.Description = "Satisfied when an HTML view has focus.";
            this.ctxFocusDocHTMLView.ProviderName = "Focus\\Documents\\HTML\\HTML View";
            this.ctxFocusDocHTMLView.Register = true;
            this.ctxFocusDocHTMLView.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxFocusDocHTMLView_ContextSatisfied);
            // 
            // ctxFocusDocHTMLDesigner
            // 
            this.ctxFocusDocHTMLDesigner.Description = "Satisfied when an HTML designer has focus.";
            this.ctxFocusDocHTMLDesigner.ProviderName = "Focus\\Documents\\HTML\\HTML Designer";
            this.ctxFocusDocHTMLDesigner.Register = true;
            this.ctxFocusDocHTMLDesigner.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxFocusDocHTMLDesigner_ContextSatisfied);
            // 
            // ctxFocusDocXMLView
            // 
            this.ctxFocusDocXMLView.Description = "Satisfied when an XML view has focus.";
            this.ctxFocusDocXMLView.ProviderName = "Focus\\Documents\\XML\\XML View";
            this.ctxFocusDocXMLView.Register = false;
            this.ctxFocusDocXMLView.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxFocusDocXMLView_ContextSatisfied);
            // 
            // ctxFocusDocXMLDataView
            // 
            this.ctxFocusDocXMLDataView.Description = "Satisfied when an XML Data View has focus.";
            this.ctxFocusDocXMLDataView.ProviderName = "Focus\\Documents\\XML\\XML Data View";
            this.ctxFocusDocXMLDataView.Register = false;
            this.ctxFocusDocXMLDataView.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxFocusDocXMLDataView_ContextSatisfied);
            // 
            // ctxFocusDocXmlSchemaView
            // 
            this.ctxFocusDocXmlSchemaView.Description = "Satisfied when an XML Schema view has focus.";
            this.ctxFocusDocXmlSchemaView.ProviderName = "Focus\\Documents\\XML\\XML Schema View";
            this.ctxFocusDocXmlSchemaView.Register = false;
            this.ctxFocusDocXmlSchemaView.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxFocusDocXmlSchemaView_ContextSatisfied);
            // 
            // ctxFocusDocWebBrowser
            // 
            this.ctxFocusDocWebBrowser.Description = "Satisfied when the web browser has focus.";
            this.ctxFocusDocWebBrowser.ProviderName = "Focus\\Documents\\Web Browser";
            this.ctxFocusDocWebBrowser.Register = false;
            this.ctxFocusDocWebBrowser.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxFocusDocWebBrowser_ContextSatisfied);
            // 
            // ctxFocusDocImages
            // 
            this.ctxFocusDocImages.Description = "Satisfied when an image editor has focus.";
            this.ctxFocusDocImages.ProviderName = "Focus\\Documents\\Images";
            this.ctxFocusDocImages.Register = false;
            this.ctxFocusDocImages.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxFocusDocImages_ContextSatisfied);
            // 
            // ctxFocusDocOther
            // 
            this.ctxFocusDocOther.Description = "Satisfied when an unidentified document window has focus.";
            this.ctxFocusDocOther.ProviderName = "Focus\\Documents\\Other Document";
            this.ctxFocusDocOther.Register = false;
            this.ctxFocusDocOther.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxFocusDocOther_ContextSatisfied);
            // 
            // ctxIntellassistActive
            // 
            this.ctxIntellassistActive.Description = "Satisfied when the ZenmeRix Intellassist feature is active.";
            this.ctxIntellassistActive.ProviderName = "System\\Intellassist Active";
            this.ctxIntellassistActive.Register = true;
            this.ctxIntellassistActive.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxIntellassistActive_ContextSatisfied);
            // 
            // ctxFocusModalDialog
            // 
            this.ctxFocusModalDialog.Description = "Satisfied when a modal dialog has focus.";
            this.ctxFocusModalDialog.ProviderName = "Focus\\Modal Dialog";
            this.ctxFocusModalDialog.Register = true;
            this.ctxFocusModalDialog.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxFocusModalDialog_ContextSatisfied);
            // 
            // ctxToolDocumentOutline
            // 
            this.ctxToolDocumentOutline.Description = "Satisfied when the Document Outline window has focus.";
            this.ctxToolDocumentOutline.ProviderName = "Focus\\Tool Windows\\Document Outline";
            this.ctxToolDocumentOutline.Register = true;
            this.ctxToolDocumentOutline.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxToolDocumentOutline_ContextSatisfied);
            // 
            // ctxFocusToolRunningDocuments
            // 
            this.ctxFocusToolRunningDocuments.Description = "Satisfied when the Running Documents window has focus.";
            this.ctxFocusToolRunningDocuments.ProviderName = "Focus\\Tool Windows\\Running Documents";
            this.ctxFocusToolRunningDocuments.Register = true;
            this.ctxFocusToolRunningDocuments.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxFocusToolRunningDocuments_ContextSatisfied);
            // 
            // ctxFocusToolThreadView
            // 
            this.ctxFocusToolThreadView.Description = "Satisfied when the Thread View has focus.";
            this.ctxFocusToolThreadView.ProviderName = "Focus\\Tool Windows\\Debug Windows\\Thread View";
            this.ctxFocusToolThreadView.Register = true;
            this.ctxFocusToolThreadView.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxFocusToolThreadView_ContextSatisfied);
            // 
            // ctxToolToolBox
            // 
            this.ctxToolToolBox.Description = "Satisfied when the Toolbox window has focus.";
            this.ctxToolToolBox.ProviderName = "Focus\\Tool Windows\\Tool Box";
            this.ctxToolToolBox.Register = true;
            this.ctxToolToolBox.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxToolToolBox_ContextSatisfied);
            // 
            // ctxSelectionNone
            // 
            this.ctxSelectionNone.Description = "Satisfied when there is no selection in the editor.";
            this.ctxSelectionNone.ProviderName = "Editor\\Selection\\No Selection";
            this.ctxSelectionNone.Register = true;
            this.ctxSelectionNone.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxSelectionNone_ContextSatisfied);
            // 
            // ctxSelectionPartial
            // 
            this.ctxSelectionPartial.Description = "Satisfied when the current selection in the editor extends a portion of a single" +
                " line of code.";
            this.ctxSelectionPartial.ProviderName = "Editor\\Selection\\Any Selection\\Line Fragment";
            this.ctxSelectionPartial.Register = true;
            this.ctxSelectionPartial.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxSelectionPartial_ContextSatisfied);
            // 
            // ctxSelectionWholeLine
            // 
            this.ctxSelectionWholeLine.Description = resources.GetString("ctxSelectionWholeLine.Description");
            this.ctxSelectionWholeLine.ProviderName = "Editor\\Selection\\Any Selection\\Whole Line";
            this.ctxSelectionWholeLine.Register = true;
            this.ctxSelectionWholeLine.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxSelectionWholeLine_ContextSatisfied);
            // 
            // ctxSelectionMultiLine
            // 
            this.ctxSelectionMultiLine.Description = "Satisfied when the current selection in the editor extends across two or more li" +
                "nes.";
            this.ctxSelectionMultiLine.ProviderName = "Editor\\Selection\\Any Selection\\Multiple Lines";
            this.ctxSelectionMultiLine.Register = true;
            this.ctxSelectionMultiLine.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxSelectionMultiLine_ContextSatisfied);
            // 
            // ctxInParameter
            // 
            this.ctxInParameter.Description = "Satisfied when the editor caret is inside a parameter to a method.";
            this.ctxInParameter.ProviderName = "Editor\\Code\\InParameter";
            this.ctxInParameter.Register = true;
            this.ctxInParameter.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxInParameter_ContextSatisfied);
            // 
            // ctxInAttribute
            // 
            this.ctxInAttribute.Description = "Satisfied when the editor caret is inside an attribute.";
            this.ctxInAttribute.ProviderName = "Editor\\Code\\InAttribute";
            this.ctxInAttribute.Register = true;
            this.ctxInAttribute.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxInAttribute_ContextSatisfied);
            // 
            // ctxIsIdentifierDeclared
            // 
            this.ctxIsIdentifierDeclared.Description = "Satisfied if the specified identifier (passed as a parameter to this context) is" +
                " declared.";
            parameter3.DefaultValue = "";
            parameter3.Description = "The name of the identifier the check.";
            parameter3.Name = "identifierName";
            parameter3.Optional = false;
            this.ctxIsIdentifierDeclared.Parameters.Add(parameter3);
            this.ctxIsIdentifierDeclared.ProviderName = "Editor\\Code\\Is Declared\\Identifier";
            this.ctxIsIdentifierDeclared.Register = true;
            this.ctxIsIdentifierDeclared.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxIsIdentifierDeclared_ContextSatisfied);
            // 
            // ctxIsIntellisenseActive
            // 
            this.ctxIsIntellisenseActive.Description = "Satisfied when Visual Studio\'s Intellisense is active.";
            this.ctxIsIntellisenseActive.ProviderName = "System\\Intellisense Active";
            this.ctxIsIntellisenseActive.Register = true;
            this.ctxIsIntellisenseActive.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxIsIntellisenseActive_ContextSatisfied);
            // 
            // ctxIsMethodDeclared
            // 
            this.ctxIsMethodDeclared.Description = "Satisfied when the specified method (passed as a parameter to this context) is d" +
                "eclared.";
            parameter4.DefaultValue = "";
            parameter4.Description = "The name of the method to check for.";
            parameter4.Name = "methodName";
            parameter4.Optional = false;
            this.ctxIsMethodDeclared.Parameters.Add(parameter4);
            this.ctxIsMethodDeclared.ProviderName = "Editor\\Code\\Is Declared\\Method";
            this.ctxIsMethodDeclared.Register = true;
            this.ctxIsMethodDeclared.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxIsMethodDeclared_ContextSatisfied);
            // 
            // ctxIsPropertyDeclared
            // 
            this.ctxIsPropertyDeclared.Description = "Satisfied when the specified property (passed as a parameter to this context) de" +
                "clared.";
            parameter5.DefaultValue = "";
            parameter5.Description = "The name of the property to check for.";
            parameter5.Name = "propertyName";
            parameter5.Optional = false;
            this.ctxIsPropertyDeclared.Parameters.Add(parameter5);
            this.ctxIsPropertyDeclared.ProviderName = "Editor\\Code\\Is Declared\\Property";
            this.ctxIsPropertyDeclared.Register = true;
            this.ctxIsPropertyDeclared.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxIsPropertyDeclared_ContextSatisfied);
            // 
            // ctxInParens
            // 
            this.ctxInParens.Description = "Satisfied when the editor caret is inside parentheses.";
            this.ctxInParens.ProviderName = "Editor\\Line\\InParens";
            this.ctxInParens.Register = true;
            this.ctxInParens.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxInParens_ContextSatisfied);
            // 
            // ctxIsTipWindowActive
            // 
            this.ctxIsTipWindowActive.Description = "Satisfied when a Visual Studio tool tip window is active.";
            this.ctxIsTipWindowActive.ProviderName = "System\\Tip Window Active";
            this.ctxIsTipWindowActive.Register = true;
            this.ctxIsTipWindowActive.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxIsTipWindowActive_ContextSatisfied);
            // 
            // ctxInEnum
            // 
            this.ctxInEnum.Description = "Satisfied when the editor caret is inside an enum declaration.";
            this.ctxInEnum.ProviderName = "Editor\\Code\\InEnum";
            this.ctxInEnum.Register = true;
            this.ctxInEnum.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxInEnum_ContextSatisfied);
            // 
            // ctxIsMenuActive
            // 
            this.ctxIsMenuActive.Description = "Satisfied when any menu is active in Visual Studio.";
            this.ctxIsMenuActive.ProviderName = "System\\Menu Active";
            this.ctxIsMenuActive.Register = true;
            this.ctxIsMenuActive.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxIsMenuActive_ContextSatisfied);
            // 
            // ctxCharRightIs
            // 
            this.ctxCharRightIs.Description = "Satisfied if the character to the right of the caret is the same as the specifi" +
                "ed character (passed as a parameter to this context). ";
            parameter6.DefaultValue = "";
            parameter6.Description = "The character to test against.";
            parameter6.Name = "character";
            parameter6.Optional = false;
            this.ctxCharRightIs.Parameters.Add(parameter6);
            this.ctxCharRightIs.ProviderName = "Editor\\Line\\Char Right Is";
            this.ctxCharRightIs.Register = true;
            this.ctxCharRightIs.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxCharRightIs_ContextSatisfied);
            // 
            // ctxCharLeftis
            // 
            this.ctxCharLeftis.Description = "Satisfied when the character to the left of the editor caret matches the specifi" +
                "ed character (passed as a parameter to this context). ";
            parameter7.DefaultValue = "";
            parameter7.Description = "The character to test against.";
            parameter7.Name = "character";
            parameter7.Optional = false;
            this.ctxCharLeftis.Parameters.Add(parameter7);
            this.ctxCharLeftis.ProviderName = "Editor\\Line\\Char Left Is";
            this.ctxCharLeftis.Register = true;
            this.ctxCharLeftis.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxCharLeftis_ContextSatisfied);
            // 
            // ctxRightTextContains
            // 
            this.ctxRightTextContains.Description = "Satisfied when the text to the right of the caret contains the specified text (p" +
                "assed as a parameter to this context). ";
            parameter8.DefaultValue = "";
            parameter8.Description = "The text to find on the code line,  right of the editor caret.";
            parameter8.Name = "searchText";
            parameter8.Optional = false;
            this.ctxRightTextContains.Parameters.Add(parameter8);
            this.ctxRightTextContains.ProviderName = "Editor\\Line\\Right Text Contains";
            this.ctxRightTextContains.Register = true;
            this.ctxRightTextContains.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxRightTextContains_ContextSatisfied);
            // 
            // ctxLeftTextContains
            // 
            this.ctxLeftTextContains.Description = "Satisfied when the text to the left of the caret contains the specified text (pa" +
                "ssed as a parameter to this context). ";
            parameter9.DefaultValue = "";
            parameter9.Description = "The text to find on the code line, left of the editor caret.";
            parameter9.Name = "searchText";
            parameter9.Optional = false;
            this.ctxLeftTextContains.Parameters.Add(parameter9);
            this.ctxLeftTextContains.ProviderName = "Editor\\Line\\Left Text Contains";
            this.ctxLeftTextContains.Register = true;
            this.ctxLeftTextContains.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxLeftTextContains_ContextSatisfied);
            // 
            // ctxCursorInWhiteSpace
            // 
            this.ctxCursorInWhiteSpace.Description = resources.GetString("ctxCursorInWhiteSpace.Description");
            this.ctxCursorInWhiteSpace.ProviderName = "Editor\\Line\\Caret in Whitespace";
            this.ctxCursorInWhiteSpace.Register = true;
            this.ctxCursorInWhiteSpace.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxCursorInWhiteSpace_ContextSatisfied);
            // 
            // ctxCSharpActive
            // 
            this.ctxCSharpActive.Description = "Satisfied if a C# file is active in the editor.";
            this.ctxCSharpActive.ProviderName = "Language\\C#";
            this.ctxCSharpActive.Register = true;
            this.ctxCSharpActive.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxCSharpActive_ContextSatisfied);
            // 
            // ctxBasicActive
            // 
            this.ctxBasicActive.Description = "Satisfied if a Visual Basic file is active in the editor.";
            this.ctxBasicActive.ProviderName = "Language\\Visual Basic";
            this.ctxBasicActive.Register = true;
            this.ctxBasicActive.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxBasicActive_ContextSatisfied);
            // 
            // ctxCPlusCPlus
            // 
            this.ctxCPlusCPlus.Description = "Satisfied if a C++ file is active in the editor.";
            this.ctxCPlusCPlus.ProviderName = "Language\\C++";
            this.ctxCPlusCPlus.Register = true;
            this.ctxCPlusCPlus.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxCPlusCPlus_ContextSatisfied);
            // 
            // ctxXmlHtml
            // 
            this.ctxXmlHtml.Description = "Satisfied when an XML or HTML file is active in the editor.";
            this.ctxXmlHtml.ProviderName = "Language\\XML or HTML";
            this.ctxXmlHtml.Register = true;
            this.ctxXmlHtml.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxXmlHtml_ContextSatisfied);
            // 
            // ctxLanguageMatches
            // 
            this.ctxLanguageMatches.Description = "Satisfied when the language ID of the active file matches the specified ID (pas" +
                "sed as a parameter to this context).";
            parameter10.DefaultValue = "";
            parameter10.Description = "The language ID to match.";
            parameter10.Name = "languageID";
            parameter10.Optional = false;
            this.ctxLanguageMatches.Parameters.Add(parameter10);
            this.ctxLanguageMatches.ProviderName = "Language\\Matches";
            this.ctxLanguageMatches.Register = true;
            this.ctxLanguageMatches.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxLanguageMatches_ContextSatisfied);
            // 
            // ctxTypesMatch
            // 
            this.ctxTypesMatch.Description = resources.GetString("ctxTypesMatch.Description");
            parameter11.DefaultValue = "";
            parameter11.Description = "The first type to compare.";
            parameter11.Name = "type1";
            parameter11.Optional = false;
            parameter12.DefaultValue = "";
            parameter12.Description = "The second type to compare.";
            parameter12.Name = "type2";
            parameter12.Optional = false;
            this.ctxTypesMatch.Parameters.Add(parameter11);
            this.ctxTypesMatch.Parameters.Add(parameter12);
            this.ctxTypesMatch.ProviderName = "Editor\\Code\\Reflection\\TypesMatch";
            this.ctxTypesMatch.Register = true;
            this.ctxTypesMatch.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxTypesMatch_ContextSatisfied);
            // 
            // ctxHasBoolean
            // 
            this.ctxHasBoolean.Description = "Satisfied if the clipboard holds an identifier of type System.Boolean.";
            this.ctxHasBoolean.ProviderName = "Editor\\Clipboard\\HasBoolean";
            this.ctxHasBoolean.Register = true;
            this.ctxHasBoolean.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxHasBoolean_ContextSatisfied);
            // 
            // ctxHasString
            // 
            this.ctxHasString.Description = "Satisfied if the clipboard holds an identifier of type System.String.";
            this.ctxHasString.ProviderName = "Editor\\Clipboard\\HasString";
            this.ctxHasString.Register = true;
            this.ctxHasString.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxHasString_ContextSatisfied);
            // 
            // ctxHasInteger
            // 
            this.ctxHasInteger.Description = "Satisfied if the clipboard holds an identifier of type integer (e.g., System.Int" +
                "16, System.Int32, System.Int64, System.UInt16, etc.).";
            this.ctxHasInteger.ProviderName = "Editor\\Clipboard\\HasInteger";
            this.ctxHasInteger.Register = true;
            this.ctxHasInteger.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxHasInteger_ContextSatisfied);
            // 
            // ctxHasType
            // 
            this.ctxHasType.Description = "Satisfied if the clipboard holds an identifier of the specified type (passed as " +
                "a parameter to this context).";
            parameter13.DefaultValue = "";
            parameter13.Description = "The type to check.";
            parameter13.Name = "type";
            parameter13.Optional = false;
            this.ctxHasType.Parameters.Add(parameter13);
            this.ctxHasType.ProviderName = "Editor\\Clipboard\\HasType";
            this.ctxHasType.Register = true;
            this.ctxHasType.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxHasType_ContextSatisfied);
            // 
            // ctxHasIdentifier
            // 
            this.ctxHasIdentifier.Description = "Satisfied if the clipboard holds an identifier.";
            this.ctxHasIdentifier.ProviderName = "Editor\\Clipboard\\HasIdentifier";
            this.ctxHasIdentifier.Register = true;
            this.ctxHasIdentifier.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxHasIdentifier_ContextSatisfied);
            // 
            // ctxLeftTextMatchesRegEx
            // 
            this.ctxLeftTextMatchesRegEx.Description = "Satisfied if the text to the left of the caret matches the specified regular exp" +
                "ression. ";
            parameter14.DefaultValue = "";
            parameter14.Description = "The regular expression to match.";
            parameter14.Name = "pattern";
            parameter14.Optional = false;
            this.ctxLeftTextMatchesRegEx.Parameters.Add(parameter14);
            this.ctxLeftTextMatchesRegEx.ProviderName = "Editor\\Line\\Left Text Matches RegEx";
            this.ctxLeftTextMatchesRegEx.Register = true;
            this.ctxLeftTextMatchesRegEx.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxLeftTextMatchesRegEx_ContextSatisfied);
            // 
            // ctxRightTextMatchesRegEx
            // 
            this.ctxRightTextMatchesRegEx.Description = "Satisfied when the text to the right of the caret matches the specified regular" +
                " expression (passed as a parameter to this context). ";
            parameter15.DefaultValue = "";
            parameter15.Description = "The regular expression to match.";
            parameter15.Name = "pattern";
            parameter15.Optional = false;
            this.ctxRightTextMatchesRegEx.Parameters.Add(parameter15);
            this.ctxRightTextMatchesRegEx.ProviderName = "Editor\\Line\\Right Text Matches RegEx";
            this.ctxRightTextMatchesRegEx.Register = true;
            this.ctxRightTextMatchesRegEx.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxRightTextMatchesRegEx_ContextSatisfied);
            // 
            // ctxInXmlDocComment
            // 
            this.ctxInXmlDocComment.Description = "Satisfied when the editor caret is inside an XML documentation comment.";
            this.ctxInXmlDocComment.ProviderName = "Editor\\Code\\InXmlDocComment";
            this.ctxInXmlDocComment.Register = true;
            this.ctxInXmlDocComment.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxInXmlDocComment_ContextSatisfied);
            // 
            // ctxActiveLanguageSupported
            // 
            this.ctxActiveLanguageSupported.Description = "Satisfied if the active file is in a language supported by the ZenmeRix.";
            this.ctxActiveLanguageSupported.ProviderName = "Language\\Active Language Supported";
            this.ctxActiveLanguageSupported.Register = true;
            this.ctxActiveLanguageSupported.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxActiveLanguageSupported_ContextSatisfied);
            // 
            // ctxCaretInVirtualSpace
            // 
            this.ctxCaretInVirtualSpace.Description = "Satisfied when the editor caret is inside virtual space.";
            this.ctxCaretInVirtualSpace.ProviderName = "Editor\\Line\\In Virtual Space";
            this.ctxCaretInVirtualSpace.Register = true;
            this.ctxCaretInVirtualSpace.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxCaretInVirtualSpace_ContextSatisfied);
            // 
            // ctxInExpression
            // 
            this.ctxInExpression.Description = "Satisfied when the editor caret is inside an expression.";
            this.ctxInExpression.ProviderName = "Editor\\Code\\InExpression";
            this.ctxInExpression.Register = true;
            this.ctxInExpression.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxInExpression_ContextSatisfied);
            // 
            // ctxIsKeyword
            // 
            this.ctxIsKeyword.Description = "Satisfied when the string passed to it is keyword.";
            parameter16.DefaultValue = "";
            parameter16.Description = "The string to test whether it is a keyword.";
            parameter16.Name = "keyword";
            parameter16.Optional = false;
            this.ctxIsKeyword.Parameters.Add(parameter16);
            this.ctxIsKeyword.ProviderName = "Language\\IsKeyword";
            this.ctxIsKeyword.Register = true;
            this.ctxIsKeyword.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxIsKeyword_ContextSatisfied);
            // 
            // ctxWaitingForSecondKeyOfChord
            // 
            this.ctxWaitingForSecondKeyOfChord.Description = "Satisfied if Visual Studio is waiting for the second key of a shortcut chord.";
            this.ctxWaitingForSecondKeyOfChord.ProviderName = "System\\Waiting for second key of chord";
            this.ctxWaitingForSecondKeyOfChord.Register = true;
            this.ctxWaitingForSecondKeyOfChord.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxWaitingForSecondKeyOfChord_ContextSatisfied);
            // 
            // ctxDesignMode
            // 
            this.ctxDesignMode.Description = "Satisfied if Visual Studio is in design mode.";
            this.ctxDesignMode.ProviderName = "System\\Design Mode";
            this.ctxDesignMode.Register = true;
            this.ctxDesignMode.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxDesignMode_ContextSatisfied);
            // 
            // ctxDebugMode
            // 
            this.ctxDebugMode.Description = "Satisfied if Visual Studio is in debug mode.";
            this.ctxDebugMode.ProviderName = "System\\Debug Mode";
            this.ctxDebugMode.Register = true;
            this.ctxDebugMode.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxDebugMode_ContextSatisfied);
            // 
            // ctxVSVersion2002
            // 
            this.ctxVSVersion2002.Description = "Satisfied if the ZenmeRix is running in Visual Studio .NET 2002.";
            this.ctxVSVersion2002.ProviderName = "System\\VSVersion\\VS2002";
            this.ctxVSVersion2002.Register = true;
            this.ctxVSVersion2002.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxVSVersion2002_ContextSatisfied);
            // 
            // ctxVSVersion2003
            // 
            this.ctxVSVersion2003.Description = "Satisfied if the ZenmeRix is running in Visual Studio .NET 2003.";
            this.ctxVSVersion2003.ProviderName = "System\\VSVersion\\VS2003";
            this.ctxVSVersion2003.Register = true;
            this.ctxVSVersion2003.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxVSVersion2003_ContextSatisfied);
            // 
            // ctxVSVersion2005
            // 
            this.ctxVSVersion2005.Description = "Satisfied if the ZenmeRix is running in Visual Studio 2005.";
            this.ctxVSVersion2005.ProviderName = "System\\VSVersion\\VS2005";
            this.ctxVSVersion2005.Register = true;
            this.ctxVSVersion2005.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxVSVersion2005_ContextSatisfied);
            // 
            // ctxInDelegateDeclaration
            // 
            this.ctxInDelegateDeclaration.Description = "Satisfied when the editor caret is inside an delegate declaration.";
            this.ctxInDelegateDeclaration.ProviderName = "Editor\\Code\\InDelegateDeclaration";
            this.ctxInDelegateDeclaration.Register = true;
            this.ctxInDelegateDeclaration.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxInDelegateDeclaration_ContextSatisfied);
            // 
            // ctxInDelegateParameters
            // 
            this.ctxInDelegateParameters.Description = "Satisfied when the editor caret is inside an delegate parameters.";
            this.ctxInDelegateParameters.ProviderName = "Editor\\Code\\InDelegateParameters";
            this.ctxInDelegateParameters.Register = true;
            this.ctxInDelegateParameters.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxInDelegateParameters_ContextSatisfied);
            // 
            // ctxInParameterBlock
            // 
            this.ctxInParameterBlock.Description = "Satisfied when the editor caret is inside a method\'s open and close parens.";
            this.ctxInParameterBlock.ProviderName = "Editor\\Code\\InParameterBlock";
            this.ctxInParameterBlock.Register = true;
            this.ctxInParameterBlock.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxInParameterBlock_ContextSatisfied);
            // 
            // ctxAfterNonWhiteSpace
            // 
            this.ctxAfterNonWhiteSpace.Description = "Satisfied when the editor caret is to the right of the first non-white-space cha" +
                "racter on the line.";
            this.ctxAfterNonWhiteSpace.ProviderName = "Editor\\Line\\After First Char";
            this.ctxAfterNonWhiteSpace.Register = true;
            this.ctxAfterNonWhiteSpace.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxAfterNonWhiteSpace_ContextSatisfied);
            // 
            // ctxAtRegionStart
            // 
            this.ctxAtRegionStart.Description = "Satisfied when the editor caret is immediately to the left of a #region keyword.";
            this.ctxAtRegionStart.ProviderName = "Editor\\Line\\At Region Start";
            this.ctxAtRegionStart.Register = true;
            this.ctxAtRegionStart.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxAtRegionStart_ContextSatisfied);
            // 
            // ctxAtRegionEnd
            // 
            this.ctxAtRegionEnd.Description = "Satisfied when the editor caret is immediately to the left of an #endregion keyw" +
                "ord.";
            this.ctxAtRegionEnd.ProviderName = "Editor\\Line\\At Region End";
            this.ctxAtRegionEnd.Register = true;
            this.ctxAtRegionEnd.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxAtRegionEnd_ContextSatisfied);
            // 
            // ctxHasEnum
            // 
            this.ctxHasEnum.Description = "Satisfied if the clipboard holds an enum element.";
            this.ctxHasEnum.ProviderName = "Editor\\Clipboard\\HasEnum";
            this.ctxHasEnum.Register = true;
            this.ctxHasEnum.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxHasEnum_ContextSatisfied);
            // 
            // ctxInCodeSnippetField
            // 
            this.ctxInCodeSnippetField.Description = "Satisfied if the editor caret is inside of Visual Studio code snippet field.";
            this.ctxInCodeSnippetField.ProviderName = "Editor\\In Code Snippet Field";
            this.ctxInCodeSnippetField.Register = true;
            this.ctxInCodeSnippetField.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxInCodeSnippetField_ContextSatisfied);
            // 
            // ctxIncrementalSearchActive
            // 
            this.ctxIncrementalSearchActive.Description = "Satisfied if the Incremental Search is active in the editor.";
            this.ctxIncrementalSearchActive.ProviderName = "System\\Incremental Search Active";
            this.ctxIncrementalSearchActive.Register = true;
            this.ctxIncrementalSearchActive.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxIncrementalSearchActive_ContextSatisfied);
            // 
            // ctxOnFirstLine
            // 
            this.ctxOnFirstLine.Description = "Satisfied if the caret is on the first line of a file.";
            this.ctxOnFirstLine.ProviderName = "Editor\\Line\\On First Line";
            this.ctxOnFirstLine.Register = true;
            this.ctxOnFirstLine.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxOnFirstLine_ContextSatisfied);
            // 
            // ctxOnLastLine
            // 
            this.ctxOnLastLine.Description = "Satisfied if the caret is on the last line of a file.";
            this.ctxOnLastLine.ProviderName = "Editor\\Line\\On Last Line";
            this.ctxOnLastLine.Register = true;
            this.ctxOnLastLine.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxOnLastLine_ContextSatisfied);
            // 
            // ctxHasIdentifierWithProperty
            // 
            this.ctxHasIdentifierWithProperty.Description = "Satisfied if the clipboard holds an identifier with a property matching the spec" +
                "ified name (passed as a parameter to this context).";
            parameter17.DefaultValue = "";
            parameter17.Description = "The name of the property to test for.";
            parameter17.Name = "propertyName";
            parameter17.Optional = false;
            this.ctxHasIdentifierWithProperty.Parameters.Add(parameter17);
            this.ctxHasIdentifierWithProperty.ProviderName = "Editor\\Clipboard\\HasIdentifierWithProperty";
            this.ctxHasIdentifierWithProperty.Register = true;
            this.ctxHasIdentifierWithProperty.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxHasIdentifierWithProperty_ContextSatisfied);
            // 
            // ctxDeclaresLocal
            // 
            this.ctxDeclaresLocal.Description = "Satisfied if the specified identifier (passed as a parameter to \r\nthis context" +
                ") is declared as a local or a parameter in the active property or method.";
            parameter18.DefaultValue = "";
            parameter18.Description = "The name of the local to test for.";
            parameter18.Name = "localName";
            parameter18.Optional = false;
            this.ctxDeclaresLocal.Parameters.Add(parameter18);
            this.ctxDeclaresLocal.ProviderName = "Editor\\Code\\DeclaresLocal";
            this.ctxDeclaresLocal.Register = true;
            this.ctxDeclaresLocal.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxDeclaresLocal_ContextSatisfied);
            // 
            // ctxDeclaresMember
            // 
            this.ctxDeclaresMember.Description = "Satisfied if the specified identifier (passed as a parameter to \r\nthis context" +
                ") is immediately declared as a member in the active type.";
            parameter19.DefaultValue = "";
            parameter19.Description = "The name of the member to test for.";
            parameter19.Name = "memberName";
            parameter19.Optional = false;
            this.ctxDeclaresMember.Parameters.Add(parameter19);
            this.ctxDeclaresMember.ProviderName = "Editor\\Code\\DeclaresMember";
            this.ctxDeclaresMember.Register = true;
            this.ctxDeclaresMember.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxDeclaresMember_ContextSatisfied);
            // 
            // ctxHasMember
            // 
            this.ctxHasMember.Description = "Satisfied if the specified identifier (passed as a parameter to \r\nthis context)" +
                " is declared as a member in the active type or an ancestor.";
            parameter20.DefaultValue = "";
            parameter20.Description = "The name of the member to test for.";
            parameter20.Name = "memberName";
            parameter20.Optional = false;
            this.ctxHasMember.Parameters.Add(parameter20);
            this.ctxHasMember.ProviderName = "Editor\\Code\\HasMember";
            this.ctxHasMember.Register = true;
            this.ctxHasMember.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxHasMember_ContextSatisfied);
            // 
            // ctxInheritsFrom
            // 
            this.ctxInheritsFrom.Description = "Satisfied if the active class descends from the specified type \r\n(passed as a pa" +
                "rameter to this context).";
            parameter21.DefaultValue = "";
            parameter21.Description = "The name of the type to test for.";
            parameter21.Name = "typeName";
            parameter21.Optional = false;
            this.ctxInheritsFrom.Parameters.Add(parameter21);
            this.ctxInheritsFrom.ProviderName = "Editor\\Code\\InheritsFrom";
            this.ctxInheritsFrom.Register = true;
            this.ctxInheritsFrom.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxInheritsFrom_ContextSatisfied);
            // 
            // ctxClipboardImplements
            // 
            this.ctxClipboardImplements.Description = resources.GetString("ctxClipboardImplements.Description");
            parameter22.DefaultValue = "";
            parameter22.Description = "The full name of the interface (e.g., System.Collections.IEnumerable) to test fo" +
                "r.";
            parameter22.Name = "interfaceName";
            parameter22.Optional = false;
            this.ctxClipboardImplements.Parameters.Add(parameter22);
            this.ctxClipboardImplements.ProviderName = "Editor\\Clipboard\\Implements";
            this.ctxClipboardImplements.Register = true;
            this.ctxClipboardImplements.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxClipboardImplements_ContextSatisfied);
            // 
            // ctxEnumerableTypeIsObject
            // 
            this.ctxEnumerableTypeIsObject.Description = "Satisfied if the enumerable type on the clipboard has object type.";
            this.ctxEnumerableTypeIsObject.ProviderName = "Editor\\Clipboard\\EnumerableTypeIsObject";
            this.ctxEnumerableTypeIsObject.Register = true;
            this.ctxEnumerableTypeIsObject.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxEnumerableTypeIsObject_ContextSatisfied);
            // 
            // ctxInStaticClass
            // 
            this.ctxInStaticClass.Description = "Satisfied when the caret is inside a static class, in VS 2005 and up.";
            this.ctxInStaticClass.ProviderName = "Editor\\Code\\InStaticClass";
            this.ctxInStaticClass.Register = true;
            this.ctxInStaticClass.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxInStaticClass_ContextSatisfied);
            // 
            // ctxHasStaticInitializer
            // 
            this.ctxHasStaticInitializer.Description = "Satisfied if the specified type full name (e.g., \"System.Drawing.Color\") is a val" +
                "ue type and has a static property of the same type (e.g., Empty, MinValue, etc.)" +
                ".";
            parameter23.DefaultValue = "";
            parameter23.Description = "The full name of the type (e.g., System.Collections.Color) to test for.";
            parameter23.Name = "typeFullName";
            parameter23.Optional = false;
            this.ctxHasStaticInitializer.Parameters.Add(parameter23);
            this.ctxHasStaticInitializer.ProviderName = "Editor\\Code\\Analysis\\HasStaticInitializer";
            this.ctxHasStaticInitializer.Register = true;
            this.ctxHasStaticInitializer.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxHasStaticInitializer_ContextSatisfied);
            // 
            // ctxConstructorHasParameter
            // 
            this.ctxConstructorHasParameter.Description = "Satisfied if the constructor to the specified type full name (e.g., \"System.Colle" +
                "ctions.Hashtable\") accepts parameters or has more than one overload.";
            parameter24.DefaultValue = "";
            parameter24.Description = "The full name of the type (e.g., System.Collections.HashTable) to test for.";
            parameter24.Name = "typeFullName";
            parameter24.Optional = false;
            this.ctxConstructorHasParameter.Parameters.Add(parameter24);
            this.ctxConstructorHasParameter.ProviderName = "Editor\\Code\\Analysis\\ConstructorHasParameter";
            this.ctxConstructorHasParameter.Register = true;
            this.ctxConstructorHasParameter.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxConstructorHasParameter_ContextSatisfied);
            // 
            // ctxInMethodBlock
            // 
            this.ctxInMethodBlock.Description = resources.GetString("ctxInMethodBlock.Description");
            this.ctxInMethodBlock.ProviderName = "Editor\\Code\\InMethodBlock";
            this.ctxInMethodBlock.Register = true;
            this.ctxInMethodBlock.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxInMethodBlock_ContextSatisfied);
            // 
            // ctxHasStaticMember
            // 
            this.ctxHasStaticMember.Description = "Satisfied if the specified type full name (e.g., \"System.Drawing.Color\") has a st" +
                "atic member of the specified name (e.g., \"Empty\").";
            parameter25.DefaultValue = "";
            parameter25.Description = "The full name of the type (e.g., System.Collections.Color) to test for.";
            parameter25.Name = "typeFullName";
            parameter25.Optional = false;
            parameter26.DefaultValue = "";
            parameter26.Description = "The name of the member to look for.";
            parameter26.Name = "memberName";
            parameter26.Optional = false;
            this.ctxHasStaticMember.Parameters.Add(parameter25);
            this.ctxHasStaticMember.Parameters.Add(parameter26);
            this.ctxHasStaticMember.ProviderName = "Editor\\Code\\Analysis\\HasStaticMember";
            this.ctxHasStaticMember.Register = true;
            this.ctxHasStaticMember.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxHasStaticMember_ContextSatisfied);
            // 
            // ctxIsNamespaceReferenced
            // 
            this.ctxIsNamespaceReferenced.Description = resources.GetString("ctxIsNamespaceReferenced.Description");
            parameter27.DefaultValue = "";
            parameter27.Description = "The namespace to look for.";
            parameter27.Name = "namespace";
            parameter27.Optional = false;
            this.ctxIsNamespaceReferenced.Parameters.Add(parameter27);
            this.ctxIsNamespaceReferenced.ProviderName = "Editor\\Code\\IsNamespaceReferenced";
            this.ctxIsNamespaceReferenced.Register = true;
            this.ctxIsNamespaceReferenced.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxIsNamespaceReferenced_ContextSatisfied);
            // 
            // ctxIsBuiltInType
            // 
            this.ctxIsBuiltInType.Description = "Satisfied if the specified type name (e.g., \"System.Int32\" or \"int\") is a primit" +
                "ive type.";
            this.ctxIsBuiltInType.DisplayName = "Editor\\Code\\Analysis\\IsPrimitiveType";
            parameter28.DefaultValue = "";
            parameter28.Description = "The full name of the type (e.g., System.Collections.Color) to test for.";
            parameter28.Name = "typeFullName";
            parameter28.Optional = false;
            this.ctxIsBuiltInType.Parameters.Add(parameter28);
            this.ctxIsBuiltInType.ProviderName = "Editor\\Code\\Analysis\\IsBuiltInType";
            this.ctxIsBuiltInType.Register = true;
            this.ctxIsBuiltInType.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxIsBuiltInType_ContextSatisfied);
            // 
            // ctxIsDisposable
            // 
            this.ctxIsDisposable.Description = "Satisfied if the specified type (or an ancestor) implements \r\nIDisposable.";
            parameter29.DefaultValue = "";
            parameter29.Description = "The full name of the type to check.";
            parameter29.Name = "fullTypeName";
            parameter29.Optional = false;
            this.ctxIsDisposable.Parameters.Add(parameter29);
            this.ctxIsDisposable.ProviderName = "Editor\\Code\\Analysis\\IsDisposable";
            this.ctxIsDisposable.Register = true;
            this.ctxIsDisposable.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxIsDisposable_ContextSatisfied);
            // 
            // ctxIsValueType
            // 
            this.ctxIsValueType.Description = "Satisfied if the specified type is a value type.";
            parameter30.DefaultValue = "";
            parameter30.Description = "The full name of the type to check.";
            parameter30.Name = "fullTypeName";
            parameter30.Optional = false;
            this.ctxIsValueType.Parameters.Add(parameter30);
            this.ctxIsValueType.ProviderName = "Editor\\Code\\Analysis\\IsValueType";
            this.ctxIsValueType.Register = true;
            this.ctxIsValueType.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxIsValueType_ContextSatisfied);
            // 
            // ctxInSwitch
            // 
            this.ctxInSwitch.Description = "Satisfied when the editor caret is inside a switch (or VB Select) statement.";
            this.ctxInSwitch.ProviderName = "Editor\\Code\\InSwitch";
            this.ctxInSwitch.Register = true;
            this.ctxInSwitch.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxInSwitch_ContextSatisfied);
            // 
            // ctxInCase
            // 
            this.ctxInCase.Description = "Satisfied when the editor caret is inside o a switch (or VB Select) case statem" +
                "ent.";
            this.ctxInCase.ProviderName = "Editor\\Code\\InCase";
            this.ctxInCase.Register = true;
            this.ctxInCase.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxInCase_ContextSatisfied);
            // 
            // ctxDeclaresLocalOfType
            // 
            this.ctxDeclaresLocalOfType.Description = "Satisified if a local variable or parameter in the active method or property matc" +
                "hes (or descends from) the specified type.";
            parameter31.DefaultValue = "";
            parameter31.Description = "The full name (e.g., \"System.Boolean\") of the type to check.";
            parameter31.Name = "fullName";
            parameter31.Optional = false;
            this.ctxDeclaresLocalOfType.Parameters.Add(parameter31);
            this.ctxDeclaresLocalOfType.ProviderName = "Editor\\Code\\Analysis\\DeclaresLocalOfType";
            this.ctxDeclaresLocalOfType.Register = true;
            this.ctxDeclaresLocalOfType.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxDeclaresLocalOfType_ContextSatisfied);
            // 
            // ctxBlockFollowsCaret
            // 
            this.ctxBlockFollowsCaret.Description = "Satisfied if a code block (e.g., \"{...}\" in C#) follows the \r\ncaret, separated o" +
                "nly by white space and/or empty lines.";
            this.ctxBlockFollowsCaret.ProviderName = "Editor\\Code\\BlockFollowsCaret";
            this.ctxBlockFollowsCaret.Register = true;
            this.ctxBlockFollowsCaret.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxBlockFollowsCaret_ContextSatisfied);
            // 
            // ctxImeCompositionActive
            // 
            this.ctxImeCompositionActive.Description = "Satisfied when an IME (input method editor) is in an active composition state. IM" +
                "Es are typically used to enter Unicode characters.";
            this.ctxImeCompositionActive.ProviderName = "System\\IME Composition Active";
            this.ctxImeCompositionActive.Register = true;
            this.ctxImeCompositionActive.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxImeCompositionActive_ContextSatisfied);
            // 
            // ctxIsNativeApp
            // 
            this.ctxIsNativeApp.Description = "Satisfied if project has native compile options";
            this.ctxIsNativeApp.ProviderName = "Project\\IsNative";
            this.ctxIsNativeApp.Register = true;
            this.ctxIsNativeApp.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxIsNativeCppApp_ContextSatisfied);
            // 
            // ctxIsManagedApp
            // 
            this.ctxIsManagedApp.Description = "Satisfied if project has managed compile options";
            this.ctxIsManagedApp.ProviderName = "Project\\IsManaged";
            this.ctxIsManagedApp.Register = true;
            this.ctxIsManagedApp.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxIsManagedApp_ContextSatisfied);
            // 
            // ctxHasArrayType
            // 
            this.ctxHasArrayType.Description = "Satisfied if the clipboard holds an identifier of the array type.";
            this.ctxHasArrayType.ProviderName = "Editor\\Clipboard\\HasArrayType";
            this.ctxHasArrayType.Register = true;
            this.ctxHasArrayType.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxHasArrayType_ContextSatisfied);
            // 
            // ctxAssemblyReferenced
            // 
            this.ctxAssemblyReferenced.Description = "Satisfied if the project references the specified assembly.";
            parameter32.DefaultValue = "";
            parameter32.Description = "The name of the assembly to check (e.g., \"System.Xml\").";
            parameter32.Name = "assemblyName";
            parameter32.Optional = false;
            this.ctxAssemblyReferenced.Parameters.Add(parameter32);
            this.ctxAssemblyReferenced.ProviderName = "Editor\\Code\\AssemblyReferenced";
            this.ctxAssemblyReferenced.Register = true;
            this.ctxAssemblyReferenced.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxAssemblyReferenced_ContextSatisfied);
            // 
            // ctxInStaticMember
            // 
            this.ctxInStaticMember.Description = "Satisfied when the caret is inside a static member (method,\r\nproperty, event, c" +
                "onstructor, field, etc.).";
            this.ctxInStaticMember.ProviderName = "Editor\\Code\\InStaticMember";
            this.ctxInStaticMember.Register = true;
            this.ctxInStaticMember.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxInStaticMember_ContextSatisfied);
            // 
            // ctxFirstCharacterIsUppercase
            // 
            this.ctxFirstCharacterIsUppercase.Description = "Satisfied when the caret is inside a static member (method,\r\nproperty, event, co" +
                "nstructor, field, etc.).";
            this.ctxFirstCharacterIsUppercase.ProviderName = "Editor\\Templates\\First Character is Uppercase";
            this.ctxFirstCharacterIsUppercase.Register = true;
            this.ctxFirstCharacterIsUppercase.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxFirstCharacterIsUppercase_ContextSatisfied);
            // 
            // ctxInIdentifier
            // 
            this.ctxInIdentifier.Description = "Satisfied when the caret is in an identifier that has been declared.";
            parameter33.DefaultValue = false;
            parameter33.Description = "Set this parameter to \"true\" to insure that code is parsed before checking of" +
                " this context";
            parameter33.Name = "ParseIfTextChanged";
            parameter33.Optional = true;
            this.ctxInIdentifier.Parameters.Add(parameter33);
            this.ctxInIdentifier.ProviderName = "Editor\\Code\\InIdentifier";
            this.ctxInIdentifier.Register = true;
            this.ctxInIdentifier.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxInIdentifier_ContextSatisfied);
            // 
            // ctxSelectionName
            // 
            this.ctxSelectionName.Description = "Satisfied when the current selection in the editor extends the name it identifie" +
                "s";
            this.ctxSelectionName.ProviderName = "Editor\\Selection\\Identifier Name";
            this.ctxSelectionName.Register = true;
            this.ctxSelectionName.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxSelectionName_ContextSatisfied);
            // 
            // ctxBeforeFirstChar
            // 
            this.ctxBeforeFirstChar.Description = "Satisfied when the caret is to the left of the first non-white-space character " +
                "on the line.";
            this.ctxBeforeFirstChar.ProviderName = "Editor\\Line\\Before First Char";
            this.ctxBeforeFirstChar.Register = true;
            this.ctxBeforeFirstChar.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxBeforeFirstChar_ContextSatisfied);
            // 
            // ctxAtCompilerDirective
            // 
            this.ctxAtCompilerDirective.Description = "Satisfied when the caret is at the line with compiler directive (e.g. #warning, " +
                "#error).";
            this.ctxAtCompilerDirective.ProviderName = "Editor\\Line\\At Compiler Directive";
            this.ctxAtCompilerDirective.Register = true;
            this.ctxAtCompilerDirective.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxAtCompilerDirectiveLine_ContextSatisfied);
            // 
            // ctxNeedsIndenting
            // 
            this.ctxNeedsIndenting.Description = resources.GetString("ctxNeedsIndenting.Description");
            this.ctxNeedsIndenting.ProviderName = "Editor\\Line\\Needs Indenting";
            this.ctxNeedsIndenting.Register = true;
            this.ctxNeedsIndenting.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxNeedsIndenting_ContextSatisfied);
            // 
            // ctxInEvent
            // 
            this.ctxInEvent.Description = "Satisfied when the editor caret is inside an event.";
            this.ctxInEvent.ProviderName = "Editor\\Code\\InEvent";
            this.ctxInEvent.Register = true;
            this.ctxInEvent.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxInEvent_ContextSatisfied);
            // 
            // ctxInEventAccessor
            // 
            this.ctxInEventAccessor.Description = "Satisfied when the editor caret is inside an event add or remove accessor.";
            this.ctxInEventAccessor.ProviderName = "Editor\\Code\\InEventAccessor";
            this.ctxInEventAccessor.Register = true;
            this.ctxInEventAccessor.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxInEventAccessor_ContextSatisfied);
            // 
            // ctxInUsingExpression
            // 
            this.ctxInUsingExpression.Description = "Satisfied when the editor caret is inside an expression of using statement.";
            this.ctxInUsingExpression.ProviderName = "Editor\\Code\\InUsingExpression";
            this.ctxInUsingExpression.Register = true;
            this.ctxInUsingExpression.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxInUsingExpression_ContextSatisfied);
            // 
            // ctxInXPOPersistentClass
            // 
            this.ctxInXPOPersistentClass.Description = "Satisfied if the caret is inside a class that has a " +
                "Persistent attribute and/or descends from XPObject, XPBaseObject, or XPCustomOb" +
                "ject, and the class does not include a NonPersistent attribute.";
            this.ctxInXPOPersistentClass.ProviderName = "Editor\\Code\\In XPO Persistent Class";
            this.ctxInXPOPersistentClass.Register = true;
            this.ctxInXPOPersistentClass.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxInXPOPersistentClass_ContextSatisfied);
            // 
            // ctxInFieldInitializer
            // 
            this.ctxInFieldInitializer.Description = "Satisfied when the editor caret is inside the initializer\r\nof a field.";
            this.ctxInFieldInitializer.ProviderName = "Editor\\Code\\InFieldInitializer";
            this.ctxInFieldInitializer.Register = true;
            this.ctxInFieldInitializer.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxInFieldInitializer_ContextSatisfied);
            // 
            // ctxProjectIsWPF
            // 
            this.ctxProjectIsWPF.Description = "Satisified when the project references any of the PresentationCore, WindowsBase" +
                ", or PresentationFramework assemblies.";
            this.ctxProjectIsWPF.ProviderName = "Project\\IsWPF";
            this.ctxProjectIsWPF.Register = true;
            this.ctxProjectIsWPF.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxProjectIsWPF_ContextSatisfied);
            // 
            // ctxFileIsWPF
            // 
            this.ctxFileIsWPF.Description = "Satisfied if the file references one or more WPF namespaces.\r\n";
            this.ctxFileIsWPF.ProviderName = "File\\IsWPF";
            this.ctxFileIsWPF.Register = true;
            this.ctxFileIsWPF.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxFileIsWPF_ContextSatisfied);
            // 
            // ctxAppearsToDeclare
            // 
            this.ctxAppearsToDeclare.Description = "Satisfied if the specified identifier is partially declared on the active line.";
            parameter34.DefaultValue = "";
            parameter34.Description = "Variable name to check.";
            parameter34.Name = "varName";
            parameter34.Optional = true;
            this.ctxAppearsToDeclare.Parameters.Add(parameter34);
            this.ctxAppearsToDeclare.ProviderName = "Editor\\Line\\AppearsToDeclare";
            this.ctxAppearsToDeclare.Register = true;
            this.ctxAppearsToDeclare.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxAppearsToDeclare_ContextSatisfied);
            // 
            // ctxSelectionEquals
            // 
            this.ctxSelectionEquals.Description = "Satisfied if the text of the selection equals the specified text.";
            parameter35.DefaultValue = "";
            parameter35.Description = "Text to check.";
            parameter35.Name = "text";
            parameter35.Optional = true;
            this.ctxSelectionEquals.Parameters.Add(parameter35);
            this.ctxSelectionEquals.ProviderName = "Editor\\Selection\\Equals";
            this.ctxSelectionEquals.Register = true;
            this.ctxSelectionEquals.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxSelectionEquals_ContextSatisfied);
            // 
            // ctxVSVersion2008
            // 
            this.ctxVSVersion2008.Description = "Satisfied if the ZenmeRix is running in Visual Studio 2008.";
            this.ctxVSVersion2008.ProviderName = "System\\VSVersion\\VS2008";
            this.ctxVSVersion2008.Register = true;
            this.ctxVSVersion2008.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxVSVersion2008_ContextSatisfied);
            // 
            // ctxReferences
            // 
            this.ctxReferences.Description = "Satisfied if the project references the specified assembly.";
            parameter36.DefaultValue = "";
            parameter36.Description = "The name of the assembly to check (e.g., \"System.Xml\").";
            parameter36.Name = "namespace";
            parameter36.Optional = false;
            this.ctxReferences.Parameters.Add(parameter36);
            this.ctxReferences.ProviderName = "Project\\References";
            this.ctxReferences.Register = true;
            this.ctxReferences.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxReferences_ContextSatisfied);
            // 
            // ctxParentIs
            // 
            this.ctxParentIs.Description = "Satisfied if the active XML node is directly parented by the specified element " +
                "name (passed as a parameter to this context).";
            parameter37.DefaultValue = "";
            parameter37.Description = "The name of the parent element to check.";
            parameter37.Name = "elementName";
            parameter37.Optional = false;
            this.ctxParentIs.Parameters.Add(parameter37);
            this.ctxParentIs.ProviderName = "Editor\\XML\\ParentIs";
            this.ctxParentIs.Register = true;
            this.ctxParentIs.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxParentIs_ContextSatisfied);
            // 
            // ctxXmlInSection
            // 
            this.ctxXmlInSection.Description = "Satisfied if the active XML node is parented (directly or indirectly) by the sp" +
                "ecified element name (passed as a parameter to this context).";
            parameter38.DefaultValue = "";
            parameter38.Description = "The name of the parent element to check.";
            parameter38.Name = "elementName";
            parameter38.Optional = false;
            this.ctxXmlInSection.Parameters.Add(parameter38);
            this.ctxXmlInSection.ProviderName = "Editor\\XML\\InSection";
            this.ctxXmlInSection.Register = true;
            this.ctxXmlInSection.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxXmlInSection_ContextSatisfied);
            // 
            // ctxInBreakableLoop
            // 
            this.ctxInBreakableLoop.Description = "";
            this.ctxInBreakableLoop.ProviderName = "Editor\\Code\\InBreakableLoop";
            this.ctxInBreakableLoop.Register = true;
            this.ctxInBreakableLoop.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxInBreakableLoop_ContextSatisfied);
            // 
            // ctxHasMultipleLines
            // 
            this.ctxHasMultipleLines.Description = "Satisfied if the clipboard has text that includes one or more line terminators " +
                "(e.g., a carriage return and/or line feed).";
            this.ctxHasMultipleLines.ProviderName = "Editor\\Clipboard\\HasMultipleLines";
            this.ctxHasMultipleLines.Register = true;
            this.ctxHasMultipleLines.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxHasMultipleLines_ContextSatisfied);
            // 
            // ctxHasMethodName
            // 
            this.ctxHasMethodName.Description = "Satisfied if the clipboard holds a name of a method.";
            this.ctxHasMethodName.ProviderName = "Editor\\Clipboard\\HasMethodName";
            this.ctxHasMethodName.Register = true;
            this.ctxHasMethodName.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxHasMethodName_ContextSatisfied);
            // 
            // ctxHasImplicitVariableName
            // 
            this.ctxHasImplicitVariableName.Description = "Satisfied if the clipboard holds a name of an implicit variable.";
            this.ctxHasImplicitVariableName.ProviderName = "Editor\\Clipboard\\HasImplicitVariableName";
            this.ctxHasImplicitVariableName.Register = true;
            this.ctxHasImplicitVariableName.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxHasImplicitVariableName_ContextSatisfied);
            // 
            // ctxInStaticType
            // 
            this.ctxInStaticType.Description = "Satisfied when the caret is inside a static type, in VS 2005 and up.";
            this.ctxInStaticType.ProviderName = "Editor\\Code\\InStaticType";
            this.ctxInStaticType.Register = true;
            this.ctxInStaticType.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxInStaticType_ContextSatisfied);
            // 
            // ctxAnalysisTypeImplements
            // 
            this.ctxAnalysisTypeImplements.Description = "Satisfied if the specified type implements the specified interface (passed as par" +
                "ameters to this context). The interface name specified must be the full name (e." +
                "g., System.Collections.IEnumerable).";
            parameter39.DefaultValue = "";
            parameter39.Description = "The name of the type to check.";
            parameter39.Name = "typeName";
            parameter39.Optional = false;
            parameter40.DefaultValue = "";
            parameter40.Description = "The full name of the interface (e.g., System.Collections.IEnumerable) to test fo" +
                "r.";
            parameter40.Name = "interfaceName";
            parameter40.Optional = false;
            this.ctxAnalysisTypeImplements.Parameters.Add(parameter39);
            this.ctxAnalysisTypeImplements.Parameters.Add(parameter40);
            this.ctxAnalysisTypeImplements.ProviderName = "Editor\\Code\\Analysis\\TypeImplements";
            this.ctxAnalysisTypeImplements.Register = true;
            this.ctxAnalysisTypeImplements.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxAnalysisTypeImplements_ContextSatisfied);
            // 
            // ctxInsideMember
            // 
            this.ctxInsideMember.Description = "Satisfied when the editor caret is inside a member with the specified name.";
            parameter41.DefaultValue = "";
            parameter41.Description = "The name of the member to test for.";
            parameter41.Name = "memberName";
            parameter41.Optional = false;
            this.ctxInsideMember.Parameters.Add(parameter41);
            this.ctxInsideMember.ProviderName = "Editor\\Code\\Inside\\Member";
            this.ctxInsideMember.Register = true;
            this.ctxInsideMember.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxInsideMember_ContextSatisfied);
            // 
            // ctxInsideType
            // 
            this.ctxInsideType.Description = "Satisfied when the editor caret is inside a type with the specified name.";
            parameter42.DefaultValue = "";
            parameter42.Description = "The name of the type to test for.";
            parameter42.Name = "typeName";
            parameter42.Optional = false;
            this.ctxInsideType.Parameters.Add(parameter42);
            this.ctxInsideType.ProviderName = "Editor\\Code\\Inside\\Type";
            this.ctxInsideType.Register = true;
            this.ctxInsideType.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxInsideType_ContextSatisfied);
            // 
            // ctxInsideNamespace
            // 
            this.ctxInsideNamespace.Description = "Satisfied when the editor caret is inside a namespace with the specified name.";
            parameter43.DefaultValue = "";
            parameter43.Description = "The name of the namespace to test for.";
            parameter43.Name = "namespaceName";
            parameter43.Optional = false;
            this.ctxInsideNamespace.Parameters.Add(parameter43);
            this.ctxInsideNamespace.ProviderName = "Editor\\Code\\Inside\\Namespace";
            this.ctxInsideNamespace.Register = true;
            this.ctxInsideNamespace.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxInsideNamespace_ContextSatisfied);
            // 
            // ctxHasIdentifierWithMethod
            // 
            this.ctxHasIdentifierWithMethod.Description = "Satisfied if the clipboard holds an identifier with a method matching the specif" +
                "ied name (passed as a parameter to this context).";
            parameter44.DefaultValue = "";
            parameter44.Description = "The name of the method to test for.";
            parameter44.Name = "methodName";
            parameter44.Optional = false;
            this.ctxHasIdentifierWithMethod.Parameters.Add(parameter44);
            this.ctxHasIdentifierWithMethod.ProviderName = "Editor\\Clipboard\\HasIdentifierWithMethod";
            this.ctxHasIdentifierWithMethod.Register = true;
            this.ctxHasIdentifierWithMethod.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxHasIdentifierWithMethod_ContextSatisfied);
            // 
            // ctxIsSealedType
            // 
            this.ctxIsSealedType.Description = "Satisfied if the specified type is a sealed type.";
            parameter45.DefaultValue = "";
            parameter45.Description = "The full name of the type to check.";
            parameter45.Name = "fullTypeName";
            parameter45.Optional = false;
            this.ctxIsSealedType.Parameters.Add(parameter45);
            this.ctxIsSealedType.ProviderName = "Editor\\Code\\Analysis\\IsSealedType";
            this.ctxIsSealedType.Register = true;
            this.ctxIsSealedType.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxIsSealedType_ContextSatisfied);
            // 
            // ctxAnalysisAssignmentExist
            // 
            this.ctxAnalysisAssignmentExist.Description = "Satisfied if the assignment on the current line has the specified type (passed " +
                "as parameter to this context).";
            parameter46.DefaultValue = "";
            parameter46.Description = "The full name of the type to check (e.g. \"System.Boolean\").";
            parameter46.Name = "TypeName";
            parameter46.Optional = false;
            this.ctxAnalysisAssignmentExist.Parameters.Add(parameter46);
            this.ctxAnalysisAssignmentExist.ProviderName = "Editor\\Code\\Analysis\\AssignmentExist";
            this.ctxAnalysisAssignmentExist.Register = true;
            this.ctxAnalysisAssignmentExist.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxAnalysisAssignmentExist_ContextSatisfied);
            // 
            // ctxCodeFixUIIsActive
            // 
            this.ctxCodeFixUIIsActive.Description = "Satisfied if the CodeFix hint is active.";
            this.ctxCodeFixUIIsActive.ProviderName = "System\\CodeFix UI is active";
            this.ctxCodeFixUIIsActive.Register = true;
            this.ctxCodeFixUIIsActive.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxCodeFixUIIsActive_ContextSatisfied);
            // 
            // ctxInPreprocessorDirective
            // 
            this.ctxInPreprocessorDirective.Description = "";
            this.ctxInPreprocessorDirective.ProviderName = "Editor\\Code\\InPreprocessorDirective";
            this.ctxInPreprocessorDirective.Register = true;
            this.ctxInPreprocessorDirective.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxInPreprocessorDirective_ContextSatisfied);
            // 
            // ctxAnalysisExpectingAssignment
            // 
            this.ctxAnalysisExpectingAssignment.Description = "Satisfied when the editor caret is inside a assignment or inside the expression o" +
                "f a assignment or inside the initializer of value .";
            this.ctxAnalysisExpectingAssignment.ProviderName = "Editor\\Code\\Analysis\\Expecting Assignment";
            this.ctxAnalysisExpectingAssignment.Register = true;
            this.ctxAnalysisExpectingAssignment.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxExpectingAssignment_ContextSatisfied);
            // 
            // ctxInStyleCss
            // 
            this.ctxInStyleCss.Description = "Satisfied when the editor caret is inside a html tag <style type=\"text/css\"> </s" +
                "tyle>.";
            parameter47.DefaultValue = "";
            parameter47.Description = "The full name of the type to check.";
            parameter47.Name = "fullTypeName";
            parameter47.Optional = false;
            this.ctxInStyleCss.Parameters.Add(parameter47);
            this.ctxInStyleCss.ProviderName = "Editor\\Code\\InStyleCss";
            this.ctxInStyleCss.Register = true;
            this.ctxInStyleCss.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxInStyleCss_ContextSatisfied);
            // 
            // ctxIsNAntProjectFile
            // 
            this.ctxIsNAntProjectFile.Description = "Satisfied when the active file is a NAnt project.";
            this.ctxIsNAntProjectFile.ProviderName = "Editor\\XML\\NAnt\\IsNAntProjectFile";
            this.ctxIsNAntProjectFile.Register = true;
            this.ctxIsNAntProjectFile.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxIsNAntProjectFile_ContextSatisfied);
            // 
            // ctxCodeIssuesZoomWindowIsActive
            // 
            this.ctxCodeIssuesZoomWindowIsActive.Description = "Satisfied if the Code Issues Zoom Window hint is active.";
            this.ctxCodeIssuesZoomWindowIsActive.ProviderName = "System\\Code Issues Zoom Window is active";
            this.ctxCodeIssuesZoomWindowIsActive.Register = true;
            this.ctxCodeIssuesZoomWindowIsActive.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxCodeIssuesZoomWindowIsActive_ContextSatisfied);
            // 
            // ctxInNAntProject
            // 
            this.ctxInNAntProject.Description = "Satisfied when the active file is a NAnt project and the caret is inside a proj" +
                "ect";
            this.ctxInNAntProject.ProviderName = "Editor\\XML\\NAnt\\InProject";
            this.ctxInNAntProject.Register = true;
            this.ctxInNAntProject.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxInNAntProject_ContextSatisfied);
            // 
            // ctxInNAntTarget
            // 
            this.ctxInNAntTarget.Description = "Satisfied when the active file is a NAnt project and thr caret is inside a target" +
                ".";
            this.ctxInNAntTarget.ProviderName = "Editor\\XML\\NAnt\\InTarget";
            this.ctxInNAntTarget.Register = true;
            this.ctxInNAntTarget.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxInNAntTarget_ContextSatisfied);
            // 
            // ctxInNAntTask
            // 
            this.ctxInNAntTask.Description = "Satisfied when the active file is a NAnt project and the caret is inside a spec" +
                "ified task.";
            parameter48.DefaultValue = "";
            parameter48.Description = null;
            parameter48.Name = "TaskName";
            parameter48.Optional = false;
            this.ctxInNAntTask.Parameters.Add(parameter48);
            this.ctxInNAntTask.ProviderName = "Editor\\XML\\NAnt\\InTask";
            this.ctxInNAntTask.Register = true;
            this.ctxInNAntTask.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxInNAntTask_ContextSatisfied);
            // 
            // ctxInNAntTaskAttribute
            // 
            this.ctxInNAntTaskAttribute.Description = "Satisfied when active file is a NAnt project and caret is inside a specified att" +
                "ribute of specified task.";
            parameter49.DefaultValue = "";
            parameter49.Description = null;
            parameter49.Name = "TaskName";
            parameter49.Optional = false;
            parameter50.DefaultValue = "";
            parameter50.Description = null;
            parameter50.Name = "AttributeName";
            parameter50.Optional = false;
            this.ctxInNAntTaskAttribute.Parameters.Add(parameter49);
            this.ctxInNAntTaskAttribute.Parameters.Add(parameter50);
            this.ctxInNAntTaskAttribute.ProviderName = "Editor\\XML\\NAnt\\InTaskAttribute";
            this.ctxInNAntTaskAttribute.Register = true;
            this.ctxInNAntTaskAttribute.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxInNAntTaskAttribute_ContextSatisfied);
            ((System.ComponentModel.ISupportInitialize)(this.ctxCodeInClass)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxCodeInMethod)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxEndOfLine)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInString)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInComment)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInConstructor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInDestructor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInProperty)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxEmptyLine)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInCodeBlock)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInPropertyAccessor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInStruct)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInInterface)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInClassStructOrInterface)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxFocusToolClassView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxFocusToolAutos)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxFocusToolOther)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxFocusToolSolution)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxFocusToolOutput)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxFocusToolTaskList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxFocusToolProperty)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxFocusToolFindResults)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxFocusToolWatch)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxFocusToolLocals)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxFocusToolCallStack)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxFocusToolBreakpoints)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxFocusToolCommand)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxFocusDocCodeEditor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxFocusDocFormDesigner)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxFocusDocHTMLView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxFocusDocHTMLDesigner)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxFocusDocXMLView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxFocusDocXMLDataView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxFocusDocXmlSchemaView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxFocusDocWebBrowser)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxFocusDocImages)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxFocusDocOther)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxIntellassistActive)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxFocusModalDialog)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxToolDocumentOutline)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxFocusToolRunningDocuments)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxFocusToolThreadView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxToolToolBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxSelectionNone)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxSelectionPartial)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxSelectionWholeLine)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxSelectionMultiLine)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInParameter)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInAttribute)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxIsIdentifierDeclared)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxIsIntellisenseActive)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxIsMethodDeclared)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxIsPropertyDeclared)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInParens)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxIsTipWindowActive)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInEnum)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxIsMenuActive)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxCharRightIs)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxCharLeftis)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxRightTextContains)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxLeftTextContains)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxCursorInWhiteSpace)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxCSharpActive)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxBasicActive)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxCPlusCPlus)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxXmlHtml)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxLanguageMatches)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxTypesMatch)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxHasBoolean)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxHasString)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxHasInteger)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxHasType)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxHasIdentifier)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxLeftTextMatchesRegEx)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxRightTextMatchesRegEx)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInXmlDocComment)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxActiveLanguageSupported)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxCaretInVirtualSpace)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInExpression)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxIsKeyword)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxWaitingForSecondKeyOfChord)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxDesignMode)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxDebugMode)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxVSVersion2002)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxVSVersion2003)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxVSVersion2005)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInDelegateDeclaration)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInDelegateParameters)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInParameterBlock)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxAfterNonWhiteSpace)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxAtRegionStart)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxAtRegionEnd)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxHasEnum)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInCodeSnippetField)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxIncrementalSearchActive)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxOnFirstLine)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxOnLastLine)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxHasIdentifierWithProperty)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxDeclaresLocal)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxDeclaresMember)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxHasMember)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInheritsFrom)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxClipboardImplements)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxEnumerableTypeIsObject)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInStaticClass)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxHasStaticInitializer)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxConstructorHasParameter)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInMethodBlock)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxHasStaticMember)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxIsNamespaceReferenced)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxIsBuiltInType)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxIsDisposable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxIsValueType)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInSwitch)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInCase)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxDeclaresLocalOfType)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxBlockFollowsCaret)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxImeCompositionActive)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxIsNativeApp)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxIsManagedApp)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxHasArrayType)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxAssemblyReferenced)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInStaticMember)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxFirstCharacterIsUppercase)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInIdentifier)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxSelectionName)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxBeforeFirstChar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxAtCompilerDirective)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxNeedsIndenting)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInEvent)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInEventAccessor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInUsingExpression)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInXPOPersistentClass)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInFieldInitializer)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxProjectIsWPF)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxFileIsWPF)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxAppearsToDeclare)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxSelectionEquals)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxVSVersion2008)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxReferences)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxParentIs)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxXmlInSection)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInBreakableLoop)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxHasMultipleLines)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxHasMethodName)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxHasImplicitVariableName)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInStaticType)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxAnalysisTypeImplements)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInsideMember)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInsideType)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInsideNamespace)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxHasIdentifierWithMethod)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxIsSealedType)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxAnalysisAssignmentExist)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxCodeFixUIIsActive)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInPreprocessorDirective)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxAnalysisExpectingAssignment)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInStyleCss)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxIsNAntProjectFile)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxCodeIssuesZoomWindowIsActive)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInNAntProject)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInNAntTarget)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInNAntTask)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxInNAntTaskAttribute)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
    }
}
