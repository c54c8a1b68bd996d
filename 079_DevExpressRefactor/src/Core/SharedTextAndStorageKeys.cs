/*
 * Supplies shared pieces for refactoring code: a usage comparer, cached UI strings, settings key
 * names, string constants, and helpers that build text-command markup. RefactoringUsageComparer
 * lets the base usage comparer work with the context string that RefactoringHistory derives from a
 * refactoring provider, instead of with the provider object. SharedText hands out display strings;
 * most are fetched once from Loc.GetString with an id and an English fallback, then served from
 * static fields. StorageKey and the nested classes of Str hold plain const strings for settings,
 * markup, language names and action names. TextCommands passes a command name and optional
 * arguments to SolriNex.TextCommands.Format, and composes some results from others, such as
 * Selected wrapping text between Caret and BlockAnchor.
 */
using System;
using System.ComponentModel;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Common;

namespace DevExpress.Refactor.Core
{
    using SolriNex = DevExpress.SolriNex.Core.SolriNex;
    /// <summary>
    /// Usage comparer that replaces a refactoring provider with its refactoring context before the
    /// base class uses it. The base therefore sees a provider's context value, not the provider
    /// object, and every other object is handled exactly as the base handles it.
    /// </summary>
    public class RefactoringUsageComparer : ObjectUsageComparer
    {
        /// <summary>
        /// Passes the history and context straight to the base; this type adds no state of its own.
        /// </summary>
        public RefactoringUsageComparer(ObjectUsageHistoryWithContext history, string context)
            : base(history, context)
        { }

        /// <summary>
        /// Maps an object to the value the base comparer works with. For a RefactoringProviderBase,
        /// the result is whatever RefactoringHistory.GetRefactoringContext returns for it. Anything
        /// else, including null, goes through the base mapping unchanged.
        /// </summary>
        public override object ToComparableItem(object obj)
        {
            // The is test is false for null as well as for unrelated types, so those cases never
            // reach the cast below.
            if (!(obj is RefactoringProviderBase))
                return base.ToComparableItem(obj);

            // The cast cannot fail here because the type test above has already passed.
            RefactoringProviderBase item = (RefactoringProviderBase)obj;
            return RefactoringHistory.GetRefactoringContext(item);
        }
    }

    /// <summary>
    /// Determines if a language is supported for Refactoring.
    /// </summary>
    public sealed class RefactorLanguageFilter
    {
        /// <summary>
        /// The private constructor keeps the class from being instantiated, so it is used only
        /// through its static member.
        /// </summary>
        private RefactorLanguageFilter()
        {
        }
        /// <summary>
        /// The result depends only on whether SolriNex reports itself initialized. It is false
        /// before that point and true afterwards, and no language is inspected.
        /// </summary>
        public static bool IsActiveLanguageSupported()
        {
            if (!DevExpress.SolriNex.Core.SolriNex.Initialized)
                return false;

            return true;
        }
    }

    /// <summary>
    /// Static holder of display strings that cannot be instantiated. Each localized property reads
    /// its text on first access, stores it in its private field, and returns the stored value from
    /// then on, so later reads do not call the localization service again.
    /// </summary>
    public sealed class SharedText
    {
        private SharedText()
        {
        }

        /// <summary>
        /// Cache for ReplaceCall; null means the value has not been fetched yet.
        /// </summary>
        private static string _ReplaceCall;
        public static string ReplaceCall
        {
            get
            {
                // The first argument is the localization id and the second is the text used as
                // fallback. If the lookup yields null, the field stays null and the next read asks
                // again. A non-null result is kept, and nothing in this class ever resets it.
                if (_ReplaceCall == null)
                    _ReplaceCall = DevExpress.ZenmeRix.Localization.Loc.GetString(170, "Replace Call");
                return _ReplaceCall;
            }
        }

        private static string _ReplaceExpressions;
        public static string ReplaceExpressions
        {
            get
            {
                // Same lazy pattern with its own id. Each property has a distinct id, so copying a
                // block to add a new string requires a new id as well.
                if (_ReplaceExpressions == null)
                    _ReplaceExpressions = DevExpress.ZenmeRix.Localization.Loc.GetString(171, "Replace Expressions");
                return _ReplaceExpressions;
            }
        }

