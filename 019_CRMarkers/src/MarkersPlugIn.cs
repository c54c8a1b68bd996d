/*
 * Exposes editor commands for a marker stack and for indexed bookmarks, with each command's
 * Execute event forwarding to the SolriNex marker, selection or caret services. Collect-and-paste
 * and swap run in two steps: the command handler records what it started in _CurrentAction, and
 * MarkersPlugIn_MarkerCollected finishes that work when a marker is collected, then resets the
 * state to None. Bookmark commands read a string parameter named "IndexName". Several of them add
 * a bookmark at the caret when no parameters arrive. Both constructors build and wire every
 * command through InitializeComponent.
 */
namespace CR_Markers
{
    using DevExpress.SolriNex.Core;
    using DevExpress.SolriNex.PlugInCore;
    using System.ComponentModel;
    using System.Drawing;

    public class MarkersPlugIn : StandardPlugIn
    {
        private const string STR_MARKER_POS = "$Marker{0}Pos$";
        internal const string STR_Transient = "Transient";
        internal const string STR_FadeAwayTime = "FadeAwayTime";
        internal const int INT_DefaultFadeAwayTime = 10;
        internal const float FLT_LineHeightPercentageStart = 0.7f;
        internal const int INT_MaxRadius = 0x4b;
        private Action cmdDropMarker;
        private Action cmdSwapMarkers;
        private Action cmdCollectMarkerAndPaste;
        private Action cmdMarkerSelect;
        private ActionHint actHntSwapMarkers;
        private ActionHint actHntDropMarker;
        private ActionHint actHntCollectAndPasteMarker;
        private IContainer components;
        private ActionHint actHntDropSelection;
        private Action cmdGotoBookmark;
        private Action cmdToggleBookmark;
        private Action cmdGotoPreviousBookmark;
        private Action cmdGotoNextBookmark;
        private Action cmdRemoveBookmark;
        private ActionHint actHntToggleMarker;
        /// <summary>
        /// Names the command waiting for MarkerCollected; with None, the collected event does
        /// nothing beyond resetting this field.
        /// </summary>
        private CurrentAction _CurrentAction;
        /// <summary>
        /// Captured when collect-and-paste runs, so the paste replaces the selection as it was at
        /// that moment; _SelectionRange is read only while this is true.
        /// </summary>
        private bool _SelectionExists;
        private DevExpress.SolriNex.StructuralParser.SourceRange _SelectionRange;

        public MarkersPlugIn()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Adding itself to the container first lets the container's disposal cover this component.
        /// </summary>
        public MarkersPlugIn(IContainer aContainer)
        {
            aContainer.Add(this);
            this.InitializeComponent();
        }

        /// <summary>
        /// Places a bookmark at the active view's caret, using both line and column offset.
        /// </summary>
        private void AddBookmark()
        {
            int line = SolriNex.TextViews.Active.Caret.Line;
            int offset = SolriNex.TextViews.Active.Caret.Offset;
            TextDocument activeTextDocument = SolriNex.TextViews.Active.TextDocument;
            SolriNex.Markers.AddBookmark(activeTextDocument, line, offset);
        }

        private void cmdCollectMarkerAndPaste_Execute(ExecuteEventArgs ea)
        {
            this._CurrentAction = CurrentAction.CollectAndPaste;
            TextViewSelection selection = SolriNex.TextViews.Active.Selection;
            // A null selection counts as no selection.
            this._SelectionExists = (selection != null) && selection.Exists;
            if (this._SelectionExists)
            {
                this._SelectionRange = selection.LogicalRange;
            }
            // The state above is set before collecting, so it is already in place when
            // MarkerCollected is handled.
            SolriNex.Markers.Collect();
        }

        private void cmdDropMarker_Execute(ExecuteEventArgs ea)
        {
            this.DropMarker();
        }

        private void cmdGotoBookmark_Execute(ExecuteEventArgs ea)
        {
            ParameterCollection parameters = ea.Action.Parameters;
            // With no parameters, this command adds a bookmark at the caret instead of navigating.
            if ((parameters == null) || (parameters.Count == 0))
            {
                this.AddBookmark();
                return;
            }
            string str = (string) parameters["IndexName"].Value;
            // An empty index name does nothing.
            if (!string.IsNullOrEmpty(str))
            {
                this.GotoBookmark(str);
            }
        }

