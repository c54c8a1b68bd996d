/*
 * Lists the entries of a FileItemCollection in a multi-select tree list, lets the user narrow them
 * with a text filter and a date filter, and opens the chosen files in the IDE. Changes to the
 * filter controls call FilterExecute on the collection, and RefreshFileList then rebuilds the tree
 * from the items that pass IsValidForDisplay. Custom cell drawing highlights the parts of each
 * name that match the filter, and keys typed while the form is active come in through
 * CREvents_KeyPressed and are added to the filter text. The _InnerChanging flag keeps the change
 * handlers quiet while code sets control values itself. Window size, position and filter state are
 * stored on closing and read back by LoadOptions; ApplyFilters expects FileContainer to be
 * assigned first.
 */
using System;
using System.IO;
using System.Drawing;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text.RegularExpressions;

using EnvDTE;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Diagnostics;
using DevExpress.SolriNex.Win32;
using DevExpress.SolriNex.VSCore;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;



namespace CR_RecentFiles {
	#region FrmFileList
	public partial class FrmFileList : System.Windows.Forms.Form {
		#region Controls
			private System.Windows.Forms.ContextMenu cntMenu;
			private System.Windows.Forms.MenuItem menuItem1;
			private System.Windows.Forms.MenuItem itmFilter;
			private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chbFilter;
			private System.Windows.Forms.Panel panelFilterTools;
			private System.Windows.Forms.Panel panelDateTools;
			private System.Windows.Forms.MenuItem itmDateFilter;
			private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chbOlder;
			private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chbDateFrom;
			private DevExpress.ZenmeRix.Controls.XtraEditors.SpinEdit edOldVal;
			private DevExpress.ZenmeRix.Controls.XtraEditors.ComboBoxEdit cmbOldPar;
			private DevExpress.ZenmeRix.Controls.XtraEditors.DateEdit edDateTo;
			private DevExpress.ZenmeRix.Controls.XtraEditors.DateEdit edDateFrom;
			private System.Windows.Forms.Label label3;
			private System.Windows.Forms.Panel panel1;
			private DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn colFileName;
			private DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn colLastAccess;
			private DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList trFiles;
			private System.Windows.Forms.Timer timeFilterExecute;
			private System.Windows.Forms.MenuItem itmOptions;
			private System.Windows.Forms.MenuItem itmActivateFiles;
			private System.Windows.Forms.ImageList imList;
			private System.Windows.Forms.Panel panel2;
			private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnOK;
			private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnCancel;
			private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit edFilter;
			private System.Windows.Forms.Label label1;
		#endregion


		#region VARIABLES
			/// <summary>
			/// Set by the Activated and Deactivate handlers; CREvents_KeyPressed ignores every key
			/// while this is false.
			/// </summary>
			private bool _Active = false;
			/// <summary>
			/// Source of all rows: RefreshFileList reads Count and the indexer, and both filter
			/// methods run FilterExecute on it.
			/// </summary>
			private FileItemCollection _FileContainer = null;
			/// <summary>
			/// Colors used by the custom cell drawing; selected but unfocused rows reuse the
			/// focused color at alpha 90.
			/// </summary>
			private Color _FocucedNodeColor;
			private Color _NodeColor;
			private Color _FilterTextColor;
			/// <summary>
			/// Used for a capital letter or digit in a name that the typed upper-case mask did not
			/// consume.
			/// </summary>
			private Color _NotMatchedUpperCharColor;
			private Color _NodeTextColor;
			private Color _NotExistsNodeTextColor;
			private Color _NetworkFileNodeTextColor;
			/// <summary>
			/// Single-line, unclipped, left-aligned and vertically centered, so each drawn piece
			/// can be measured and the next one placed right after it.
			/// </summary>
			private StringFormat _StringFormat = null;
			/// <summary>
			/// When false, entries whose file no longer exists are hidden; only LoadOptions changes
			/// it.
			/// </summary>
			private bool _DisplayTmpFiles = false;
			/// <summary>
			/// When false, network files are hidden; LoadOptions defaults it to true.
			/// </summary>
			private bool _UseNetworkFiles = false;
			/// <summary>
			/// Mirrors the filter check box; read by IsValidForDisplay and by the cell drawing.
			/// </summary>
			private bool _UseFilter = false;
			/// <summary>
			/// True only while SetOptimizeHeight changes the height, so the Resize handler does not
			/// take the fitted height as the user's chosen size.
			/// </summary>
			private bool _InternalResize = false;
			/// <summary>
			/// Guard that makes the change handlers return early (or skip filtering) while code
			/// itself sets control values.
			/// </summary>
			private bool _InnerChanging;
			/// <summary>
			/// True when the filter text qualifies for upper-case matching; only then does
			/// trFiles_CompareNodeValues reorder rows.
			/// </summary>
			private bool _MakeSorting = false;
			/// <summary>
			/// Tree client height from the last user resize; SetOptimizeHeight never makes the list
			/// taller than this.
			/// </summary>
			private int _DefaultListHeight;
			/// <summary>
			/// Form client height from the last user resize; SaveOptions stores it as "Height".
			/// </summary>
			private int _LastQuickNavHeight;
			/// <summary>
			/// Node under the path hint; RefreshFileList sets it while focusing the first row and
			/// resets it to null at the end.
			/// </summary>
			private DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes.TreeListNode _CurrentNode = null;
			/// <summary>
			/// Last recorded pointer position in tree coordinates; (-1, -1) means none recorded
			/// yet.
			/// </summary>
			private Point _CursorPos;
			/// <summary>
			/// Mouse-tracking request reused on every move; only its window handle is filled in per
			/// call.
			/// </summary>
			private TRACKMOUSEEVENT _TrackMouseEventRequestArgs;
			/// <summary>
			/// Stops MouseHover from showing the hint again until the pointer has moved far enough
			/// for MouseMove to hide it.
			/// </summary>
			private bool _HintIsShown = false;
			/// <summary>
			/// Popup that shows the full path of the hovered file.
			/// </summary>
			private FullPathHint _FullPathHint = null;
			#endregion {VARIABLES}


		#region PUBLIC PROPERTIES
			public FileItemCollection FileContainer {
				get {return _FileContainer;}
				set {_FileContainer = value;}
			}
			#endregion {PUBLIC_PROPERTIES}


		#region CONSTRUCTOR
			/// <summary>
			/// InitVariables runs after InitializeComponent because it sets states on the controls
			/// created there.
			/// </summary>
			public FrmFileList() {
				InitializeComponent();
				InitVariables();
			}
			#endregion{CONSTRUCTOR}