        private static string _ReplaceReferences;
        public static string ReplaceReferences
        {
            get
            {
                if (_ReplaceReferences == null)
                    _ReplaceReferences = DevExpress.ZenmeRix.Localization.Loc.GetString(172, "Replace References");
                return _ReplaceReferences;
            }
        }

        private static string _ReplaceAssignments;
        public static string ReplaceAssignments
        {
            get
            {
                if (_ReplaceAssignments == null)
                    _ReplaceAssignments = DevExpress.ZenmeRix.Localization.Loc.GetString(173, "Replace Assignments");
                return _ReplaceAssignments;
            }
        }

        private static string _CommitChanges;
        public static string CommitChanges
        {
            get
            {
                // The fallback includes <b> tags, and those tags are part of the returned string;
                // the same holds for the other bold-tagged texts below.
                if (_CommitChanges == null)
                    _CommitChanges = DevExpress.ZenmeRix.Localization.Loc.GetString(175, "<b>Commit</b> changes.");
                return _CommitChanges;
            }
        }

        private static string _CancelChanges;
        public static string CancelChanges
        {
            get
            {
                if (_CancelChanges == null)
                    _CancelChanges = DevExpress.ZenmeRix.Localization.Loc.GetString(176, "<b>Cancel</b> changes.");
                return _CancelChanges;
            }
        }

        private static string _CancelThisRefactoring;
        public static string CancelThisRefactoring
        {
            get
            {
                // This text differs from CancelChanges only in wording and id; the two are
                // separate cached values.
                if (_CancelThisRefactoring == null)
                    _CancelThisRefactoring = DevExpress.ZenmeRix.Localization.Loc.GetString(177, "<b>Cancel</b> this refactoring.");
                return _CancelThisRefactoring;
            }
        }

        private static string _MoveTargetPickerUp;
        public static string MoveTargetPickerUp
        {
            get
            {
                // The up and down picker texts use adjacent ids, each with its own fallback.
                if (_MoveTargetPickerUp == null)
                    _MoveTargetPickerUp = DevExpress.ZenmeRix.Localization.Loc.GetString(178, "Move the target picker <b>up</b>.");
                return _MoveTargetPickerUp;
            }
        }

        private static string _MoveTargetPickerDown;
        public static string MoveTargetPickerDown
        {
            get
            {
                if (_MoveTargetPickerDown == null)
                    _MoveTargetPickerDown = DevExpress.ZenmeRix.Localization.Loc.GetString(179, "Move the target picker <b>down</b>.");
                return _MoveTargetPickerDown;
            }
        }

        private static string _SelectNextParameter;
        public static string SelectNextParameter
        {
            get
            {
                // The next and previous parameter texts follow the same pattern with their own
                // ids.
                if (_SelectNextParameter == null)
                    _SelectNextParameter = DevExpress.ZenmeRix.Localization.Loc.GetString(180, "Select the <b>next</b> parameter.");
                return _SelectNextParameter;
            }
        }

        private static string _SelectPreviousParameter;
        public static string SelectPreviousParameter
        {
            get
            {
                if (_SelectPreviousParameter == null)
                    _SelectPreviousParameter = DevExpress.ZenmeRix.Localization.Loc.GetString(181, "Select the <b>previous</b> parameter.");
                return _SelectPreviousParameter;
            }
        }

        private static string _Get;
        public static string Get
        {
            get
            {
                // Unlike the properties above, this one and those after it are not localized. The
                // literal is assigned on first read, so the null check only defers assigning a
                // constant.
                if (_Get == null)
                    _Get = "Get";
                return _Get;
            }
        }

        private static string _Extracted;
        public static string Extracted
        {
            get
            {
                // Fixed literal with the same lazy pattern; the text does not vary with the UI
                // language.
                if (_Extracted == null)
                    _Extracted = "Extracted";
                return _Extracted;
            }
        }