        private void cmdGotoNextBookmark_Execute(ExecuteEventArgs ea)
        {
            SolriNex.Markers.GotoNextBookmark();
        }

        private void cmdGotoPreviousBookmark_Execute(ExecuteEventArgs ea)
        {
            SolriNex.Markers.GotoPreviousBookmark();
        }

        private void cmdMarkerSelect_Execute(ExecuteEventArgs ea)
        {
            SolriNex.Selection.SelectToMarker();
            EventNexus.OnFeatureInvoked("Selection Tools", "Select to Marker");
        }

        private void cmdRemoveBookmark_Execute(ExecuteEventArgs ea)
        {
            ParameterCollection parameters = ea.Action.Parameters;
            if ((parameters == null) || (parameters.Count == 0))
            {
                this.AddBookmark();
                return;
            }
            // A null or empty name reaches RemoveBookmark as is.
            string str = (string) parameters["IndexName"].Value;
            SolriNex.Markers.RemoveBookmark(str);
        }

        private void cmdSwapMarkers_Execute(ExecuteEventArgs e)
        {
            // On an empty stack, swap behaves like drop and leaves _CurrentAction unchanged, so no
            // swap hint follows.
            if (SolriNex.Markers.Count > 0)
            {
                this._CurrentAction = CurrentAction.Swap;
                SolriNex.Markers.Swap();
            }
            else
            {
                this.DropMarker();
            }
        }

        private void cmdToggleBookmark_Execute(ExecuteEventArgs ea)
        {
            ParameterCollection parameters = ea.Action.Parameters;
            if ((parameters == null) || (parameters.Count == 0))
            {
                this.AddBookmark();
                return;
            }
            string indexNumber = (string) parameters["IndexName"].Value;
            // An empty index name also adds a bookmark. The hint below shows on both of these
            // paths, but not after the early return above.
            if (string.IsNullOrEmpty(indexNumber))
            {
                this.AddBookmark();
            }
            else
            {
                this.ToggleBookmark(indexNumber);
            }
            this.actHntToggleMarker.PointToCaret();
        }

        private void DropMarker()
        {
            SolriNex.Markers.DropSelection();
            this.actHntDropMarker.PointToCaret();
        }

        private void GotoBookmark(string indexNumber)
        {
            SolriNex.Markers.GotoBookmark(indexNumber);
        }

        public override void InitializePlugIn()
        {
        }

