/*
 * Declares the shared enums, delegates and interfaces used by the code issue bars beside the text
 * view: where the mouse is, what is animated, navigation direction, hint closing modes, and the
 * manager and hint contracts. Several enums give two names to one value, so code that switches or
 * compares on them cannot tell the aliases apart.
 */
#region

using System.Collections.Generic;
using System.Drawing;

#endregion

namespace CR_CodeIssueUI
{
    enum AnimationTarget
    {
        None,
        ViewIssues,
        DocumentIssues,
        SolutionIssues,
        DocumentSummary
    }

    public enum MousePosition
    {
        InTextView,
        InViewIssuesRect,
        InDocumentIssuesRect,
        InSolutionIssuesRect,
        InDocumentSummaryRect,
        OutsideTextView,
        /// <summary>
        /// Nowhere the issue bars know of (no manager to ask).
        /// </summary>
        None
    }

    /// <summary>
    /// Highlighted has the same value as MouseOver (1) and Regular the same as Inactive (2), so
    /// either name of a pair matches the other in comparisons and switch labels.
    /// </summary>
    enum MouseState
    {
        Active,
        MouseOver,
        Inactive,
        Highlighted = MouseOver,
        Regular = Inactive
    }

    public enum NavigateDirection
    {
        None,
        Backward,
        Forward
    }

    public enum SummaryLightPosition
    {
        None,
        TopRight,
        BottomRight
    }

    /// <summary>
    /// Values count from 0 in declaration order. FolderClosed reuses Folder's 4, so FolderOpened is
    /// 5 and the rest follow, ending with NodeSuppressed at 12.
    /// </summary>
    public enum ScopeImageIndex
    {
        Solution,
        Project,
        CSharpProject,
        BasicProject,
        Folder,
        FolderClosed = Folder,
        FolderOpened,
        File,
        CSharpFile,
        BasicFile,
        Node,
        NodeIgnored,
        NodeSuppressed
    }

    /// <summary>
    /// Receives both the previous and the new issues for one source file, plus whether the run was
    /// aborted before it finished.
    /// </summary>
    public delegate void CodeIssueWorkerCallback(DevExpress.SolriNex.StructuralParser.SourceFile fileNode,
        IEnumerable<DevExpress.SolriNex.Core.CodeIssue> oldCodeIssues,
        IEnumerable<DevExpress.SolriNex.Core.CodeIssue> newCodeIssues,
        bool wasAborted);

    public delegate bool IssuePaintCheck(DevExpress.SolriNex.Core.CodeIssue issue);

    /// <summary>
    /// GetMousePosition without arguments gives the current mouse position. The Point overload
    /// classifies a given point against the same areas, such as DocumentIssuesRect and
    /// SolutionIssuesRect.
    /// </summary>
    public interface ICodeIssueManager
    {
        MousePosition GetMousePosition();
        MousePosition GetMousePosition(Point p);
        void RepaintSolutionIssuesRect();
        void InitSolutionPainter(DevExpress.SolriNex.StructuralParser.SourceFile newElement);
        void JumpTo(DevExpress.SolriNex.Core.CodeIssue issue);
        Rectangle DocumentIssuesRect { get; }
        Rectangle SolutionIssuesRect { get; }
        DevExpress.SolriNex.Core.TextView TextView { get; }
        int ScrollBarWidth { get; }
    }

    /// <summary>
    /// Close is an alias of ForceClosing and carries the same value (0).
    /// </summary>
    public enum CloseHintMode
    {
        ForceClosing,
        CloseIfNotActive,
        UseTimer,
        Close = ForceClosing
    }

    public interface ICodeIssueHint
    {
        void Close();
        void ShowHint(DevExpress.SolriNex.Core.TextView view);
    }
}