        private static string _Refactoring;
        public static string Refactoring
        {
            get
            {
                // Fixed literal, cached on first read like the others.
                if (_Refactoring == null)
                    _Refactoring = "Refactoring";
                return _Refactoring;
            }
        }

        private static string _Operator;
        public static string Operator
        {
            get
            {
                // Fixed literal, cached on first read like the others.
                if (_Operator == null)
                    _Operator = "Operator";
                return _Operator;
            }
        }
    }

    /// <summary>
    /// Names used as keys when settings are stored and read back, with each value spelled exactly
    /// like its member name. Because these are const, their values are compiled into every
    /// referencing assembly. Changing one therefore requires rebuilding those callers, and settings
    /// saved under the old spelling are not found under the new key.
    /// </summary>
    public sealed class StorageKey
    {
        /// <summary>
        /// The private constructor leaves the class usable only through its constants.
        /// </summary>
        private StorageKey() { }

        public const string Flags = "Flags";
        public const string Colors = "Colors";
        public const string AddEmptyLine = "AddEmptyLine";
        public const string AllowFunctions = "AllowFunctions";
        public const string AllowReturns = "AllowReturns";
        public const string BelowDeclaration = "BelowDeclaration";
        public const string BorderColor = "BorderColor";
        /// <summary>
        /// Several keys pair a base name with a ForRecommended variant, such as BorderColor and
        /// BorderColorForRecommended, so the two values are stored under different keys.
        /// </summary>
        public const string BorderColorForRecommended = "BorderColorForRecommended";
        public const string CallArrowColor = "CallArrowColor";
        public const string CallBackgroundColor = "CallBackgroundColor";
        public const string CallCrossLineColor = "CallCrossLineColor";
        public const string CallFrameColor = "CallFrameColor";
        public const string ChangeFieldVisibility = "ChangeFieldVisibility";
        public const string Config = "Config";
        public const string CreateReadonly = "CreateReadonly";
        public const string CrossLineColor = "CrossLineColor";
        public const string CrossLineOpacity = "CrossLineOpacity";
        public const string DebugMessage = "DebugMessage";
        public const string DefaultConstantName = "DefaultConstantName";
        public const string Enabled = "Enabled";
        public const string EnableSmartTags = "EnableSmartTags";
        public const string EnableSmartTagsWhileDebugging = "EnableSmartTagsWhileDebugging";
        public const string ExecuteWhenSingleRefactoring = "ExecuteWhenSingleRefactoring";
        public const string ExitMethod = "ExitMethod";
        public const string FieldVisibility = "FieldVisibility";
        public const string General = "General";
        public const string GenerateGetter = "GenerateGetter";
        public const string GenerateSetter = "GenerateSetter";
        public const string GetterMethodPrefix = "GetterMethodPrefix";
        public const string GetterMethodVisibility = "GetterMethodVisibility";
        public const string InsertCode = "InsertCode";
        public const string InsertLine = "InsertLine";
        public const string Language = "Language";
        public const string LastRefactoringName = "LastRefactoringName";
        public const string LeaveChanges = "LeaveChanges";
        public const string LimitAvailabilityToSingleChild = "LimitAvailabilityToSingleChild";
        public const string MaxConstantNameLength = "MaxConstantNameLength";
        public const string MaxNameLength = "MaxNameLength";
        public const string MethodPosition = "MethodPosition";
        /// <summary>
        /// MethodPosition and MethodsPosition differ only by the s. They are distinct keys, and
        /// using one in place of the other reads a different setting.
        /// </summary>
        public const string MethodsPosition = "MethodsPosition";
        public const string MethodPrefix = "MethodPrefix";
        public const string MethodVisibility = "MethodVisibility";
        public const string NamePrefix = "NamePrefix";
        public const string NamespaceReferencesSortMode = "NamespaceReferencesSortMode";
        public const string NearReference = "NearReference";
        public const string NestParameterObject = "NestParameterObject";
        public const string NewLineIconOpacity = "NewLineIconOpacity";
        public const string NoReturnValue = "NoReturnValue";
        public const string OnDeclarations = "OnDeclarations";
        public const string OnDeclarationsAndReferences = "OnDeclarationsAndReferences";
        public const string Options = "Options";
        public const string ParameterAlignment = "ParameterAlignment";
        public const string ParameterObjectAccess = "ParameterObjectAccess";
        public const string ParameterObjectType = "ParameterObjectType";
        public const string ParamFrameColor = "ParamFrameColor";
        public const string PasteMarkerColor = "PasteMarkerColor";
        public const string PictureColor = "PictureColor";
        /// <summary>
        /// PictureColorForRecommended and PictureOpacityForRecommended follow the same pairing as
        /// the border color keys.
        /// </summary>
        public const string PictureColorForRecommended = "PictureColorForRecommended";
        public const string PictureOpacity = "PictureOpacity";
        public const string PictureOpacityForRecommended = "PictureOpacityForRecommended";
        public const string PositionAbove = "PositionAbove";
        public const string PositionClass = "PositionClass";
        public const string PositionMethod = "PositionMethod";
        public const string PositionPicker = "PositionPicker";
        public const string PositionRegion = "PositionRegion";
        public const string PositionRegionName = "PositionRegionName";
        public const string PromoteTypes = "PromoteTypes";
        public const string PropertyPosition = "PropertyPosition";
        public const string PropertyVisibility = "PropertyVisibility";
        public const string Prefix = "Prefix";
        public const string PrefixesCount = "PrefixesCount";
        public const string PrefixValue = "PrefixValue";
        public const string RemoveDeclaration = "RemoveDeclaration";
        public const string RemoveLines = "RemoveLines";
        public const string RemoveTypeMethod = "RemoveTypeMethod";
        public const string RemoveSourceProperty = "RemoveSourceProperty";
        public const string ReplaceAutomatic = "ReplaceAutomatic";
        public const string ReplaceGetterMethod = "ReplaceGetterMethod";
        public const string ReplaceMethod = "ReplaceMethod";
        public const string ReplaceOnce = "ReplaceOnce";
        public const string ReplaceSetterMethod = "ReplaceSetterMethod";
        public const string ReplaceWithDialog = "ReplaceWithDialog";
        public const string ReturnFlagName = "ReturnFlagName";
        public const string ReturnIfMoreThanOneOutParam = "ReturnIfMoreThanOneOutParam";
        public const string ReturnIfOneOutParam = "ReturnIfOneOutParam";
        public const string ReturnParam = "ReturnParam";
        public const string SetterMethodPrefix = "SetterMethodPrefix";
        public const string SetterMethodVisibility = "SetterMethodVisibility";
        public const string ShortestNames = "ShortestNames";
        public const string ShowNotification = "ShowNotification";
        public const string SmartPasteIsEnabled = "SmartPasteIsEnabled";
        public const string SmartTag = "SmartTag";
        public const string SmartTagWaitTime = "SmartTagWaitTime";
        public const string SortSystemReferences = "SortSystemReferences";
        public const string StoreSystemReference = "StoreSystemReference";
        public const string Suffix = "Suffix";
        public const string ThrowExceptions = "ThrowExceptions";
        public const string TypeName = "TypeName";
        public const string Types = "Types";
        public const string UnderlineColor = "UnderlineColor";
        public const string UnderlineOpacity = "UnderlineOpacity";
        public const string UseAnimation = "UseAnimation";
        public const string UseAssertions = "UseAssertions";
        public const string UseCodeHint = "UseCodeHint";
        public const string UseForMethodCall = "UseForMethodCall";
        public const string UseSourceVisibility = "UseSourceVisibility";
        public const string UseSuffix = "UseSuffix";
        public const string VariableScope = "VariableScope";
        public const string VisibilityScope = "VisibilityScope";
        public const string UseTreeDotsSmartTag = "UseTreeDotsSmartTag";
        public const string WarningMessage = "WarningMessage";
        /// <summary>
        /// InsertNewLine is a separate key from InsertLine above, so the two hold independent
        /// values.
        /// </summary>
        public const string InsertNewLine = "InsertNewLine";
        public const string IsStaticMethod = "IsStaticMethod";
    }
}