		#region USER CODE
		#region INIT
			/// <summary>
			/// Runs with _InnerChanging set, so unchecking the date boxes here does not trigger a
			/// filter or refresh before FileContainer is assigned.
			/// </summary>
			private void InitVariables() {
				_Active = false;

				_InnerChanging = true;

				_FocucedNodeColor = Color.Lavender;
				_NotMatchedUpperCharColor = Color.FromArgb(0, 100, 242);
				_NodeColor = Color.White;
				_FilterTextColor = Color.Red;
				_NodeTextColor = Color.Black;
				_NotExistsNodeTextColor = Color.Gray;
				_NetworkFileNodeTextColor = Color.ForestGreen;
				_StringFormat = new StringFormat(StringFormatFlags.NoWrap | StringFormatFlags.NoClip);
				_StringFormat.Alignment = StringAlignment.Near;
				_StringFormat.LineAlignment = StringAlignment.Center;
				_UseFilter = false;

				_InternalResize = false;
				_DisplayTmpFiles = false;
				_CurrentNode = null;
				_CursorPos = new Point(-1, -1);
				_TrackMouseEventRequestArgs = new TRACKMOUSEEVENT();
				_TrackMouseEventRequestArgs.Initialize();
				_HintIsShown = false;

				_FullPathHint = new FullPathHint();

				// Both date filters start off with their inputs disabled; LoadOptions later
				// restores the saved state.
				this.chbDateFrom.Checked = false;
				this.chbOlder.Checked = false;
				this.edOldVal.Enabled = false;
				this.cmbOldPar.Enabled = false;
				this.edDateFrom.Enabled = false;
				this.edDateTo.Enabled = false;

				_InnerChanging = false;
			}
			#endregion {INIT}

		#region General Controls Methods
			/// <summary>
			/// Scales a pixel value to 96-DPI units: 150 px at 120 DPI gives 150 / 120 * 96 = 120.
			/// </summary>
			private int ConvertWidthDpi(int value) {
				Graphics g = CreateGraphics();
				return (int)((float)value / g.DpiX * 96.0f);
			}
			//*************************************
			private int ConvertHeightDpi(int value) {
				Graphics g = CreateGraphics();
				return (int)((float)value / g.DpiY * 96.0f);
			}
			//*************************************
			private bool IsOnAnyScreen() {
				int screenCount = Screen.AllScreens.Length;
				if (screenCount == 0) {
					return false;
				}
				for (int i = 0; i < screenCount; i++) {
					if (Screen.AllScreens[i].Bounds.Contains(this.Location)) {
						return true;
					}
				}
				return false;
			}
			//*************************************
			private void SetDefaultLocation() {
				// Takes the bounds of the screen that Screen.GetBounds picks for the form's
				// rectangle and places the form 10 px in from its top-left corner.
				Rectangle rect = Screen.GetBounds(Bounds);
				this.Location = new Point(rect.Left + 10, rect.Top + 10);
			}
			//*************************************
			private void SetOptimizeHeight() {
				// The extra row is the column header. With RowHeight 21 and 4 nodes: 21 * 5 + 5 =
				// 110. If the tree is 181 high and _DefaultListHeight is 181, the delta is 71 and
				// the form shrinks by 71; with 20 nodes the desired 446 is capped at 181, so the
				// list returns to the user's height.
				int desiredHeight = trFiles.RowHeight * (trFiles.Nodes.Count + 1) + 5;
				int deltaYScreen = trFiles.ClientRectangle.Height - Math.Min(desiredHeight, _DefaultListHeight);
				// Keeps FrmFileList_Resize from recording this fitted height as the user's size.
				_InternalResize = true;
				Height = Height - deltaYScreen;
				_InternalResize = false;
			}
			#endregion {General Controls Methods}

