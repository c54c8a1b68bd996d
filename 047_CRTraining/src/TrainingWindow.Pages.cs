/*
 * Shows an HTML help page in a tool window with hints that depend on where the caret is: templates
 * that the text typed left of the caret can expand into, and shortcuts for navigation, selection,
 * markers, clipboard and providers. UpdateContext sorts the current selection or caret position
 * into a TemplateContext, and the Show* methods build a page for each context. Each page is joined
 * from table builders that return an empty string when they have no rows, then handed to ShowPage,
 * which adds fallback tables and writes Browser.HTML. The builders share _ImmediateLeftText,
 * filled by CalculateLeftText, and the _Filter formatter, which produces all the markup. The
 * _Added* flags pass information from table builders to ShowPage within one page.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using Microsoft.CSharp;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Drawing;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Common;

using DevExpress.SolriNex.PlugInCore;

using DevExpress.SolriNex.StructuralParser;
using DevExpress.ZenmeRix.PlugInCore;
using DevExpress.SolriNex.UserControls;

namespace CR_Training
{
    [Title("SolriNex")]
    [System.Runtime.InteropServices.Guid("a1e726e8-1185-461e-bee3-f0ad421ac9e3")]
    partial class TrainingWindow : ToolWindowPlugIn
    {
        /// <summary>
        /// Set by GetStructuralNavTable and GetMiscellaneousNavTable; ShowPage reads them to avoid
        /// adding a table twice, then resets them after every page.
        /// </summary>
        private bool _AddedStructuralNavTable;
        /// <summary>
        /// GetMiscellaneousNavTable sets this flag when it adds its region row, and
        /// GetRegionNavTable sets it every time it runs. While the flag is true, ShowPage does not
        /// append another region table. ShowPage clears it after each page, so one page's state
        /// never blocks the region table on the next page.
        /// </summary>
        private bool _AddedRegionNavTable;
        private TemplateContext _TemplateContext;
        /// <summary>
        /// Milliseconds the editor must stay idle before the context is recalculated.
        /// </summary>
        const int _MinMillisecondsIdle = 200;
        /// <summary>
        /// Characters typed just left of the caret, back to the nearest whitespace or break
        /// character. Null until CalculateLeftText first runs, and never null afterwards.
        /// </summary>
        private string _ImmediateLeftText;
        /// <summary>
        /// Updated only when there is no selection.
        /// </summary>
        private bool _OnEmptyLineAtLastUpdate;
        /// <summary>
        /// These four flags are set by editor events and cleared at the end of every UpdateContext
        /// call.
        /// </summary>
        private bool _RecentlyChangedLineText;
        private bool _RecentlyChangedFilters;
        private bool _RecentlyMovedCaret;
        private bool _RecentlyActivatedLanguageElement;
        /// <summary>
        /// Chooses what GetPossibleTemplatesRow highlights in the comment column of each row. None
        /// leaves the comment plain, because none of the highlighting branches match it.
        /// ExpansionOnly highlights inside the expansion before it is formatted into the comment.
        /// EntireTemplate and MnemonicOnly highlight the finished comment.
        /// </summary>
        public enum HighlightOption
        {
            None,
            ExpansionOnly,
            EntireTemplate,
            MnemonicOnly
        }

        /// <summary>
        /// Every HTML fragment this window shows goes through this formatter. The many one-line
        /// wrappers below only forward to it, so replacing the formatter changes the markup of
        /// every table, row, title and message on every page, and no other code needs to change.
        /// </summary>
        private TextFormatter _Filter = new HTMLFilter();

        /// <summary>
        /// The &amp;nbsp; entities keep each parenthesized comment on one line inside an HTML table
        /// cell.
        /// </summary>
        const string
            STR_Sub = "Sub",
            STR_VoidMethod = "void method",
            STR_AfterExpansionPromptedForOneArgument = "You can specify the type argument to the generic after the template expands.",
            STR_AfterExpansionPromptedForTwoArguments = "You can specify the type argument to the generic after the template expands.",
            STR_NoField = "(no&nbsp;field)",
            STR_NoConstructor = "(no&nbsp;constructor)",
            STR_AbstractAndNoConstructor = "(abstract&nbsp;and&nbsp;no&nbsp;constructor)",
            STR_MustInheritAndNoConstructor = "(MustInherit&nbsp;and&nbsp;no&nbsp;constructor)";
        public TrainingWindow()
        {
            InitializeComponent();
        }

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }

        /// <summary>
        /// The window is looked up by the Guid attribute on this class.
        /// </summary>
        public static EnvDTE.Window ShowWindow()
        {
            return SolriNex.ToolWindows.Show(typeof(TrainingWindow).GUID);
        }

        public static EnvDTE.Window HideWindow()
        {
            return SolriNex.ToolWindows.Hide(typeof(TrainingWindow).GUID);
        }

        /// <summary>
        /// The control registered for this plug-in type, cast to this class.
        /// </summary>
        public static TrainingWindow Instance
        {
            get
            {
                // The cast assumes that the control registered for this plug-in type is a
                // TrainingWindow. If the registry returned a control of another type, the cast
                // would throw InvalidCastException instead of returning null.
                return (TrainingWindow)SolriNex.ToolWindows.GetPlugInControl(typeof(TrainingWindow));
            }
        }

        /// <summary>
        /// Project references are invalidated when a document is activated or a reference changes,
        /// so the next assembly-reference check reads the current project.
        /// </summary>
        private void events_TextDocumentActivated(TextDocumentEventArgs ea)
        {
            Context.InvalidateProjectReferences();
        }

        private void events_ReferenceChanged(ReferenceEventArgs ea)
        {
            Context.InvalidateProjectReferences();
        }

        /// <summary>
        /// This is the standard dispose pattern. The designer's components container is disposed
        /// only on the explicit disposing path, and the base class always gets its call, so the
        /// tool-window plug-in releases its own resources too.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private string GetSingleCharVerbRow(string template, string category)
        {
            // Both verb-row helpers pass _ImmediateLeftText so that the formatter can build the
            // row from what has already been typed. This one uses the formatter's one-key row.
            // GetTemplateVerbRow below uses the template verb row and passes an extra true
            // argument.
            return _Filter.GetOneKeyTemplateRow(template, _ImmediateLeftText, category);
        }

        private string GetTemplateVerbRow(string template, string category)
        {
            return _Filter.GetTemplateVerbRow(template, _ImmediateLeftText, true, category);
        }

        private string ShortcutsRow(string command, string description)
        {
            return _Filter.ShortcutsRow(command, description);
        }

        private string ShortcutFormat(string shortcut)
        {
            return _Filter.ShortcutFormat(shortcut);
        }

        private string ExplicitShortcutRow(string shortcut, string description)
        {
            return _Filter.ExplicitShortcutRow(shortcut, description);
        }

        /// <summary>
        /// Without a comment argument the formatter's three-argument overload fills the comment
        /// column itself. Callers that need a note such as an abstract marker or "(no field)" use
        /// the four-argument overload below.
        /// </summary>
        private string GetAvailableTemplateRow(string templateTextSoFar, string nextChar, string shortExpansionDescription)
        {
            return _Filter.GetAvailableTemplateRow(templateTextSoFar, nextChar, shortExpansionDescription);
        }

        private string GetAvailableTemplateRow(string templateTextSoFar, string nextChar, string shortExpansionDescription, string comment)
        {
            return _Filter.GetAvailableTemplateRow(templateTextSoFar, nextChar, shortExpansionDescription, comment);
        }

        private string GetSubTitle(string text)
        {
            return _Filter.GetSubTitle(text);
        }

        private string GetTitle(string text)
        {
            return _Filter.GetTitle(text);
        }

        private string Highlight(string text, string lettersToHighlight)
        {
            return _Filter.Highlight(text, lettersToHighlight);
        }

        private string HighlightTypeName(string genericName, string lettersToHighlight)
        {
            return _Filter.HighlightTypeName(genericName, lettersToHighlight);
        }

        private string TypeFont(string text)
        {
            return _Filter.TypeFont(text);
        }

        private string Comment(string comment)
        {
            return _Filter.Comment(comment);
        }

        /// <summary>
        /// Fills _ImmediateLeftText with the run of characters just left of the caret. The scan
        /// goes right to left and stops at whitespace or any break character. With no break
        /// characters and left text "   if (vd", the result is "(vd".
        /// </summary>
        private void CalculateLeftText(params char[] breakChars)
        {
            // The field is reset first, so every early return in the scan leaves a defined value.
            // The value is empty when the character right before the caret is whitespace or a
            // break character, and it is never left over from an earlier caret position.
            _ImmediateLeftText = string.Empty;
            string leftText = SolriNex.Caret.LeftText;
            // When the caret reports no left text, the field stays empty instead of becoming null.
            // Callers that check for null therefore only see null before the first run.
            if (leftText != null)
            {
                // Leading indentation is trimmed first. A line that holds only spaces or tabs
                // gives an empty result.
                leftText = leftText.TrimStart(new char[] { ' ', '\t' });
                if (leftText.Length > 0)
                {
                    for (int i = leftText.Length - 1; i >= 0; i--)
                    {
                        char c = leftText[i];
                        if (char.IsWhiteSpace(c))
                        {
                            // Whitespace always ends the run, whether or not it appears in
                            // breakChars. With no break characters, "a b" gives "b".
                            return;
                        }
                        for (int j = 0; j < breakChars.Length; j++)
                        {
                            if (c == breakChars[j])
                            {
                                return;
                            }
                        }
                        // Characters are prepended because the scan moves leftward, so the result
                        // reads in source order.
                        _ImmediateLeftText = c + _ImmediateLeftText;
                    }
                }
            }
        }

        private void ShowIntroPage()
        {
            // This page is shown when the window loads. ShowRandomTip also falls back to it when
            // no provider table is available.
            ShowTip("SolriNex Training", "Move the caret through your source code to see context-sensitive tips, available templates and shortcuts.");
        }

        private void ShowTip(string title, string tip)
        {
            // The whole page is written at once. This replaces anything ShowPage wrote before, so
            // a tip is never mixed with template tables.
            Browser.HTML = _Filter.Page(title, tip);
        }

        /// <summary>
        /// Decides the template context. The checks run in priority order: HTML, WCF config,
        /// multi-line selection, single-line selection, then caret position.
        /// </summary>
        private void UpdateContext()
        {
            try
            {
                // Each assignment goes through the TemplateContext setter, which may redraw the
                // page immediately.
                if (Context.ActiveLanguageIsHtml)
                    TemplateContext = TemplateContext.Html;
                else if (Context.ActiveProjectReferencesAssembly("System.ServiceModel") && Context.ActiveLanguageIsXML && Context.EditingConfigFile)
                    TemplateContext = TemplateContext.WcfConfig;
                else if (SolriNex.Selection.State == SelectedState.MultiLine || SolriNex.Selection.State == SelectedState.IncompleteMultiLine)
                    TemplateContext = TemplateContext.MultiLineSelection;
                else if (SolriNex.Selection.State == SelectedState.SingleLine)
                {
                    // A single-line selection inside a parameter list gives Parameters, the same
                    // as a bare caret there. Everywhere else a single-line selection gives
                    // LineFragmentSelection.
                    if (Context.InParameterBlock)
                        TemplateContext = TemplateContext.Parameters;
                    else
                        TemplateContext = TemplateContext.LineFragmentSelection;
                }
                else
                {
                    // Recorded for ShouldUpdateContext. An empty line or a possible template at
                    // the cursor selects the structural branch below.
                    _OnEmptyLineAtLastUpdate = SolriNex.Caret.OnEmptyLine;
                    // This branch runs when the caret is neither on a possible template nor on an
                    // empty line. In that case the syntax around the caret decides, and the
                    // declaration checks in the other branch are skipped.
                    if ((!SolriNex.Templates.PossibleTemplateAtCursor) && (!_OnEmptyLineAtLastUpdate))
                    {
                        if (Context.InParameterBlock)
                            TemplateContext = TemplateContext.Parameters;
                        else
                        {
                            string leftText = SolriNex.Caret.LeftText;
                            // Inside a code block, an '=' or '(' after the first character marks
                            // an expression. The assignments that follow take precedence over
                            // Expressions.
                            if (Context.InCodeBlock)
                                if ((leftText.IndexOf("=") > 0) || (leftText.IndexOf("(") > 0))
                                    TemplateContext = TemplateContext.Expressions;
                            // If none of these apply, TemplateContext keeps whatever value the
                            // code above left in it.
                            if (Context.AtRegion)
                                TemplateContext = TemplateContext.AtRegion;
                            else if (Context.AtStartOfNode)
                                TemplateContext = TemplateContext.AtStartOfNode;
                            else if (Context.InsideIdentifierWithMixedCase)
                                TemplateContext = TemplateContext.CamelCase;
                        }
                    }
                    else
                    {
                        // Compares the active element with the active namespace, file and type to
                        // choose which declarations are valid here.
                        LanguageElement activeElement = SolriNex.Source.Active;

                        // When the active element is the namespace or the file node itself, the
                        // caret sits between types, so type declarations are offered.
                        if ((activeElement == SolriNex.Source.ActiveNamespace) || (activeElement == SolriNex.Source.ActiveFileNode))
                            TemplateContext = TemplateContext.TypeDeclarations;
                        else if (activeElement == SolriNex.Source.ActiveType)
                        {
                            // When the caret is directly in a type body, an interface gets only
                            // interface members. Classes and other types get nested types and
                            // members.
                            if (activeElement is Interface)
                                TemplateContext = TemplateContext.InterfaceMembersOnly;
                            else
                                TemplateContext = TemplateContext.NestedTypesAndMembers;
                        }
                        else if (Context.InParameterBlock)
                            TemplateContext = TemplateContext.Parameters;
                        else if ((Context.InMethodBlock) || (Context.InPropertyAccessor))
                            TemplateContext = TemplateContext.Statements;
                        else
                            TemplateContext = TemplateContext.Unknown;
                    }
                }
            }
            finally
            {
                // Cleared even if a check above throws, so a failed update does not leave flags
                // set for the next idle pass.
                _RecentlyActivatedLanguageElement = false;
                _RecentlyMovedCaret = false;
                _RecentlyChangedLineText = false;
                _RecentlyChangedFilters = false;
            }
        }

        private void TrainingWindow_Load(object sender, System.EventArgs e)
        {
            // The intro page is shown first, so the window has content before the filters are
            // loaded. The filter label is updated after loading, so it shows the loaded state.
            ShowIntroPage();
            Filters.Load();
            UpdateFilterLabel();
        }

        /// <summary>
        /// Returns the generic type whose mnemonic matches, checking the one-argument list before
        /// the two-argument list. argCount is 1 or 2 on a match and 0 otherwise, and the result is
        /// null before VS2005.
        /// </summary>
        private string GetGenericType(string mnemonic, out int argCount)
        {
            argCount = 0;
            // Before VS2005 no generic lookup runs at all, argCount stays 0, and callers treat the
            // '.' as an unknown generic.
            if (!Context.AtLeastVS2005)
                return null;
            // The one-argument list is checked first, so a mnemonic that appears in both lists
            // resolves to the one-argument type, and the two-argument list is never consulted for
            // it.
            string type = ListHelper.GetExpansion("Generic1Type", mnemonic);
            if (type != null)
            {
                argCount = 1;
                return type;
            }
            type = ListHelper.GetExpansion("Generic2Type", mnemonic);
            if (type == null)
                return null;
            argCount = 2;
            return type;
        }

        /// <summary>
        /// True when the typed text ends with '.' or ',', a generic type was matched and no
        /// type-argument mnemonic has been typed yet.
        /// </summary>
        private bool NoArgumentGenericTypeSpecified(string genericType, string mnemonic, string arg1Mnemonic, bool endsWithDelimiter)
        {
            // GetMemberTable passes simpleTypeName as arg1Mnemonic. When a known generic mnemonic
            // d is followed by ".", as in "vd.", the delimiter is present and no argument letter
            // follows, so the result is true. "vd.s" gives false because the typed text no longer
            // ends in a delimiter and the argument has begun.
            return (endsWithDelimiter && genericType != string.Empty && mnemonic != string.Empty && arg1Mnemonic == string.Empty);
        }

        /// <summary>
        /// Precondition: text must be non-empty, since the last character is indexed directly.
        /// </summary>
        private bool EndsWithDelimiter(string text)
        {
            char delimiter = text[text.Length - 1];
            return (delimiter == '.' || delimiter == ',');
        }

        /// <summary>
        /// Basic uses MustInherit wording and other languages use abstract. Both constants keep
        /// their &amp;nbsp; entities, so they stay on one line in the HTML cell.
        /// </summary>
        private string AbstractCommentAndNoConstructor
        {
            get
            {
                string comment;
                if (SolriNex.Language.IsBasic)
                    comment = STR_MustInheritAndNoConstructor;
                else
                    comment = STR_AbstractAndNoConstructor;
                return comment;
            }
        }

        private string AbstractComment
        {
            get
            {
                string comment;
                if (SolriNex.Language.IsBasic)
                    comment = "(MustInherit)";
                else
                    comment = "(abstract)";
                return comment;
            }
        }

        /// <summary>
        /// This is the raw suffix that is appended to simple names in expansion messages.
        /// ArrayBracketsFormatted wraps the same suffix in type formatting for the displayed rows.
        /// </summary>
        private string ArrayBrackets
        {
            get
            {
                string suffix;
                if (SolriNex.Language.IsBasic)
                    suffix = "()";
                else
                    suffix = "[]";
                return suffix;
            }
        }

        private string ArrayBracketsFormatted
        {
            get
            {
                return TypeFont(ArrayBrackets);
            }
        }

        /// <summary>
        /// Both conditions are needed: a trailing comma after the first argument, and a
        /// first-argument mnemonic that resolved to a type. Without both, GetFirstArgument returns
        /// an empty name.
        /// </summary>
        private static bool TwoArgumentGenericTypeSpecified(string firstArgumentType, bool arg1AndCommaSpecified)
        {
            return (arg1AndCommaSpecified && firstArgumentType != null);
        }

        private static bool HasElement(MnemonicModifier flaggedSet, MnemonicModifier element)
        {
            // This is a bitwise subset test. It is true only when every bit of element is also set
            // in flaggedSet. For a combined element, all of its bits must be present, not just one
            // of them.
            return ((flaggedSet & element) == element);
        }

        /// <summary>
        /// Strips trailing '-' and ',' from mnemonic and encodes them as a modifier value. Each '-'
        /// adds one and each ',' adds two. For "vi-," the result is two plus one and mnemonic
        /// becomes "vi".
        /// </summary>
        private MnemonicModifier GetEndModifiers(ref string mnemonic)
        {
            MnemonicModifier modifier = MnemonicModifier.None;
            // Null or empty input gives no modifiers and leaves mnemonic unchanged.
            if (mnemonic == null || mnemonic == string.Empty)
                return modifier;
            for (int i = mnemonic.Length - 1; i >= 0; i--)
                if (mnemonic[i] == '-')
                {
                    // A '-' seen when the Abstract flag is already set yields Error, so a repeated
                    // suffix is rejected instead of carried into the next bit.
                    if (HasElement(modifier, MnemonicModifier.Abstract))
                    {
                        modifier = MnemonicModifier.Error;
                        break;
                    }
                    // For "vi,-" the scan from the right works like this: the '-' adds one, the
                    // ',' adds two, and the 'i' stops the scan and trims mnemonic to "vi". For
                    // "vi--", the second '-' finds the flag the first one set, so the result is
                    // Error and mnemonic keeps its suffix untrimmed.
                    modifier++;
                }
                else if (mnemonic[i] == ',')
                {
                    if (HasElement(modifier, MnemonicModifier.ShorterVersion))
                    {
                        modifier = MnemonicModifier.Error;
                        break;
                    }
                    modifier += 2;
                }
                else
                {
                    // Keeps everything up to and including the first non-modifier character from
                    // the right. If every character is '-' or ',', mnemonic is never trimmed.
                    mnemonic = mnemonic.Substring(0, i + 1);
                    break;
                }
            return modifier;
        }

        /// <summary>
        /// Formats a nullable type for the active language, e.g. "int?" in C#, "Nullable(Of
        /// Integer)" in Basic, "Nullable&lt;int&gt;" otherwise.
        /// </summary>
        private string GetNullableFormat(string formattedTypeName)
        {
            string result;
            if (SolriNex.Language.IsCSharp)
                result = string.Format("{0}?", formattedTypeName);
            else if (SolriNex.Language.IsBasic)
                result = string.Format("Nullable(Of {0})", formattedTypeName);
            else
                result = string.Format("Nullable<{0}>", formattedTypeName);
            return result;
        }

        /// <summary>
        /// Adds a row for each variant reachable by typing one more suffix after a fully typed type
        /// mnemonic. "0" makes it nullable, "[" an array, "]" an initialized array, "-" abstract,
        /// "," the shorter version, and "-,", "[-", "[," combine these.
        /// </summary>
        private void ShowPossibleTemplatesForMembers(StringBuilder rows, MnemonicModifier modifiers, bool isStandardType, bool shorterVersionAvailable, bool canBeAbstract, bool canBeNullable, bool canBeArray, bool canBeInitializedArray, bool isClass, FormattedName typeName)
        {
            // typeName.Formatted already has the candidate's mnemonic letters highlighted. Array
            // brackets are appended once here, so that every row below shows the shape that has
            // already been chosen.
            bool isArray = HasElement(modifiers, MnemonicModifier.Array);
            bool isNullable = HasElement(modifiers, MnemonicModifier.Nullable);
            string type = typeName.Formatted;
            if (isArray)
                type = type + ArrayBracketsFormatted;
            string noField;
            // Rows for the shorter version carry "(no constructor)" when the candidate list is for
            // classes, and "(no field)" otherwise.
            if (isClass)
                noField = STR_NoConstructor;
            else
                noField = STR_NoField;
            // Once the abstract suffix has been typed, only abstract variants remain and the
            // method returns early.
            if (HasElement(modifiers, MnemonicModifier.Abstract))
            {
                // If a class already has both '-' and ',' typed, it gets a single row marked
                // abstract without a constructor. With only '-' typed, it gets the plain abstract
                // row and a ',' row that would still add the shorter version.
                if (isClass)
                {
                    if (HasElement(modifiers, MnemonicModifier.ShorterVersion))
                    {
                        rows.Append(GetAvailableTemplateRow(_ImmediateLeftText, string.Empty, type, AbstractCommentAndNoConstructor));
                        return;
                    }
                    rows.Append(GetAvailableTemplateRow(_ImmediateLeftText, string.Empty, type, AbstractComment));
                    rows.Append(GetAvailableTemplateRow(_ImmediateLeftText, ",", type, AbstractCommentAndNoConstructor));
                    return;
                }
                // Abstract members that are not classes get exactly one row, and no further suffix
                // is offered.
                rows.Append(GetAvailableTemplateRow(_ImmediateLeftText, string.Empty, type, AbstractComment));
                return;
            }

            // Once the shorter-version suffix has been typed, only that row is shown.
            if (HasElement(modifiers, MnemonicModifier.ShorterVersion))
            {
                rows.Append(GetAvailableTemplateRow(_ImmediateLeftText, string.Empty, type, noField));
                return;
            }

            // Nullable and array variants apply only to non-generic, non-class candidates. An
            // array that is already chosen shows just itself.
            if (isStandardType && !isClass)
            {
                if (isArray)
                    rows.Append(GetAvailableTemplateRow(_ImmediateLeftText, string.Empty, type));
                else
                {
                    if (canBeNullable)
                    {
                        if (isNullable)
                            rows.Append(GetAvailableTemplateRow(_ImmediateLeftText, string.Empty, type));
                        else
                            rows.Append(GetAvailableTemplateRow(_ImmediateLeftText, "0", TypeFont(GetNullableFormat(type))));
                    }
                    if (canBeArray)
                    {
                        // The '[' row shows the array form. The ']' row appears below it only for
                        // verbs that allow initialized arrays, and it carries the note "with
                        // initial values".
                        rows.Append(GetAvailableTemplateRow(_ImmediateLeftText, "[", type + ArrayBracketsFormatted));
                        if (canBeInitializedArray)
                            rows.Append(GetAvailableTemplateRow(_ImmediateLeftText, "]", type + ArrayBracketsFormatted, "with initial values"));
                    }
                }
            }

            // The rows below add suffixes not typed yet, gated by the capabilities of the verb
            // passed in.
            if (canBeAbstract)
                rows.Append(GetAvailableTemplateRow(_ImmediateLeftText, "-", type, AbstractComment));

            // The combined '[-' suffix needs a standard type, a verb that allows arrays and
            // abstract members, no array typed yet, and a candidate that is not a class.
            if (isStandardType)
                if (canBeArray)
                    if (canBeAbstract && !isArray && !isClass)
                        rows.Append(GetAvailableTemplateRow(_ImmediateLeftText, "[-", type + ArrayBracketsFormatted, AbstractComment));

            // This row, like those around it, is reached only when neither '-' nor ',' has been
            // typed, because both of those branches return earlier.
            if (shorterVersionAvailable)
                rows.Append(GetAvailableTemplateRow(_ImmediateLeftText, ",", type, noField));

            // The combined '-,' suffix is offered only for classes. Other candidates get the
            // abstract and shorter-version rows separately.
            if (canBeAbstract)
                if (shorterVersionAvailable)
                    if (isClass)
                        rows.Append(GetAvailableTemplateRow(_ImmediateLeftText, "-,", type, AbstractCommentAndNoConstructor));

            // The combined '[,' suffix needs a standard type, the shorter version, and a verb that
            // allows arrays, on a candidate that is neither already an array nor a class.
            if (isStandardType)
                if (shorterVersionAvailable)
                    if (canBeArray && !isArray && !isClass)
                        rows.Append(GetAvailableTemplateRow(_ImmediateLeftText, "[,", type + ArrayBracketsFormatted, noField));
        }

        /// <summary>
        /// Returns FormattedName.Empty unless both a trailing comma and a resolved first type are
        /// present. In that case it builds the name that goes before the separator inside the
        /// generic's angle brackets.
        /// </summary>
        private FormattedName GetFirstArgument(string arg1Mnemonic, bool arg1AndCommaSpecified, string firstArgumentType)
        {
            FormattedName firstArgument = FormattedName.Empty;
            if (TwoArgumentGenericTypeSpecified(firstArgumentType, arg1AndCommaSpecified))
            {
                firstArgument.Simple = SolriNex.Language.GetSimpleTypeName(firstArgumentType);
                // GetMemberTable passes the typed first-argument segment as arg1Mnemonic, so the
                // matching letters of that segment are highlighted in the resolved type name.
                firstArgument.Formatted = HighlightTypeName(firstArgument.Simple, arg1Mnemonic);
            }
            return firstArgument;
        }

        /// <summary>
        /// Returns FormattedName.Empty unless a '.' was typed after the mnemonic and the generic
        /// type resolved. Callers test Formatted against string.Empty to decide whether they are
        /// inside a generic.
        /// </summary>
        private FormattedName GetGenericName(string mnemonic, string genericType, bool genericSpecified)
        {
            FormattedName generic = FormattedName.Empty;
            if (genericSpecified && genericType != null)
            {
                generic.Simple = SolriNex.Language.GetSimpleTypeName(genericType);
                generic.Formatted = HighlightTypeName(generic.Simple, mnemonic);
            }
            return generic;
        }

        /// <summary>
        /// Adds the void/Sub row only for the method verb and only before any type mnemonic is
        /// typed.
        /// </summary>
        private void ShowVoidMethodOption(string verb, StringBuilder rows, string mnemonic)
        {
            if (verb == "m" || verb == "M")
            {
                if (mnemonic == string.Empty)
                {
                    string voidText;
                    if (SolriNex.Language.IsBasic)
                        voidText = STR_Sub;
                    else
                        voidText = STR_VoidMethod;
                    // The next-key column is empty, which marks a row that needs nothing more
                    // typed: the verb on its own already gives the void method or Sub.
                    rows.Append(GetAvailableTemplateRow(_ImmediateLeftText, string.Empty, Comment(voidText)));
                }
            }
        }

        /// <summary>
        /// This TypeFilter is used for Basic's initialized parameters. Only types that
        /// Context.IsPrimitive accepts are listed.
        /// </summary>
        public void ehCanBeInitialized(string fullTypeName, out bool okayToAdd)
        {
            okayToAdd = Context.IsPrimitive(fullTypeName);
        }

        /// <summary>
        /// Returns through okayToAdd whether a candidate type may be listed. GetMemberTable skips
        /// the candidate when it is false.
        /// </summary>
        public delegate void TypeFilter(string fullTypeName, out bool okayToAdd);

        /// <summary>
        /// This TypeFilter is used for the using-statement verb. Only types that
        /// Context.IsDisposable accepts are listed.
        /// </summary>
        private void ehTypeIsDisposable(string fullTypeName, out bool okayToAdd)
        {
            okayToAdd = Context.IsDisposable(fullTypeName);
        }

        /// <summary>
        /// expansionMessage is a format string. {0} receives the simple generic name, and a note
        /// about supplying type arguments after expansion is appended.
        /// </summary>
        private string ShowGenericTypeExpansionNoArgs(string expansionMessage, StringBuilder rows, int argCount, FormattedName genericName)
        {
            
            // The row shows the generic name followed by a placeholder argument list in angle
            // brackets. Its next-key column is empty because the generic can expand as it is.
            rows.Append(GetAvailableTemplateRow(_ImmediateLeftText, string.Empty, genericName.Formatted + AngleBracketsFormatted(TypeDotDotDot)));
            string hiddenMessage;
            if (argCount == 1)
                hiddenMessage = STR_AfterExpansionPromptedForOneArgument;
            else
                hiddenMessage = STR_AfterExpansionPromptedForTwoArguments;
            // With "Declares a variable of type {0}." and simple name G, the message is that
            // sentence with G filled in, then a space and the note about type arguments.
            string message = string.Format(expansionMessage, genericName.Simple) + " " + hiddenMessage;
            return message;
        }

        /// <summary>
        /// This is a linear scan with exact, case-sensitive equality. An empty list always gives
        /// false.
        /// </summary>
        private bool InList(string text, string[] list)
        {
            bool found = false;
            for (int i = 0; i < list.Length; i++)
                if (list[i] == text)
                {
                    found = true;
                    break;
                }
            return found;
        }

        private string ExpandStringProviders(string expansion)
        {
            return SolriNex.Strings.Expand(expansion);
        }

        /// <summary>
        /// The first message wins: if okayToExpandMessage already holds text, nothing is replaced.
        /// With no template at the cursor it stays empty.
        /// </summary>
        private void GetExpansionMessage(ref string okayToExpandMessage, string comment)
        {
            if (okayToExpandMessage != string.Empty)
                return;
            TemplateData td;
            Template template;
            SolriNex.Templates.GetTemplateAtCursor(false, out template, out td);
            if (template != null)
            {
                // Called before MatchingName and Comment are read.
                template.PrepareForExpansion();
                // A non-empty comment argument overrides the template's own comment. The template
                // comment is used otherwise, and null becomes empty.
                if (SolriNex.StrUtil.IsNullOrEmpty(comment))
                {
                    comment = template.Comment;
                    if (comment == null)
                        comment = string.Empty;
                }
                // The comment is converted with TextToXML before it goes into the HTML page.
                okayToExpandMessage = _Filter.ReadyToExpandMessage(template.MatchingName, td, SolriNex.StrUtil.TextToXML(comment));
            }
        }

        /// <summary>
        /// Returns the keys still to type for templateName. Typed "" with "fe" gives "fe", "f"
        /// gives "e", and "x" gives null, which means the template is not reachable and no row is
        /// shown.
        /// </summary>
        private string GetNextKeysToPress(string templateName)
        {
            string result;
            if (_ImmediateLeftText == null || _ImmediateLeftText == string.Empty)
                result = templateName;
            else if (templateName.StartsWith(_ImmediateLeftText))
                result = templateName.Substring(_ImmediateLeftText.Length);
            else
                result = null; 
            return result;
        }

        /// <summary>
        /// This separator goes between the two generic arguments, in both the simple and the
        /// formatted names.
        /// </summary>
        private string CommaArgSeparator
        {
            get
            {
                return _Filter.CommaArgSeparator;
            }
        }

        private string AngleBracketsFormatted(string text)
        {
            return _Filter.AngleBracketsFormatted(text);
        }

        private string AngleBracketsSimple(string text)
        {
            return _Filter.AngleBracketsSimple(text);
        }

        /// <summary>
        /// The overloads below only fill in defaults. Every path ends in the overload with the
        /// isClass and explicitTemplates parameters.
        /// </summary>
        private string GetMemberTable(string expansionMessage, string verb, string title, ref string okayToExpandMessage)
        {
            TypeFilter filter = null;
            return GetMemberTable(expansionMessage, verb, title, filter, ref okayToExpandMessage);
        }

        private string GetMemberTable(string expansionMessage, string verb, string title, TypeFilter typeFilter, ref string okayToExpandMessage)
        {
            bool canBeAbstract = false;
            bool shorterVersionAvailable = false;
            return GetMemberTable(expansionMessage, verb, title, canBeAbstract, shorterVersionAvailable, typeFilter, ref okayToExpandMessage);
        }

        private string GetMemberTable(string expansionMessage, string verb, string title, bool canBeAbstract, bool shorterVersionAvailable, ref string okayToExpandMessage)
        {
            TypeFilter filter = null;
            return GetMemberTable(expansionMessage, verb, title, canBeAbstract, shorterVersionAvailable, filter, ref okayToExpandMessage);
        }

        private string GetMemberTable(string expansionMessage, string verb, string title, bool canBeAbstract, bool shorterVersionAvailable, TypeFilter typeFilter, ref string okayToExpandMessage)
        {
            bool deprecated = false;
            bool isClass = false;
            return GetMemberTable(expansionMessage, verb, title, canBeAbstract, shorterVersionAvailable, deprecated, isClass, typeFilter, ref okayToExpandMessage);
        }

        /// <summary>
        /// GetClassTable is the only overload here that sets isClass to true. That switches the
        /// shorter-version note to "(no constructor)", allows the combined '-,' suffix, and stops
        /// candidates from being offered as initializable.
        /// </summary>
        private string GetClassTable(string expansionMessage, string verb, string title, bool canBeAbstract, bool shorterVersionAvailable, TypeFilter typeFilter, ref string okayToExpandMessage)
        {
            bool deprecated = false;
            bool isClass = true;
            return GetMemberTable(expansionMessage, verb, title, canBeAbstract, shorterVersionAvailable, deprecated, isClass, typeFilter, ref okayToExpandMessage);
        }

        private string GetMemberTable(string expansionMessage, string verb, string title, ref string okayToExpandMessage, params string[] explicitTemplates)
        {
            TypeFilter filter = null;
            return GetMemberTable(expansionMessage, verb, title, filter, ref okayToExpandMessage, explicitTemplates);
        }

        private string GetMemberTable(string expansionMessage, string verb, string title, TypeFilter typeFilter, ref string okayToExpandMessage, params string[] explicitTemplates)
        {
            bool canBeAbstract = false;
            bool shorterVersionAvailable = false;
            bool deprecated = false;
            bool isClass = false;
            return GetMemberTable(expansionMessage, verb, title, canBeAbstract, shorterVersionAvailable, deprecated, isClass, typeFilter, ref okayToExpandMessage, explicitTemplates);
        }

        /// <summary>
        /// The "f" verb callers reach the main overload through this one, passing deprecated as
        /// true and no type filter.
        /// </summary>
        private string GetMemberTable(string expansionMessage, string verb, string title, bool canBeAbstract, bool shorterVersionAvailable, bool deprecated, ref string okayToExpandMessage, params string[] explicitTemplates)
        {
            TypeFilter filter = null;
            bool isClass = false;
            return GetMemberTable(expansionMessage, verb, title, canBeAbstract, shorterVersionAvailable, deprecated, isClass, filter, ref okayToExpandMessage, explicitTemplates);
        }

        /// <summary>
        /// Parses _ImmediateLeftText as the verb, a type mnemonic, an optional ".arg1", an optional
        /// ",arg2" and trailing modifiers, then lists matching type candidates. It returns an empty
        /// string when a generic or first argument cannot be resolved.
        /// </summary>
        private string GetMemberTable(string expansionMessage, string verb, string title, bool canBeAbstract, bool shorterVersionAvailable, bool deprecated, bool isClass, TypeFilter typeFilter, ref string okayToExpandMessage, params string[] explicitTemplates)
        {
            StringBuilder rows = new StringBuilder();
            string simpleTypeName = string.Empty;
            string argType2 = string.Empty;
            string mnemonic = string.Empty;
            string arg1Mnemonic = string.Empty;
            // -1 means no '.' or ',' was found. The tests below use > 0, so a delimiter at index 0
            // counts the same as no delimiter.
            int firstIndex = -1;
            int secondIndex = -1;
            MnemonicModifier modifiers = MnemonicModifier.None;
            bool arrayTypeSelected = false;
            bool nullableTypeSelected = false;

            bool endsWithDelimiter;
            // With only the verb typed, nothing is parsed and every candidate is listed.
            if (_ImmediateLeftText.Length > verb.Length)
            {
                // Only the verb's length is used, so the caller must pass a verb that is a prefix
                // of the typed text. "vd" with verb "v" gives the mnemonic "d".
                mnemonic = _ImmediateLeftText.Substring(verb.Length);

                // Order matters: trailing '-' and ',' come off before the array and nullable
                // markers, and both come off before the '.' and ',' split below.
                modifiers = GetEndModifiers(ref mnemonic);
                // IsArray and IsNullable take mnemonic by ref and return whether their marker was
                // found. Each therefore works on the text that is left after the previous
                // stripping step.
                arrayTypeSelected = Context.IsArray(ref mnemonic);
                nullableTypeSelected = Context.IsNullable(ref mnemonic);
                arg1Mnemonic = mnemonic;

                // Ignoring array and nullable markers, verb "v" and text "vd.s,i" give mnemonic
                // "d", simpleTypeName "s", argType2 "i" and arg1Mnemonic "i". arg1Mnemonic always
                // holds the segment being typed last.
                firstIndex = mnemonic.IndexOf(".");
                if (firstIndex > 0)
                {
                    if (firstIndex < (mnemonic.Length - 1))
                    {
                        simpleTypeName = mnemonic.Substring(firstIndex + 1);
                        bool array2TypeSelected = Context.IsArray(ref simpleTypeName);
                        arg1Mnemonic = simpleTypeName;
                        secondIndex = simpleTypeName.IndexOf(",");
                        if (secondIndex > 0)
                        {
                            if (secondIndex < (simpleTypeName.Length - 1))
                            {
                                argType2 = simpleTypeName.Substring(secondIndex + 1);
                                bool array3TypeSelected = Context.IsArray(ref argType2);
                                arg1Mnemonic = argType2;
                            }
                            simpleTypeName = simpleTypeName.Substring(0, secondIndex);
                        }
                    }
                    // Reached also when '.' is the last character: "vd." leaves simpleTypeName
                    // empty and arg1Mnemonic "d.". The delimiter check below clears arg1Mnemonic
                    // in that case.
                    mnemonic = mnemonic.Substring(0, firstIndex);
                }
                string text = _ImmediateLeftText;
                // This tests the full typed text before anything was stripped. A trailing ','
                // counts as a delimiter here even though GetEndModifiers already turned it into a
                // modifier, while a trailing '-' does not count.
                endsWithDelimiter = EndsWithDelimiter(text);
            }
            else
            {
                endsWithDelimiter = false;
            }
            // Array and nullable markers become modifier flags, so ShowPossibleTemplatesForMembers
            // and the zero-modifier test below see them.
            if (arrayTypeSelected)
                modifiers |= MnemonicModifier.Array;
            if (nullableTypeSelected)
                modifiers |= MnemonicModifier.Nullable;

            int argCount = 0;
            string genericType = string.Empty;
            // This is true for any '.' after index 0, even when nothing has been typed after it.
            bool genericSpecified = firstIndex > 0;
            bool twoArgumentsSpecified = secondIndex > 0;
            // A '.' after the mnemonic means a generic type. An unknown generic mnemonic shows no
            // table at all.
            if (genericSpecified)
            {
                // Before VS2005, GetGenericType also returns null, so typing a '.' there shows no
                // table, the same as an unknown generic mnemonic.
                genericType = GetGenericType(mnemonic, out argCount);
                if (genericType == null)
                    return string.Empty;
            }
            string firstArgumentType = string.Empty;
            // A trailing ',' was counted as the shorter-version modifier by GetEndModifiers. For a
            // two-argument generic it is really the argument separator, so the modifier is taken
            // back out.
            if (twoArgumentsSpecified || simpleTypeName != string.Empty && HasElement(modifiers, MnemonicModifier.ShorterVersion))
            {
                // If 'Generic<FirstArgumentType, SecondArgumentType>'...
                if (!twoArgumentsSpecified && argCount > 1)
                {
                    modifiers -= 2; // ..., the trailing comma separates the type arguments
                    twoArgumentsSpecified = true;
                }
                // For "vd.s," with a two-argument generic d, the trailing ',' became the
                // shorter-version modifier, is taken back out above, and "s" is then looked up as
                // the first argument type. With a one-argument generic the modifier stays, but the
                // lookup still runs. An unknown type drops the whole table.
                firstArgumentType = ListHelper.GetType(simpleTypeName);
                if (firstArgumentType == null)
                    return string.Empty;
            }

            // When the text ends with '.' or ',' and no argument has been started, arg1Mnemonic is
            // cleared so every type is listed for the next argument.
            if (endsWithDelimiter)
            {
                // For "vd.", mnemonic "d" and the empty simpleTypeName pass both tests, so
                // arg1Mnemonic "d." is cleared and every type is listed for the argument. After
                // "vd.s," the shorter-version flag keeps arg1Mnemonic "s".
                if (!EndsWithDelimiter(mnemonic))
                {
                    if (simpleTypeName == string.Empty || !EndsWithDelimiter(simpleTypeName))
                        if (argType2 == string.Empty && !HasElement(modifiers, MnemonicModifier.ShorterVersion))
                            arg1Mnemonic = "";
                }
            }
            string okayToExpandMd = string.Empty;
            // False only when two arguments are typed for a one-argument generic.
            bool multipleArgsAreAvailable = !twoArgumentsSpecified || argCount > 1;
            // Instances are offered as initializable only for non-class, non-generic candidates
            // without the shorter-version suffix.
            bool canBeInitialized = !isClass && !genericSpecified && !HasElement(modifiers, MnemonicModifier.ShorterVersion);
            // CollectTypes receives only the segment being typed last, so candidates match that
            // segment and not the verb or the generic prefix. modifiers and the two flags let the
            // list depend on the suffixes and context.
            ArrayList mctl = ListHelper.CollectTypes(arg1Mnemonic, modifiers, multipleArgsAreAvailable, canBeInitialized);

            FormattedName genericName = GetGenericName(mnemonic, genericType, genericSpecified);
            FormattedName firstArgument = GetFirstArgument(simpleTypeName, twoArgumentsSpecified, firstArgumentType);

            // NoArgumentGenericTypeSpecified is given simpleTypeName, which stays empty until an
            // argument letter follows the '.'. Only then does the placeholder generic row appear,
            // with its message.
            ShowVoidMethodOption(verb, rows, mnemonic);
            if (NoArgumentGenericTypeSpecified(genericType, mnemonic, simpleTypeName, endsWithDelimiter))
                okayToExpandMd = ShowGenericTypeExpansionNoArgs(expansionMessage, rows, argCount, genericName);

            // These three flags only shape the suffix rows built for completed candidates further
            // down. They are derived from the verb passed in, not from the typed text.
            bool VerbCanBeStatic = (verb == "s");
            bool VerbCanBeUnstatic = (verb == "u");
            bool VerbCanBeReadOnly = (verb == "n");
            for (int i = 0; i < mctl.Count; i++)
            {
                TemplateCandidate candidate = (TemplateCandidate)mctl[i];
                // The namespace filter and the optional typeFilter both drop a candidate before
                // its row is built.
                if (!Filters.ShowingAll)
                {
                    string nameSpace = Filters.GetNamespaceName(candidate.FullTypeName);
                    if (!Filters.Showing(nameSpace))
                        continue;
                }
                if (typeFilter != null)
                {
                    bool okayToAdd;
                    typeFilter(candidate.FullTypeName, out okayToAdd);
                    if (!okayToAdd)
                        continue;
                }

                // Simple is used to build the expansion message. Formatted, with the candidate's
                // mnemonic letters highlighted, is used in the displayed row.
                FormattedName templateName = FormattedName.Empty;
                templateName.Simple = candidate.SimpleTypeName;
                templateName.Formatted = HighlightTypeName(templateName.Simple, candidate.Mnemonic);

                string genericCharacter = string.Empty;

                // A generic candidate is shown with "<...>" and needs "." typed after its mnemonic
                // to start its argument, so "." joins the keys to type.
                if (candidate.IsGeneric)
                {
                    templateName.Simple = templateName.Simple + AngleBracketsSimple(TypeDotDotDot);
                    templateName.Formatted = templateName.Formatted + AngleBracketsFormatted(TypeDotDotDot);
                    genericCharacter = ".";
                }
                else if (genericName.Formatted != string.Empty)
                {
                    // Inside a generic, the candidate fills the slot being typed: the second slot
                    // after a known first argument, the first slot of a two-argument generic, or
                    // the only slot.
                    if (firstArgument.Formatted != string.Empty)
                    {
                        // The candidate fills the second slot: the display is the generic name
                        // followed by angle brackets holding the first argument, the separator and
                        // the candidate, built twice for the simple and formatted forms.
                        templateName.Simple = genericName.Simple + AngleBracketsSimple(firstArgument.Simple + CommaArgSeparator + templateName.Simple);
                        templateName.Formatted = genericName.Formatted + AngleBracketsFormatted(firstArgument.Formatted + CommaArgSeparator + templateName.Formatted);
                    }
                    else if (argCount == 2)
                    {
                        // In a two-argument generic with no first argument yet, the candidate
                        // fills the first slot and a placeholder fills the second one.
                        templateName.Simple = genericName.Simple + AngleBracketsSimple(templateName.Simple + CommaArgSeparator + TypeDotDotDot);
                        templateName.Formatted = genericName.Formatted + AngleBracketsFormatted(templateName.Formatted + CommaArgSeparator + TypeDotDotDot);
                    }
                    else
                    {
                        templateName.Simple = genericName.Simple + AngleBracketsSimple(templateName.Simple);
                        templateName.Formatted = genericName.Formatted + AngleBracketsFormatted(templateName.Formatted);
                    }
                }
                else if (nullableTypeSelected)
                {
                    // The nullable form applies only to non-generic candidates outside a generic,
                    // because both generic branches are tested first.
                    templateName.Simple = GetNullableFormat(templateName.Simple);
                    templateName.Formatted = TypeFont(GetNullableFormat(templateName.Formatted));
                }

                // reduced holds the keys still to type for this candidate. An empty value means
                // its mnemonic has been typed in full.
                string reduced = candidate.Mnemonic + genericCharacter;
                // Candidate "s" with segment "s" gives reduced "", so the candidate is complete. A
                // generic candidate "d" with segment "d" keeps "." as the next key to press. With
                // an empty segment, reduced keeps the whole mnemonic.
                if (arg1Mnemonic != string.Empty && reduced.StartsWith(arg1Mnemonic))
                {
                    reduced = reduced.Remove(0, arg1Mnemonic.Length);
                    if (reduced == "")
                    {
                        // A completed candidate gives the ready-to-expand message only outside an
                        // unfinished two-argument generic. Inside one, the next key to type is
                        // ",".
                        if (genericName.Formatted == string.Empty || firstArgument.Formatted != string.Empty || argCount < 2)
                        {
                            // argCount stays 0 when no '.' was typed, so this message covers plain
                            // types only. Typed text that equals one of the explicit templates,
                            // such as "tf" for the type-reference verb, gets no message here.
                            if (firstArgument.Simple == string.Empty && argCount == 0 && !InList(_ImmediateLeftText, explicitTemplates))
                            {
                                string simpleType = templateName.Simple;
                                if (HasElement(modifiers, MnemonicModifier.Array))
                                    simpleType += ArrayBrackets;
                                // With an array modifier, the message names the simple type
                                // followed by the language's raw brackets, for example "[]" in C#
                                // or "()" in Basic.
                                okayToExpandMd = string.Format(expansionMessage, simpleType);
                            }
                        }
                        else if (argCount == 2)
                            reduced = ",";
                    }
                }

                // A completed candidate still gets a row when no modifier is set.
                if (reduced != string.Empty || modifiers == 0)
                {
                    // template is the full text that this row stands for. It is used only to check
                    // whether it matches one of the explicit templates.
                    string template = _ImmediateLeftText + reduced;
                    // Templates passed in explicitTemplates are not listed here. The
                    // type-reference callers pass "tf", "tc" and "tn" so those stay with the try
                    // and flow tables.
                    if (!InList(template, explicitTemplates))
                        rows.Append(GetAvailableTemplateRow(_ImmediateLeftText, reduced, templateName.Formatted));
                }
                // A completed candidate also lists the suffixed variants.
                if (reduced == string.Empty)
                {
                    // isStandardType means no generic was resolved in the typed text. It controls
                    // whether the nullable and array variants are offered.
                    bool isStandardType = (genericType == string.Empty);
                    bool canBeNullable = false;
                    // A nullable marker that was already typed forces canBeNullable. Otherwise a
                    // nullable row needs a standard type, VS2005 or later, a verb other than "s",
                    // and a mnemonic that Context reports as a value type.
                    if (HasElement(modifiers, MnemonicModifier.Nullable))
                        canBeNullable = true;
                    else if (isStandardType)
                        if (!SolriNex.VSSettings.VersionLessThan(VisualStudioVersion.VS2005))
                            if (!VerbCanBeStatic)
                                canBeNullable = Context.MnemonicIsValueType(arg1Mnemonic);
                    // The "s" and "u" verbs get no array variants, and only the "n" verb offers an
                    // initialized array.
                    bool canBeArray = (!VerbCanBeUnstatic && !VerbCanBeStatic);
                    bool canBeInitializedArray = VerbCanBeReadOnly;
                    ShowPossibleTemplatesForMembers(rows, modifiers, isStandardType, shorterVersionAvailable, canBeAbstract, canBeNullable, canBeArray, canBeInitializedArray, isClass, templateName);
                }
            }
            // A message built above replaces the template's own comment in the ready-to-expand
            // text.
            GetExpansionMessage(ref okayToExpandMessage, okayToExpandMd);
            string memberTable = string.Empty;
            // No rows means no title either.
            if (!rows.Length.Equals(0))
                memberTable = GetTitle(title) + GetTable(rows.ToString() + LastRowOfTable);
            return memberTable;
        }

        private string GetPossibleTemplateRow(string templateName, string shortExpansionDescription)
        {
            string comment = string.Empty;
            return GetPossibleTemplateRow(templateName, shortExpansionDescription, comment);
        }

        /// <summary>
        /// Returns an empty string when the typed text is not a prefix of templateName. The
        /// highlight covers the typed text plus the keys still to type, which together make the
        /// full template name.
        /// </summary>
        private string GetPossibleTemplateRow(string templateName, string shortExpansionDescription, string comment)
        {
            string nextKeys = GetNextKeysToPress(templateName);
            if (nextKeys == null)
                return string.Empty;
            // With typed text "i" and template "ifa", nextKeys is "fa" and the highlight string is
            // "ifa", so the whole template name is highlighted in the description.
            return GetAvailableTemplateRow(_ImmediateLeftText, nextKeys, Highlight(shortExpansionDescription, _ImmediateLeftText + nextKeys), comment);
        }

        private bool EnteredTextIsLongerThan(string verb)
        {
            // The test is strictly longer. Text equal to the verb returns false, and
            // GetPossibleTemplatesRow then treats the verb as just completed.
            return (_ImmediateLeftText.Length > verb.Length);
        }

        /// <summary>
        /// For verb "fr", typing "f" gives one placeholder row, "fr...". Typing "fr" lists every
        /// entry of listVariable, and "frx" lists the entries whose mnemonic matches "x". Text that
        /// does not match the verb gives an empty string.
        /// </summary>
        private string GetPossibleTemplatesRow(string verb, string title, string listVariable, string comment, HighlightOption highlightOption)
        {
            string mnemonic = string.Empty;
            if (EnteredTextIsLongerThan(verb))
            {
                // Longer text that does not begin with the verb yields no rows, for example typed
                // "fe" with verb "fr".
                if (!_ImmediateLeftText.StartsWith(verb))
                    return string.Empty;
                mnemonic = _ImmediateLeftText.Substring(verb.Length);
            }
            else
            {
                // Text that is shorter than or equal to the verb must be a prefix of it. Empty
                // text always passes.
                if (_ImmediateLeftText.Length > 0)
                    if (!verb.StartsWith(_ImmediateLeftText))
                        return string.Empty;
                // title is used only as the description of this placeholder row.
                if (_ImmediateLeftText.Length < verb.Length)
                    return GetPossibleTemplateRow(verb + TypeDotDotDot, title);
            }

            ArrayList entries = ListHelper.CollectEntries(listVariable, mnemonic);
            string rows = string.Empty;
            bool containsVariables = false;
            bool commentSpecified = !SolriNex.StrUtil.IsNullOrEmpty(comment);
            if (commentSpecified)
            {
                // A comment containing "{0}" is formatted with each entry's expansion. Otherwise
                // the same comment appears on every row.
                containsVariables = comment.IndexOf("{0}") >= 0;
            }
            for (int i = 0; i < entries.Count; i++)
            {
                ListEntry entry = (ListEntry)entries[i];
                // template is the verb followed by the entry's mnemonic. GetNextKeysToPress
                // returns null for entries that the typed text no longer leads to, and those
                // entries get no row.
                string template = verb + entry.Mnemonic;
                string nextKeys = GetNextKeysToPress(template);
                string formattedComment;
                if (!commentSpecified)
                    formattedComment = string.Empty;
                else if (containsVariables)
                {
                    string expansion = entry.Expansion;
                    // With comment "for {0}" and an entry whose expansion is E, the row reads "for
                    // E", with the entry's mnemonic letters highlighted inside E.
                    if (highlightOption == HighlightOption.ExpansionOnly)
                        expansion = Highlight(expansion, entry.Mnemonic);
                    formattedComment = string.Format(comment, expansion);
                }
                else
                    formattedComment = comment;
                // EntireTemplate highlights the verb plus mnemonic, and MnemonicOnly highlights
                // just the mnemonic. ExpansionOnly was already applied before formatting.
                if (highlightOption == HighlightOption.EntireTemplate)
                    formattedComment = Highlight(formattedComment, template);
                else if (highlightOption == HighlightOption.MnemonicOnly)
                    formattedComment = Highlight(formattedComment, entry.Mnemonic);
                if (nextKeys != null)
                    rows = rows + GetAvailableTemplateRow(_ImmediateLeftText, nextKeys, formattedComment, string.Empty);
            }
            // The rows are returned without a title or table. Callers such as GetFlowTable and
            // ShowWcfTemplates wrap them.
            return rows;
        }

        private string GetTryTable()
        {
            // Null means the left text has not been calculated yet, so no prefix matching is
            // possible and no table is built.
            if (_ImmediateLeftText == null)
                return string.Empty;
            // Inside a switch but outside any case, statement templates do not apply, so no table
            // is shown.
            if (Context.InSwitch && !Context.InCase)
                return string.Empty;
            // Each row appears only if the typed text is a prefix of its template. Typing "tc"
            // keeps the "tc" and "tcf" rows and drops "tf".
            string templates = GetPossibleTemplateRow("tf", "try/finally") + GetPossibleTemplateRow("tc", "try/catch") + GetPossibleTemplateRow("tcf", "try/catch/finally");
            if (templates == string.Empty)
                return string.Empty;
            return GetTitle("Try") + GetTable(templates + LastRowOfTable);
        }

        private string GetIfTable()
        {
            if (_ImmediateLeftText == null)
                return string.Empty;

            if (Context.InSwitch && !Context.InCase)
                return string.Empty;

            string elses = string.Empty;

            string ifStatements = GetPossibleTemplateRow("if", "If statement");
            string ifElseStatements = GetPossibleTemplateRow("ifn", "If not...");
            // Basic offers if, ifn, l and lf. Other languages also get the brace-block variants
            // added below.
            elses = GetPossibleTemplateRow("l", "else") + GetPossibleTemplateRow("lf", "else if");

            if (!SolriNex.Language.IsBasic)
            {
                ifStatements = ifStatements + GetPossibleTemplateRow("ifb", "If block " + DotDotDotInBraces);
                elses = elses + GetPossibleTemplateRow("lb", "else block " + DotDotDotInBraces) + GetPossibleTemplateRow("blb", "block " + DotDotDotInBraces + " else block " + DotDotDotInBraces);
            }

            // The rows in this block depend on the clipboard holding an identifier.
            if (Context.ClipboardHasIdentifier)
            {
                ifStatements = ifStatements + GetPossibleTemplateRow("ifa", "If assigned");
                ifElseStatements = ifElseStatements + GetPossibleTemplateRow("ifna", "If not assigned...") + GetPossibleTemplateRow("inr", "If not assigned then return");
                elses = elses + GetPossibleTemplateRow("lr", "else return");

                // The return-based rows depend on the active member's declared type. When there is
                // no such type, only the plain else-return and if-not-assigned rows remain.
                string returnType = GetActiveMemberReturnType();
                if (returnType != null)
                {
                    if (SolriNex.Language.TypesMatch(returnType, "System.Boolean"))
                    {
                        ifElseStatements = ifElseStatements + GetPossibleTemplateRow("inrf", "If not assigned then return false") + GetPossibleTemplateRow("inrt", "If not assigned then return true");
                        elses = elses + GetPossibleTemplateRow("lrf", "else return false") + GetPossibleTemplateRow("lrt", "else return true");
                    }

                    // The null-return rows are offered only for reference types, and they use the
                    // language's own null keyword.
                    if (!Context.IsValueType(returnType))
                    {
                        ifElseStatements = ifElseStatements + GetPossibleTemplateRow("inrn", string.Format("If not assigned then return {0}", NullKeyword));
                        elses = elses + GetPossibleTemplateRow("lrn", string.Format("else return {0}", NullKeyword));
                    }
                }
                if (Context.ClipboardHasBoolean)
                    elses = elses + GetPossibleTemplateRow("lsf", "else set false") + GetPossibleTemplateRow("lst", "else set true");

                // Evaluated only inside this block. Without an identifier on the clipboard, the
                // else rows built above are kept.
                if (!Context.OkayToShowElseTemplates())
                    elses = string.Empty;
            }
            // The table is omitted only when all three groups are empty. Otherwise they are joined
            // in the order if, if-not, else.
            if ((ifStatements == string.Empty) && (elses == string.Empty) && ifElseStatements == string.Empty)
                return string.Empty;

            return GetTitle("If/else") + GetTable(ifStatements + ifElseStatements + elses + LastRowOfTable);
        }

        private string GetFlowTable()
        {
            if (_ImmediateLeftText == null)
                return string.Empty;
            string flows = string.Empty;
            // Directly inside a switch, only case and default blocks are offered. Basic has no
            // default row here.
            if (Context.InSwitch && !Context.InCase)
            {
                flows = flows + GetPossibleTemplateRow("c", "case block");
                if (!SolriNex.Language.IsBasic)
                    flows = flows + GetPossibleTemplateRow("d", "default block");
            }
            else
            {
                string switchStatements = string.Empty;
                if (SolriNex.Language.IsBasic)
                    switchStatements = GetPossibleTemplateRow("se", "Select statement");
                else
                    switchStatements = GetPossibleTemplateRow("sw", "Switch statement");
                string message;
                if (SolriNex.Language.IsBasic)
                    message = "For {0}";
                else
                    message = "for {0}";
                // "fr" lists the IteratorVar entries. Once "fr" is typed, each entry's expansion
                // fills the language's "for {0}" text. The other rows are single templates matched
                // by prefix.
                flows = flows + GetPossibleTemplatesRow("fr", "For loops", "IteratorVar", message, HighlightOption.ExpansionOnly) + GetPossibleTemplateRow("fe", "For each") + GetPossibleTemplateRow("w", "While loop") + GetPossibleTemplateRow("dw", "Do while loop") + switchStatements + GetPossibleTemplateRow("tn", "throw new exception");
                // Basic gets break and continue only on VS2005 or later.
                if (Context.InLoop)
                    if (!SolriNex.Language.IsBasic || Context.AtLeastVS2005)
                        flows = flows + GetPossibleTemplateRow("br", "break") + GetPossibleTemplateRow("co", "continue");
                // Inside a case, the case-block row is still offered, so another case can be
                // started.
                if (Context.InCase)
                    flows = flows + GetPossibleTemplateRow("c", "case block");
                // The brace-block row is not offered in Basic.
                if (!SolriNex.Language.IsBasic)
                    flows = flows + GetPossibleTemplateRow("b", "{ ... } block");
            }
            if (flows == string.Empty)
                return string.Empty;
            return GetTitle("Flow") + GetTable(flows + LastRowOfTable);
        }
        /// <summary>
        /// This is used in the descriptions of the comparing variant of the setting table, giving
        /// "set (==)" or, in Basic, "set (=)".
        /// </summary>
        private string EqualsOperator
        {
            get
            {
                if (SolriNex.Language.IsBasic)
                    return "=";
                else
                    return "==";
            }
        }

        /// <summary>
        /// Returns the declared type of the active regular method or property getter. It is null
        /// for other method kinds, setters and code outside a member, and callers then offer only a
        /// plain return.
        /// </summary>
        private string GetActiveMemberReturnType()
        {
            string returnType = null;
            Method method = SolriNex.Source.ActiveMethod;
            if (method != null)
            {
                if (method.MethodType == MethodTypeEnum.Regular)
                    returnType = method.MemberType;
            }
            else
            {
                PropertyAccessor accessor = SolriNex.Source.ActivePropertyAccessor;
                if (accessor is Get)
                {
                    Property property = SolriNex.Source.ActiveProperty;
                    if (property != null)
                        returnType = property.MemberType;
                }
            }
            return returnType;
        }
        /// <summary>
        /// Only these six types count as numbers. Other return types do not get the 0, 1 and -1
        /// templates.
        /// </summary>
        private bool IsNumber(string returnType)
        {
            return (SolriNex.Language.TypesMatch(returnType, "System.Int32")
            || SolriNex.Language.TypesMatch(returnType, "System.Int16")
            || SolriNex.Language.TypesMatch(returnType, "System.Int64")
            || SolriNex.Language.TypesMatch(returnType, "System.Double")
            || SolriNex.Language.TypesMatch(returnType, "System.Single")
            || SolriNex.Language.TypesMatch(returnType, "System.Decimal"));
        }

        private string GetMarkersTable()
        {
            string markers = string.Empty;
            // The four marker commands need at least one dropped marker. Dropping a marker is
            // attempted in every case.
            if (SolriNex.Markers.Count > 0)
            {
                markers = markers + ShortcutsRow("MarkerCollect", "collect marker");
                markers = markers + ShortcutsRow("MarkerSwap", "swap top marker");
                markers = markers + ShortcutsRow("MarkerCollectAndPaste", "paste at top marker");
                markers = markers + ShortcutsRow("MarkerSelect", "select to top marker");
            }
            // A drop-marker row is always attempted, worded for whether a selection exists.
            if (SolriNex.Selection.Exists)
                markers = markers + ShortcutsRow("MarkerDrop", "drop selection marker");
            else
                markers = markers + ShortcutsRow("MarkerDrop", "drop marker");
            // ShortcutsRow can return an empty row, as the provider tables show, so the table can
            // still come out empty.
            if (markers == string.Empty)
                return string.Empty;
            return GetTitle("Markers") + GetTable(markers + LastRowOfTable);
        }

        private string GetTwoKeyOption(string firstKey, string secondKey)
        {
            // "Ctrl+X" and "Shift+Delete" become two formatted keys joined by the formatter's
            // light-gray "or".
            return ShortcutFormat(firstKey) + LightGrayOr + ShortcutFormat(secondKey);
        }

        private string ExplicitShortcutsRow(string firstKey, string secondKey, string description)
        {
            return ExplicitShortcutRow(GetTwoKeyOption(firstKey, secondKey), description);
        }

        private string GetTable(string contents)
        {
            return _Filter.GetTable(contents);
        }

        private string TypeDotDotDot
        {
            get
            {
                return _Filter.TypeDotDotDot;
            }
        }

        private string GetClipboardOpsTable()
        {
            string ops = string.Empty;
            // Smart cut and copy are listed only at the start of a node. Smart paste depends only
            // on its own availability.
            if (Context.AtStartOfNode)
            {
                ops = ops + ExplicitShortcutsRow("Ctrl+X", "Shift+Delete", "Smart Cut");
                ops = ops + ExplicitShortcutsRow("Ctrl+C", "Ctrl+Insert", "Smart Copy");
            }
            if (Context.SmartPasteAvailable)
                ops = ops + ExplicitShortcutsRow("Ctrl+V", "Shift+Insert", "Smart Paste");
            if (SolriNex.Markers.Count > 0)
                ops = ops + ShortcutsRow("MarkerCollectAndPaste", "paste at top marker");
            if (ops == string.Empty)
                return string.Empty;
            return GetTitle("Clipboard Ops") + GetTable(ops + LastRowOfTable);
        }

        private string GetStructuralNavTable()
        {
            string navigation = string.Empty;

            // Away from the start of a node the table is empty, and the flag stays false, so
            // ShowPage never sees a stale mark from this method.
            if (Context.AtStartOfNode)
            {
                LanguageElement activeElement = SolriNex.Source.Active;
                if (activeElement != null)
                {
                    // The parent row is skipped when the parent is the source file itself.
                    if ((activeElement.Parent != null) && !(activeElement.Parent is SourceFile))
                    {
                        navigation = navigation + ShortcutsRow("NavParent", "to parent");
                    }
                    // NodeCount greater than zero means that the element has children, so moving
                    // to the first child is possible.
                    if (activeElement.NodeCount > 0)
                        navigation = navigation + ShortcutsRow("NavFirstChild", "to first child");
                    if (activeElement.NextSibling != null)
                        navigation = navigation + ShortcutsRow("NavNextSibling", "next sibling");
                    if (activeElement.PreviousSibling != null)
                        navigation = navigation + ShortcutsRow("NavPreviousSibling", "previous sibling");
                }
            }
            if (navigation == string.Empty)
                return string.Empty;
            // Tells ShowPage this table is already on the page.
            _AddedStructuralNavTable = true;
            return GetTitle("Structural Nav") + GetTable(navigation + LastRowOfTable);
        }

        private string GetSelectionNavTable()
        {
            // The no-argument form includes the camel-case selection rows.
            return GetSelectionNavTable(true);
        }

        private string LastRowOfTable
        {
            get
            {
                return _Filter.LastRowOfTable;
            }
        }

        /// <summary>
        /// allowCamelCase is false when the caller already lists the select camel-case rows.
        /// </summary>
        private string GetSelectionNavTable(bool allowCamelCase)
        {
            string navigation = string.Empty;
            // Increase selection is always attempted. Reduce selection also needs
            // CanReduceSelection, and the element-extension rows need the caret at the start of a
            // node.
            navigation = navigation + ShortcutsRow("SelectionExpand", "increase selection");
            if (CanReduceSelection)
                navigation = navigation + ShortcutsRow("SelectionReduce", "reduce selection");
            if (Context.AtStartOfNode)
            {
                navigation = navigation + ShortcutsRow("SelectionIncludeNextElement", "extend to next element");
                navigation = navigation + ShortcutsRow("SelectionIncludePreviousElement", "extend to previous element");
            }
            if (allowCamelCase)
                if (Context.InsideIdentifierWithMixedCase)
                {
                    navigation = navigation + ExplicitShortcutRow(ShortcutFormat("Shift+Alt+Left"), "select camel-case left");
                    navigation = navigation + ExplicitShortcutRow(ShortcutFormat("Shift+Alt+Right"), "select camel-case right");
                }
            if (navigation == string.Empty)
                return string.Empty;
            return GetTitle("Selecting Code") + GetTable(navigation + LastRowOfTable);
        }

        private string GetMiscellaneousNavTable()
        {
            string navigation = string.Empty;
            if (Context.InsideIdentifierWithMixedCase)
            {
                navigation = navigation + ExplicitShortcutRow(ShortcutFormat("Alt+Left"), "camel-case left");
                navigation = navigation + ExplicitShortcutRow(ShortcutFormat("Alt+Right"), "camel-case right");
            }
            if (Context.ExpressionFocusAvailable)
            {
                navigation = navigation + ShortcutsRow("ExpressionFocusPrev", "previous expression");
                navigation = navigation + ShortcutsRow("ExpressionFocusNext", "next expression");
            }
            if (Context.AtRegion)
            {
                navigation = navigation + ShortcutsRow("Edit.ToggleOutliningExpansion", "expand/collapse region");
                // Tells ShowPage the region row is already on the page.
                _AddedRegionNavTable = true;
            }
            if (Context.LanguageIsSupported)
                navigation = navigation + ShortcutsRow("QuickNav", "quick nav");
            // Browse recent files is attempted on every page that includes this table, whatever
            // the context.
            navigation = navigation + ShortcutsRow("BrowseRecentFiles", "browse recent files");
            if (navigation == string.Empty)
                return string.Empty;
            return GetTitle("Misc. Nav") + GetTable(navigation + LastRowOfTable);
        }

        private string GetRegionNavTable()
        {
            string navigation = string.Empty;
            navigation = navigation + ShortcutsRow("Edit.ToggleOutliningExpansion", "next expression");
            // The flag is set whether or not the row came back empty, so ShowPage will not call
            // this method a second time on the same page.
            _AddedRegionNavTable = true;

            if (Context.LanguageIsSupported)
                navigation = navigation + ShortcutsRow("QuickNav", "quick nav");
            navigation = navigation + ShortcutsRow("BrowseRecentFiles", "browse recent files");
            if (navigation == string.Empty)
                return string.Empty;
            return GetTitle("Misc. Nav") + GetTable(navigation + LastRowOfTable);
        }

        private string GetNavigationTable()
        {
            // ShowPage uses this for an empty page. That branch does not append the extra
            // structural or region tables, because the structural and miscellaneous tables here
            // already cover them.
            return GetFieldLinkTable() + GetMarkersTable() + GetStructuralNavTable() + GetSelectionNavTable() + GetMiscellaneousNavTable();
        }

        private string GetReturningValuesTable()
        {
            if (_ImmediateLeftText == null)
                return string.Empty;
            if (Context.InSwitch && !Context.InCase)
                return string.Empty;
            string returnType = GetActiveMemberReturnType();
            string returns = string.Empty;
            // With a known return type, the plain "r" row is described as a smart return. Without
            // one, it is a plain return.
            if (returnType != null)
            {
                if (SolriNex.Language.TypesMatch(returnType, "System.Char"))
                    returns = returns + GetPossibleTemplateRow("r'", "return '...'");
                if (SolriNex.Language.TypesMatch(returnType, "System.String"))
                {
                    returns = returns + GetPossibleTemplateRow("rse", "return String.Empty");
                    returns = returns + GetPossibleTemplateRow("r\"", "return \"...\"");
                }
                // For System.String the rows are rse, r", rn and r. For System.Char they are r'
                // and r, with no null row, because Char is a value type.
                if (IsNumber(returnType))
                {
                    returns = returns + GetPossibleTemplateRow("r0", "return 0");
                    returns = returns + GetPossibleTemplateRow("r1", "return 1");
                    returns = returns + GetPossibleTemplateRow("r-1", "return -1");
                }
                else if (SolriNex.Language.TypesMatch(returnType, "System.Boolean"))
                {
                    returns = returns + GetPossibleTemplateRow("rf", "return false");
                    returns = returns + GetPossibleTemplateRow("rt", "return true");
                }
                else if (!Context.IsValueType(returnType))
                    returns = returns + GetPossibleTemplateRow("rn", string.Format("return {0}", NullKeyword));
                returns = returns + GetPossibleTemplateRow("r", "(smart return)");
            }
            else
                returns = returns + GetPossibleTemplateRow("r", "return");
            if (returns == string.Empty)
                return string.Empty;
            return GetTitle("Returning Values") + GetTable(returns + LastRowOfTable);
        }

        private string GetSettingComparingValuesTable(bool isComparing)
        {
            if (_ImmediateLeftText == null && !isComparing && Context.InSwitch && !Context.InCase)
                return string.Empty;
            string sets = string.Empty;
            string setMode;
            // isComparing turns the descriptions into "set (==)", or "set (=)" in Basic, and
            // leaves out the toggle, append and decrement rows.
            if (isComparing)
                setMode = string.Format("set ({0})", EqualsOperator);
            else
                setMode = "set";
            // The clipboard kinds are checked in the order Boolean, String, Integer, and only the
            // first match adds rows.
            if (Context.ClipboardHasBoolean)
            {
                sets = sets + GetPossibleTemplateRow("sf", string.Format("{0} false", setMode));
                sets = sets + GetPossibleTemplateRow("st", string.Format("{0} true", setMode));
                if (!isComparing)
                    sets = sets + GetPossibleTemplateRow("sbt", "set boolean toggle");
            }
            else if (Context.ClipboardHasString)
            {
                sets = sets + GetPossibleTemplateRow("sse", string.Format("{0} String.Empty", setMode));
                sets = sets + GetPossibleTemplateRow("s\"", string.Format("{0} \"\"", setMode));
                if (!isComparing)
                    sets = sets + GetPossibleTemplateRow("s==", "append value");
            }
            else if (Context.ClipboardHasInteger)
            {
                sets = sets + GetPossibleTemplateRow("s0", string.Format("{0} 0", setMode));
                sets = sets + GetPossibleTemplateRow("s-1", string.Format("{0} -1", setMode));
                sets = sets + GetPossibleTemplateRow("s1", string.Format("{0} 1", setMode));
                if (!isComparing)
                {
                    sets = sets + GetPossibleTemplateRow("s==", "append value");
                    sets = sets + GetPossibleTemplateRow("s--", "decrement value");
                }
            }
            // The identifier rows are added regardless of which of the three kinds above matched.
            if (Context.ClipboardHasIdentifier)
            {
                sets = sets + GetPossibleTemplateRow("sn", string.Format("{0} {1}", setMode, NullKeyword));
                sets = sets + GetPossibleTemplateRow("s=", string.Format("{0} ...", setMode));
            }
            if (sets == string.Empty)
                return string.Empty;
            string title;
            if (isComparing)
                title = "Setting/Comparing Values";
            else
                title = "Setting Values";
            return GetTitle(title) + GetTable(sets + LastRowOfTable);
        }

        /// <summary>
        /// Basic's Not keeps a trailing space so it can go straight before the parenthesized
        /// placeholder.
        /// </summary>
        private string NotOperator
        {
            get
            {
                string result;
                if (SolriNex.Language.IsBasic)
                    result = "Not ";
                else
                    result = "!";
                return result;
            }
        }

        private string NullKeyword
        {
            get
            {
                string result;
                if (SolriNex.Language.IsBasic)
                    result = "Nothing";
                else
                    result = "null";
                return result;
            }
        }
        /// <summary>
        /// Lists providers in the Refactoring category. GetCodeProvidersTable lists the rest, so
        /// each provider appears in exactly one table.
        /// </summary>
        private string GetRefactoringProvidersTable(ContentProvider[] availableProviders)
        {
            string sets = string.Empty;
            foreach (ContentProvider provider in availableProviders)
            {
                if (provider.Category != "Refactoring")
                    continue;
                // The command name is built as "Refactor(name)" to look up a bound shortcut.
                string providerName = "Refactor(" + provider.ProviderName + ")";
                string row = _Filter.ShortcutsRow(providerName, provider.ProviderName);
                // With no bound shortcut the provider is still listed, with an empty key column.
                if (row == string.Empty)
                    row = _Filter.ExplicitShortcutRow(string.Empty, provider.ProviderName);
                sets += row;
            }
            if (sets == string.Empty)
                return string.Empty;
            return GetTitle("Refactor!") + GetTable(sets + LastRowOfTable);
        }

        private string GetCodeProvidersTable(ContentProvider[] availableProviders)
        {
            string sets = string.Empty;
            foreach (ContentProvider provider in availableProviders)
            {
                if (provider.Category == "Refactoring")
                    continue;
                // Non-refactoring providers are looked up under the "Code(name)" command form.
                string providerName = "Code(" + provider.ProviderName + ")";
                string row = _Filter.ShortcutsRow(providerName, provider.ProviderName);
                if (row == string.Empty)
                    row = _Filter.ExplicitShortcutRow(string.Empty, provider.ProviderName);
                sets += row;
            }
            if (sets == string.Empty)
                return string.Empty;
            return GetTitle("Code!") + GetTable(sets + LastRowOfTable);
        }

        private string GetAllProviders(ContentProvider[] availableProviders)
        {
            // The refactoring table comes first, then the code table. Either one may be empty.
            string refactorings = GetRefactoringProvidersTable(availableProviders);
            string code = GetCodeProvidersTable(availableProviders);
            string sets = refactorings + code;
            return sets;
        }

        private string GetProvidersTable()
        {
            // Refreshed first so CanShowSmartTag and AvailableProviders match the current caret.
            SolriNex.SmartTags.UpdateContext();
            string providerRows = string.Empty;
            if (SolriNex.Content.CanShowSmartTag)
            {
                ContentProvider[] AvailableProviders = SolriNex.Content.AvailableProviders;
                // A null or empty provider array leaves the result empty.
                if (AvailableProviders != null && AvailableProviders.Length > 0)
                    providerRows = GetAllProviders(AvailableProviders);
            }
            return providerRows;
        }

        private bool ShowAvailableProviders()
        {
            string html = GetProvidersTable();
            if (html == string.Empty)
                return false;
            // The provider tables replace the page directly, without going through ShowPage and
            // its fallback tables.
            Browser.HTML = html;
            return true;
        }

        /// <summary>
        /// Fallback chain: available providers first, otherwise the intro page.
        /// </summary>
        private void ShowRandomTip()
        {
            if (!ShowAvailableProviders())
                ShowIntroPage();
        }

        /// <summary>
        /// An empty page is replaced by the navigation and clipboard tables. A page that is still
        /// empty falls back to ShowRandomTip.
        /// </summary>
        private void ShowPage(string html)
        {
            if (SolriNex.StrUtil.IsNullOrEmpty(html))
                html = GetNavigationTable() + GetClipboardOpsTable();
            else
            {
                // Structural navigation is appended only if no table on this page added it
                // already.
                if (!(_AddedStructuralNavTable) && Context.AtStartOfNode)
                    html = html + GetStructuralNavTable();
                if (!(_AddedRegionNavTable) && Context.AtRegion)
                    html = html + GetRegionNavTable();
            }

            if (SolriNex.StrUtil.IsNullOrEmpty(html))
                ShowRandomTip();
            else
                Browser.HTML = html;
            // Reset after every page so the next page starts without these marks.
            _AddedStructuralNavTable = false;
            _AddedRegionNavTable = false;
        }

        private string LightGrayOr
        {
            get
            {
                return _Filter.LightGrayOr;
            }
        }

        private string DotDotDotInParens
        {
            get
            {
                return _Filter.DotDotDotInParens;
            }
        }

        private string DotDotDotInBraces
        {
            get
            {
                return _Filter.DotDotDotInBraces;
            }
        }

        private string GetSingleLineEmbeddings()
        {
            string verbs = string.Empty;
            if (!Context.InCodeBlock)
                return string.Empty;
            string embeddings = string.Empty;
            // Both rows wrap the selection in parentheses. The first one also puts the language's
            // not operator in front.
            embeddings = embeddings + ShortcutsRow("EmbedNotParentheses", NotOperator + DotDotDotInParens) + ShortcutsRow("EmbedParentheses", DotDotDotInParens);
            verbs = GetTitle("Line Fragment Embeddings") + GetTable(embeddings + LastRowOfTable);
            return verbs;
        }

        private string GetCommentTemplates()
        {
            return string.Empty;
        }

        public string GetMultiLineSelectionShortcutsTable()
        {
            string embeddings = string.Empty;
            if (Context.InCodeBlock)
            {
                embeddings = embeddings + ShortcutsRow("Embed(try/finally)", "try/finally") + ShortcutsRow("Embed(try/catch)", "try/catch") + ShortcutsRow("Embed(try/catch/finally)", "try/catch/finally");
                // The lock and using wrappers are offered in C#, C++, and Basic from VS2005 on.
                if (SolriNex.Language.IsCSharp || SolriNex.Language.IsCPlusPlus || (SolriNex.Language.IsBasic && Context.AtLeastVS2005))
                {
                    embeddings = embeddings + ShortcutsRow("Embed(lock)", "lock");
                    embeddings = embeddings + ShortcutsRow("Embed(using)", "using");
                }
                embeddings = embeddings + ShortcutsRow("Embed(WaitCursor)", "wait cursor");
                if (SolriNex.Language.IsCSharp || SolriNex.Language.IsCPlusPlus)
                    embeddings = embeddings + ShortcutsRow("Embed(block)", "block " + DotDotDotInBraces);
                embeddings = embeddings + ShortcutsRow("Embed(ToString)", "concatenated string");
            }
            if (Context.LanguageIsSupported)
                embeddings = embeddings + ShortcutsRow("SelectionComment", "comment/uncomment");
            // Region wrapping is offered in any language and outside code blocks.
            embeddings = embeddings + ShortcutsRow("Embed(region)", "region");
            if (Context.InversionIsAvailable)
                embeddings = embeddings + ShortcutsRow("SelectionInvert", "inversion");
            if (embeddings == string.Empty)
                return string.Empty;
            return GetTitle("Wrap Selections") + GetTable(embeddings + LastRowOfTable);
        }

        private void ShowMultiLineSelectionShortcuts()
        {
            // The sections appear in this order: wrap, line-fragment embeddings, selection
            // navigation, markers, providers. ShowPage then adds the structural or region tables
            // when needed.
            ShowPage(GetMultiLineSelectionShortcutsTable() + GetSingleLineEmbeddings() + GetSelectionNavTable() + GetMarkersTable() + GetProvidersTable());
        }

        private void ShowSingleLineSelectionShortcuts()
        {
            // A single-line selection page leads with text-field or linked-identifier actions,
            // followed by embeddings, selection navigation and providers.
            ShowPage(GetFieldLinkTable() + GetSingleLineEmbeddings() + GetSelectionNavTable() + GetProvidersTable());
        }

        /// <summary>
        /// Builds the HTML page from separate sections and joins them in a fixed order: navigation,
        /// wrap selection, nuggets, raw HTML, MVC, ASP.net and providers.
        /// </summary>
        public void ShowHtmlTemplates()
        {
            string navigationTable = string.Empty;
            // Only a Satisfied result adds the cell navigation rows. Every other result leaves the
            // navigation section empty.
            if (DevExpress.SolriNex.Core.SolriNex.Context.Satisfied("Editor\\Selection\\Cell Navigation Available") == DevExpress.SolriNex.Core.ContextResult.Satisfied)
                navigationTable = navigationTable + ShortcutsRow("TableCellNext", "Next Cell") + ShortcutsRow("TableCellPrevious", "Previous Cell");

            string selectionTable = string.Empty;

            bool inParagraph = Context.InXmlElement("p");
            // These are the four list controls whose children are list items. The flag is used for
            // both the ListItem wrapper and the li template.
            bool inSimpleListControl = Context.ParentIs("asp:BulletedList") || Context.ParentIs("asp:CheckBoxList") || Context.ParentIs("asp:RadioButtonList") || Context.ParentIs("asp:DropDownList");

            if (SolriNex.Selection.State == SelectedState.MultiLine || SolriNex.Selection.State == SelectedState.IncompleteMultiLine)
            {
                // Inside a paragraph the block wrappers are withheld, but the ListItem wrapper can
                // still be added.
                if (!inParagraph)
                    selectionTable = selectionTable + ShortcutsRow("Embed(Div)", "Div") + ShortcutsRow("Embed(Paragraph)", "Paragraph") + ShortcutsRow("Embed(Table)", "Table");
                if (inSimpleListControl)
                    selectionTable = selectionTable + ShortcutsRow("Embed(ListItem)", "ListItem");
            }
            else if (SolriNex.Selection.State == SelectedState.SingleLine)
            {
                selectionTable = selectionTable + ShortcutsRow("Embed(Strong)", "Bold") + ShortcutsRow("Embed(Italic)", "Italic") + ShortcutsRow("Embed(Underline)", "Underline") + ShortcutsRow("Embed(Anchor)", "Anchor");
            }

            string verbTable = string.Empty;
            string aspTable = string.Empty;
            string mvcTable = string.Empty;
            string rawTable = string.Empty;

            bool isInHead = Context.InXmlElement("head");
            // Content placeholders and ASP controls count as body, so their templates are offered
            // there too.
            bool isInBody = Context.InXmlElement("body") || Context.InXmlElement("asp:Content") || Context.InASPControl;
            bool isOnEmptyLine = Context.OnEmptyLine;

            // Element templates are offered only on an empty line.
            if (isOnEmptyLine)
            {
                // Head is checked before body, so inside head only the style template is offered.
                if (isInHead)
                    rawTable = GetPossibleTemplateRow(".st", "Style");
                else if (isInBody)
                {
                    string aspControlVerbs = string.Empty;
                    // A project that references System.Web.Mvc gets the MVC helpers in place of
                    // the ASP.net control templates.
                    if (Context.ActiveProjectReferencesAssembly("System.Web.Mvc"))
                    {
                        mvcTable = GetPossibleTemplateRow("al", "ActiveLink") + GetPossibleTemplateRow("bn", "Button") + GetPossibleTemplateRow("h", "Hidden") + GetPossibleTemplateRow("rb", "RadioButton For...");
                    }
                    else
                    {
                        if (inSimpleListControl)
                            aspControlVerbs = GetPossibleTemplateRow("li", "List Item");
                        else if (Context.ParentIs("WizardSteps"))
                            aspControlVerbs = GetPossibleTemplateRow("ws", "Wizard Step");
                        else if (Context.ParentIs("asp:MultiView"))
                            aspControlVerbs = GetPossibleTemplateRow("v", "View");
                        else if (Context.ParentIs("asp:Table"))
                            aspControlVerbs = GetPossibleTemplateRow("r", "Table Row");
                        else if (Context.ParentIs("tr") || Context.ParentIs("asp:TableRow"))
                            aspControlVerbs = GetPossibleTemplateRow("c", "Table Cell");
                        else
                            aspControlVerbs = GetPossibleTemplateRow("ar", "AdRotator") + GetPossibleTemplateRow("bl", "BulletedList") + GetPossibleTemplateRow("bn", "Button") + GetPossibleTemplateRow("c", "Calendar") + GetPossibleTemplateRow("cb", "CheckBox") + GetPossibleTemplateRow("cbl", "CheckBoxList") + GetPossibleTemplateRow("ddl", "DropDownList") + GetPossibleTemplateRow("fu", "FileUpload") + GetPossibleTemplateRow("hf", "HiddenField") + GetPossibleTemplateRow("hl", "HyperLink") + GetPossibleTemplateRow("i", "Image") + GetPossibleTemplateRow("ibn", "ImageButton") + GetPossibleTemplateRow("lt", "Literal") + GetPossibleTemplateRow("mv", "MultiView") + GetPossibleTemplateRow("pn", "Panel") + GetPossibleTemplateRow("ph", "PlaceHolder") + GetPossibleTemplateRow("rb", "RadioButton") + GetPossibleTemplateRow("rbl", "RadioButtonList") + GetPossibleTemplateRow("t", "Table") + GetPossibleTemplateRow("tb", "TextBox") + GetPossibleTemplateRow("tbm", "TextBox Multi-line") + GetPossibleTemplateRow("tbp", "TextBox Password") + GetPossibleTemplateRow("w", "Wizard") + GetPossibleTemplateRow("x", "XML");
                        // Wrapped in a table here, so only the title is added further down.
                        if (aspControlVerbs != string.Empty)
                            aspControlVerbs = GetTable(aspControlVerbs + LastRowOfTable);
                        aspTable = aspControlVerbs;
                    }

                    // The raw HTML rows are chosen from the nearest parent element, and they are
                    // offered whether the MVC or the ASP.net branch ran.
                    if (Context.ParentIs("select") || Context.ParentIs("ul"))
                        rawTable = GetPossibleTemplateRow(".li", "List Item");
                    else if (Context.ParentIs("table"))
                        rawTable = GetPossibleTemplateRow("r", "Table Row") + GetPossibleTemplateRow(".tf", "Table Footer") + GetPossibleTemplateRow(".th", "Table Header");
                    else if (Context.ParentIs("thead") || Context.ParentIs("tbody") || Context.ParentIs("tfoot"))
                        rawTable = GetPossibleTemplateRow("r", "Table Row");
                    else
                    {
                        string paragraphs;
                        string divs;
                        string rules;
                        string tables;
                        string lists;
                        // Inside a paragraph, block-level elements are left out.
                        if (inParagraph)
                        {
                            paragraphs = string.Empty;
                            divs = string.Empty;
                            rules = string.Empty;
                            tables = string.Empty;
                            lists = string.Empty;
                        }
                        else
                        {
                            paragraphs = GetPossibleTemplateRow(".p", "Paragraph");
                            divs = GetPossibleTemplateRow(".d", "Div");
                            rules = GetPossibleTemplateRow("-", "Horizontal Line");
                            tables = GetPossibleTemplateRow(".t", "Table") + GetPossibleTemplateRow(".thf", "Table with Header & Footer");
                            lists = GetPossibleTemplateRow(".ul", "Unordered List");
                        }
                        rawTable = rawTable + rules + GetPossibleTemplateRow(".a", "Anchor") + GetPossibleTemplateRow(".b", "Break") + GetPossibleTemplateRow(".bn", "Button") + GetPossibleTemplateRow(".bns", "Button Submit") + GetPossibleTemplateRow(".cb", "CheckBox") + divs + GetPossibleTemplateRow(".ddl", "Drop Down List") + GetPossibleTemplateRow(".fu", "File Upload") + GetPossibleTemplateRow(".hf", "Hidden Field") + GetPossibleTemplateRow(".hl", "Hyperlink") + GetPossibleTemplateRow(".i", "Image") + GetPossibleTemplateRow(".ibn", "ImageButton") + GetPossibleTemplateRow(".l", "Label (Span)") + GetPossibleTemplateRow(".lb", "List Box") + GetPossibleTemplateRow(".lcb", "Labeled CheckBox") + GetPossibleTemplateRow(".lrb", "Labeled RadioButton") + paragraphs + GetPossibleTemplateRow(".rb", "RadioButton") + GetPossibleTemplateRow(".sp", "Span") + GetPossibleTemplateRow(".s", "Strong") + tables + GetPossibleTemplateRow(".tb", "Text Box") + GetPossibleTemplateRow(".tbm", "TextBox Multi-line") + GetPossibleTemplateRow(".tbp", "TextBox Password") + lists;
                    }
                }
            }
            // The nugget rows are considered in every HTML context.
            string nuggetsTable = string.Empty;
            // The "." and "," templates insert expression and code nuggets. The HTML entities keep
            // the angle brackets visible in the description.
            nuggetsTable += GetPossibleTemplateRow(".", "Expression &lt;%= %&gt;");
            nuggetsTable += GetPossibleTemplateRow(",", "Process &lt;% %&gt;");

            if (nuggetsTable != string.Empty)
                nuggetsTable = GetTitle("Nuggets") + GetTable(nuggetsTable + LastRowOfTable);

            if (rawTable != string.Empty)
                rawTable = GetTitle("Raw HTML") + GetTable(rawTable + LastRowOfTable);

            if (mvcTable != string.Empty)
                mvcTable = GetTitle("MVC") + GetTable(mvcTable + LastRowOfTable);

            if (aspTable != string.Empty)
                aspTable = GetTitle("ASP.net") + aspTable;

            if (navigationTable != string.Empty)
                navigationTable = GetTitle("Navigation") + GetTable(navigationTable + LastRowOfTable);

            if (selectionTable != string.Empty)
                selectionTable = GetTitle("Wrap Selection") + GetTable("" + selectionTable + LastRowOfTable);

            verbTable = navigationTable + selectionTable + nuggetsTable + rawTable + mvcTable + aspTable;

            // A ready-to-expand message for a template at the cursor goes at the top of the page.
            string templateError = string.Empty;
            // Passing null lets GetExpansionMessage fall back to the comment of the template at
            // the cursor.
            GetExpansionMessage(ref templateError, null);
            ShowPage(templateError + verbTable + GetProvidersTable());
        }

        public void ShowWcfTemplates()
        {
            string verbTable = string.Empty;
            string caption = string.Empty;
            string templateResults = string.Empty;

            // The first typed letter picks one list. With nothing typed, the verbs offered depend
            // on the enclosing configuration element.
            if (_ImmediateLeftText.StartsWith("c"))
            {
                caption = "Clients";
                verbTable = GetPossibleTemplatesRow("c", caption, "Binding", "{0} client", HighlightOption.ExpansionOnly);
            }
            else if (_ImmediateLeftText.StartsWith("s"))
            {
                caption = "Servers";
                verbTable = GetPossibleTemplatesRow("s", caption, "Binding", "{0} server", HighlightOption.ExpansionOnly);
            }
            else if (_ImmediateLeftText.StartsWith("e"))
            {
                caption = "Endpoints";
                verbTable = GetPossibleTemplatesRow("e", caption, "Binding", "{0} endpoint", HighlightOption.ExpansionOnly);
            }
            else if (_ImmediateLeftText.StartsWith("b"))
            {
                // Inside serviceBehaviors, "b" is a single new-behavior template. Elsewhere it
                // lists the binding entries.
                if (Context.InXmlElement("serviceBehaviors"))
                {
                    caption = "Service Behaviors";
                    verbTable = GetPossibleTemplateRow("b", "new behavior");
                }
                else
                {
                    caption = "Bindings";
                    verbTable = GetPossibleTemplatesRow("b", caption, "Binding", "{0}", HighlightOption.ExpansionOnly);
                }
            }
            else if (_ImmediateLeftText == null || _ImmediateLeftText == string.Empty)
            {
                // Nothing is listed while inside a behaviors element.
                if (!Context.InXmlElement("behaviors"))
                {
                    caption = "WCF Config";

                    string serviceTable = string.Empty;
                    string clientTable = string.Empty;
                    string endpointTable = string.Empty;
                    string bindingTable = string.Empty;

                    bool insideService = Context.ParentIs("service");
                    bool insideClient = Context.ParentIs("client");
                    bool insideServices = Context.ParentIs("services");
                    bool insideConfig = Context.ParentIs("configuration");
                    bool insideServiceModel = Context.ParentIs("system.ServiceModel");

                    // The service verb is offered under services, system.ServiceModel or
                    // configuration. The client verb is offered only under the last two.
                    if (insideServices || insideServiceModel || insideConfig)
                    {
                        serviceTable = GetTemplateVerbRow("s", "Service");
                    }
                    if (insideServiceModel || insideConfig)
                    {
                        clientTable = GetTemplateVerbRow("c", "Client");
                    }
                    if (insideService || insideClient)
                    {
                        endpointTable = GetTemplateVerbRow("e", "Endpoints");
                    }
                    if (insideServiceModel || Context.ParentIs("bindings"))
                    {
                        bindingTable = GetTemplateVerbRow("b", "Bindings");
                    }
                    verbTable = serviceTable + clientTable + endpointTable + bindingTable;
                }
            }
            if (verbTable != string.Empty)
                templateResults = GetTitle(caption) + GetTable(verbTable + LastRowOfTable);

            if (Context.InXmlElement("system.serviceModel"))
            {
                // Inside serviceBehaviors or endpointBehaviors one behavior row is offered.
                if (Context.ParentIs("serviceBehaviors") || Context.ParentIs("endpointBehaviors"))
                {
                    string behavior = GetPossibleTemplateRow("b", "Behavior");
                    if (behavior.Length > 0)
                        templateResults = templateResults + GetTitle("Behaviors") + GetTable(behavior + LastRowOfTable);
                }
                else if (Context.ParentIs("system.serviceModel"))
                {
                    string serviceBehavior = GetPossibleTemplateRow("sb", "Service Behaviors");
                    string endpointBehavior = GetPossibleTemplateRow("eb", "Endpoint Behaviors");
                    // Both rows go into one table, which is emitted only when the service-behavior
                    // row is non-empty.
                    if (serviceBehavior.Length > 0)
                        templateResults = templateResults + GetTitle("Behaviors") + GetTable(serviceBehavior + endpointBehavior + LastRowOfTable);
                }
            }

            string templateError = string.Empty;
            // Null makes the message come from the template at the cursor, if there is one. The
            // message goes at the top of the page.
            GetExpansionMessage(ref templateError, null);
            ShowPage(templateError + templateResults + GetProvidersTable());
        }
        private void ShowStatementTemplates()
        {
            string verbTable = string.Empty;
            string okayToExpandMessage = string.Empty;

            // The first typed letter selects one verb table. The "t" branch passes "tf", "tc" and
            // "tn" so they stay in the try and flow tables, and the "f" branch passes deprecated
            // as true.
            if (_ImmediateLeftText.StartsWith("v"))
                verbTable = GetMemberTable("Declares a variable of type {0}.", "v", "Variables", ref okayToExpandMessage);
            else if (_ImmediateLeftText.StartsWith("n"))
                verbTable = GetMemberTable("Declares an initialized instance of type {0}.", "n", "New Instance", ref okayToExpandMessage);
            else if (_ImmediateLeftText.StartsWith("c"))
                verbTable = GetMemberTable("Declares an initialized typecast instance of type {0}.", "c", "New Typecast", ref okayToExpandMessage);
            else if (_ImmediateLeftText.StartsWith("u"))
                verbTable = GetMemberTable("Declares a using statement with an initialized instance of type {0}.", "u", "Using Statements", ehTypeIsDisposable, ref okayToExpandMessage);
            else if (_ImmediateLeftText.StartsWith("t"))
                verbTable = GetMemberTable("Inserts a simple type reference to {0}.", "t", "Type Reference", ref okayToExpandMessage, "tf", "tc", "tn");
            else if (_ImmediateLeftText.StartsWith("f"))
                verbTable = GetMemberTable("Declares a variable of type {0}.", "f", "Variables", false, false, true, ref okayToExpandMessage);
            else if (_ImmediateLeftText == null || _ImmediateLeftText == string.Empty)
            {
                string usingStatements = string.Empty;
                // Basic gets using statements only on VS2005 or later.
                if (Context.AtLeastVS2005 || !SolriNex.Language.IsBasic)
                    usingStatements = GetTemplateVerbRow("u", "Using...");
                // The overview lists v, n, c and t, and u where it is available. The "f" verb can
                // be typed but is not listed.
                verbTable = GetTitle("Statements") + GetTable(GetTemplateVerbRow("v", "Variables") + GetTemplateVerbRow("n", "New Instance") + GetTemplateVerbRow("c", "New Typecast") + GetTemplateVerbRow("t", "Type reference") + usingStatements + LastRowOfTable);
            }
            // If a member table left no message, one is taken from the template at the cursor.
            GetExpansionMessage(ref okayToExpandMessage, null);
            // The order is fixed: expansion message, if/else, flow, try, setting values, returning
            // values, the verb table, then providers.
            ShowPage(okayToExpandMessage + GetIfTable() + GetFlowTable() + GetTryTable() + GetSettingComparingValuesTable(false) + GetReturningValuesTable() + verbTable + GetProvidersTable());
        }

        private bool TextFieldActive
        {
            get
            {
                TextDocument textDocument = SolriNex.Documents.ActiveTextDocument;
                if (textDocument == null)
                    return false;
                return (textDocument.LastActiveField != null);
            }
        }

        private string GetLinkedIdentifierTable()
        {
            string table = string.Empty;
            // The break commands are offered only while linked identifiers are active.
            if (SolriNex.LinkedIdentifiers.Active)
            {
                string action = string.Empty;
                action += ShortcutsRow("Break All Linked Identifiers", "break all links");
                action += ShortcutsRow("Break Linked Identifier", "break this link only");
                if (action != string.Empty)
                    table = GetTitle("Linked Identifiers") + GetTable(action + LastRowOfTable);
            }
            return table;
        }

        private string GetTextFieldTable()
        {
            string table = string.Empty;
            // The field commands apply only while the active document has a last active field.
            if (TextFieldActive)
            {
                string action = string.Empty;
                action += ShortcutsRow("FieldAccept", "accept field");
                action += ShortcutsRow("FieldAcceptAll", "accept all fields");
                action += ShortcutsRow("FieldCancel", "move outside field");
                action += ShortcutsRow("FieldBreak", "cancel field");
                if (action != string.Empty)
                    table = GetTitle("Text Fields") + GetTable(action + LastRowOfTable);
            }
            return table;
        }

        /// <summary>
        /// Text fields take precedence. Linked identifiers are shown only when no text-field rows
        /// were produced.
        /// </summary>
        private string GetFieldLinkTable()
        {
            string table = GetTextFieldTable();
            if (table == string.Empty)
                table = GetLinkedIdentifierTable();
            return table;
        }

        private void ShowExpressionTemplates()
        {
            string okayToExpandMessage = string.Empty;
            string verbTable = string.Empty;

            // Only "t" opens a member table here. With nothing typed, the expression overview
            // lists true, false, the null keyword and the type-reference verb. Any other letter
            // shows no verb table.
            if (_ImmediateLeftText.StartsWith("t"))
                verbTable = GetMemberTable("Inserts a simple type reference to {0}.", "t", "Type Reference", ref okayToExpandMessage, "tf", "tc", "tn");
            else if (SolriNex.StrUtil.IsNullOrEmpty(_ImmediateLeftText))
                verbTable = GetTitle("Expressions") + GetTable(GetPossibleTemplateRow("t", "true") + GetPossibleTemplateRow("f", "false") + GetPossibleTemplateRow("n", NullKeyword) + GetTemplateVerbRow("t", "Type reference") + LastRowOfTable);

            GetExpansionMessage(ref okayToExpandMessage, null);
            // Expression pages start with the comparing variant of the setting table.
            ShowPage(okayToExpandMessage + GetSettingComparingValuesTable(true) + GetFieldLinkTable() + verbTable);
        }

        public void ShowParameterTemplates()
        {
            string verbTable = string.Empty;
            string okayToExpandMessage = string.Empty;

            // The "n" verb for initialized parameters exists only in Basic.
            if (_ImmediateLeftText.StartsWith("v"))
                verbTable = GetMemberTable("Declares a variable of type {0}.", "v", "Variables", ref okayToExpandMessage);
            else if (SolriNex.Language.IsBasic && _ImmediateLeftText.StartsWith("n"))
                verbTable = GetMemberTable("Declares an initialized instance of type {0}.", "n", "Initialized Parameters", ehCanBeInitialized, ref okayToExpandMessage);
            else if (_ImmediateLeftText.StartsWith("t"))
                verbTable = GetMemberTable("Inserts a type reference to {0}.", "t", "Type Reference", ref okayToExpandMessage);
            else if (_ImmediateLeftText.StartsWith("f"))
                verbTable = GetMemberTable("Declares a variable of type {0}.", "f", "Variables", false, false, true, ref okayToExpandMessage);
            else
            {
                string newParameters = string.Empty;
                if (SolriNex.Language.IsBasic)
                    newParameters = GetTemplateVerbRow("n", "Initialized Parameters");
                // Any text that matches none of the verbs above, including empty text, shows the
                // parameters overview.
                verbTable = GetTitle("Parameters") + GetTable(GetTemplateVerbRow("v", "Variables") + newParameters + GetTemplateVerbRow("t", "Type reference") + LastRowOfTable);
            }
            ShowPage(okayToExpandMessage + verbTable + GetProvidersTable());
        }

        /// <summary>
        /// True if the active class carries any of the given attribute names. Outside a class, or
        /// with no attributes, it is false.
        /// </summary>
        private bool ClassHasAttribute(params string[] attributeNames)
        {
            Class activeClass = SolriNex.Source.ActiveClass;
            if (activeClass == null)
                return false;
            if (activeClass.Attributes == null)
                return false;
            foreach (DevExpress.SolriNex.StructuralParser.Attribute attribute in activeClass.Attributes)
            {
                foreach (string name in attributeNames)
                {
                    // Names are compared by exact, case-sensitive string equality, and any single
                    // match returns true.
                    if (attribute.Name == name)
                        return true;
                }
            }
            return false;
        }

        private bool InsideTestFixture
        {
            get
            {
                // The two names are the test-class attributes of NUnit and MSTest.
                return ClassHasAttribute("TestFixture", "TestClass");
            }
        }

        /// <summary>
        /// True for C# when the Visual Studio version is later than 2005.
        /// </summary>
        private static bool IsCSharpAtLeast30()
        {
            return SolriNex.VSSettings.VersionGreaterThan(VisualStudioVersion.VS2005) && SolriNex.Language.Active == "CSharp";
        }

        private static bool AutoPropertiesAvailable()
        {
            // Auto-implemented properties also need an active class.
            return IsCSharpAtLeast30() && (SolriNex.Source.ActiveClass != null);
        }

        #region ShowMembersAndNestedTypes

        /// <summary>
        /// Lists member and nested-type templates. With inInterface true, nested types and several
        /// member verbs are withheld.
        /// </summary>
        public void ShowMembersAndNestedTypes(bool inInterface)
        {
            string okayToExpandMessage = string.Empty;
            string verbTable = string.Empty;

            // These two values are passed as the canBeAbstract and shorterVersionAvailable
            // arguments. Inside an interface, the method and property tables therefore offer no
            // '-' or ',' variants.
            bool multiArgumentsAreAvailable = !inInterface;
            bool isShorterVersionAvailable = !inInterface;
            if (!inInterface && _ImmediateLeftText.StartsWith("v") || _ImmediateLeftText.StartsWith("V"))
                verbTable = GetMemberTable("Declares a variable of type {0}.", "v", "Variables", ref okayToExpandMessage);
            else if (_ImmediateLeftText.StartsWith("m") || _ImmediateLeftText.StartsWith("M"))
                verbTable = GetMemberTable("Declares a method returning a value of type {0}.", "m", "Methods", multiArgumentsAreAvailable, false, ref okayToExpandMessage);
            else if (_ImmediateLeftText.StartsWith("c"))
                verbTable = GetClassTable("Declares a class that inherits from {0}.", "c", "Class", true, true, ehTypeCanBeInherited, ref okayToExpandMessage);
            else if (!inInterface && _ImmediateLeftText.StartsWith("n") || _ImmediateLeftText.StartsWith("N"))
                verbTable = GetMemberTable("Declares an initialized instance of type {0}.", "n", "New Instances", ref okayToExpandMessage);
            else if (!inInterface && _ImmediateLeftText.StartsWith("q"))
                verbTable = GetMemberTable("Declares a constant or read-only field of type {0}.", "q", "Constant", ref okayToExpandMessage);
            else if (!inInterface && _ImmediateLeftText.StartsWith("o") || _ImmediateLeftText.StartsWith("O"))
                verbTable = GetMemberTable("Declares a read-only field of type {0}.", "o", "Read-only Fields", ref okayToExpandMessage);
            else if (_ImmediateLeftText.StartsWith("p") || _ImmediateLeftText.StartsWith("P"))
                verbTable = GetMemberTable("Declares a read/write property of type {0}.", "p", "Read/Write Properties", multiArgumentsAreAvailable, isShorterVersionAvailable, ref okayToExpandMessage);
            else if (_ImmediateLeftText.StartsWith("r") || _ImmediateLeftText.StartsWith("R"))
                verbTable = GetMemberTable("Declares a read-only property of type {0}.", "r", "Read-only Properties", multiArgumentsAreAvailable, isShorterVersionAvailable, ref okayToExpandMessage);
            else if (_ImmediateLeftText.StartsWith("w") || _ImmediateLeftText.StartsWith("W"))
                verbTable = GetMemberTable("Declares a write-only property of type {0}.", "w", "Write-only Properties", multiArgumentsAreAvailable, isShorterVersionAvailable, ref okayToExpandMessage);
            else if (_ImmediateLeftText.StartsWith("a") || (_ImmediateLeftText.StartsWith("A") && AutoPropertiesAvailable()))
                verbTable = GetMemberTable("Declares an auto-implemented property of type {0}.", "a", "Auto-implemented Properties", false, false, ref okayToExpandMessage);
            else if (_ImmediateLeftText.StartsWith("s") || _ImmediateLeftText.StartsWith("S"))
            {
                // ViewState properties only in classes deriving from System.Web.UI.Control.
                // Otherwise verbTable stays empty.
                if (Context.InheritsFrom("System.Web.UI.Control"))
                    verbTable = GetMemberTable("Declares a ViewState property of type {0}.", "s", "ViewState Properties", ref okayToExpandMessage);
            }
            else if (_ImmediateLeftText.StartsWith("t"))
            {
                // Inside a class marked TestFixture or TestClass, a test-method row comes before
                // the type-reference table.
                if (InsideTestFixture)
                    verbTable = verbTable + GetPossibleTemplateRow("t", "NUnit test method");
                verbTable = verbTable + GetMemberTable("Inserts a type reference to {0}.", "t", "Type Reference", ref okayToExpandMessage);
            }
            else if (!inInterface && _ImmediateLeftText.StartsWith("f") || _ImmediateLeftText.StartsWith("F"))
                verbTable = GetMemberTable("Declares a variable of type {0}.", "f", "Variables", false, false, true, ref okayToExpandMessage);
            else
            {
                string viewStateMemberVerb = string.Empty;
                string automaticPropertyVerbs = string.Empty;
                string automaticPropertyVerbsUpperCase = string.Empty;
                string exceptionCreationVerbs = string.Empty;
                string exceptionCreationVerbsUpperCase = string.Empty;
                string nestedTypeTable = string.Empty;
                string moreTipsTable = string.Empty;

                // Field, nested-type, ViewState and auto-property verbs are not offered inside an
                // interface.
                if (!inInterface)
                {
                    if (Context.InheritsFrom("System.Web.UI.Control"))
                        viewStateMemberVerb = GetTemplateVerbRow("s", "ViewState properties");
                    if (AutoPropertiesAvailable())
                    {
                        automaticPropertyVerbs = GetTemplateVerbRow("a", "Auto-implemented properties");
                        automaticPropertyVerbsUpperCase = GetTemplateVerbRow("A", "Auto-implemented properties");
                    }

                    // The lowercase verbs go into the Members table. The uppercase verbs go into
                    // the static or shared members table below.
                    exceptionCreationVerbs = GetTemplateVerbRow("v", "Variables") + GetTemplateVerbRow("n", "New instance") + GetTemplateVerbRow("o", "Read-only Fields");
                    exceptionCreationVerbsUpperCase = GetTemplateVerbRow("V", "Variables") + GetTemplateVerbRow("N", "New instance") + GetTemplateVerbRow("O", "Read-only Fields");

                    string nestedTypeTitle = GetTitle("Nested Types");
                    // When exactly one type letter has been typed, the nested-types table ends
                    // with a ready-to-expand message.
                    nestedTypeTable = nestedTypeTitle + GetTable(GetTemplateVerbRow("c", "Class") + GetSingleCharVerbRow("i", "Interface") + GetSingleCharVerbRow("s", "Struct") + GetSingleCharVerbRow("e", "Enum") + GetSingleCharVerbRow("a", "Abstract class") + GetSingleCharVerbRow("d", "Delegate") + GetSingleCharVerbRow("x", "Exception") + LastRowOfTable + GetExpansionMessageForTypes());
                }

                string memberTitle = GetTitle("Members");
                string memberTable = memberTitle + GetTable(exceptionCreationVerbs + GetTemplateVerbRow("m", "Methods") + GetTemplateVerbRow("p", "Properties") + GetTemplateVerbRow("r", "Read-only properties") + GetTemplateVerbRow("w", "Write-only properties") + automaticPropertyVerbs + viewStateMemberVerb + GetTemplateVerbRow("t", "Type reference") + GetPossibleTemplateRow("cc", "Constructor/create") + moreTipsTable + LastRowOfTable);

                // Outside a class no static-members table is added, and it is also skipped for
                // static classes.
                Class activeClass = SolriNex.Source.ActiveClass;
                if (activeClass != null)
                    if (!(activeClass.IsStatic))
                    {
                        string title;
                        if (SolriNex.Language.IsBasic)
                            title = "Shared Members";
                        else
                            title = "Static Members";
                        memberTable = memberTable + GetTitle(title) + GetTable(exceptionCreationVerbsUpperCase + GetTemplateVerbRow("M", "Methods") + GetTemplateVerbRow("P", "Properties") + GetTemplateVerbRow("R", "Read-only properties") + GetTemplateVerbRow("W", "Write-only properties") + automaticPropertyVerbsUpperCase + GetTemplateVerbRow("q", "Constants") + LastRowOfTable);
                    }
                // Members come before nested types. Inside an interface the nested-types part is
                // empty.
                verbTable = memberTable + nestedTypeTable;
            }

            ShowPage(okayToExpandMessage + verbTable + GetProvidersTable());
        }

        /// <summary>
        /// Only an exact one-letter entry produces a message. Anything longer or any other letter
        /// gives an empty string.
        /// </summary>
        private string GetExpansionMessageForTypes()
        {
            string kind = null;
            if (_ImmediateLeftText == "c")
                kind = "class";
            else if (_ImmediateLeftText == "i")
                kind = "interface";
            else if (_ImmediateLeftText == "s")
                kind = "struct";
            else if (_ImmediateLeftText == "e")
                kind = "enum";
            else if (_ImmediateLeftText == "a")
                kind = "abstract class";
            else if (_ImmediateLeftText == "d")
                kind = "delegate";
            else if (_ImmediateLeftText == "t")
                kind = "test fixture";
            else if (_ImmediateLeftText == "x")
                kind = "exception class descendant";
            string message = string.Empty;
            if (kind != null)
            {
                // Typed "e" gives SimpleReadyToExpandMessage with "e" and "Declares a new enum.".
                message = _Filter.SimpleReadyToExpandMessage(_ImmediateLeftText, string.Format("Declares a new {0}.", kind));
            }
            return message;
        }

        /// <summary>
        /// "c" opens the class table filtered to inheritable types. Anything else shows the list of
        /// type verbs.
        /// </summary>
        private void ShowTypeDeclarationTemplates()
        {
            string okayToExpandMd;
            if (_ImmediateLeftText.StartsWith("c"))
            {
                okayToExpandMd = string.Empty;
                // This is the same class table that ShowMembersAndNestedTypes uses: inheritable
                // candidates only, with the abstract and shorter-version suffixes.
                string memberTable = GetClassTable("Declares a class that inherits from {0}.", "c", "Class", true, true, ehTypeCanBeInherited, ref okayToExpandMd);
                ShowPage(okayToExpandMd + memberTable + GetProvidersTable());
            }
            else
            {
                // The type overview includes the "t" test-fixture row, which the nested-types list
                // does not have.
                ShowPage(GetTitle("Types") + GetTable(GetTemplateVerbRow("c", "Class") + GetSingleCharVerbRow("i", "Interface") + GetSingleCharVerbRow("s", "Struct") + GetSingleCharVerbRow("e", "Enum") + GetSingleCharVerbRow("a", "Abstract class") + GetSingleCharVerbRow("d", "Delegate") + GetSingleCharVerbRow("x", "Exception") + GetSingleCharVerbRow("t", "Test fixture") + LastRowOfTable) + GetExpansionMessageForTypes() + GetProvidersTable());
            }
        }

        #endregion
    }
}
