/*
 * Provides two editor code providers, Rotate 90 Degrees and Mirror Code, which rewrite direction
 * and axis words inside identifiers into their rotated counterparts; Mirror Code also rewrites
 * certain + and - operators. The availability check walks the selected syntax nodes, splits each
 * name into camel-case parts and caches the source ranges of parts found in the matching word
 * table, in fields shared by both providers. Preview reads those cached ranges, opens a preview
 * window with the replacement text at each visible range, and hooks editor painting to strike out
 * the old text. Apply recomputes the ranges from the selection and submits one file change per
 * range.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using RefactoringPreviewEventArgs = DevExpress.Refactor.Core.RefactoringPreviewEventArgs;

namespace Code_Rotate
{

	public partial class RotatePlugIn : StandardPlugIn
	{
		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
		}
		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}

		/// <summary>
		/// Lazily built by the Rotate180Dictionary and Rotate90Dictionary properties; null until
		/// first read.
		/// </summary>
		Dictionary<string, string> _Rotate180Dictionary;
		Dictionary<string, string> _Rotate90Dictionary;
		/// <summary>
		/// Guards the EditorPaintForeground subscription so the handler is attached at most once
		/// and detached only when it is attached.
		/// </summary>
		bool _HandlingEditorForegroundPaint = false;
		/// <summary>
		/// Preview windows opened by PreparePreview, kept so that HidePreview can close them; null
		/// while no preview is shown.
		/// </summary>
		List<DevExpress.SolriNex.UserControls.CodePreviewWindow> _PreviewWindows = null;
		/// <summary>
		/// Filled by IsAvailable during the availability check and later read by GetStrikesRanges,
		/// so preview and painting depend on that check having run first.
		/// </summary>
		SourceRangeCollection _90RotatebleRanges;
		SourceRangeCollection _180RotatebleRanges;
		/// <summary>
		/// Tells the paint handler which cached range set to draw, because the paint event carries
		/// no rotation flag of its own.
		/// </summary>
		bool _Is180Rotate;

		Dictionary<string, string> Rotate180Dictionary
		{
			get
			{
				// Every word is added together with its reverse mapping, so applying the same
				// rotation twice restores the original word. Lookups are case-sensitive, which is
				// why each capitalised form has its own entry.
				if (_Rotate180Dictionary == null)
				{
					_Rotate180Dictionary = new Dictionary<string, string>();
					_Rotate180Dictionary.Add("left", "right");
					_Rotate180Dictionary.Add("Left", "Right");
					_Rotate180Dictionary.Add("right", "left");
					_Rotate180Dictionary.Add("Right", "Left");
					_Rotate180Dictionary.Add("top", "bottom");
					_Rotate180Dictionary.Add("Top", "Bottom");
					_Rotate180Dictionary.Add("Bottom", "Top");
					_Rotate180Dictionary.Add("bottom", "top");
					_Rotate180Dictionary.Add("+", "-");
					_Rotate180Dictionary.Add("-", "+");
					_Rotate180Dictionary.Add("++", "--");
					_Rotate180Dictionary.Add("--", "++");
				}
				return _Rotate180Dictionary;
			}

		}

		Dictionary<string, string> Rotate90Dictionary
		{
			get
			{
				// Maps words across the diagonal: left and top swap, right and bottom swap, and
				// axis or size pairs swap, for example "Width" becomes "Height".
				if (_Rotate90Dictionary == null)
				{
					_Rotate90Dictionary = new Dictionary<string, string>();
					_Rotate90Dictionary.Add("X", "Y");
					_Rotate90Dictionary.Add("Y", "X");
					_Rotate90Dictionary.Add("x", "y");
					_Rotate90Dictionary.Add("y", "x");
					_Rotate90Dictionary.Add("left", "top");
					_Rotate90Dictionary.Add("Left", "Top");
					_Rotate90Dictionary.Add("top", "left");
					_Rotate90Dictionary.Add("Top", "Left");
					_Rotate90Dictionary.Add("right", "bottom");
					_Rotate90Dictionary.Add("Right", "Bottom");
					_Rotate90Dictionary.Add("Bottom", "Right");
					_Rotate90Dictionary.Add("bottom", "right");
					_Rotate90Dictionary.Add("column", "row");
					_Rotate90Dictionary.Add("Column", "Row");
					_Rotate90Dictionary.Add("row", "column");
					_Rotate90Dictionary.Add("Row", "Column");
					_Rotate90Dictionary.Add("Rows", "Columns");
					_Rotate90Dictionary.Add("rows", "columns");
					_Rotate90Dictionary.Add("Columns", "Rows");
					_Rotate90Dictionary.Add("columns", "rows");
					_Rotate90Dictionary.Add("vertical", "horizontal");
					_Rotate90Dictionary.Add("Vertical", "Horizontal");
					_Rotate90Dictionary.Add("Horizontal", "Vertical");
					_Rotate90Dictionary.Add("horizontal", "vertical");
					_Rotate90Dictionary.Add("width", "height");
					_Rotate90Dictionary.Add("height", "width");
					_Rotate90Dictionary.Add("Height", "Width");
					_Rotate90Dictionary.Add("Width", "Height");
				}
				return _Rotate90Dictionary;
			}

		}

		SourceRangeCollection GetStrikesRanges(bool is180Rotate)
		{
			// Returns only cached ranges whose start is visible in the active view, so preview
			// windows and strike marks are limited to what is on screen. When no availability
			// check has filled the cache, the result is an empty collection rather than null.
			TextView activeTextView = SolriNex.TextViews.Active;
			SourceRangeCollection strikesRanges = null;
			SourceRangeCollection strikesRangesInVisibleArea = new SourceRangeCollection();

			if (is180Rotate)
			{
				strikesRanges = _180RotatebleRanges;
			}
			else {
				strikesRanges = _90RotatebleRanges;
			}

			if (strikesRanges == null)
			{
				return strikesRangesInVisibleArea;
			}

			foreach (SourceRange range in strikesRanges)
			{
				if (activeTextView.LineOffsetIsVisible(range.Start))
				{
					strikesRangesInVisibleArea.Add(range);
				}
			}
			return strikesRangesInVisibleArea;
		}

		Dictionary<string, string> GetDictionary(bool is180Rotate)
		{
			if (is180Rotate)
			{
				return this.Rotate180Dictionary;
			}
			else
			{
				return this.Rotate90Dictionary;
			};
		}

		string[] GetCamelParts(string elementName)
		{
			// Starts a new part at every uppercase letter unless the current part is still empty.
			// For example, "leftMarginWidth" gives "left", "Margin", "Width", and "XOffset" gives
			// "X", "Offset". An empty name yields a single empty part.
			List<string> camelParts = new List<string>();
			string currentPart = string.Empty;

			for (int i = 0; i < elementName.Length; i++)
			{
				if (Char.IsUpper(elementName, i) && !(string.IsNullOrEmpty(currentPart)))
				{
					camelParts.Add(currentPart);
					currentPart = string.Empty;
				}
				currentPart += elementName[i];
			}
			camelParts.Add(currentPart);

			return camelParts.ToArray();
		}

		SourceRangeCollection GetRotatebleRangesInName(LanguageElement element, bool is180Rotate)
		{
			if (element == null) { return null; }
			SourceRange nameRange = element.NameRange;
			if (nameRange.IsEmpty) { return null; }
			string elementName = element.Name;
			if (string.IsNullOrEmpty(elementName)) { return null; }

			// Each camel part is compared whole and case-sensitively against the dictionary keys,
			// so "Left" matches but "Leftmost" does not. Its range is the part's character offset
			// added to the name's start offset. For example, in "leftMarginWidth" starting at
			// offset 10, the rotate-90 table matches "left" at 10–14 and "Width" at 20–25.
			SourceRangeCollection results = new SourceRangeCollection();
			SourceRange keyWordRange = SourceRange.Empty;

			string[] parts = GetCamelParts(elementName);
			int partStart = 0;

			foreach (string part in parts)
			{
				foreach (var entry in GetDictionary(is180Rotate))
				{
					if (string.Compare(entry.Key, part, false) == 0)
					{
						keyWordRange = new SourceRange(
							nameRange.Start.Line,
							partStart + nameRange.Start.Offset,
							nameRange.End.Line,
							partStart + entry.Key.Length + nameRange.Start.Offset
							);

						if (keyWordRange.IsEmpty) { break; }
						results.Add(keyWordRange);
						break;
					}
				}
				// Advances by the part's length whether or not it matched, so later parts keep
				// their correct offsets within the name.
				partStart += part.Length;
			}

			return results;
		}

		bool ValidBinaryOperatorType(DevExpress.SolriNex.StructuralParser.BinaryOperatorExpression element)
		{
			if (element == null) { return false; }
			return element.BinaryOperator == DevExpress.SolriNex.StructuralParser.BinaryOperatorType.Add
				|| element.BinaryOperator == DevExpress.SolriNex.StructuralParser.BinaryOperatorType.Subtract;

		}

		bool ValidUnaryOperatorType(DevExpress.SolriNex.StructuralParser.UnaryOperatorExpression element)
		{
			if (element == null) { return false; }
			return element.OperatorText == "++" || element.OperatorText == "--";
		}

		bool ValidAssignmentType(Assignment assignment)
		{
			if (assignment == null) { return false; }
			return assignment.AssignmentOperator == DevExpress.SolriNex.StructuralParser.AssignmentOperatorType.PlusEquals
				|| assignment.AssignmentOperator == DevExpress.SolriNex.StructuralParser.AssignmentOperatorType.MinusEquals;
		}

		/// <summary>
		/// Skips empty ranges and ranges that overlap one already collected. The first range found
		/// for a piece of text wins, and no two file changes cover the same characters even when
		/// the same element is reached from several selected nodes.
		/// </summary>
		static void AddRangeIfPossible(SourceRangeCollection collection, SourceRange range)
		{
			if (collection == null) { return; }
			if (!range.IsEmpty && !collection.Intersects(range))
			{
				collection.Add(range);
			}
		}

		void AddElementRange(LanguageElement element, SourceRangeCollection mainCollection, bool is180Rotate)
		{
			if (element == null || mainCollection == null) { return; }
			SourceRangeCollection nameRotatableCollection = GetRotatebleRangesInName(element, is180Rotate);
			AddElementRange(mainCollection, nameRotatableCollection, is180Rotate);
		}

		void AddElementRange(SourceRangeCollection mainCollection, SourceRangeCollection nameCollection, bool is180Rotate)
		{
			if (mainCollection == null || nameCollection == null) { return; }
			foreach (SourceRange range in nameCollection)
			{
				AddRangeIfPossible(mainCollection, range);
			}
		}

		void AddParentAssignmentRange(Assignment assignment, SourceRangeCollection collection)
		{
			if (assignment == null || collection == null) { return; }
			if (!ValidAssignmentType(assignment)) { return; }
			SourceRange assignmentOperatorRange = assignment.Operator.Range;
			AddRangeIfPossible(collection, assignmentOperatorRange);
		}

		void AddParentBinaryOperatorRange(BinaryOperatorExpression binaryOperator, SourceRangeCollection collection)
		{
			if (binaryOperator == null || collection == null) { return; }
			if (!ValidBinaryOperatorType(binaryOperator)) { return; }
			SourceRange binaryOperatorRange = binaryOperator.OperatorRange;
			AddRangeIfPossible(collection, binaryOperatorRange);
		}
		void AddParentUnaryOperatorRange(UnaryOperatorExpression unaryOperator, SourceRangeCollection collection)
		{
			if (unaryOperator == null || collection == null) { return; }
			if (!ValidUnaryOperatorType(unaryOperator)) { return; }
			SourceRange unaryOperatorRange = unaryOperator.OperatorRange;
			AddRangeIfPossible(collection, unaryOperatorRange);
		}

		/// <summary>
		/// The rotatable words in the names of the selected nodes and of the elements below them;
		/// the 180 rotation adds the operators of compound assignments, + and -, and ++ and --.
		/// </summary>
		SourceRangeCollection GetRotatableRanges(LanguageElement[] selectedNodes, bool is180Rotate)
		{
			if (selectedNodes == null) { return null; }
			SourceRangeCollection results = new SourceRangeCollection();
			foreach (LanguageElement node in selectedNodes)
			{
				// Checks the node itself and every element that ElementEnumerable yields for it.
				// Because of the overlap check in AddRangeIfPossible, an element reached twice
				// contributes its ranges only once.
				List<LanguageElement> elements = new List<LanguageElement>();
				elements.Add(node);
				foreach (LanguageElement child in new ElementEnumerable(node, true))
				{
					elements.Add(child);
				}
				foreach (LanguageElement element in elements)
				{
					AddElementRange(element, results, is180Rotate);
					// Operator ranges are gathered only for mirroring. They come from += and -=
					// assignments, binary + and -, and ++ and -- unary operators.
					if (is180Rotate)
					{
						AddParentAssignmentRange(element as Assignment, results);
						AddParentBinaryOperatorRange(element as BinaryOperatorExpression, results);
						AddParentUnaryOperatorRange(element as UnaryOperatorExpression, results);
					}
				}
			}
			return results;
		}

		bool IsAvailable(CheckContentAvailabilityEventArgs ea, bool is180Rotate)
		{
			// Selections whose Height exceeds 500 are refused before the syntax walk, which would
			// otherwise run on every availability check.
			if (ea.TextView.Selection.Height > 500) { return false; }
			if (!is180Rotate)
			{
				_90RotatebleRanges = new SourceRangeCollection();
				// Overwrites the cached 90-degree ranges that preview and painting read. A null
				// result, which comes from null selected nodes, makes the provider unavailable.
				_90RotatebleRanges = this.GetRotatableRanges(ea.SelectedNodes, is180Rotate);
				return (_90RotatebleRanges != null && _90RotatebleRanges.Count > 0);
			}
			else
			{
				_180RotatebleRanges = new SourceRangeCollection();
				_180RotatebleRanges = GetRotatableRanges(ea.SelectedNodes, is180Rotate);
				return (_180RotatebleRanges != null && _180RotatebleRanges.Count > 0);
			};
		}

		string GetChangedText(string originalText, bool is180Rotate)
		{
			// The replacement is chosen by the first entry in enumeration order whose key occurs
			// anywhere in the text, and every occurrence of that key is replaced. For example,
			// "Left" in the rotate-180 table contains only the key "Left" and becomes "Right".
			// Text containing no key yields an empty string, which callers treat as "no change".
			foreach (var entry in GetDictionary(is180Rotate))
			{
				if (originalText.Contains(entry.Key))
				{
					return originalText.Replace(entry.Key, entry.Value);
				}
			}

			return string.Empty;
		}

		DevExpress.SolriNex.Core.Replacement.FileChangeCollection GetFileChanges(SourceRangeCollection rotateRanges, TextDocument doc, bool is180Rotate)
		{
			if (rotateRanges == null || doc == null) { return null; }
			DevExpress.SolriNex.Core.Replacement.FileChangeCollection changeCollection = new DevExpress.SolriNex.Core.Replacement.FileChangeCollection();
			DevExpress.SolriNex.Core.Replacement.FileChange change = null;
			string originalText = string.Empty;
			string replacementText = string.Empty;

			// Ranges whose current text is empty or has no replacement are left out, so the
			// returned collection can be empty but is never null when both arguments are non-null.
			foreach (SourceRange range in rotateRanges)
			{
				originalText = doc.GetText(range);
				if (!string.IsNullOrEmpty(originalText))
				{
					replacementText = GetChangedText(originalText, is180Rotate);
					if (!string.IsNullOrEmpty(replacementText))
					{
						change = new DevExpress.SolriNex.Core.Replacement.FileChange(doc.FileNode.Name, range, replacementText);
						if (change != null)
						{
							changeCollection.Add(change);
						}
					}
				}
			}

			return changeCollection;
		}

		void RotateSelection(ApplyContentEventArgs ea, bool is180Rotate)
		{
			// Recomputes the ranges from the current selection instead of using the cache, so the
			// applied edits match the selection at apply time. The provider's display name becomes
			// the title of the change.
			SourceRangeCollection rotatebleRanges = GetRotatableRanges(ea.SelectedNodes, is180Rotate);
			if (rotatebleRanges == null) { return; }
			var fileChanges = GetFileChanges(rotatebleRanges, ea.TextDocument, is180Rotate);
			if (fileChanges == null || fileChanges.Count <= 0) { return; }
			string operationTitle = is180Rotate ? rpRotate180.DisplayName : rpRotate90.DisplayName;
			SolriNex.File.ApplyChanges(fileChanges, operationTitle, true);
		}

		void InvalidatePreviews(RefactoringPreviewEventArgs ea, bool is180Rotate)
		{
			// Each rectangle is widened by two space widths and one line height on every side. For
			// example, with SpaceWidth 7 and LineHeight 16 it grows by 14 px left and right and 16
			// px above and below, so the strike mark and insert symbol drawn around the range are
			// repainted too.
			SourceRangeCollection strikethroughsRanges = GetStrikesRanges(is180Rotate);
			foreach (SourceRange range in strikethroughsRanges)
			{
				Rectangle invalidationRectange = ea.TextView.GetRectangleFromRange(range);
				int hEdgesOffset = ea.TextView.SpaceWidth * 2;
				int vEdgesOffset = ea.TextView.LineHeight;
				invalidationRectange.Inflate(hEdgesOffset, vEdgesOffset);
				ea.TextView.Invalidate(invalidationRectange);
			}
		}

		void PreparePreview(PrepareContentPreviewEventArgs ea, bool is180Rotate)
		{
			TextDocument document = ea.TextDocument;
			SourceRangeCollection strikesRanges = GetStrikesRanges(is180Rotate);

			if (is180Rotate)
			{
				// Recorded before painting is hooked, so the paint handler reads the range set of
				// the provider whose preview is showing.
				_Is180Rotate = true;
			}
			else {
				_Is180Rotate = false;
			}

			DevExpress.SolriNex.UserControls.CodePreviewWindow codePreview = null;
			// Replaces any earlier list, so only the windows created here are closed by
			// HidePreview.
			_PreviewWindows = new List<DevExpress.SolriNex.UserControls.CodePreviewWindow>();
			string oldText;
			string newText;

			foreach (SourceRange range in strikesRanges)
			{
				if (!range.IsEmpty)
				{
					oldText = document.GetText(range);
					newText = GetChangedText(oldText, is180Rotate);
					codePreview = new DevExpress.SolriNex.UserControls.CodePreviewWindow();
					codePreview.InsertionPoint = range.Start;
					codePreview.AddCode(newText);
					codePreview.ShowPreview();
					_PreviewWindows.Add(codePreview);
				}
			}

			if (!_HandlingEditorForegroundPaint)
			{
				_HandlingEditorForegroundPaint = true;
				EventNexus.EditorPaintForeground += EventNexus_EditorPaintForeground;
			}

			// Forces a repaint so the newly hooked paint handler draws strike marks at once.
			InvalidatePreviews(ea, is180Rotate);
		}

		void HidePreview(HideContentPreviewEventArgs ea, bool is180Rotate)
		{
			if (_PreviewWindows == null) { return; }

			foreach (DevExpress.SolriNex.UserControls.CodePreviewWindow p in _PreviewWindows)
			{
				p.HidePreview();
			}
			// Cleared so that a repeated hide call returns early instead of hiding the same
			// windows again.
			_PreviewWindows = null;

			if (_HandlingEditorForegroundPaint)
			{
				_HandlingEditorForegroundPaint = false;
				EventNexus.EditorPaintForeground -= EventNexus_EditorPaintForeground;
			}

			// Repaints the same regions once the handler is detached, so the strike marks
			// disappear.
			InvalidatePreviews(ea, is180Rotate);
		}

		/// <summary>
		/// Each provider routes its four events to the shared methods, passing false for the
		/// 90-degree provider and true for mirroring.
		/// </summary>
		void rpRotate90_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
		{
			ea.Available = IsAvailable(ea, false);
		}

		void rpRotate180_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
		{
			ea.Available = IsAvailable(ea, true);
		}

		void rpRotate90_Apply(object sender, ApplyContentEventArgs ea)
		{
			RotateSelection(ea, false);
		}

		void rpRotate90_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
		{
			PreparePreview(ea, false);
		}

		void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea)
		{
			// Runs on every editor foreground paint while a preview is shown. For each visible
			// cached range it draws a red strikethrough over the old text and an aqua insert
			// symbol at the range's top. Both painters are disposed after every range.
			SourceRangeCollection strikesRanges = GetStrikesRanges(_Is180Rotate);
			foreach (SourceRange range in strikesRanges)
			{
				using (DevExpress.SolriNex.Core.StrikeThrough strikeThrough = new DevExpress.SolriNex.Core.StrikeThrough())
				{
					using (DevExpress.SolriNex.Core.InsertSymbol symbol = new DevExpress.SolriNex.Core.InsertSymbol())
					{
						strikeThrough.TextView = ea.TextView;
						strikeThrough.FillColor = Color.Red;
						symbol.TextView = ea.TextView;
						symbol.FillColor = Color.Aqua;
						strikeThrough.Range = range;
						strikeThrough.Paint(ea.Graphics);
						symbol.Point = range.Top;
						symbol.Paint(ea.Graphics);
					}
				}
			}
		}

		void rpRotate90_HidePreview(object sender, HideContentPreviewEventArgs ea)
		{
			HidePreview(ea, false);
		}

		void rpRotate180_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
		{
			PreparePreview(ea, true);
		}

		void rpRotate180_HidePreview(object sender, HideContentPreviewEventArgs ea)
		{
			HidePreview(ea, true);
		}

		void rpRotate180_Apply(object sender, ApplyContentEventArgs ea)
		{
			RotateSelection(ea, true);
		}

        public RotatePlugIn()
			: base()
		{
			// The component is initialized by a call to the InitializeComponent method.
			InitializeComponent();
		}

		/// Required by the Visual Designer
		private IContainer components = null;

		/// <summary>
		/// Created and wired to the handlers above by InitializeComponent, which the constructor
		/// calls; their DisplayName is also used as the title of an applied change.
		/// </summary>
		private DevExpress.SolriNex.Core.CodeProvider rpRotate90;
		private DevExpress.SolriNex.Core.CodeProvider rpRotate180;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Disposes the container that owns both code providers, since InitializeComponent
			// creates them with that container.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support. 
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.rpRotate90 = new DevExpress.SolriNex.Core.CodeProvider(this.components);
			this.rpRotate180 = new DevExpress.SolriNex.Core.CodeProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpRotate90)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rpRotate180)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpRotate90
			// 
			this.rpRotate90.ActionHintText = "Rotate90Degrees";
			this.rpRotate90.AutoActivate = true;
			this.rpRotate90.AutoUndo = false;
			this.rpRotate90.Description = "Modifies code working in two-dimensional coordinate space so it operates at a 90" +
				"-degree shift.";
			this.rpRotate90.DisplayName = "Rotate 90 Degrees";
			this.rpRotate90.ProviderName = "Rotate 90 Degrees";
			this.rpRotate90.Register = true;
			this.rpRotate90.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpRotate90_Apply);
			this.rpRotate90.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpRotate90_HidePreview);
			this.rpRotate90.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpRotate90_CheckAvailability);
			this.rpRotate90.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpRotate90_PreparePreview);
			// 
			// rpRotate180
			// 
			this.rpRotate180.ActionHintText = "Mirror Code";
			this.rpRotate180.AutoActivate = true;
			this.rpRotate180.AutoUndo = false;
			this.rpRotate180.Description = "Modifies code working in two-dimensional coordinate space so it operates at a 180" +
				"-degree shift.";
			this.rpRotate180.DisplayName = "Mirror Code";
			this.rpRotate180.ProviderName = "Mirror Code";
			this.rpRotate180.Register = true;
			this.rpRotate180.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpRotate180_Apply);
			this.rpRotate180.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpRotate180_HidePreview);
			this.rpRotate180.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpRotate180_CheckAvailability);
			this.rpRotate180.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpRotate180_PreparePreview);
			((System.ComponentModel.ISupportInitialize)(this.rpRotate90)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rpRotate180)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion
	}
}