		#region REFRESH & ACTIVATE FILE LIST
			/// <summary>
			/// Returns false instead of throwing when the activation call fails.
			/// </summary>
			private bool ActivateFile(string path) {
				bool result = true;
				try {
					SolriNex.File.Activate(path);
				}
				catch {
					result = false;
				}
				return result;
			}
			//*************************************
			private StringCollection GetSelectedFileNames(bool checkExistence) {
				bool dummy;
				return GetSelectedFileNames(checkExistence, out dummy);
			}
			//*************************************
			private StringCollection GetSelectedFileNames(bool checkExistence, out bool allFilesConsidered) {
				allFilesConsidered = true;

				StringCollection sc = new StringCollection();

				if (trFiles.Selection != null && trFiles.Selection.Count > 0) {
					IEnumerator selEnum = trFiles.Selection.GetEnumerator();
					while (selEnum.MoveNext()) {
						TreeListNode node = selEnum.Current as TreeListNode;
						if (node != null) {
							FileItem item = node.Tag as FileItem;
							if (item == null || (checkExistence && (item.Exists == false))) {
								allFilesConsidered = false;
							}
							else {
								string fullName = (node.Tag as FileItem).FullName;
								sc.Add(fullName);
							}
						}
					}
				}
				else if (trFiles.FocusedNode != null) {
					FileItem item = trFiles.FocusedNode.Tag as FileItem;
					if (checkExistence == false || item.Exists) {
						sc.Add(item.FullName);
					}
					else {
						allFilesConsidered = false;
					}
				}

				return sc;
			}
			//*************************************
			private void ActivateSelection() {
				if (trFiles.FocusedNode == null) {
					if (trFiles.Selection == null || trFiles.Selection.Count == 0) {
						return;
					}
				}
				bool allFilesActivated;
				StringCollection sc = GetSelectedFileNames(true, out allFilesActivated);//include only existent files
				if (sc == null || sc.Count == 0) {
					return;
				}

				try {
					for (int i = 0; i < sc.Count; i++) {
						ActivateFile(sc[i]);
					}
				}
				finally {
					// Closing runs in finally, so the form goes away even if an activation throws;
					// the error box follows, owned by the IDE window, when some entries were left
					// out as missing.
					Close();
					if (!allFilesActivated) {
						MessageBox.Show(SolriNex.IDE, "There were files that failed to open!", "Error!", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
			}
			//*************************************
			private void RemoveSelectedEntries() {
				if (trFiles.FocusedNode == null) {
					if (trFiles.Selection == null || trFiles.Selection.Count == 0) {
						return;
					}
				}
				try {
					if (trFiles.Selection != null && trFiles.Selection.Count > 0) {
						// The nodes are copied first, because removing them while enumerating
						// Selection would change the collection under the enumerator.
						ArrayList list = new ArrayList();

						IEnumerator iEnum = trFiles.Selection.GetEnumerator();
						while (iEnum.MoveNext()) {
							TreeListNode node = iEnum.Current as TreeListNode;
							if (node != null) {
								list.Add(node);
							}
						}
						for (int i = 0; i < list.Count; i++) {
							trFiles.Nodes.Remove((TreeListNode)list[i]);
						}
					}
					else if (trFiles.FocusedNode != null) {
						trFiles.Nodes.Remove(trFiles.FocusedNode);
					}
				}
				catch {
					DevExpress.SolriNex.Diagnostics.General.Log.SendError("Recent Files: can not delete selected files");
				}
			}
			//*************************************
			private bool IsValidForDisplay(FileItem fileItem) {
				if (fileItem == null) {
					return false;
				}
				if (!_UseNetworkFiles && fileItem.IsNetworkFile) {
					return false;
				}

				fileItem.CheckExistence();
				if (!fileItem.Exists && !_DisplayTmpFiles) {
					return false;
				}

				if (_UseFilter && !fileItem.Visible) {
					return false;
				}
        
				// run through the date filters
				if (this.chbOlder.Checked || this.chbDateFrom.Checked) {
					if (fileItem.Visible == false) {
						return false;
					}
				}
				return true;
			}
			//*************************************
			private void CountDates(out DateTime startDate, out DateTime endDate) {
				startDate = DateTime.MinValue;
				endDate = DateTime.MaxValue;

				if (this.chbDateFrom.Checked == true) {
					if (this.edDateFrom.Text != "") {
						startDate = edDateFrom.DateTime;
					}
					else {
						startDate = DateTime.MinValue;
					}
					if (this.edDateTo.Text != "") {
						endDate = edDateTo.DateTime;
					}
					else {
						endDate = DateTime.MaxValue;
					}
				}
				if (this.chbOlder.Checked == true) {
					int multiplicator = 1;	//Days
					// An index outside 0..2, such as -1 with nothing chosen, keeps the multiplier
					// at 1 day.
					switch (this.cmbOldPar.SelectedIndex) {
						case 0:	//Days
							multiplicator = 1;
							break;
						case 1:	//Months
							multiplicator = 30;
							break;
						case 2:	//Years
							multiplicator = 365;
							break;
					}
					int operand = 0;
					operand = (int)this.edOldVal.Value;
					// For example, 2 Months gives 2 * 30 = 60 days, so the range is now minus 60
					// days up to now.
					int count = operand * multiplicator;//convert to number of days
					endDate = DateTime.Now;
					startDate = endDate.AddDays(-count);
				}
			}
			//*************************************
			private void ApplyDateFilter() {
				if (this.FileContainer != null) {
					DateTime startDate;
					DateTime endDate;
					CountDates(out startDate, out endDate);
					this.FileContainer.FilterExecute(startDate, endDate);
				}
			}
			//*************************************
			private void ApplyStringFilter() {
				if (this.FileContainer == null) {
					return;
				}
				string text = edFilter.Text;
				if (!chbFilter.Checked) {
					text = String.Empty;
				}
				this.FileContainer.FilterExecute(text);
			}
			//*************************************
			private void AddToFileList(FileItem fileItem) {
				if (fileItem == null || !IsValidForDisplay(fileItem)) {
					return;
				}
				string str = Path.GetFileName(fileItem.FullName); 
				TreeListNode node = trFiles.AppendNode(new object[]{str, fileItem.AccessTime}, null);
				node.Tag = fileItem;
			}
			//*************************************
			private void RefreshFileList() {
				string filterText = edFilter.Text;
				// Computed before loading so trFiles_CompareNodeValues already sees the right mode
				// when nodes are added.
				_MakeSorting = !SolriNex.StrUtil.IsNullOrEmpty(filterText) && FileItemFilter.CanUseUpperCaseFilter(filterText);

				// Batches the node rebuild; the finally block always ends the batch, even when an
				// exception is logged.
				trFiles.BeginUnboundLoad();
				try {
					int fileCount = FileContainer.Count;
					trFiles.Nodes.Clear();
					for (int i = 0; i < fileCount; i++) {
						AddToFileList(FileContainer[i]);
					}
				}
				catch (Exception e) {
					DevExpress.SolriNex.Diagnostics.General.Log.SendException(e);
				}
				finally {
					trFiles.EndUnboundLoad();
					if (_MakeSorting) {
						// The comparer returns a positive value when Node1 is the better match, so
						// descending order puts the best match first; the first node is then
						// focused with the selection cleared.
						colFileName.SortOrder = SortOrder.Descending;
						TreeListNode node = trFiles.Nodes.FirstNode;
						if (node != null) {
							_CurrentNode = node;
							trFiles.Selection.Clear();
							trFiles.FocusedNode = node;
						}
					}
					// After loading, the form height is fitted to the rows, the date column is
					// resized, keyboard focus goes back to the filter box and the hover node is
					// cleared.
					SetOptimizeHeight();
					colLastAccess.BestFit();
					ActivateEditor();
					_CurrentNode = null;
				}
			}
			#endregion {REFRESH & ACTIVATE FILE LIST}

		#region TREELIST COLORIZER
			/// <summary>
			/// Measures the drawn bounds of the whole string through one character range; an empty
			/// string gives a zero-size rectangle at the cell's origin. A copy of the format is
			/// used so the shared one gets no measurable ranges.
			/// </summary>
			private RectangleF StringRectF(Graphics aGraphics, string aStr, Font aFont, Rectangle aRectangle, StringFormat aStringFormat) {
				RectangleF rect = new Rectangle(aRectangle.X, aRectangle.Y, aRectangle.Width, aRectangle.Height);
				if (aStr == "") {
					rect.Width = 0;
					rect.Height = 0;
					return rect;
				}
				CharacterRange[] characterRanges = {new CharacterRange(0, aStr.Length)};
				StringFormat sf = new StringFormat(aStringFormat);
				sf.SetMeasurableCharacterRanges(characterRanges);
				Region[] r = aGraphics.MeasureCharacterRanges(aStr, aFont, rect, sf);
				return r[0].GetBounds(aGraphics);
			}
			//*************************************
			private void DrawText(CustomDrawNodeCellEventArgs e, string aStr, Font aFont, Brush aBrush, ref Rectangle aRectangle) {
				if (aStr == "") {
					return;
				}
				e.Graphics.DrawString(aStr, aFont, aBrush, aRectangle, _StringFormat);
				RectangleF rect = StringRectF(e.Graphics, aStr, aFont, aRectangle, _StringFormat);
				int rectWidth = (int)rect.Width;
				aRectangle.X += rectWidth;
				aRectangle.Width -= rectWidth;
			}
			//*************************************
			private void DrawHighlightedText(CustomDrawNodeCellEventArgs e, string text, Font font, Color textColor, MatchCollection matchCol, ref Rectangle rectangle) {
				int textStart = 0;
				string nonMatchedText = "";
				using (Brush textBrush = new SolidBrush(textColor)) {
					using (Brush filterTextBrush = new SolidBrush(this._FilterTextColor)) {
						for (int i = 0; i < matchCol.Count; i++) {
							Match matched = matchCol[i];
							string matchedText = matched.Value;
							int matchIndex = matched.Index;
							// A match that starts before the end of the previous one moves
							// textStart back, so the Substring length never goes negative.
							if (matchIndex < textStart) {
								textStart = matchIndex;
							}
							nonMatchedText = text.Substring(textStart, matchIndex - textStart);
							if (!SolriNex.StrUtil.IsNullOrEmpty(nonMatchedText)) {
								DrawText(e, nonMatchedText, font, textBrush, ref rectangle);
							}
							if (!SolriNex.StrUtil.IsNullOrEmpty(matchedText)) {
								DrawText(e, matchedText, font, filterTextBrush, ref rectangle);
							}
							textStart = matchIndex + matchedText.Length;
						}
						nonMatchedText = text.Substring(textStart, text.Length - textStart);
						// The tail is drawn even when it is empty; DrawText returns early for an
						// empty string.
						DrawText(e, nonMatchedText, font, textBrush, ref rectangle);
					}
				}
			}
			//*************************************
			private int[] GetUpperCaseCharIndexes(string text) {
				if (SolriNex.StrUtil.IsNullOrEmpty(text)) return null;
				ArrayList list = new ArrayList();
				for (int i = 0; i < text.Length; i++) {
					char ch = text[i];
					if (Char.IsDigit(ch) || (Char.IsLetter(ch) && Char.IsUpper(ch))) {
						list.Add(i);
					}
				}
				return (int[])list.ToArray(typeof(int));
			}
			//*************************************
			private void DrawHighlightedText(CustomDrawNodeCellEventArgs e, string text, string mask, Font font, Color textColor, ref Rectangle rectangle) {
				int[] upperCaseIndexes = GetUpperCaseCharIndexes(text);
				string workingMask = mask;
				using (Brush textBrush = new SolidBrush(textColor)) {
					using (Brush filterTextBrush = new SolidBrush(this._FilterTextColor)) {
						using (Brush notMatchedTextBrush = new SolidBrush(_NotMatchedUpperCharColor)) {
							if (upperCaseIndexes == null || upperCaseIndexes.Length == 0) {
								DrawText(e, text, font, textBrush, ref rectangle);
								return;
							}
							int indexCount = upperCaseIndexes.Length;
							for (int i = 0; i < indexCount; i++) {
								int charIndex = upperCaseIndexes[i];	//get the char index
								// Text before the first capital, as in "myFile", is drawn plainly
								// before the loop handles any segment.
								if (i == 0 && charIndex > 0) {			//if there is a first sub string - draw it
									string textStart = text.Substring(0, charIndex);
									DrawText(e, textStart, font, textBrush, ref rectangle);
								}
								char ch = text[charIndex];
								// The last segment runs to the end of the text.
								int charEndIndex = text.Length - 1;
								if (i < indexCount-1) {					//not the last char
									charEndIndex = upperCaseIndexes[i + 1] - 1;
								}	
								string restOfText;
								if (charEndIndex > charIndex) {
									restOfText = text.Substring(charIndex + 1, charEndIndex - charIndex);
								}
								else {
									restOfText = String.Empty;
								}
								if (!SolriNex.StrUtil.IsNullOrEmpty(workingMask)//has any char 
									&& workingMask[0] == ch					//that is equal to the char from filter
									) {
									DrawText(e, Char.ToString(ch), font, filterTextBrush, ref rectangle);
									workingMask = workingMask.Remove(0, 1);	//remove used char
								}
								else {
									DrawText(e, Char.ToString(ch), font, notMatchedTextBrush, ref rectangle);
								}
								if (!SolriNex.StrUtil.IsNullOrEmpty(restOfText)) {
									DrawText(e, restOfText, font, textBrush, ref rectangle);
								}
							}
						}
					}
				}
			}
			//*************************************
			private void DrawCellIcon(CustomDrawNodeCellEventArgs e, ref Rectangle rectangle) {
				// Draws image 1 for projects and image 0 for everything else, centered vertically:
				// a 21 px row gives offset (21 - 16) / 2 = 2, drawn at Y + 3. The rectangle is
				// then shifted 18 px, leaving a 2 px gap before the text.
				int imIndex = 0;
				FileType fType = ((FileItem)e.Node.Tag).Type;
				if (fType == FileType.ntProject) {
					imIndex = 1;
				}
				int offset = ((rectangle.Height - 16) / 2);
				imList.Draw(e.Graphics, rectangle.X, rectangle.Y + offset + 1, 16, 16, imIndex);
				rectangle.Offset(18, 0);
			}
			//*************************************
			private void SetCellParams(CustomDrawNodeCellEventArgs e, out Rectangle rect, out Font font, out StringFormat stringFormat, out Color textColor) {
				rect = new Rectangle(e.Bounds.Left, e.Bounds.Top, e.Bounds.Width, e.Bounds.Height);
				font = null;
				if (((FileItem)e.Node.Tag).Type == FileType.ntProject) {
					font = new Font("Arial", 8.0f, FontStyle.Bold);
				}
				else {
					font = new Font("Arial", 8.0f);
				}
				stringFormat = new StringFormat();
				stringFormat.Alignment = StringAlignment.Near;
				stringFormat.LineAlignment = StringAlignment.Center;
				stringFormat.FormatFlags = StringFormatFlags.LineLimit;
				textColor = this._NodeTextColor;
				FileItem fileItem = (FileItem)e.Node.Tag;
				if (!fileItem.Exists) {
					textColor = this._NotExistsNodeTextColor;
				}
				if (fileItem.IsNetworkFile) {
					textColor = this._NetworkFileNodeTextColor;
				}
			}
			//*************************************
			private void DrawText(CustomDrawNodeCellEventArgs e) {
				Rectangle rect;
				StringFormat sf;
				Font font;
				Color textColor;
				SetCellParams(e, out rect, out font, out sf, out textColor);

				FileItem item = (FileItem)e.Node.Tag;
				if (_UseFilter && !SolriNex.StrUtil.IsNullOrEmpty(this.edFilter.Text) && e.Column.Name == "colFileName" && !SolriNex.StrUtil.IsNullOrEmpty(item.Name)) {
					if (item.NameUpperCaseMatchColl != null) {
						DrawHighlightedText(e, item.Name, edFilter.Text, font, textColor, ref rect);
					}
					else if (item.NameMatchColl != null) {
						DrawHighlightedText(e, item.Name, font, textColor, item.NameMatchColl, ref rect);
					}
					else {
						DrawText(e, item.Name, font, new SolidBrush(textColor), ref rect);
					}
					DrawText(e, ".", font, new SolidBrush(textColor), ref rect);
					if (item.ExtMatchColl != null && edFilter.Text.IndexOf(".") >= 0) {
						DrawHighlightedText(e, item.Extension, font, textColor, item.ExtMatchColl, ref rect);
					}
					else {
						DrawText(e, item.Extension, font, new SolidBrush(textColor), ref rect);
					}
				}
				else {
					DrawText(e, e.CellText, font, new SolidBrush(textColor), ref rect);
				}
			}
			//*************************************
			private bool FindInSelection(TreeListNode aNode) {
				IEnumerator sEnum = trFiles.Selection.GetEnumerator();
				while (sEnum.MoveNext()) {
					if (aNode == (TreeListNode)sEnum.Current) {
						return true;
					}
				}
				return false;
			}
			//*************************************
			#endregion {TREELIST COLORIZER}

		#region GENERAL METHODS
			private void ActivateEditor() {
				// Puts keyboard focus back in the filter box and restores the caret position, with
				// no text selected.
				if (!edFilter.IsEditorActive) {
					int oldSelStart = edFilter.SelectionStart;
					try {
						edFilter.Focus();
					}
					finally {
						if (oldSelStart >= 0) {
							edFilter.SelectionStart = oldSelStart;
						}
						edFilter.SelectionLength = 0;
					}
				}
			}
			//*************************************
			private void FileNodesKeyDown(KeyPressedEventArgs e) {
				// Clears the multi-selection so only the focused row is marked. Page size is the
				// number of visible rows: 181 / 21 = 8.
				trFiles.Focus();
				if (trFiles.Selection != null) {
					trFiles.Selection.Clear();
				}
				int fIndex;
				int selIndex;
				int pageRowsCount = trFiles.ClientRectangle.Height / trFiles.RowHeight;
				// An empty list (no file passes the filter) has no node to move to.
				if (trFiles.Nodes.Count == 0) {
					return;
				}
				switch (e.KeyCode) {
					case (int)Keys.PageUp:			//page up
						// Scrolls the focused row into view first so paging starts from a visible
						// row; from index 5, PageUp gives -3, which clamps to 0.
						trFiles.MakeNodeVisible(trFiles.FocusedNode);// for minimum one page shifting
						fIndex = trFiles.GetNodeIndex(trFiles.FocusedNode);
						selIndex = fIndex - pageRowsCount;
						if (selIndex < 0) {
							selIndex = 0;
						}
						trFiles.FocusedNode = trFiles.Nodes[selIndex];
						break;
					case (int)Keys.PageDown:			//page down
						trFiles.MakeNodeVisible(trFiles.FocusedNode);// for minimum one page shifting
						fIndex = trFiles.GetNodeIndex(trFiles.FocusedNode);
						selIndex = fIndex + pageRowsCount;
						if (selIndex > trFiles.Nodes.Count - 1) {
							selIndex = trFiles.Nodes.Count - 1;
						}
						trFiles.FocusedNode = trFiles.Nodes[selIndex];
						break;
					case (int)Keys.Up:			//up
						trFiles.MovePrev();
						trFiles.MakeNodeVisible(trFiles.FocusedNode);
						break;
					case (int)Keys.Down:			//down
						trFiles.MoveNext();
						trFiles.MakeNodeVisible(trFiles.FocusedNode);
						break;
					case (int)Keys.Left:			//left
						break;
					case (int)Keys.Right:			//right
						break;
				}
			}
			#endregion{GENERAL METHODS}
		#endregion {USER CODE}


		#region EVENTS
			//Values Changed
			//*************************************
			private void UpdateDateFromControls() {
				// Keeps the date inputs enabled only while their check box is on; also called by
				// LoadOptions.
				edDateFrom.Enabled = chbDateFrom.Checked;
				edDateTo.Enabled = chbDateFrom.Checked;
			}
			//*************************************
			private void UpdateOlderControls() {
				edOldVal.Enabled = chbOlder.Checked;
				cmbOldPar.Enabled = chbOlder.Checked;
			}
			//*************************************
			private void edDateFrom_EditValueChanged(object sender, EventArgs e) {
				if (_InnerChanging) {
					return;
				}
				_InnerChanging = true;
				try {
					ApplyDateFilter();
					RefreshFileList();
				}
				finally {
					_InnerChanging = false;
				}
			}
			//*************************************
			private void chbDateFrom_CheckedChanged(object sender, EventArgs e) {
				if (_InnerChanging) {
					return;
				}
				_InnerChanging = true;
				try {
					UpdateDateFromControls();
					ApplyDateFilter();
					RefreshFileList();
				}
				finally {
					_InnerChanging = false;
				}
			}
			//*************************************
			private void chbOlder_CheckedChanged(object sender, EventArgs e) {
				if (_InnerChanging) {
					return;
				}
				_InnerChanging = true;
				try {
					UpdateOlderControls();
					ApplyDateFilter();
					RefreshFileList();
				}
				finally {
					_InnerChanging = false;
				}
			}
			//*************************************
			private void edFilter_EditValueChanged(object sender, EventArgs e) {
				if (_InnerChanging) {
					return;
				}

				_InnerChanging = true;
				try {
					this.chbFilter.Checked = this.edFilter.Text.Length > 0;
				}
				finally {
					_InnerChanging = false;
				}

				timeFilterExecute.Stop();
				timeFilterExecute.Start();
			}
			//*************************************
			private void chbFilter_CheckedChanged(object sender, EventArgs e) {
				// _UseFilter and the text color always follow the box, but filtering runs only
				// when the user toggles it, not while code sets it.
				_UseFilter = ((DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit)sender).Checked;
        
				if (_UseFilter) {
					this.edFilter.ForeColor = SystemColors.WindowText;
				}
				else {
					this.edFilter.ForeColor = SystemColors.GrayText;
				}
			
				if (!_InnerChanging) {
					ApplyStringFilter();
					RefreshFileList();
				}
			}
			//*************************************
			private void timeFilterExecute_Tick(object sender, System.EventArgs e) {
				// Disabling the timer first makes each restart fire only once.
				timeFilterExecute.Enabled = false;

				ApplyStringFilter();
				RefreshFileList();
			}

			//Form
			//*************************************
			private void FrmFileList_Resize(object sender, System.EventArgs e) {
				// Only user resizes are recorded; _DefaultListHeight then caps SetOptimizeHeight.
				if (!_InternalResize) {
					_LastQuickNavHeight = ClientSize.Height;
					_DefaultListHeight = trFiles.ClientSize.Height;
				}
				colLastAccess.BestFit();
			}
			//*************************************
			private void FrmFileList_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
				// Every close path (Escape, Cancel, after activating files) goes through here, so
				// options are saved each time.
				if (_FullPathHint != null) {
					_FullPathHint.Hide();
				}
				ttpList.RemoveAll();
				SaveOptions();
			}
			//*************************************
			private void FrmFileList_Activated(object sender, System.EventArgs e) {
				this._Active = true;
			}
			//*************************************
			private void FrmFileList_Deactivate(object sender, System.EventArgs e) {
				this._Active = false;
			}
			//*************************************
			private void FrmFileList_Load(object sender, EventArgs e) {
				// Starts each load with an empty filter box.
				this.edFilter.Text = string.Empty;
			}
			//*************************************
			private bool ControlEditorIsActive() {
				return this.edFilter.IsEditorActive
					|| this.edDateFrom.IsEditorActive
					|| this.edDateTo.IsEditorActive
					|| this.edOldVal.IsEditorActive;
			}

			//Key Events
			//*************************************
			private void CREvents_KeyPressed(DevExpress.SolriNex.Core.KeyPressedEventArgs e) {
				// Receives key presses from the IDE event source, so it acts only while this form
				// is active and visible.
				if (!_Active || !this.Visible) {
					return;
				}

				string text = this.edFilter.Text != null ? this.edFilter.Text : String.Empty;

				switch (e.KeyCode) {
					// Backspace deletes the last filter character and puts the caret at the end;
					// the resulting text change restarts the filter timer.
					case (int)Keys.Back:
						if (ControlEditorIsActive()) {
							return;
						}
						this.edFilter.Focus();
						if (text.Length > 0) {
							this.edFilter.Text = text.Substring(0, text.Length - 1);
							this.edFilter.SelectionStart = this.edFilter.Text.Length;
							this.edFilter.SelectionLength = 0;
						}
						return;
					case (int)Keys.Return:
						ActivateSelection();
						e.EatKey();
						return;
					case (int)Keys.Tab:
					case (int)Keys.ShiftKey:
					case (int)Keys.ControlKey:
						return;
					case (int)Keys.Escape:
						Close();
						e.EatKey();
						return;
					// Navigation keys move within the list only when the tree does not already
					// have focus; otherwise the tree handles them itself.
					case (int)Keys.Prior:		//Page Up
					case (int)Keys.Next:			//Page Down
					case (int)Keys.Up:			//Up
					case (int)Keys.Down:			//Down
						if (!trFiles.Focused) {
							trFiles.Focus();
							FileNodesKeyDown(e);
							return;
						}
						return;
					// Delete and the arrow keys do not edit the filter here; they only move focus
					// into the filter box.
					case (int)Keys.Delete:		
						if (ControlEditorIsActive()) {
							return;
						}
						this.edFilter.Focus();
						this.edFilter.SelectionStart = this.edFilter.Text.Length;
						this.edFilter.SelectionLength = 0;
						return;
					case (int)Keys.Left:			//Left
					case (int)Keys.Right:		//Right
						if (ControlEditorIsActive()) {
							return;
						}
						this.edFilter.Focus();
						return;
				}
				if (ControlEditorIsActive()) {
					return;
				}
				// Map type 2 converts the virtual key to its character value, which is upper case
				// for letter keys and 0 for keys with no character, such as F5.
				int mapedCode = (int)NativeMethods.MapVirtualKey((uint)e.KeyCode, 2);
				if (mapedCode != 0) {
					char ch = (char)mapedCode;
					// Shift or Caps Lock keeps the upper-case letter; otherwise it is lowered, so
					// Shift+F appends "F" and F alone appends "f".
					bool capsIsDown = NativeMethods.GetKeyPressed(Keys.Capital) || e.ShiftKeyDown;
					if (!capsIsDown) {
						ch = Char.ToLower(ch);
					}
					this.edFilter.Text = text + ch;
					this.edFilter.SelectionStart = this.edFilter.Text.Length;
					this.edFilter.SelectionLength = 0;
				}
				// The key is consumed so it does not also reach the IDE, even when no character
				// was appended.
				e.EatKey();
			}

			//TreeList
			//*************************************
			private void trFiles_MouseHover(object sender, EventArgs e) {
				// Shows the full path 10 px below and right of the pointer for the node under it;
				// _HintIsShown blocks another hint until MouseMove hides this one.
				if (trFiles != null && trFiles.Nodes.Count > 0 && !_HintIsShown) {
					TreeList tl = (TreeList)sender;
					Point pt = tl.PointToClient(Cursor.Position);

					TreeListHitInfo hitInfo = tl.CalcHitInfo(pt);
					if (hitInfo.Node != null && hitInfo.Node.Tag != null) {
						FileItem fi = (FileItem)hitInfo.Node.Tag;
						_HintIsShown = true;

						if (_FullPathHint != null) {
							_FullPathHint.Hide();
						}
						_FullPathHint.Location = new Point(Cursor.Position.X + 10, Cursor.Position.Y + 10);
						_FullPathHint.Hint = fi.FullName;
						_FullPathHint.Show();
						_CurrentNode = hitInfo.Node;
					}
				}
			}
			//*************************************
			private void trFiles_MouseLeave(object sender, System.EventArgs e) {
				if (_FullPathHint.Visible) {
					_FullPathHint.Hide();
				}
			}
			//*************************************
			private void trFiles_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e) {
				// Sends the mouse-tracking request again for the tree's window on each move, using
				// the flags set up by Initialize.
				_TrackMouseEventRequestArgs.Window = (HWND)trFiles.Handle;
				NativeMethods.TrackMouseEvent(ref _TrackMouseEventRequestArgs);
				// Once a hint is shown, it hides after the pointer moves more than 5 px on either
				// axis from the recorded point: (100, 40) to (103, 46) gives dy = 6, so the hint
				// hides. Until then the recorded point follows the pointer.
				if (_HintIsShown && !(_CursorPos.X == -1 && _CursorPos.Y == -1)) {
					if (Math.Abs(e.X - _CursorPos.X) > 5
						|| Math.Abs(e.Y - _CursorPos.Y) > 5) {
						if (_FullPathHint != null) {
							_FullPathHint.Hide();
						}
						_HintIsShown = false;
						_CursorPos = new Point(e.X, e.Y);
					}
				}
				else {
					_CursorPos = new Point(e.X, e.Y);
				}
			}
			//*************************************
			private void trFiles_DoubleClick(object sender, System.EventArgs e) {
				ActivateSelection();
			}
			//*************************************
			private void trFiles_CustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e) {
				TreeList treeList = (TreeList)sender;
				// Inset 1 px at the top and bottom so the highlight lines stay inside the row.
				Rectangle nodeBounds = new Rectangle(e.Bounds.Left, e.Bounds.Top + 1, e.Bounds.Width, e.Bounds.Height - 2);
				// Paints the whole cell white, then the focused row in full color, or a selected
				// row at alpha 90 (about 35 %), each with a top and bottom line. Handled = true
				// stops the default painting.
				e.Graphics.FillRectangle(new SolidBrush(_NodeColor), e.Bounds);
				if (treeList.FocusedNode != null && (e.Node == treeList.FocusedNode)) {	//Focused Node
					e.Graphics.FillRectangle(new SolidBrush(_FocucedNodeColor), nodeBounds);
					e.Graphics.DrawLine(new Pen(Color.LightSteelBlue, 1), nodeBounds.Left, nodeBounds.Top, nodeBounds.Right, nodeBounds.Top);
					e.Graphics.DrawLine(new Pen(Color.LightSteelBlue, 1), nodeBounds.Left, nodeBounds.Bottom, nodeBounds.Right, nodeBounds.Bottom);
				}
				else if (FindInSelection(e.Node)) {	//Node in selection
					e.Graphics.FillRectangle(new SolidBrush(Color.FromArgb(90, _FocucedNodeColor)), nodeBounds);
					e.Graphics.DrawLine(new Pen(Color.LightSteelBlue, 1), nodeBounds.Left, nodeBounds.Top, nodeBounds.Right, nodeBounds.Top);
					e.Graphics.DrawLine(new Pen(Color.LightSteelBlue, 1), nodeBounds.Left, nodeBounds.Bottom, nodeBounds.Right, nodeBounds.Bottom);
				}
				DrawText(e);
				e.Handled = true;
			}
			//*************************************
			void trFiles_CompareNodeValues(object sender, CompareNodeValuesEventArgs e) {
				// Returns without setting a result unless the upper-case sort is active. A
				// positive result ranks Node1 higher, and with the descending sort higher rows
				// come first.
				if (!_MakeSorting) {
					return;
				}
				string filterText = edFilter.Text;

				FileItem fileItem1 = e.Node1.Tag as FileItem;
				FileItem fileItem2 = e.Node2.Tag as FileItem;
				if (fileItem1 == null && fileItem2 == null) {
					e.Result = 0;
					return;
				}
				if (fileItem1 == null) {
					e.Result = -1;
					return;
				}
				 
				if (fileItem2 == null) {
					e.Result = 1;
					return;
				}

				// Operands are swapped, so under descending order names run A to Z: Node1 "Alpha"
				// against "Beta" gives Compare("Beta", "Alpha") > 0, so "Alpha" comes first.
				int nameCompareResult = String.Compare(fileItem2.Name, fileItem1.Name, false);

				// Ranking: items with an upper-case match come before those without; among those,
				// names whose capitals equal the filter text exactly come first, then names that
				// start with the filter's first character, and ties fall back to the name. All
				// comparisons are case-sensitive.
				if (fileItem1.NameUpperCaseMatchColl != null && fileItem2.NameUpperCaseMatchColl == null) {
					e.Result = 1;
					return;
				}
				if (fileItem1.NameUpperCaseMatchColl == null && fileItem2.NameUpperCaseMatchColl != null) {
					e.Result = -1;
					return;
				}
				 
				if (fileItem1.NameUpperCaseMatchColl != null && fileItem2.NameUpperCaseMatchColl != null) {
					bool item1Filter = (String.Compare(filterText, fileItem1.UpperCaseLetters, false) == 0);
					bool item2Filter = (String.Compare(filterText, fileItem2.UpperCaseLetters, false) == 0);
					
					if (item1Filter && item2Filter) {
						e.Result = nameCompareResult;
						return;
					}
					else if (item1Filter && !item2Filter) {
						e.Result = 1;
						return;
					}
					else if (!item1Filter && item2Filter) {	
						e.Result = -1;
						return;
					}
					if (!SolriNex.StrUtil.IsNullOrEmpty(filterText)) {
						bool item1Found = (!SolriNex.StrUtil.IsNullOrEmpty(fileItem1.Name) && filterText[0] == fileItem1.Name[0]);
						bool item2Found = (!SolriNex.StrUtil.IsNullOrEmpty(fileItem2.Name) && filterText[0] == fileItem2.Name[0]);
						
						if (item1Found == item2Found) {
							e.Result = nameCompareResult;
							return;
						}
						else if (item1Found && !item2Found) {
							e.Result = 1;
							return;
						}
						
						e.Result = -1;					
						return;
					}
					e.Result = nameCompareResult;							
					return;
				}
				e.Result = nameCompareResult;
			}
			//*************************************
			#endregion {TREELIST}