        /// <summary>
        /// Each bookmark command gets its own Parameter named "IndexName", the key the handlers
        /// look up. Only the goto command's parameter is non-optional. BeginInit and EndInit
        /// bracket all property setup.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager manager = new ComponentResourceManager(typeof(MarkersPlugIn));
            Parameter parameter = new Parameter(new StringParameterType());
            Parameter parameter2 = new Parameter(new StringParameterType());
            Parameter parameter3 = new Parameter(new StringParameterType());
            Parameter parameter4 = new Parameter(new StringParameterType());
            Parameter parameter5 = new Parameter(new StringParameterType());
            this.cmdDropMarker = new Action(this.components);
            this.cmdSwapMarkers = new Action(this.components);
            this.cmdCollectMarkerAndPaste = new Action(this.components);
            this.actHntDropMarker = new ActionHint(this.components);
            this.actHntSwapMarkers = new ActionHint(this.components);
            this.actHntCollectAndPasteMarker = new ActionHint(this.components);
            this.cmdMarkerSelect = new Action(this.components);
            this.actHntDropSelection = new ActionHint(this.components);
            this.cmdGotoBookmark = new Action(this.components);
            this.cmdToggleBookmark = new Action(this.components);
            this.cmdGotoPreviousBookmark = new Action(this.components);
            this.cmdGotoNextBookmark = new Action(this.components);
            this.cmdRemoveBookmark = new Action(this.components);
            this.actHntToggleMarker = new ActionHint(this.components);
            this.cmdDropMarker.BeginInit();
            this.cmdSwapMarkers.BeginInit();
            this.cmdCollectMarkerAndPaste.BeginInit();
            this.actHntDropMarker.BeginInit();
            this.actHntSwapMarkers.BeginInit();
            this.actHntCollectAndPasteMarker.BeginInit();
            this.cmdMarkerSelect.BeginInit();
            this.actHntDropSelection.BeginInit();
            this.cmdGotoBookmark.BeginInit();
            this.cmdToggleBookmark.BeginInit();
            this.cmdGotoPreviousBookmark.BeginInit();
            this.cmdGotoNextBookmark.BeginInit();
            this.cmdRemoveBookmark.BeginInit();
            this.actHntToggleMarker.BeginInit();
            this.BeginInit();
            this.cmdDropMarker.ActionName = "MarkerDrop";
            this.cmdDropMarker.ButtonText = "Drop Marker";
            this.cmdDropMarker.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
            this.cmdDropMarker.Description = "Drops a marker at the current caret position";
            this.cmdDropMarker.Image = (Bitmap) manager.GetObject("cmdDropMarker.Image");
            this.cmdDropMarker.ImageBackColor = Color.FromArgb(0, 0, 0, 0);
            this.cmdDropMarker.Execute += new CommandExecuteEventHandler(this.cmdDropMarker_Execute);
            this.cmdSwapMarkers.ActionName = "MarkerSwap";
            this.cmdSwapMarkers.ButtonText = "Swap Markers";
            this.cmdSwapMarkers.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
            this.cmdSwapMarkers.Description = "Swaps the cursor with the topmost marker";
            this.cmdSwapMarkers.Image = (Bitmap) manager.GetObject("cmdSwapMarkers.Image");
            this.cmdSwapMarkers.ImageBackColor = Color.FromArgb(0, 0, 0, 0);
            this.cmdSwapMarkers.Execute += new CommandExecuteEventHandler(this.cmdSwapMarkers_Execute);
            this.cmdCollectMarkerAndPaste.ActionName = "MarkerCollectAndPaste";
            this.cmdCollectMarkerAndPaste.ButtonText = "Collect Marker with Paste";
            this.cmdCollectMarkerAndPaste.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
            this.cmdCollectMarkerAndPaste.Description = "Collects the marker at the top of the stack and pastes the contents of the clipboard";
            this.cmdCollectMarkerAndPaste.Image = (Bitmap) manager.GetObject("cmdCollectMarkerAndPaste.Image");
            this.cmdCollectMarkerAndPaste.ImageBackColor = Color.FromArgb(0, 0, 0, 0);
            this.cmdCollectMarkerAndPaste.Execute += new CommandExecuteEventHandler(this.cmdCollectMarkerAndPaste_Execute);
            this.actHntDropMarker.Color = Color.SlateBlue;
            this.actHntDropMarker.DisplayLimit = 4;
            this.actHntDropMarker.Feature = "Navigation";
            this.actHntDropMarker.OptionsPath = null;
            this.actHntDropMarker.ResetDisplayCountOnStartup = false;
            this.actHntDropMarker.Text = "Drop Marker";
            this.actHntSwapMarkers.Color = Color.SlateBlue;
            this.actHntSwapMarkers.DisplayLimit = 4;
            this.actHntSwapMarkers.Feature = "Navigation";
            this.actHntSwapMarkers.OptionsPath = null;
            this.actHntSwapMarkers.ResetDisplayCountOnStartup = false;
            this.actHntSwapMarkers.Text = "Swap Markers";
            this.actHntCollectAndPasteMarker.Color = Color.SlateBlue;
            this.actHntCollectAndPasteMarker.DisplayLimit = 4;
            this.actHntCollectAndPasteMarker.Feature = "Navigation";
            this.actHntCollectAndPasteMarker.OptionsPath = null;
            this.actHntCollectAndPasteMarker.ResetDisplayCountOnStartup = false;
            this.actHntCollectAndPasteMarker.Text = "Collect Marker & Paste";
            this.cmdMarkerSelect.ActionName = "MarkerSelect";
            this.cmdMarkerSelect.ButtonText = "Select to Marker";
            this.cmdMarkerSelect.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
            this.cmdMarkerSelect.Description = "Selects from the active edit point to the topmost marker in the stack";
            this.cmdMarkerSelect.Image = (Bitmap) manager.GetObject("cmdMarkerSelect.Image");
            this.cmdMarkerSelect.ImageBackColor = Color.FromArgb(0, 0, 0, 0);
            this.cmdMarkerSelect.Execute += new CommandExecuteEventHandler(this.cmdMarkerSelect_Execute);
            this.actHntDropSelection.Color = Color.SlateBlue;
            this.actHntDropSelection.DisplayLimit = 4;
            this.actHntDropSelection.Feature = "Navigation";
            this.actHntDropSelection.OptionsPath = null;
            this.actHntDropSelection.ResetDisplayCountOnStartup = false;
            this.actHntDropSelection.Text = "Drop Selection";
            this.cmdGotoBookmark.ActionName = "BookmarkGoto";
            this.cmdGotoBookmark.ButtonText = "Goto Bookmark";
            this.cmdGotoBookmark.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
            this.cmdGotoBookmark.Description = "Go to bookmark";
            this.cmdGotoBookmark.Image = (Bitmap) manager.GetObject("cmdGotoBookmark.Image");
            this.cmdGotoBookmark.ImageBackColor = Color.FromArgb(0, 0xfe, 0);
            parameter.DefaultValue = "";
            parameter.Description = "The index of bookmark";
            parameter.Name = "IndexName";
            parameter.Optional = false;
            this.cmdGotoBookmark.Parameters.Add(parameter);
            this.cmdGotoBookmark.Execute += new CommandExecuteEventHandler(this.cmdGotoBookmark_Execute);
            this.cmdToggleBookmark.ActionName = "BookmarkToggle";
            this.cmdToggleBookmark.ButtonText = "Toggle Bookmark";
            this.cmdToggleBookmark.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
            this.cmdToggleBookmark.Description = "Toggle bookmark";
            this.cmdToggleBookmark.Image = (Bitmap) manager.GetObject("cmdToggleBookmark.Image");
            this.cmdToggleBookmark.ImageBackColor = Color.FromArgb(0, 0, 0, 0);
            parameter2.DefaultValue = "";
            parameter2.Description = "The number bookmark";
            parameter2.Name = "IndexName";
            parameter2.Optional = true;
            this.cmdToggleBookmark.Parameters.Add(parameter2);
            this.cmdToggleBookmark.Execute += new CommandExecuteEventHandler(this.cmdToggleBookmark_Execute);
            this.cmdGotoPreviousBookmark.ActionName = "BookmarkGotoPrevious";
            this.cmdGotoPreviousBookmark.ButtonText = "Go to Previous Bookmark";
            this.cmdGotoPreviousBookmark.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
            this.cmdGotoPreviousBookmark.Description = "Go to previous bookmark";
            this.cmdGotoPreviousBookmark.Image = (Bitmap) manager.GetObject("cmdGotoPreviousBookmark.Image");
            this.cmdGotoPreviousBookmark.ImageBackColor = Color.FromArgb(0, 0, 0, 0);
            parameter3.DefaultValue = "";
            parameter3.Description = "The number bookmark";
            parameter3.Name = "IndexName";
            parameter3.Optional = true;
            this.cmdGotoPreviousBookmark.Parameters.Add(parameter3);
            this.cmdGotoPreviousBookmark.Execute += new CommandExecuteEventHandler(this.cmdGotoPreviousBookmark_Execute);
            this.cmdGotoNextBookmark.ActionName = "BookmarkGotoNext";
            this.cmdGotoNextBookmark.ButtonText = "Go to Next Bookmark";
            this.cmdGotoNextBookmark.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
            this.cmdGotoNextBookmark.Description = "Go to next bookmark";
            this.cmdGotoNextBookmark.Image = (Bitmap) manager.GetObject("cmdGotoNextBookmark.Image");
            this.cmdGotoNextBookmark.ImageBackColor = Color.FromArgb(0, 0, 0, 0);
            parameter4.DefaultValue = "";
            parameter4.Description = "The number bookmark";
            parameter4.Name = "IndexName";
            parameter4.Optional = true;
            this.cmdGotoNextBookmark.Parameters.Add(parameter4);
            this.cmdGotoNextBookmark.Execute += new CommandExecuteEventHandler(this.cmdGotoNextBookmark_Execute);
            this.cmdRemoveBookmark.ActionName = "BookmarkRemove";
            this.cmdRemoveBookmark.ButtonText = "Remove Bookmark";
            this.cmdRemoveBookmark.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
            this.cmdRemoveBookmark.Description = "Remove bookmark";
            this.cmdRemoveBookmark.Image = (Bitmap) manager.GetObject("cmdRemoveBookmark.Image");
            this.cmdRemoveBookmark.ImageBackColor = Color.FromArgb(0, 0, 0, 0);
            parameter5.DefaultValue = "";
            parameter5.Description = "The number bookmark";
            parameter5.Name = "IndexName";
            parameter5.Optional = true;
            this.cmdRemoveBookmark.Parameters.Add(parameter5);
            this.cmdRemoveBookmark.Execute += new CommandExecuteEventHandler(this.cmdRemoveBookmark_Execute);
            this.actHntToggleMarker.Color = Color.SlateBlue;
            this.actHntToggleMarker.Feature = "Bookmark";
            this.actHntToggleMarker.OptionsPath = null;
            this.actHntToggleMarker.ResetDisplayCountOnStartup = false;
            this.actHntToggleMarker.Text = "Toggle bookmark";
            base.MarkerCollected += new MarkerEventHandler(this.MarkersPlugIn_MarkerCollected);
            this.cmdDropMarker.EndInit();
            this.cmdSwapMarkers.EndInit();
            this.cmdCollectMarkerAndPaste.EndInit();
            this.actHntDropMarker.EndInit();
            this.actHntSwapMarkers.EndInit();
            this.actHntCollectAndPasteMarker.EndInit();
            this.cmdMarkerSelect.EndInit();
            this.actHntDropSelection.EndInit();
            this.cmdGotoBookmark.EndInit();
            this.cmdToggleBookmark.EndInit();
            this.cmdGotoPreviousBookmark.EndInit();
            this.cmdGotoNextBookmark.EndInit();
            this.cmdRemoveBookmark.EndInit();
            this.actHntToggleMarker.EndInit();
            this.EndInit();
        }

