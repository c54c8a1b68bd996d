/*
 * Declares the core's shared vocabulary and contains no executable code: interfaces that plug-ins,
 * text buffers, markers and the test runner implement, the delegate types their events use, and
 * enums that name states and options. Many enums add alias members set equal to an earlier member,
 * so several names share one number and code that reads the value cannot tell them apart. Flag
 * enums give each option its own bit so values combine with |, and a few define composite
 * defaults. Several delegates take ref arguments or return values, which is how handlers pass
 * results back to whoever raises the event.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Resources;
using System.Drawing;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Web;
using System.Windows.Forms;
using System.Xml;

using Microsoft.Win32;

using EnvDTE;
using TextPoint = EnvDTE.TextPoint;
using EnvDTE80;
using VSLangProj;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.OLE.Interop;

using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Interop;
using DevExpress.SolriNex.VSCore;
using DevExpress.SolriNex.Win32;
using DevExpress.SolriNex.StructuralParser;
namespace DevExpress.SolriNex.Core {
    // ZenmeRix interfaces
    #region ITextExpansionEngine
    public interface ITextExpansionEngine {
        /// <summary>
        /// Inserts one expansion string at one point of the given document and returns a
        /// SourceRange. allowCancel and format are passed on each call, so each caller chooses
        /// whether the insert may be cancelled and whether the text is formatted.
        /// </summary>
        SourceRange Insert(TextDocument textDoc, SourcePoint insertionPos, string expansion, bool allowCancel, bool format);
        /// <summary>
        /// Batch overload: takes an array of insertion points and an array of expansion strings and
        /// returns an array of ranges. The same allowCancel and format switches apply to the whole
        /// batch.
        /// </summary>
        SourceRange[] Insert(TextDocument document, SourcePoint[] insertionPoints, string[] expansions, bool allowCancel, bool format);
        /// <summary>
        /// Begin, Cancel and End are three separate calls, and IsExpanding is the only state the
        /// interface exposes. The interface enforces no order, so callers that need to know whether
        /// an expansion is open should read IsExpanding rather than track it themselves.
        /// </summary>
        void BeginExpansion();
        void CancelExpansion();
        void EndExpansion();

        bool IsExpanding { get; }
        /// <summary>
        /// EditorBrowsableState.Never hides this from IntelliSense, but it stays a public member,
        /// so every implementer must still provide it.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        TextExpansionHelper CurrentHelper { get; }
    }
    #endregion
    #region ITextSelectorHelper
    /// <summary>
    /// Each method returns the name of one of five actions: show next, show previous, accept,
    /// accept all and suspend.
    /// </summary>
    public interface ITextSelectorHelper {
        string GetShowNextActionName();
        string GetShowPreviousActionName();
        string GetAcceptActionName();
        string GetAcceptAllActionName();
        string GetSuspendActionName();
    }
    #endregion
    #region IToolWindowPlugIn : IPlugIn
    /// <summary>
    /// Extends IPlugIn with a tool window. Show and Hide change visibility, PlugInControl is the
    /// hosted WinForms UserControl, Window is the EnvDTE window, and WindowShow and WindowHide use
    /// the plain EventHandler signature.
    /// </summary>
    public interface IToolWindowPlugIn : IPlugIn {
        void Hide();
        void Show();

        UserControl PlugInControl { get; }
        EnvDTE.Window Window { get; }
        event EventHandler WindowHide;
        event EventHandler WindowShow;
    }
    #endregion
    #region IToolWindowPlugInSetUp
    /// <summary>
    /// Has no access modifier, so it is internal to this assembly. Initialize receives both the
    /// automation Window and the shell's IVsWindowFrame, and SetTabPicture reports its outcome as a
    /// bool.
    /// </summary>
    interface IToolWindowPlugInSetUp {
        void Initialize(EnvDTE.Window window, IVsWindowFrame frame);
        bool SetTabPicture(EnvDTE.Window window);
    }
    #endregion
    #region ITooltipProvider
    /// <summary>
    /// Takes the WinForms control that the tooltip is shown for.
    /// </summary>
    public interface ITooltipProvider {
        void ShowToolTip(Control controlToHint);
    }
    #endregion
    #region IXmlStorable
    /// <summary>
    /// Internal. Both directions take a version string next to the reader or writer, so an
    /// implementation can branch its format on it.
    /// </summary>
    interface IXmlStorable {
        void ReadFromXml(string version, XmlReader reader);
        void WriteToXml(string version, XmlWriter writer);
    }
    #endregion
    // ZenmeRix delegates
    #region ImplementInterfaceEventHandler
    public delegate void ImplementInterfaceEventHandler(TypeDeclaration type, Interface newInterface);
    #endregion
    #region ImportEventHandler
    /// <summary>
    /// Many of the delegates below take one args object and no sender, unlike the usual (object
    /// sender, EventArgs e) shape. LocationInternalChanged, SlideStepDone, SmartTagHidePreview,
    /// SmartTagItemSelected, SmartTagShowPreview, SmartTextBufferChanged, Test and the three Tile
    /// handlers do take a sender.
    /// </summary>
    public delegate void ImportEventHandler(ImportEventArgs ea);
    #endregion
    #region InheritTypeEventHandler
    /// <summary>
    /// Receives the type and its ancestor as two separate arguments rather than an args object, so
    /// passing any more data would change the signature.
    /// </summary>
    public delegate void InheritTypeEventHandler(TypeDeclaration type, TypeDeclaration ancestor);
    #endregion
    #region KeyDownEventHandler
    /// <summary>
    /// Key down, key pressed and key up each have their own delegate and their own args type.
    /// </summary>
    public delegate void KeyDownEventHandler(KeyDownEventArgs ea);
    #endregion
    #region KeyPressedEventHandler
    public delegate void KeyPressedEventHandler(KeyPressedEventArgs ea);
    #endregion
    #region KeyUpEventHandler
    public delegate void KeyUpEventHandler(KeyUpEventArgs ea);
    #endregion
    #region LanguageElementActivatedEventHandler
    public delegate void LanguageElementActivatedEventHandler(LanguageElementActivatedEventArgs ea);
    #endregion
    #region LanguageOptionsChangedEventHandler
    public delegate void LanguageOptionsChangedEventHandler(LanguageOptionsChangedEventArgs ea);
    #endregion
    #region LanguageSupportedEventHandler
    public delegate void LanguageSupportedEventHandler(LanguageSupportedEventArgs ea);
    #endregion
    #region LinkedIdentifierCommittedEventHandler
    public delegate void LinkedIdentifierCommittedEventHandler(LinkedIdentifierCommittedEventArgs ea);
    #endregion
    #region LinkedIdentifierEventHandler
    public delegate void LinkedIdentifierEventHandler(LinkedIdentifierEventArgs ea);
    #endregion
    #region LocationInternalChangedEventHandler
    /// <summary>
    /// Unlike its neighbours, takes a sender plus GetLocationEventArgs, the standard .NET event
    /// shape.
    /// </summary>
    public delegate void LocationInternalChangedEventHandler(object sender, GetLocationEventArgs ea);
    #endregion
    #region MarkerEventHandler
    public delegate void MarkerEventHandler(MarkerEventArgs ea);
    #endregion
    #region ModifierKeyStateChangedEventHandler
    public delegate void ModifierKeyStateChangedEventHandler(ModifierKeyStateChangedEventArgs ea);
    #endregion
    #region MultiDocumentLidContainerCommittedEventHandler
    public delegate void MultiDocumentLidContainerCommittedEventHandler(MultiDocumentLidContainerCommittedEventArgs ea);
    #endregion
    #region NeedChangeLanguageHandler
    /// <summary>
    /// Returns a bool. When several handlers are combined into one multicast delegate, invoking it
    /// runs all of them, but only the last handler's return value reaches the caller.
    /// </summary>
    public delegate bool NeedChangeLanguageHandler(LanguageElement element, SourcePoint caret);
    #endregion
    #region NodeIterationEventHandler
    public delegate void NodeIterationEventHandler(NodeIterationEventArgs ea);
    #endregion
    #region OfficeButtonClickHandler
    /// <summary>
    /// Obsolete without the error flag, so using it only produces a warning. It is also hidden from
    /// IntelliSense, and its message points to the Menus namespace.
    /// </summary>
    [Obsolete("Use DevExpress.SolriNex.Menus"), EditorBrowsable(EditorBrowsableState.Never)]
    public delegate void OfficeButtonClickHandler(OfficeButtonEventArgs ea);
    #endregion
    #region OptionsChangedEventHandler
    public delegate void OptionsChangedEventHandler(OptionsChangedEventArgs ea);
    #endregion
    #region OutputWindowPaneHandler
    public delegate void OutputWindowPaneHandler(OutputWindowPane pane);
    #endregion
    #region PopupMemberMenuEventHandler
    public delegate void PopupMemberMenuEventHandler(PopupMemberMenuEventArgs ea);
    #endregion
    #region PositionMenuButtonEventHandler
    public delegate void PositionMenuButtonEventHandler(PositionMenuButtonEventArgs ea);
    #endregion
    #region PostWindowProcEventHandler
    /// <summary>
    /// Internal hook signature that receives the raw window handle, message, wparam and lparam.
    /// lresult is passed by ref, so a handler can read and overwrite it, and in a multicast chain
    /// each handler sees the value the previous one left.
    /// </summary>
    internal delegate void PostWindowProcEventHandler(IntPtr handle, 
        DevExpress.SolriNex.Win32.WindowMessage message, 
        IntPtr wparam, 
        IntPtr lparam, 
        ref IntPtr lresult);
    #endregion
    #region PreWindowProcEventHandler
    /// <summary>
    /// Same arguments as the post hook plus a ref bool cancelDefault. Together with lresult it is
    /// the only way a handler reports back, and in a chain a later handler can reset a flag that an
    /// earlier one set.
    /// </summary>
    internal delegate void PreWindowProcEventHandler(IntPtr handle, 
        DevExpress.SolriNex.Win32.WindowMessage message, 
        IntPtr wparam, 
        IntPtr lparam, 
        ref IntPtr lresult,
        ref bool cancelDefault);
    #endregion
    #region ProcessTemplateExpansionEventHandler
    public delegate void ProcessTemplateExpansionEventHandler(ProcessTemplateExpansionEventArgs ea);
    #endregion
    #region ProduceHintHandler
    /// <summary>
    /// Takes no arguments and returns a MessageHintBase, so the event works as a factory. With
    /// several handlers combined, only the last one's hint is returned.
    /// </summary>
    public delegate MessageHintBase ProduceHintHandler();
    #endregion
    #region ProjectConfigurationChangedEventHandler
    public delegate void ProjectConfigurationChangedEventHandler(DevExpress.SolriNex.Common.EventsArgs.ProjectConfigurationChangedEventArgs ea);
    #endregion
    #region ProjectEventHandler
    public delegate void ProjectEventHandler(ProjectEventArgs ea);
    #endregion
    #region ProjectHandler
    public delegate void ProjectHandler(EnvDTE.Project project);
    #endregion
    #region ProjectItemHandler
    public delegate void ProjectItemHandler(EnvDTE.ProjectItem projectItem);
    #endregion
    #region CacheElementUpdateEventHandlers
    /// <summary>
    /// The before and after update delegates share CacheElementUpdateEventArgs with the loaded and
    /// parsed delegates below, so all four use one args type.
    /// </summary>
    public delegate void AfterCacheElementUpdateEventHandler(CacheElementUpdateEventArgs ea);
    public delegate void BeforeCacheElementUpdateEventHandler(CacheElementUpdateEventArgs ea);
    #endregion
    #region ProjectItemLoadedEventHandler
    public delegate void ProjectItemLoadedEventHandler(CacheElementUpdateEventArgs ea);
    #endregion
    #region ProjectItemParsedEventHandler
    /// <summary>
    /// Hidden from IntelliSense but still public.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public delegate void ProjectItemParsedEventHandler(CacheElementUpdateEventArgs ea);
    #endregion
    #region ProjectItemRenamedHandler
    /// <summary>
    /// Passes the project item and the old name as a string, with no args object.
    /// </summary>
    public delegate void ProjectItemRenamedHandler(EnvDTE.ProjectItem projectItem, string oldName);
    #endregion
    #region ProjectRenamedHandler
    public delegate void ProjectRenamedHandler(EnvDTE.Project project, string oldName);
    #endregion
    #region ProvideLinkClientEventHandler
    /// <summary>
    /// Each of the three provider delegates takes nothing and returns a link client. With several
    /// handlers attached, only the last handler's client is returned.
    /// </summary>
    public delegate ILinkClient ProvideLinkClientEventHandler();
    #endregion
    #region ProvideTextLinkClientEventHandler
    public delegate ITextLinkClient ProvideTextLinkClientEventHandler();
    #endregion
    #region ProvideTypeLinkClientEventHandler
    public delegate ITypeLinkClient ProvideTypeLinkClientEventHandler();
    #endregion
    #region QueryCloseHandler
    /// <summary>
    /// cancel is passed by ref, so any handler can set it. In a multicast chain a later handler
    /// also sees the flag and can clear what an earlier one set.
    /// </summary>
    public delegate void QueryCloseHandler(ref bool cancel);
    #endregion
    #region QueryStatusEventHandler
    public delegate void QueryStatusEventHandler(QueryStatusEventArgs ea);
    #endregion
    #region RedoExecutedEventHandler
    public delegate void RedoExecutedEventHandler(RedoExecutedEventArgs ea);
    #endregion
    #region RedoExecutingEventHandler
    public delegate void RedoExecutingEventHandler(RedoExecutingEventArgs ea);
    #endregion
    #region RefactoringActivationEventHandler
    public delegate void RefactoringActivationEventHandler(RefactoringActivationEventArgs ea);
    #endregion
    #region ReferenceEventHandler
    public delegate void ReferenceEventHandler(ReferenceEventArgs ea);
    #endregion
    #region RemoveKeywordEscapeCharactersFromIdentifierEventHandler
    /// <summary>
    /// The identifier is passed by ref and rewritten in place. Chained handlers each work on the
    /// string the previous handler left.
    /// </summary>
    public delegate void RemoveKeywordEscapeCharactersFromIdentifierEventHandler(ref string identifier);
    #endregion
    #region RenamedHandler
    public delegate void RenamedHandler(string oldName);
    #endregion
    #region ReplaceTextDelegate
    /// <summary>
    /// Returns a string for the text it is given. Under multicast invocation only the last
    /// handler's result survives.
    /// </summary>
    public delegate string ReplaceTextDelegate(string text);
    #endregion
    #region SelectionChangedEventHandler
    public delegate void SelectionChangedEventHandler(SelectionChangedEventArgs ea);
    #endregion
    #region SetNewOptionPageEventHandler
    public delegate void SetNewOptionPageEventHandler(SetNewOptionPageEventArgs ea);
    #endregion
    #region ShowHelpEventHandler
    public delegate void ShowHelpEventHandler(ShowHelpEventArgs ea);
    #endregion
    #region SimpleEventHandler
    /// <summary>
    /// Takes the base EventArgs, so handlers receive no typed data.
    /// </summary>
    public delegate void SimpleEventHandler(EventArgs ea);
    #endregion
    #region SlideStepDoneEventHandler
    public delegate void SlideStepDoneEventHandler(object sender, SlideStepDoneEventArgs ea);
    #endregion
    #region SmartTagHidePreviewEventHandler
    public delegate void SmartTagHidePreviewEventHandler(object sender, SmartTagHidePreviewEventArgs ea);
    #endregion
    #region SmartTagHidingEventHandler
    /// <summary>
    /// Takes no parameters at all, as does SmartTagMenuHidingEventHandler.
    /// </summary>
    public delegate void SmartTagHidingEventHandler();
    #endregion
    #region SmartTagItemSelectedEventHandler
    /// <summary>
    /// Passes the sender and the SmartTagItem itself rather than an args object.
    /// </summary>
    public delegate void SmartTagItemSelectedEventHandler(object sender, SmartTagItem item);
    #endregion
    #region SmartTagMenuHidingEventHandler
    public delegate void SmartTagMenuHidingEventHandler();
    #endregion
    #region SmartTagShowPreviewEventHandler
    public delegate void SmartTagShowPreviewEventHandler(object sender, SmartTagShowPreviewEventArgs ea);
    #endregion
    #region SmartTagShowingEventHandler
    public delegate void SmartTagShowingEventHandler(SmartTagShowingEventArgs ea);
    #endregion
    #region SmartTextBufferChangedEventHandler
    public delegate void SmartTextBufferChangedEventHandler(object sender, SmartTextBufferChangedEventArgs ea);
    #endregion
    #region SolutionBuildDoneEventHandler
    public delegate void SolutionBuildDoneEventHandler(SolutionBuildDoneEventArgs ea);
    #endregion
    #region SolutionBuildStartingEventHandler
    public delegate void SolutionBuildStartingEventHandler(SolutionBuildStartingEventArgs ea);
    #endregion
    #region SolutionConfigurationChangedEventHandler
    public delegate void SolutionConfigurationChangedEventHandler(SolutionConfigurationChangedEventArgs ea);
    #endregion
    #region SolutionItemsChangedEventHandler
    public delegate void SolutionItemsChangedEventHandler(SolutionItemsChangedEventArgs ea);
    #endregion 
    #region SolutionItemsRenamedEventHandler
    public delegate void SolutionItemsRenamedEventHandler(SolutionItemsRenamedEventArgs ea);
    #endregion
    #region StructureChangedEventHandler
    public delegate void StructureChangedEventHandler(StructureChangedEventArgs ea);
    #endregion
    #region TestEventHandler
    public delegate void TestEventHandler(object sender, TestEventArgs ea);
    #endregion
    #region TextChangeCommitEventHandler
    public delegate void TextChangeCommitEventHandler(TextChangeCommitEventArgs ea);
    #endregion
    #region TextChangedEventHandler
    public delegate void TextChangedEventHandler(TextChangedEventArgs ea);
    #endregion
    #region TextDocumentEventHandler
    public delegate void TextDocumentEventHandler(TextDocumentEventArgs ea);
    #endregion
    #region TextFieldEventHandler
    public delegate void TextFieldEventHandler(TextFieldEventArgs ea);
    #endregion    
    #region TextView
    public delegate void TextViewHandler(TextViewEventArgs ea);
    #endregion
    #region TileEventHandler
    public delegate void TileEventHandler(object sender, TileEventArgs ea);
    #endregion
    #region TileMouseEventHandler
    public delegate void TileMouseEventHandler(object sender, TileMouseEventArgs ea);
    #endregion
    #region TileSetCursorEventHandler
    public delegate void TileSetCursorEventHandler(object sender, TileSetCursorEventArgs ea);
    #endregion
    #region UndoExecutedEventHandler
    public delegate void UndoExecutedEventHandler(UndoExecutedEventArgs ea);
    #endregion
    #region UndoExecutingEventHandler
    public delegate void UndoExecutingEventHandler(UndoExecutingEventArgs ea);
    #endregion
    #region ViewPaneAvailabilityEventHandler
    public delegate void ViewPaneAvailabilityEventHandler(ViewPaneAvailabilityEventArgs ea);
    #endregion
    #region ViewPaneBestSizeEventHandler
    public delegate void ViewPaneBestSizeEventHandler(ViewPaneBestSizeEventArgs ea);
    #endregion
    #region ViewPaneEventHandler
    public delegate void ViewPaneEventHandler(ViewPaneEventArgs ea);
    #endregion
    #region ViewPaneShowingEventHandler
    public delegate void ViewPaneShowingEventHandler(ViewPaneShowingEventArgs ea);
    #endregion
    #region VisualStudioSupportedEventHandler
    public delegate void VisualStudioSupportedEventHandler(VisualStudioSupportedEventArgs ea);
    #endregion
    #region VsTextEditPaneHandler
    /// <summary>
    /// Receives the pane as an HWND value rather than an IntPtr.
    /// </summary>
    public delegate void VsTextEditPaneHandler(HWND handle);
    #endregion
    #region WindowActivatedHandler
    /// <summary>
    /// Receives both windows: the one gaining focus first, the one losing focus second.
    /// </summary>
    public delegate void WindowActivatedHandler(EnvDTE.Window gotFocusWindow, EnvDTE.Window lostFocusWindow);
    #endregion
    #region WindowEventHandler
    public delegate void WindowEventHandler(WindowEventArgs ea);
    #endregion
    #region WindowHandler
    public delegate void WindowHandler(EnvDTE.Window window);
    #endregion
    #region WindowMovedHandler
    /// <summary>
    /// Passes the bounds as left, top, width and height rather than as right and bottom edges.
    /// </summary>
    public delegate void WindowMovedHandler(EnvDTE.Window window, int left, int top, int width, int height);
    #endregion
    // ZenmeRix Enums
    #region CalloutPosition
    namespace BubbleHints {
        /// <summary>
        /// Eight members with no explicit values, numbered 0 to 7 in the order listed, so TopLeft
        /// is 0 and the default.
        /// </summary>
        public enum CalloutPosition {
            TopLeft,
            TopRight,
            RightTop,
            RightBottom,
            BottomRight,
            BottomLeft,
            LeftBottom,
            LeftTop
        }
        #endregion
        #region IBubbleHintStyle
        /// <summary>
        /// Every member is read-write, so a style can be built and changed property by property.
        /// DisplayTime and VisibleTime are separate ints, and Opacity is an int rather than a
        /// double.
        /// </summary>
        public interface IBubbleHintStyle {
            Color BackColor { get; set; }
            Color BorderColor { get; set; }
            Color CaptionColor { get; set; }
            Font CaptionFont { get; set; }
            int DisplayTime { get; set; }
            bool FadeIn { get; set; }
            bool FadeOut { get; set; }
            int MaxWidth { get; set; }
            int Opacity { get; set; }
            Color TextColor { get; set; }
            Font TextFont { get; set; }
            int VisibleTime { get; set; }
        }
        #endregion
        #region IconSize
        /// <summary>
        /// Small is 0 and therefore the default.
        /// </summary>
        public enum IconSize {
            Small,
            Large
        }
        #endregion
        #region IconType
        /// <summary>
        /// Custom is 9 and comes after nine named kinds, so Application (0) is the default value.
        /// </summary>
        public enum IconType {
            Application,
            Asterisk,
            Error,
            Exclamation,
            Hand,
            Information,
            Question,
            Warning,
            WinLogo,
            Custom
        }
    }
    #endregion
    #region IndentStyle
    /// <summary>
    /// None is 0 and the default.
    /// </summary>
    public enum IndentStyle {
        None,
        Block,
        Smart
    }
    #endregion
    #region InsertionPoint
    /// <summary>
    /// Each option is its own bit (1, 2 and 4), so options combine; for example, Pushable | Format
    /// is 5.
    /// </summary>
    [Flags]
    public enum InsertionPointOptions {
        Pushable = 0x0001,
        Anchorable = 0x0002,
        /// <summary>
        /// The line of the point is formatted when the caret goes to it.
        /// </summary>
        Format = 0x0004
    }
    #endregion
    #region KeyHandlerEnums
    public enum KeyPosition {
        Down,
        Up
    }
    #endregion
    #region LevelType
    /// <summary>
    /// Implicit numbering runs from InsideMember 0 to Solution 7, then Undef 8 and Namespace 9.
    /// OuterType and InnerType alias Type (3) and NestedType (2). Because Namespace comes after
    /// Undef, comparing levels by number does not place a namespace between a type and a file.
    /// </summary>
    public enum LevelType {
        InsideMember,
        Member,
        NestedType,
        Type,
        File,
        Reference,
        Project,
        Solution,
        /// <summary>
        /// No level: a change within an element, not of the element itself.
        /// </summary>
        Undef,
        Namespace,
        OuterType = Type,
        InnerType = NestedType,
    }
    #endregion
    #region LineChangedHandler
    /// <summary>
    /// Receives the start and end EnvDTE TextPoints of the change and a set of LineChangedHints
    /// flags.
    /// </summary>
    public delegate void LineChangedHandler(EnvDTE.TextPoint startPoint, EnvDTE.TextPoint endPoint, LineChangedHints hint);

    /// <summary>
    /// Bits 1 to 0x20. Here multi-line is 1 and save is 2, the reverse of TextCommitFlags (FileSave
    /// 1, MultilineChange 2), so a value cannot be cast between the two enums. A value of 5 here
    /// means multi-line plus caret moved.
    /// </summary>
    [Flags]
    public enum LineChangedHints {
        vsTextChangedMultiLine = 1,
        vsTextChangedSave = 2,
        vsTextChangedCaretMoved = 4,
        vsTextChangedReplaceAll = 8,
        vsTextChangedNewLine = 0x10,
        vsTextChangedFindStarting = 0x20
    }
    #endregion
    #region LineStateFlags
    /// <summary>
    /// Backed by a byte with four bits used, so a line's state is at most 0x0F and the upper four
    /// bits are free.
    /// </summary>
    [Flags]
    internal enum LineStateFlags : byte {
        InCollapsedRegion = 0x01,
        InRegion = 0x02,
        StartsRegion = 0x04,
        EndsRegion = 0x08
    }

    #endregion
    #region LineStyle
    /// <summary>
    /// None is 0, so an unset style draws nothing.
    /// </summary>
    public enum LineStyle {
        None,
        Frame,
        RoundFrame,
        WavyUnderline,
        SolidUnderline,
        OpaqueUnderline
    }
    #endregion
    #region LineTerminator
    /// <summary>
    /// Default aliases MSDOS (1), not None. default(LineTerminator) is None (0), so an unset field
    /// is not the same as Default.
    /// </summary>
    public enum LineTerminator {
        None,
        MSDOS,
        Mac,
        Unix,
        LineSeparator,
        ParagraphSeparator,
        Default = MSDOS
    }
    /// <summary>
    /// Unknown is 0, the value of an unset field.
    /// </summary>
    public enum LineTerminatorChar {
        Unknown,
        CarriageReturn,
        LineFeed,
        LineSeparator,
        ParagraphSeparator
    }
    #endregion
    #region LinkType
    /// <summary>
    /// Only four distinct values exist: Identifier 0, Type 1, Text 2 and FileFirstMemberType 3.
    /// Type follows the alias Controlled and still gets 1. Every other name is an alias, so a
    /// switch cannot have separate cases for Simple and Identifier because they are the same
    /// constant.
    /// </summary>
    public enum LinkType {
        Identifier,
        /// <summary>A plain link under the name Change Tag gives it.</summary>
        Controlled = Identifier,
        Type,
        Text,
        FileFirstMemberType,
        // The linked identifier engine's names: a plain link (Simple, General, TypeAware), a link
        // of text (TextOnly) and a link of a type's name (TypeAwareAndText).
        Simple = Identifier,
        General = Identifier,
        TypeAware = Identifier,
        TextOnly = Text,
        TypeAwareAndText = Type,
        /// <summary>A plain link under the name Add Parameter gives the arguments it adds.</summary>
        IdentifierOrigin = Identifier
    }
    #endregion
    #region MarkerStyle
    /// <summary>
    /// Seven distinct values: Standard 0, Transient 1, System 2, SystemHidden 3, Bookmark 4,
    /// Selection 5 and PersistentBookmark 6. Transient follows the alias Info and still gets 1. All
    /// later names alias these, so ToString may print a marker created as Success under another
    /// name with the same value.
    /// </summary>
    public enum MarkerStyle {
        Standard,
        /// <summary>The standard marker under the names Introduce Parameter Object and Move Type to File drop.</summary>
        At = Standard,
        Info = Standard,
        Transient,
        System,
        SystemHidden,
        Bookmark,
        /// <summary>
        /// A marker that restores a selection (from its anchor to its caret).
        /// </summary>
        Selection,
        /// <summary>
        /// A marker left where a jump started, to come back to.
        /// </summary>
        PersistentBookmark,
        /// <summary>The selection marker under the name Flow Break drops.</summary>
        MarkerPlusSelection = Selection,
        /// <summary>The markers the declaring plug-ins drop for the user to come back to, and the
        /// one a successful declaration leaves (drawn as a transient marker).</summary>
        UserMarker = Standard,
        NoDecoration = Standard,
        UnderlineCode = Standard,
        /// <summary>
        /// Success, and Soft further down, share Transient's value 1.
        /// </summary>
        Success = Transient,
        SelectionMarker = Selection,
        /// <summary>The system marker under the names Pull Member Up, Push Member Down and Move Style to CSS drop.</summary>
        TransparentPath = System,
        Style1 = System,
        Smart = System,
        /// <summary>The user's bookmark, and the marker left where the code a refactoring moved stood.</summary>
        UserBookmark = Bookmark,
        TrackAnchorRight = Standard,
        /// <summary>The marker Create Method Stub leaves on the call it declares the method for.</summary>
        Type1 = Standard,
        /// <summary>The marker Name Anonymous Type leaves where the creation stood: collected once, as a transient one.</summary>
        Soft = Transient
    }
    #endregion
    #region MemberScope
    /// <summary>
    /// Byte-backed, values 0 to 6. After Private the order differs from VisibilityType: here Family
    /// is 2, Assembly 3 and FamilyOrAssembly 4, while there Protected is 2, ProtectedInternal 3 and
    /// Internal 4, so casting between the two enums mislabels the scope.
    /// </summary>
    public enum MemberScope : byte {
        Default,
        Private,
        Family,
        Assembly,
        FamilyOrAssembly,
        Public,
        MatchParentScope
    }
    #endregion
    #region MetricGoal
    /// <summary>
    /// Types is 0 and the default.
    /// </summary>
    public enum MetricGoal {
        Types,
        Members,
        Default,
        TooHigh,
        TooLow
    }
    #endregion
    #region OfficeControlType
    /// <summary>
    /// Obsolete as a warning and hidden. Its explicit values are not contiguous, so they must stay
    /// exactly as written for any stored or interop value to keep its meaning.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use types in DevExpress.SolriNex.Menus.ControlType")]
    public enum OfficeControlType {
        Button = 4,
        ComboBox = 7,
        DropDown = 9,
        Edit = 10,
        Popup = 22
    }
    #endregion
    #region ParseTriggers
    /// <summary>
    /// One bit per trigger from 0x1 to 0x800, combinable with |.
    /// </summary>
    [Flags]
    public enum ParseTriggers {
        TextChanged             = 0x00000001,
        LineChangesCommitted    = 0x00000002,
        DocumentSaved           = 0x00000004,
        DocumentActivated       = 0x00000008,
        DocumentOpened          = 0x00000010,
        EditorIdle              = 0x00000020,
        TextExpanded            = 0x00000040,
        Undo                    = 0x00000080,
        Redo                    = 0x00000100,
        TextReloaded            = 0x00000200,
        MultiLineTextChange     = 0x00000400,
        DocumentRenamed         = 0x00000800,

        /// <summary>
        /// Default equals 0xFD4: DocumentSaved 0x4, DocumentOpened 0x10, TextExpanded 0x40, Undo
        /// 0x80, Redo 0x100, TextReloaded 0x200, MultiLineTextChange 0x400 and DocumentRenamed
        /// 0x800. It leaves out TextChanged, LineChangesCommitted, DocumentActivated and
        /// EditorIdle, so (Default &amp; TextChanged) is 0.
        /// </summary>
        Default = DocumentSaved | DocumentOpened | TextExpanded | Undo | Redo | TextReloaded 
                  | MultiLineTextChange | DocumentRenamed
    }
    #endregion
    #region ParseType
    /// <summary>
    /// Only two distinct values, Full 0 and Incremental 1. Ranged and SourceOnly are aliases of
    /// them.
    /// </summary>
    public enum ParseType {
        Full,
        Incremental,
        /// <summary>
        /// The incremental parse reparses a range of the file (ParseRange, under Parent).
        /// </summary>
        Ranged = Incremental,
        /// <summary>
        /// The parse of a whole source file.
        /// </summary>
        SourceOnly = Full
    }
    #endregion
    #region PathDirection
    /// <summary>
    /// None is 0 and the default.
    /// </summary>
    public enum PathDirection {
        None,
        Horizontal,
        Diagonal,
        Vertical
    }
    #endregion
    #region PostEmbeddingSelectionAdjustment
    /// <summary>
    /// Extend is 0 and therefore the default.
    /// </summary>
    public enum PostEmbeddingSelectionAdjustment {
        Extend,
        Clear,
        Leave
    }
    #endregion
    #region PostEmbeddingCaretPosition
    /// <summary>
    /// Default is 0, followed by Start 1 and End 2.
    /// </summary>
    public enum PostEmbeddingCaretPosition {
        Default,
        Start,
        End
    }
    #endregion
    #region Propagation
    /// <summary>
    /// Four distinct values: Always 0, Weak 1, Never 2 and OneToAll 3. Every later name aliases
    /// Always, Weak or Never, and none aliases OneToAll. In particular None is 0, the same as
    /// Always, and ToAllClients is Always, not OneToAll.
    /// </summary>
    public enum Propagation {
        Always,
        Weak,
        Never,
        OneToAll,
        // The linked identifier engine's names: a link that passes its edits on (None, Standart,
        // InstanceNames, ToAllClients) and one that only marks a place to go to (NavPoint,
        // Disabled, Descending).
        None = Always,
        Standart = Always,
        InstanceNames = Always,
        ToAllClients = Always,
        NavPoint = Never,
        Disabled = Never,
        Descending = Never,
        // Add Parameter's names: arguments that are all the same pass every edit on
        // (IdentifierAndDelimiters); arguments that differ pass edits on only to those not yet
        // edited (IdentifierOnly).
        IdentifierAndDelimiters = Always,
        IdentifierOnly = Weak
    }
    #endregion
    #region ProjectType
    /// <summary>
    /// Unknown is 0, so an unset project reads as Unknown.
    /// </summary>
    public enum ProjectType {
        Unknown,
        Miscellaneous,
        Solution,
        SolutionItems,
        Unmodeled,
        CSharp,
        Basic,
        VSA,
        VJSharp,
        CPlusPlus
    }
    #endregion
    #region RefactoringAvailability
    /// <summary>
    /// Hidden and not browsable as a whole. The distinct values are 0 to 6: NotAvailable,
    /// NotRecommended, Available, AvailableWithCaution, Recommended, Maybe and
    /// NotAvailableForSelection. Because Maybe (5) and NotAvailableForSelection (6) are numerically
    /// above Available (2), a comparison with &gt;= Available counts both as available.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
    public enum RefactoringAvailability {
        NotAvailable = 0,
        /// <summary>
        /// The obsolete members only warn and still hold 1, 3 and 4, so Maybe is set explicitly to
        /// 5, past them.
        /// </summary>
        [Obsolete("Do not use."), EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        NotRecommended = 1,
        Available = 2,
        [Obsolete("Do not use."), EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        AvailableWithCaution = 3,
        [Obsolete("Do not use."), EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        Recommended = 4,
        /// <summary>Not shown; the same as NotAvailable.</summary>
        None = NotAvailable,
        Unavailable = NotAvailable,
        Unapplicable = NotAvailable,
        Hide = NotAvailable,
        /// <summary>Not yet known to be available (no provider has said so); the same as NotAvailable.</summary>
        Unknown = NotAvailable,
        /// <summary>Offered where the caret or selection fits it exactly; the same as Available.</summary>
        Smart = Available,
        /// <summary>Offered, though whether it applies is not certain until it runs.</summary>
        Maybe = 5,
        /// <summary>Offered, but the selection does not fit it (the caret alone would).</summary>
        NotAvailableForSelection = 6,
        No = NotAvailable,
        Never = NotAvailable,
        Always = Available,
        FullAvailable = Available,
        /// <summary>Offered with a preview of the change.</summary>
        AvailableWithPreview = Available,
        /// <summary>Offered when the provider is called by name, as from the menu it sets up.</summary>
        CalledDirectly = Available,
        /// <summary>Offered as the sub-menu items the provider added.</summary>
        SubMenu = Available,
        NoAvailable = NotAvailable,
        Enabled = Available,
        Full = Available,
        FullyAvailable = Available,
        Expose = Available,
        Refactor = Available,
        Content = Available,
        AvailableOnCurrentElement = Available,
        AllLanguagesExpanded = Available
    }
    #endregion
    #region ReferenceType
    /// <summary>
    /// Unknown is int.MinValue, not 0, so default(ReferenceType) and an uninitialised field read as
    /// Assembly. Code must set Unknown explicitly.
    /// </summary>
    public enum ReferenceType {
        Unknown = int.MinValue,
        Assembly = 0,
        ActiveX = 1
    }
    #endregion
    #region ResultFormatOptions
    /// <summary>
    /// Default is 0, meaning no bits are set; HtmlFormatting | ShowWhitespace is 3.
    /// </summary>
    [Flags]
    public enum ResultFormatOptions {
        Default = 0,
        HtmlFormatting = 0x01,
        ShowWhitespace = 0x02
    }
    #endregion
    #region RowStyle
    /// <summary>
    /// Implicit numbering continues after each alias: Last is 2 so GroupTop is 3, and Alternating
    /// is 10 so Emphasis is 11. Alternate (13) is distinct from Alternating (10), and Emphasized
    /// (17) is distinct from Emphasis and Warning (both 11).
    /// </summary>
    public enum RowStyle {
        Normal,
        GroupSeparator,
        LastRow,
        /// <summary>The name the target picker hints give the last row.</summary>
        Last = LastRow,
        GroupTop,
        ShadowsOnly,
        Or,
        OrAlternative,
        Description,
        Postscript,
        Compact,
        OddRow,
        /// <summary>The names Introduce Constant's hint gives a row of the alternate shade and a warning row.</summary>
        Alternating = OddRow,
        Emphasis,
        Warning = Emphasis,
        Footer,
        Alternate,
        Shortcut,
        Group,
        Final,
        Emphasized,
        /// <summary>The rows of the text fields' hint: a key in bold, one that applies only at times, and one the hint ends on.</summary>
        BoldText,
        BoldText_Conditional,
        BoldText_RightOperative,
        /// <summary>The first and the last row of a pair of rows framed together, and a row framed alone.</summary>
        Top,
        Bottom,
        Single,
        /// <summary>
        /// The trailing names all alias earlier rows and add no new values; Single (23) is the
        /// highest value.
        /// </summary>
        EndOfSection = GroupSeparator,
        /// <summary>The closing row of a list.</summary>
        Total = LastRow,
        /// <summary>The names Create Overload's hints give a row of the plain shade and their closing row.</summary>
        EvenRow = Normal,
        PreLastRow = LastRow,
        BeginGroup = GroupTop,
        /// <summary>The names Create Method Stub's target picker hint gives its compact rows and its last one.</summary>
        NoExtraSpace = Compact,
        Extra = Postscript
    }
    #endregion
    #region SCCHintRowKind
    /// <summary>
    /// Byte-backed; Checked is 0 and therefore the default.
    /// </summary>
    public enum SCCHintRowKind : byte {
        Checked,
        UnChecked,
        Disabled
    }
    #endregion
    #region SelectedState
    /// <summary>
    /// Five distinct values, 0 to 4. SingleLine and Partial both equal LineFragment (1), not
    /// WholeLine (2), and MultiLine equals MultipleLines (3).
    /// </summary>
    public enum SelectedState {
        NoSelection,
        LineFragment,
        WholeLine,
        MultipleLines,
        /// <summary>
        /// Several lines, the first or the last of them not whole.
        /// </summary>
        IncompleteMultiLine,
        None = NoSelection,
        Partial = LineFragment,
        SingleLine = LineFragment,
        MultiLine = MultipleLines
    }
    #endregion
    #region SelectionChangedReason
    /// <summary>
    /// Unknown is 0, the value of an unset reason.
    /// </summary>
    public enum SelectionChangedReason {
        Unknown,
        MouseClick,
        TextChange,
        KeyboardNavigation,
        /// <summary>A plug-in set the selection.</summary>
        FromProvider
    }
    #endregion
    #region SettingsFileType
    /// <summary>
    /// Has no access modifier, so it is internal; BIN is 0.
    /// </summary>
    enum SettingsFileType {
        BIN,
        XML
    }
    #endregion
    #region SlideType
    /// <summary>
    /// SlideDown is 0 and therefore the default.
    /// </summary>
    public enum SlideType { 
        SlideDown,
        SlideUp,
        Disappear
    }
    #endregion
    #region SmartTagItemType
    /// <summary>
    /// Default is 0, followed by Special and DialogResult.
    /// </summary>
    public enum SmartTagItemType {
        Default,
        Special,
        DialogResult
    }
    #endregion
    #region SmartTextBufferOperation
    /// <summary>
    /// None is 0, followed by RemoveText and PasteText.
    /// </summary>
    public enum SmartTextBufferOperation {
        None,
        RemoveText,
        PasteText
    }
    #endregion
    #region SpaceConsideringMode
    /// <summary>
    /// NotConsiderSpaces is 0, so spaces are ignored unless ConsiderSpaces is set.
    /// </summary>
    public enum SpaceConsideringMode {
        NotConsiderSpaces,
        ConsiderSpaces
    }
    #endregion
    #region StorageObjectType
    /// <summary>
    /// INI is 0 and therefore the default.
    /// </summary>
    public enum StorageObjectType {
        INI,
        XML,
        UserDefined
    }
    #endregion
    #region TemplateMatchType
    /// <summary>
    /// Exact and Wildcard alias Static (1) and Dynamic (2). Heuristic (3) has no alias, and Unknown
    /// (0) is the default.
    /// </summary>
    public enum TemplateMatchType {
        Unknown,
        Static,
        Dynamic,
        Heuristic,
        // A template's name is matched as it is written (Exact) or as a pattern (Wildcard).
        Exact = Static,
        Wildcard = Dynamic
    }
    #endregion
    #region TestState
    /// <summary>
    /// A separate enum from TestStatus in Core.Testing. Here Failed is 2 and Succeeded is 3, while
    /// TestStatus has Passed 1 and Failure 2, so the two cannot be cast into each other.
    /// </summary>
    public enum TestState {
        Pending,
        Running,
        Failed,
        Succeeded
    }
    #endregion
    #region TextChangeType
    /// <summary>
    /// Four distinct values. Paste is the same constant as Insert and Insertion, and
    /// DeletionAndInsertion is the same as Replacement, so this value cannot tell a paste from a
    /// typed insertion.
    /// </summary>
    public enum TextChangeType {
        None,
        Deletion,
        Insertion,
        Replacement,
        // The names the linked identifier engine reads a change by.
        TextDeleted = Deletion,
        TextInserted = Insertion,
        TextModified = Replacement,
        Delete = Deletion,
        Insert = Insertion,
        Paste = Insertion,
        Replace = Replacement,
        DeletionAndInsertion = Replacement
    }
    #endregion
    #region TextCommitFlags
    /// <summary>
    /// Bit 0x4 is unassigned and ProgrammaticChange jumps to 0x1000. Each flag has the same number
    /// in ChangeCommitFlags in TextBuffers, so values cast between those two enums line up.
    /// </summary>
    [Flags]
    public enum TextCommitFlags {
        None = 0,
        FileSave = 0x0001,
        MultilineChange = 0x0002,
        MassReplace = 0x0008,
        CaretOnNewLine = 0x0010,
        FindStarting = 0x0020,
        LostFocus = 0x0040,
        DestructiveAction = 0x0080,
        ProgrammaticChange = 0x1000
    }
    #endregion
    #region TextDirection
    /// <summary>
    /// Orthogonal is 0 and therefore the default.
    /// </summary>
    public enum TextDirection {
        Orthogonal,
        Parallel,
        Horizontal,
        Vertical
    }
    #endregion
    #region TextFieldType
    /// <summary>
    /// Empty is the same value as Normal (0).
    /// </summary>
    public enum TextFieldType {
        Normal,
        Paren,
        Bracket,
        /// <summary>A field with no type of its own, a description field.</summary>
        Empty = Normal
    }
    #endregion
    #region TextPlacement
    /// <summary>
    /// Seven positions, numbered 0 to 6 in the listed order from BeforeStart to AfterEnd, so a
    /// comparison such as &lt; Middle selects the three start-side positions.
    /// </summary>
    public enum TextPlacement {
        BeforeStart,
        Start,
        AfterStart,
        Middle,
        BeforeEnd,
        End,
        AfterEnd
    }
    #endregion
    #region TextPosition
    /// <summary>
    /// Above is 0 and the default.
    /// </summary>
    public enum TextPosition {
        Above,
        Below,
        Through
    }
    #endregion
    #region TextSelectionMode
    /// <summary>
    /// Stream is 0, so an unset mode is stream selection rather than box.
    /// </summary>
    public enum TextSelectionMode {
        Stream,
        Box
    }
    #endregion
    #region UserLevel
    /// <summary>
    /// NewUser is 0, followed by Advanced 1 and Expert 2, so level comparisons by number follow the
    /// listed order.
    /// </summary>
    public enum UserLevel {
        NewUser,
        Advanced,
        Expert
    }
    #endregion
    #region VisibilityType
    /// <summary>
    /// None aliases NotApplicable (0) and InternalProtected is ProtectedInternal (3); MemberScope
    /// numbers its scopes in a different order.
    /// </summary>
    public enum VisibilityType {
        NotApplicable,
        Private,
        Protected,
        ProtectedInternal,
        Internal,
        Public,
        None = NotApplicable,
        InternalProtected = ProtectedInternal
    }
    #endregion
    #region VisualStudioVersion
    /// <summary>
    /// Unknown is -1 and VS2002 starts at 1, so 0 has no name and default(VisualStudioVersion) is
    /// neither Unknown nor a version. VS2003 to VS2010 run 2 to 5, so a comparison such as &gt;=
    /// VS2005 follows release order.
    /// </summary>
    public enum VisualStudioVersion {
        Unknown = -1,
        VS2002 = 1,
        VS2003,
        VS2005,
        VS2008,
        VS2010,

        /// <summary>
        /// Obsolete as a warning only; Orcas holds the same value as VS2008 (4).
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use VisualStudioVersion.VS2008")]
		Orcas = VS2008
    }
    #endregion
    #region VisualizeButtons
    /// <summary>
    /// ShowFlowBreaks and MetricsVisualization alias FlowBreaks (3) and Metrics (4). Metrics
    /// follows an alias and still gets 4, so the remaining members run 5 to 7.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum VisualizeButtons {
        CodeIssues,
        SpellChecker,
        MemberIcons,
        FlowBreaks,
        ShowFlowBreaks = FlowBreaks,
        Metrics,
        MetricsVisualization = Metrics,
        StructuralHighlighting,
        RegionsHighlighting,
        RightMarginLine
    }
    #endregion
    #region VisualizerType
    /// <summary>
    /// Simple is 0 and the default, followed by the two progress-bar kinds.
    /// </summary>
    public enum VisualizerType {
        Simple,
        WithProgressBar,
        WithProgressBarAndAbort
    }

    #endregion
    #region WindowType
    /// <summary>
    /// Unknown is 0, then 25 kinds numbered 1 to 25 in the listed order. The aliases below add no
    /// values; note that FindResults aliases Find, not FindReplace.
    /// </summary>
    public enum WindowType {
        Unknown,

        Autos,
        Browser,
        CallStack,
        CodeWindow,
        ColorPalette,
        Designer,
        Document,
        DocumentOutline,
        Find,
        FindReplace,
        Immediate,
        LinkedWindowFrame,
        Locals,
        MainWindow,
        Output,
        Preview,
        Properties,
        RunningDocuments,
        SolutionExplorer,
        TaskList,
        Threads,
        Toolbox,
        ToolWindow,
        Watch,
        ModalDialog,
        // The names the core contexts read a window by (the host's command window is its
        // immediate window's kind).
        Other = Unknown,
        CommandWindow = Immediate,
        ProjectManager = SolutionExplorer,
        FindResults = Find,
        PropertyGrid = Properties,
        DocOutline = DocumentOutline,
        ThreadView = Threads
    }
    #endregion
}
#region DocChangeElement interfaces
namespace DevExpress.SolriNex.Core.Replacement {
    /// <summary>
    /// ApplyChanges comes with and without a DocChangeContext, and FormFileChanges also takes the
    /// context and returns a FileChangeCollection. GetEditPoints returns an untyped ArrayList, so
    /// callers must cast its items.
    /// </summary>
    public interface IDocChangeElement {
        void ApplyChanges();
        void ApplyChanges(DocChangeContext context);
        /// <summary>
        /// Document, DocumentFullName and DocumentIsValid are read-only here, so this is the only
        /// member that hands the element a different TextDocument.
        /// </summary>
        void RefreshDocument(TextDocument newDocument);
        ArrayList GetEditPoints();
        TextChangeArgs GetTextChangeArgs();

        [EditorBrowsable(EditorBrowsableState.Never)]
        FileChangeCollection FormFileChanges(DocChangeContext context);

        void MakeTotallyPushable();
        void RestoreDefaultPushOptions();

        TextDocument Document { get; }
        SourceFile FileNode { get; }
        bool IsDiscChange { get; }
        string DocumentFullName { get; }
        bool DocumentIsValid { get; }
    }

    /// <summary>
    /// AlwaysInsert is 0 and therefore the default; Detect is 2.
    /// </summary>
    public enum LineTerminatorOptions {
        AlwaysInsert,
        NeverInsert,
        Detect
    }
}
#endregion
#region Linked Identifiers
namespace DevExpress.SolriNex.Core {
    /// <summary>
    /// Bits from 1 to 32 with None as 0; for example, AllowsOne | RemoveEmptyLists is 5.
    /// </summary>
    [Flags]
    public enum LinkedIdentifierListOptions {
        None = 0,
        AllowsOne = 1,
        TreatInsertionsPriorToIdentifierAsPartOfIdentifier = 2,
        RemoveEmptyLists = 4,
        PauseLinkedIdentifierServices = 8,
        UpdateOnlyVisibleOnes = 16,
        Persistent = 32,
    }


    /// <summary>
    /// IncludeIntersections is another name for IncludeIntersecting (1).
    /// </summary>
    [Flags]
    public enum LinkedIdentifierFindOptions {
        None = 0,
        IncludeIntersecting = 1,
        IncludeIntersections = IncludeIntersecting,
    }
}
#endregion
#region ITestMethod interfaces
namespace DevExpress.SolriNex.Core.Testing {
    /// <summary>
    /// Only Category, Description and Timeout can be set; the name, file, fixture, project and
    /// provider members are read-only. Timeout is an int, and no unit is stated here.
    /// </summary>
    public interface ITestMethod {
        string Category { get; set; }
        string Description { get; set; }
        string File { get; }
        string FixtureFullName { get; }
        string FullName { get; }
        string Name { get; }
        string ProjectAssembly { get; }
        string ProjectName { get; }
        string ProviderName { get; }
        int Timeout { get; set; }
    }

    #region TestStatus
    /// <summary>
    /// Pending 0 to FailedWithChanges 5 come first, then aliases. Running (6) and Error (7) are new
    /// values even though they appear among the aliases, while Undefined and NotRun both equal
    /// Pending (0).
    /// </summary>
    public enum TestStatus : int {
        Pending = 0,
        Passed = 1,
        Failure = 2,
        Ignored = 3,
        PassedWithChanges = 4,
        FailedWithChanges = 5,
        // The unit test runner's names: a test not run yet, passed, failed, being run, or
        // stopped by an error in the runner.
        Undefined = Pending,
        NotRun = Pending,
        Success = Passed,
        Failed = Failure,
        Running = 6,
        Error = 7
    }
    #endregion
}
#endregion
#region MarkerTypes

namespace DevExpress.SolriNex.TextMarkers {
    /// <summary>
    /// Implicit values 0 to 7 with Hint as the default. The three code smell levels are consecutive
    /// (4, 5 and 6), so severity can be compared numerically among them.
    /// </summary>
    public enum TextMarkerType {
        Hint,
        Warning,
        DeadCode,
        Error,
        LightCodeSmell,
        ModerateCodeSmell,
        SevereCodeSmell,
        Squiggle
    }
}

#endregion
#region TaskStatus

namespace DevExpress.SolriNex.Core.Testing {
    #region TaskStatus
    /// <summary>
    /// IgnoreNextTest is 0, so default(TaskStatus) means ignore rather than success. The aliases
    /// add no values.
    /// </summary>
    public enum TaskStatus : int {
        IgnoreNextTest = 0,
        Succeed = 1,
        Failed = 2,
        /// <summary>
        /// The task has nothing to do with the test; the other tasks decide.
        /// </summary>
        Skipped = 3,
        /// <summary>
        /// The test is not run: it is reported as failed, with the message.
        /// </summary>
        FatalError = 4,
        /// <summary>
        /// The test cannot be run as it stands (no arguments for its parameters): it is reported as
        /// failed, with the message, when it is run.
        /// </summary>
        ReportIfRun = 5,
        Ignore = IgnoreNextTest,
        Success = Succeed,
        Pass = Succeed,
        Fail = Failed,
        Failure = Failed
    }
    #endregion
}


#endregion
#region TestServiceIDE

namespace DevExpress.SolriNex.Core.Testing {
    /// <summary>
    /// Building (3) has no alias, and ServiceReady is the same value as Pending (0).
    /// </summary>
    public enum TestServiceState : int
    {
        Pending = 0,
        TestsStarted = 1,
        TestsSearching = 2,
        Building = 3,
        // The unit test runner's names for the same states.
        ServiceReady = Pending,
        Running = TestsStarted,
        AnalysingSolution = TestsSearching
    }
}
#endregion
#region ITestListListener

namespace DevExpress.SolriNex.Core.Testing {
    /// <summary>
    /// Four callbacks for changes to a test list. Changed receives, as a TestStatus, the status the
    /// test had before the change.
    /// </summary>
    public interface ITestListListener {
        void Added(TestMethod test);
        void Removed(TestMethod test);
        void Changed(TestMethod test, TestStatus oldStatus);
        void Cleared();
    }
}
#endregion
#region ITestExecuteListener

namespace DevExpress.SolriNex.Core.Testing {
    /// <summary>
    /// RowTestExecuteFinished also carries a TestResult, while the start and finish callbacks get
    /// only the test.
    /// </summary>
    public interface IUnitTestExecuteListener {
        void TestExecuteStarted(TestMethod test);
        void TestExecuteFinished(TestMethod test);
        void RowTestExecuteFinished(TestMethod test, TestResult result);
    }
}
#endregion
#region IUnitTestServiceEngine

namespace DevExpress.SolriNex.Core.Testing {
    /// <summary>
    /// Execute and Debug each accept either one TestMethod or a TestMethodCollection. ServiceState
    /// reads as TestServiceState, and Tests exposes the collection.
    /// </summary>
    public interface IUnitTestServiceEngine {
        void Execute(TestMethod method);
        void Execute(TestMethodCollection methods);
        void Debug(TestMethod method);
        void Debug(TestMethodCollection methods);
        void AbortTestRun();
        TestMethodCollection Tests { get; }
        TestServiceState ServiceState { get; }
    }
}
#endregion
#region IDocumentInfo interface

namespace DevExpress.ZenmeRix.TextBuffers {
    /// <summary>
    /// Three read-only ints: a document cookie and the counts of read locks and edit locks.
    /// </summary>
    public interface IDocumentInfo {
        int DocCookie { get; }
        int ReadLocks { get; }
        int EditLocks { get; }
    }
}
#endregion

#region ITextBufferLock interface

namespace DevExpress.ZenmeRix.TextBuffers
{
  /// <summary>
  /// ITextBuffer.AddLock returns this. TextBuffer points back to the buffer that issued it, so each
  /// AddLock pairs with a Release on the object it returned.
  /// </summary>
  public interface ITextBufferLock
  {
    void Release();
    #region Property Declarations
    ITextBuffer TextBuffer { get; }
    #endregion

  }
}
#endregion
#region ICompoundAction interface

namespace DevExpress.ZenmeRix.TextBuffers
{
  /// <summary>
  /// Extends IDisposable, so it can sit in a using block; Abort and Close are declared besides
  /// Dispose.
  /// </summary>
  public interface ICompoundAction : IDisposable
  {
    void Abort();
    void Close();
  }
}
#endregion
#region ITextBufferService interface
namespace DevExpress.ZenmeRix.TextBuffers {
  /// <summary>
  /// Implements non-generic IEnumerable, so foreach yields object items that need a cast. Buffers
  /// are also reachable by integer position, bounded by Count, or by full name.
  /// </summary>
  public interface ITextBufferService  : System.Collections.IEnumerable
  {
    #region Method Declarations
    /// <summary>
    /// FromTextDocument maps a core TextDocument to a buffer; Open takes a file name.
    /// </summary>
    ITextBuffer FromTextDocument(DevExpress.SolriNex.Core.TextDocument document);
    ITextBuffer Open(string fileName);
    /// <summary>
    /// Returns an ICompoundAction spanning files; the overload adds a saveSelection switch.
    /// </summary>
    ICompoundAction NewMultiFileCompoundAction(string description);
    ICompoundAction NewMultiFileCompoundAction(string description, bool saveSelection);
    #endregion
    #region Property Declarations
    ITextBuffer Active { get; }
    int Count { get; }
    ITextBuffer this[int index] { get; }
    ITextBuffer this[string fullName] { get; }
    #endregion
  }
}
#endregion
#region ChangeCommitFlags enum
namespace DevExpress.ZenmeRix.TextBuffers {
  /// <summary>
  /// Uses the same numbers as TextCommitFlags in Core. Bit 4 is unused and there is no zero member,
  /// so ToString of an empty set prints "0".
  /// </summary>
  [Flags]
  public enum ChangeCommitFlags : int {
    Save = 1,
    MultilineChange = 2,
    CaretOnNewLine = 16,
    MassReplace = 8,
    EnterCommand = 16,  // Alias (same code as CaretOnNewLine)
    FindStarting = 32,
    LostFocus = 64,     // Document lost focus
    DestructiveAction = 128,
    ProgrammaticChange = 4096
  }
}
#endregion

#region ITextBuffer interface
namespace DevExpress.ZenmeRix.TextBuffers
{
  /// <summary>
  /// Text is addressed three ways: line and offset pairs, SourcePoint pairs, or a SourceRange.
  /// Every SetText returns a SourceRange, and SetText(string) takes only the text with no position.
  /// </summary>
  public interface ITextBuffer
  {
    #region Method Declarations
    ITextBufferLock AddLock();
    int GetLineLength(int line);
    string GetLine(int line);
    string GetText(int startLine, int startOffset, int endLine, int endOffset);
    string GetText(SourcePoint start, SourcePoint end);
    string GetText(SourceRange range);
    SourceRange SetText(int startLine, int startOffset, int endLine, int endOffset, string text);
    SourceRange SetText(SourcePoint start, SourcePoint end, string text);
    SourceRange SetText(SourceRange range, string text);
    SourceRange SetText(string text);
    DevExpress.SolriNex.Core.FormatResult Format(SourceRange range);
    /// <summary>
    /// The per-buffer counterpart of the service's multi-file compound action, with the same
    /// saveSelection overload.
    /// </summary>
    ICompoundAction NewCompoundAction(string description);
    ICompoundAction NewCompoundAction(string description, bool saveSelection);
    ITextEditPoint NewEditPoint(int line, int offset);
    IDocumentInfo GetDocumentInfo();
    /// <summary>
    /// Declared among the methods, but it is an event.
    /// </summary>
    event TextBufferDisposingEventHandler Disposing;
    #endregion

    #region Property Declarations
    int Index { get; }
    string FullName { get; }
    bool HasLanguageService { get; }
    Guid LanguageServiceId { get; }
    bool IsChanging { get; }
    bool IsModified { get; }
    bool IsReadOnly { get; }
    int LineCount { get; }
    SourceRange Range { get; }
    int Size { get; }
    string Text { get; }
    bool AllowEditsWhileDebugging { get; }
    int WindowCount { get; }
    DevExpress.ZenmeRix.Undo.ITextBufferUndoManager UndoManager { get; }
    #endregion

  }
}
#endregion

#region ICodeStyleServices
namespace DevExpress.ZenmeRix.CodeStyle
{
  /// <summary>
  /// Read-only switches for whether each feature formats its output, default scopes per member
  /// kind, and prefix and suffix pairs for locals, parameters and fields. The Has*Style methods
  /// test a given name.
  /// </summary>
  public interface ICodeStyleServices
  {
    #region Property Declarations
    bool SuppressDefaultAccessModifiers { get; }
    bool FormatTemplate { get; }
    bool FormatSmartPaste { get; }
    bool FormatDuplicateLine { get; }
    bool FormatMultiLineEmbedding { get; }
    bool FormatSingleLineEmbedding { get; }
    bool FormatAutoDeclaration { get; }
    bool FormatCodeLibraryClip { get; }
    bool FormatRefactoring { get; }
    bool FormatSelectionInversion { get; }

    MemberVisibility ScopeField { get; }
    MemberVisibility ScopeConstant { get; }
    MemberVisibility ScopeMethod { get; }
    MemberVisibility ScopeProperty { get; }
    MemberVisibility ScopeEvent { get; }
    MemberVisibility ScopeType { get; }
    MemberVisibility ScopeNestedType { get; }

    string PrefixLocal { get; }
    string SuffixLocal { get; }
    string PrefixParam { get; }
    string SuffixParam { get; }
    string PrefixField { get; }
    string SuffixField { get; }
    bool HasLocalStyle(string name);
    bool HasFieldStyle(string name);
    bool HasParamStyle(string name);

    /// <summary>
    /// Each obsolete *Scope property duplicates the Scope* property named in its Obsolete message.
    /// Implementers must provide both, and using the obsolete ones only warns.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use ScopeField instead.")]
    MemberVisibility FieldScope { get; }
    [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use ScopeConstant instead.")]
    MemberVisibility ConstantScope { get; }
    [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use ScopeMethod instead.")]
    MemberVisibility MethodScope { get; }
    [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use ScopeProperty instead.")]
    MemberVisibility PropertyScope { get; }
    [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use ScopeEvent instead.")]
    MemberVisibility EventScope { get; }
    [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use ScopeType instead.")]
    MemberVisibility TypeScope { get; }
    [EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use ScopeNestedType instead.")]
    MemberVisibility NestedTypeScope { get; }
    #endregion

  }
}
#endregion

#region ISettingsNode
namespace DevExpress.SolriNex.Core.Settings {
    /// <summary>
    /// Store writes to an XmlTextWriter. Get reads from an XmlTextReader, takes a name and returns
    /// a node. Name is read-write.
    /// </summary>
    public interface ISettingNode {
        void Store(XmlTextWriter writer);
        ISettingNode Get(XmlTextReader reader, string name);
        string Name { get; set; }
    }
}
#endregion
#region LockKeyStateChangedEventHandler
namespace DevExpress.SolriNex.Core {
    public delegate void LockKeyStateChangedEventHandler(LockKeyStateChangedEventArgs ea);
}
#endregion
#region ITextMarker
namespace DevExpress.SolriNex.TextMarkers {
    #region ITextMarker
    /// <summary>
    /// Release is paired with IsReleased and a Released event. Range, TooltipText and
    /// PreventToolTipShowing are settable, and all four events use the plain EventHandler
    /// signature.
    /// </summary>
    public interface ITextMarker {
        void Release();
        void Show();
        void Hide();

        SourceRange Range { get; set; }
        string TooltipText { get; set; }
        bool PreventToolTipShowing { get; set; }
        bool IsReleased { get; }

        event EventHandler Released;
        event EventHandler Invalidated;
        event EventHandler SpanReloaded;
        event EventHandler BeforeBufferClose;
    }
    #endregion
}
#endregion