namespace ZenmeRix.Constants
{
    using SolriNex = global::DevExpress.SolriNex.Core.SolriNex;

    /// <summary>
    /// Marked obsolete and hidden from editor completion, so it still compiles but every use
    /// produces a compiler warning. It groups const strings: single characters and line endings at
    /// the top level, and themed sets in nested sealed classes that, like this one, cannot be
    /// instantiated.
    /// </summary>
    [System.Obsolete("Use DevExpress.ZenmeRix.Constants.Str instead."), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public sealed class Str
    {
        /// <summary>
        /// The CRLF pair, a lone CR and a lone LF are separate constants, so callers can emit or
        /// match each line-ending form exactly.
        /// </summary>
        public const string CarriageReturnLineFeed = "\r\n";
        public const string CarriageReturn = "\r";
        public const string LineFeed = "\n";
        public const string Tab = "\t"; // Horizontal tab 9
        public const string Space = " ";
        public const string Dot = ".";
        public const string Colon = ":";
        public const string Semicolon = ";";
        public const string DoubleQuote = "\"";
        public const string Comma = ",";
        public const string BackSlash = "\\";
        public const string ForwardSlash = "/";
        public const string Asterisk = "*";
        public const string OpenParen = "(";
        public const string CloseParen = ")";
        public const string EqualsSign = "=";
        public const string BitGroupDelimiter = "v";

        /// <summary>
        /// Percent-delimited token. It is not a composite-format placeholder, so string.Format
        /// leaves it untouched.
        /// </summary>
        public const string NewName = "%NewName%";

        private Str() { }

        #region ASP ...

        /// <summary>
        /// Tokens for ASP.NET markup: directive attribute names, tag and attribute names, file
        /// extensions and validator control names. Values keep the casing shown, so runat and id
        /// are lower case while Language and Inherits are capitalized.
        /// </summary>
        public sealed class Asp
        {
            public const string Sharp = "#";
            public const string CS = "C#";
            public const string VB = "VB";
            public const string Language = "Language";
            public const string Inherits = "Inherits";
            public const string CodeBehind = "CodeBehind";
            public const string CodeFile = "CodeFile";
            public const string WebUserControl = "WebUserControl";
            public const string Qualified = "Qualified";
            public const string Universal = "Universal";
            public const string Runat = "runat";
            public const string Server = "server";
            public const string Id = "id";
            public const string asp = "asp";
            public const string Page = "Page";
            public const string Link = "link";
            public const string Style = "style";
            public const string Class = "class";
            public const string CssClass = "CssClass";
            public const string Body = "body";
            public const string Head = "head";
            public const string Html = "html";
            public const string Form = "form";
            public const string Div = "div";
            public const string AutoEventWireUp = "AutoEventWireUp";
            /// <summary>
            /// Each extension constant includes its leading dot.
            /// </summary>
            public const string MasterFileExt = ".master";
            public const string AspxFileExt = ".aspx";
            public const string AscxFileExt = ".ascx";
            public const string SkinFileExt = ".skin";
            public const string CssFilExt = ".css";
            public const string CsFileExt = ".cs";
            public const string VbFileExt = ".vb";

            /// <summary>
            /// Validator control names, given without any tag prefix.
            /// </summary>
            public const string CompareValidator = "CompareValidator";
            public const string RangeValidator = "RangeValidator";
            public const string CustomValidator = "CustomValidator";
            public const string RegularExpressionValidator = "RegularExpressionValidator";
            public const string RequiredFieldValidator = "RequiredFieldValidator";

            private Asp() { }
        }

        #endregion

        #region CSharp ...

        /// <summary>
        /// C# keywords and brace characters as plain strings.
        /// </summary>
        public sealed class CSharp
        {
            public const string Void = "void";
            public const string Unsafe = "unsafe";
            public const string BraceBegin = "{";
            public const string BraceEnd = "}";

            private CSharp() { }
        }

        #endregion

        #region Language ...

        /// <summary>
        /// Language names here do not always match their member names. VisualBasic is Basic,
        /// CPlusPlus is C/C++, and XML is HTML/XML while XMLOnly is plain XML, so comparisons must
        /// use the values, not the identifiers.
        /// </summary>
        public sealed class Language
        {
            /// <summary>
            /// Lower-case true and false literals as text, not bool values.
            /// </summary>
            public const string True = "true";
            public const string False = "false";

            // Language Names
            public const string CSharp = "CSharp";
            public const string VisualBasic = "Basic";
            public const string CPlusPlus = "C/C++";
            public const string CSS = "CSS";
            public const string HTML = "HTML";
            public const string XML = "HTML/XML";
            public const string XMLOnly = "XML";
            public const string XAML = "XAML";

            // Language details
            public const int VisualBasicMaxNameLength = 1023;
            /// <summary>
            /// Per-language limits on identifier length, kept next to the language names. Being
            /// const, each caller holds its own copy of the number.
            /// </summary>
            public const int CSharpMaxNameLength = 511;

            private Language() { }
        }

        #endregion

        #region Tag ...

        /// <summary>
        /// Delimiter pairs: LinkStart and LinkEnd enclose a link, Open and Close or OpenSharp and
        /// CloseSharp enclose identifiers, and SecondaryOpen and SecondaryClose are shorter forms.
        /// SecondaryOpen is a prefix of Open and OpenSharp, so a scan that tests for &lt;&lt;
        /// before &lt;&lt;&lt;? also matches the start of the longer tags.
        /// </summary>
        public sealed class Tag
        {
            // Link tags
            public const string LinkStart = "«Link(";
            /// <summary>
            /// The link delimiters use non-ASCII guillemet characters, so the source file must keep
            /// an encoding that preserves them.
            /// </summary>
            public const string LinkEnd = ")»";

            // Identifier Tags
            public const string Open = "<<<?";
            public const string Close = "?>>>";
            public const string OpenSharp = "<<<#";
            public const string CloseSharp = "#>>>";
            public const string SecondaryOpen = "<<";
            public const string SecondaryClose = ">>";

            private Tag() { }
        }

        #endregion

        #region Type ...

        /// <summary>
        /// Type keyword as text.
        /// </summary>
        public sealed class Type
        {
            public const string Object = "object";

            private Type() { }
        }

        #endregion

        #region Attribute ...

        /// <summary>
        /// Attribute names without the Attribute suffix, plus the enum member text as it appears in
        /// source.
        /// </summary>
        public sealed class Attribute
        {
            public const string Obsolete = "Obsolete";
            public const string EditorBrowsable = "EditorBrowsable";
            public const string EditorBrowsableStateNever = "EditorBrowsableState.Never";

            private Attribute() { }
        }

        #endregion

        #region Provider

        /// <summary>
        /// Identifier strings grouped under Provider; each value matches its member name.
        /// </summary>
        public sealed class Provider
        {
            public const string PropertyNameFromLocal = "PropertyNameFromLocal";
            public const string PropertyNameFromField = "PropertyNameFromField";
            public const string PropertyNameFromParam = "PropertyNameFromParam";
            public const string FormatLocalName = "FormatLocalName";

            private Provider() { }
        }

        #endregion

        #region TextCommand

        /// <summary>
        /// Command names; each value matches its member name. Except for Cursor, each matches a
        /// literal that TextCommands below passes to SolriNex.TextCommands.Format, but the two are
        /// not linked, so renaming one side does not update the other.
        /// </summary>
        public sealed class TextCommand
        {
            public const string Marker = "Marker";
            public const string HardMarker = "HardMarker";
            public const string EndFormat = "EndFormat";
            public const string BeginFormat = "BeginFormat";
            public const string StoreInsertionPoint = "StoreInsertionPoint";
            public const string GotoInsertionPoint = "GotoInsertionPoint";
            public const string GotoCutPoint = "GotoCutPoint";
            public const string BlockAnchor = "BlockAnchor";
            public const string Field = "Field";
            public const string FieldStart = "FieldStart";
            public const string FieldEnd = "FieldEnd";
            public const string Target = "Target";
            public const string FinalTarget = "FinalTarget";
            public const string ClearFields = "ClearFields";
            /// <summary>
            /// This constant's value is Cursor, whereas TextCommands.Cursor produces the Caret
            /// command, so the two do not yield the same text.
            /// </summary>
            [System.Obsolete("Use Str.Caret instead."), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            public const string Cursor = "Cursor";
            public const string Caret = "Caret";
            public const string Link = "Link";
            public const string MultiLink = "MultiLink";
            public const string TextLink = "TextLink";

            private TextCommand() { }
        }

        #endregion

        #region Using

        /// <summary>
        /// Namespace names as text. These are strings, not using directives, so nothing checks that
        /// the namespaces exist.
        /// </summary>
        public sealed class Using
        {
            public const string System = "System";
            public const string SystemCollections = "System.Collections";
            public const string SystemComponentModel = "System.ComponentModel";
            public const string SystemConfiguration = "System.Configuration";
            public const string SystemData = "System.Data";
            public const string SystemDrawing = "System.Drawing";
            public const string SystemWeb = "System.Web";
            public const string SystemWebSecurity = "System.Web.Security";
            public const string SystemWebSessionState = "System.Web.SessionState";
            public const string SystemWebUI = "System.Web.UI";
            public const string SystemWebUIHtmlControls = "System.Web.UI.HtmlControls";
            public const string SystemWebUIPage = "System.Web.UI.Page";
            public const string SystemWebUIWebControls = "System.Web.UI.WebControls";
            public const string SystemWebUIWebControlsWebParts = "System.Web.UI.WebControls.WebParts";

            private Using() { }
        }

        #endregion

        #region Action

        /// <summary>
        /// Action names containing spaces. The first group moves and focuses refactoring targets
        /// and accepts, cancels or checks them; the second steps through, accepts, cancels, stops,
        /// suspends or resumes text replacements.
        /// </summary>
        public sealed class Action
        {
            // GlassPane Refactoring

            public const string RefactorTargetMoveLeft = "Refactor Target Move Left";
            public const string RefactorTargetMoveRight = "Refactor Target Move Right";
            public const string RefactorTargetMoveUp = "Refactor Target Move Up";
            public const string RefactorTargetMoveDown = "Refactor Target Move Down";
            public const string RefactorFocusNext = "Refactor Focus Next";
            public const string RefactorFocusPrevious = "Refactor Focus Previous";

            public const string RefactorAccept = "Refactor Accept";
            public const string RefactorCancel = "Refactor Cancel";
            public const string RefactorTargetCheck = "Refactor Target Check";

            // TextReplacer

            public const string TextReplacerShowNext = "Text Replacer Show Next";
            public const string TextReplacerShowPrevious = "Text Replacer Show Previous";

            public const string TextReplacerAccept = "Text Replacer Accept";
            public const string TextReplacerAcceptAll = "Text Replacer Accept All";
            public const string TextReplacerCancel = "Text Replacer Cancel";

            public const string TextReplacerStop = "Text Replacer Stop";
            public const string TextReplacerSuspend = "Text Replacer Suspend";
            public const string TextReplacerResume = "Text Replacer Resume";

            private Action() { }
        }

        #endregion

    }

    /// <summary>
    /// Builds text-command markup by handing a command name, with optional string arguments, to
    /// SolriNex.TextCommands.Format. Nothing is cached, so every property read or method call
    /// formats again.
    /// </summary>
    [Obsolete("Use DevExpress.ZenmeRix.Constants.TextCommands instead."), EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class TextCommands
    {
        #region ctor

        private TextCommands() { }

        #endregion

        /// <summary>
        /// Wraps the name in a one-element argument array; the name is passed through as given.
        /// </summary>
        public static string Link(string name)
        {
            return SolriNex.TextCommands.Format("Link", new string[] { name });
        }
        
        /// <summary>
        /// Same one-argument form as Link, but with the TextLink command name.
        /// </summary>
        public static string TextLink(string name) 
        {
            return SolriNex.TextCommands.Format("TextLink", new string[] { name }); 
        }

        public static string MultiLink(string name)
        {
            return SolriNex.TextCommands.Format("MultiLink", new string[] { name }); 
        }

        /// <summary>
        /// Equals Selected(Link(name)): Caret markup, then the Link markup for the name, then
        /// BlockAnchor markup.
        /// </summary>
        public static string SelectedLink(string name)
        {
            return Selected(Link(name)); 
        }

        /// <summary>
        /// Concatenates in a fixed order. For text x the result is Caret, then x, then BlockAnchor,
        /// with each marker formatted afresh on this call.
        /// </summary>
        public static string Selected(string text)
        {
            return Caret + text + BlockAnchor; 
        }

        /// <summary>
        /// Delegates to SelectedLink, so for a name n it returns exactly what SelectedLink(n)
        /// returns.
        /// </summary>
        public static string FormatName(string name)
        {
            return SelectedLink(name); 
        }

        public static string StoreInsertionPoint()
        {
            return SolriNex.TextCommands.Format("StoreInsertionPoint");
        }

        /// <summary>
        /// The named overload sends the name as the single argument, while the parameterless form
        /// above sends none, so the two produce different markup.
        /// </summary>
        public static string StoreInsertionPoint(string name)
        {
            return SolriNex.TextCommands.Format("StoreInsertionPoint", new string[] { name });
        }

        [Obsolete("Use Caret instead."), EditorBrowsable(EditorBrowsableState.Never)]
        public static string Cursor
        {
            // Returns exactly what Caret returns.
            get { return Caret; }
        }

        public static string Caret
        {
            // Formatted on every read rather than stored.
            get { return SolriNex.TextCommands.Format("Caret"); }
        }

        public static string BlockAnchor
        {
            get { return SolriNex.TextCommands.Format("BlockAnchor"); }
        }

        public static string GotoCutPoint
        {
            get { return SolriNex.TextCommands.Format("GotoCutPoint"); }
        }

        public static string GotoInsertionPoint
        {
            get { return SolriNex.TextCommands.Format("GotoInsertionPoint"); }
        }

        public static string BeginFormat
        {
            get { return SolriNex.TextCommands.Format("BeginFormat"); }
        }

        public static string EndFormat
        {
            get { return SolriNex.TextCommands.Format("EndFormat"); }
        }

        public static string HardMarker
        {
            get { return SolriNex.TextCommands.Format("HardMarker"); }
        }

        public static string Marker
        {
            get { return SolriNex.TextCommands.Format("Marker"); }
        }

        public static string Field(string name)
        {
            return SolriNex.TextCommands.Format("Field", new string[] { name });
        }

        public static string Field(string name, string description)
        {
            // Sends the name and then the description, in that order, as the argument array.
            return SolriNex.TextCommands.Format("Field", new string[] { name, description });
        }

        public static string FieldStart()
        {
            return SolriNex.TextCommands.Format("FieldStart");
        }

        /// <summary>
        /// FieldStart and FieldEnd each have a no-argument form and a form that sends one
        /// description argument.
        /// </summary>
        public static string FieldStart(string description)
        {
            return SolriNex.TextCommands.Format("FieldStart", new string[] { description });
        }

        public static string FieldEnd()
        {
            return SolriNex.TextCommands.Format("FieldEnd");
        }

        public static string FieldEnd(string description)
        {
            return SolriNex.TextCommands.Format("FieldEnd", new string[] { description });
        }

        public static string Target
        {
            get { return SolriNex.TextCommands.Format("Target"); }
        }

        public static string FinalTarget
        {
            get { return SolriNex.TextCommands.Format("FinalTarget"); }
        }

        public static string ClearFields
        {
            get { return SolriNex.TextCommands.Format("ClearFields"); }
        }
    }
}