		private void btnOK_Click(object sender, System.EventArgs e) {
			ActivateSelection();
		}

		private void btnCancel_Click(object sender, System.EventArgs e) {
			Close();
		}

		private void itmActivateFiles_Click(object sender, System.EventArgs e) {
			ActivateSelection();
		}

		//*************************************
		private void itmDateFilter_Click(object sender, System.EventArgs e) {
			// Shows or hides the date panel and grows or shrinks the form by its height so the
			// list keeps its size; since _InternalResize is not set, the new size is recorded as
			// the user's.
			MenuItem mi = (MenuItem)sender;
			mi.Checked = !mi.Checked;
			if (mi.Checked) {
				this.panelDateTools.Show();
				Height += this.panelDateTools.Height;
			}
			else {
				this.panelDateTools.Hide();
				Height -= this.panelDateTools.Height;
			}
		}
		//*************************************
		private void itmFilter_Click(object sender, System.EventArgs e) {
			// Same as the date panel toggle, for the text filter panel.
			MenuItem mi = (MenuItem)sender;
			mi.Checked = !mi.Checked;
			if (mi.Checked) {
				this.panelFilterTools.Show();
				Height += this.panelFilterTools.Height;
			}
			else {
				this.panelFilterTools.Hide();
				Height -= this.panelFilterTools.Height;
			}
		}
		//*************************************
		private void itmOptions_Click(object sender, System.EventArgs e) {
			// Opens the IDE options dialog at the Recent Files page.
			SolriNex.Command.Execute("Options", @"IDE\Recent Files");
		}