        private void MarkersPlugIn_MarkerCollected(MarkerEventArgs ea)
        {
            switch (this._CurrentAction)
            {
                case CurrentAction.CollectAndPaste:
                {
                    // The clipboard text replaces the saved selection when one existed; otherwise
                    // it is inserted at the caret.
                    string text = SolriNex.Clipboard.GetText();
                    int line = 0;
                    if (this._SelectionExists)
                    {
                        // The line is taken before inserting, so FormatLine reformats the first
                        // line of the pasted text.
                        line = this._SelectionRange.Start.Line;
                        SolriNex.Selection.SelectRange(this._SelectionRange);
                        SolriNex.Selection.Text = text;
                    }
                    else
                    {
                        line = SolriNex.Caret.Line;
                        SolriNex.Caret.Insert(text, false);
                    }
                    TextDocument activeTextDocument = SolriNex.Documents.ActiveTextDocument;
                    // A line of 0, or no active document, skips formatting.
                    if ((activeTextDocument != null) && (line > 0))
                    {
                        activeTextDocument.FormatLine(line);
                    }
                    this.actHntCollectAndPasteMarker.PointToCaret();
                    break;
                }
                case CurrentAction.Swap:
                    this.actHntSwapMarkers.PointToCaret();
                    break;
            }
            // The reset stops later collections, started by anything else, from being treated as a
            // paste or a swap.
            this._CurrentAction = CurrentAction.None;
        }

        /// <summary>
        /// Toggles the bookmark with this index at the active view's caret line and offset, in that
        /// view's document.
        /// </summary>
        private void ToggleBookmark(string indexNumber)
        {
            int line = SolriNex.TextViews.Active.Caret.Line;
            int offset = SolriNex.TextViews.Active.Caret.Offset;
            TextDocument activeTextDocument = SolriNex.TextViews.Active.TextDocument;
            SolriNex.Markers.ToggleBookmark(indexNumber, activeTextDocument, line, offset);
        }

        private enum CurrentAction
        {
            None,
            CollectAndPaste,
            Swap
        }
    }
}