		private void itmRemoveEntries_Click(object sender, System.EventArgs e) {
			RemoveSelectedEntries();
		}

		private void itmCopyFilePaths_Click(object sender, System.EventArgs e) {
			// Existence is not checked, so paths of missing files are copied as well; the true
			// argument keeps the data on the clipboard after the process exits.
			StringCollection sc = GetSelectedFileNames(false);
			if (sc == null || sc.Count == 0) {
				return;
			}
			string str = SolriNex.StrUtil.JoinLines(sc, true);
			Clipboard.SetDataObject(str, true);
		}

		#region SAVE & LOAD OPTIONS
			//*************************************
			private void cntMenu_Popup(object sender, System.EventArgs e) {
				// The remove item's text switches between singular and plural by the number of
				// selected rows.
				itmActivateFiles.Enabled = trFiles.Selection.Count > 0;
				itmRemoveEntries.Enabled = (trFiles.Selection != null && trFiles.Selection.Count > 0) || trFiles.FocusedNode != null;
				if (trFiles.Selection != null && trFiles.Selection.Count > 1) {
					itmRemoveEntries.Text = "Remove Selected Entries from List";
				}
				else {
					itmRemoveEntries.Text = "Remove Selected Entry from List";
				}
			}
			//*************************************
			public void SaveOptions() {
				DateTime startDate;
				DateTime endDate;
				// Stores the dates computed by CountDates rather than the raw editors:
				// MinValue/MaxValue when neither date filter is on, and a range ending now when
				// the "last N" filter is on. Height is the last height the user set, not the
				// fitted one.
				CountDates(out startDate, out endDate);
			
				using (DecoupledStorage ds = SolriNex.Options.GetStorage("IDE", "Recent Files Options")) {
					ds.WriteInt32("Options", "Width", ClientSize.Width);
					ds.WriteInt32("Options", "Height", _LastQuickNavHeight);
					ds.WriteInt32("Options", "Left", this.Location.X);
					ds.WriteInt32("Options", "Top", this.Location.Y);
					ds.WriteBoolean("Options", "StringFilterVizibility", this.itmFilter.Checked);
					ds.WriteBoolean("Options", "DateFilterVizibility", this.itmDateFilter.Checked);
					ds.WriteBoolean("Options", "DateFromChecked", this.chbDateFrom.Checked);
					ds.WriteBoolean("Options", "OlderThanChecked", this.chbOlder.Checked);
					ds.WriteInt32("Options", "OlderVal", (int)this.edOldVal.Value);
					ds.WriteInt32("Options", "OlderPar", this.cmbOldPar.SelectedIndex);
					ds.WriteDateTime("Options", "StartDate", startDate);
					ds.WriteDateTime("Options", "EndDate", endDate);
				}
			}
			//*************************************
			public void LoadOptions() {
				// Runs under the guard so restoring check boxes and editors does not filter or
				// refresh; ApplyFilters does that later. Defaults: position (10, 10), size
				// 300x400, text filter shown, date filter hidden.
				_InnerChanging = true;
	
				try {
					using (DecoupledStorage ds = SolriNex.Options.GetStorage("IDE", "Recent Files Options")) {
						//Form
						int lftX = ds.ReadInt32("Options", "Left", 10);
						int topY = ds.ReadInt32("Options", "Top", 10);
						this.Location = new Point(lftX, topY);
						int width = ds.ReadInt32("Options", "Width", 300);
						int height = ds.ReadInt32("Options", "Height", 400);
						// SaveOptions stores ClientSize in device pixels, so the sizes are applied as read.
						ClientSize = new Size(width, height);
						// Neither of these two settings is written by SaveOptions; they default to
						// false and true.
						_DisplayTmpFiles = ds.ReadBoolean("Options", "DisplayTmpFiles", false);
						_UseNetworkFiles = ds.ReadBoolean("Options", "UseNetworkFiles", true);

						this.itmFilter.Checked = ds.ReadBoolean("Options", "StringFilterVizibility", true);
						// Only visibility is set here; the form height is not adjusted as the menu
						// click handlers do, because the saved size is applied directly.
						this.panelFilterTools.Visible = this.itmFilter.Checked;
						this.itmDateFilter.Checked = ds.ReadBoolean("Options", "DateFilterVizibility", false);
						this.panelDateTools.Visible = this.itmDateFilter.Checked;

						this.chbDateFrom.Checked = ds.ReadBoolean("Options", "DateFromChecked", false);
						UpdateDateFromControls();
						this.chbOlder.Checked = ds.ReadBoolean("Options", "OlderThanChecked", false);
						UpdateOlderControls();
		
						if (this.chbDateFrom.Checked) {
							// Saved dates are used only when the "between" filter is on; otherwise
							// the range is reset to yesterday through now.
							this.edDateFrom.DateTime = ds.ReadDateTime("Options", "StartDate", DateTime.Now.AddDays(-1));
							this.edDateTo.DateTime = ds.ReadDateTime("Options", "EndDate", DateTime.Now);
						}
						else {
							this.edDateFrom.DateTime = DateTime.Now.AddDays(-1);
							this.edDateTo.DateTime = DateTime.Now;
						}

						if (this.chbOlder.Checked) {
							this.edOldVal.Value = ds.ReadInt32("Options", "OlderVal", 0);
							this.cmbOldPar.SelectedIndex = ds.ReadInt32("Options", "OlderPar", 0);
						}
						else {
							this.edOldVal.Value = 0;
							this.cmbOldPar.SelectedIndex = 0;
						}
					}
				} finally {
					_InnerChanging = false;
				}
			}
			//*************************************
			public void CorrectLocation() {
				// Moves the form to the default spot only when its top-left corner is not on any
				// screen.
				if (!IsOnAnyScreen()) {
					SetDefaultLocation();
				}
			}
			//*************************************
			public void ApplyFilters() {
				// Runs the text filter, then the date filter, then rebuilds the list once.
				this.ApplyStringFilter();
				this.ApplyDateFilter();
				this.RefreshFileList();
			}
			#endregion {SAVE & LOAD OPTIONS}
	}
		#endregion{FrmFileList}
}
