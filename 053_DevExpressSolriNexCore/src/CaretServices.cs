using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using EnvDTE;
using TextPoint = EnvDTE.TextPoint;

using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Interop;
using DevExpress.ZenmeRix.Win32;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.VSCore;
using DevExpress.SolriNex.Win32;
using DevExpress.SolriNex.Common;

using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.Data;
using DevExpress.ZenmeRix.Controls;
using Microsoft.VisualStudio.TextManager.Interop;

namespace DevExpress.SolriNex.Core
{
	#region FAQ
	//FAQ: How do I move the caret?
	//A:   SolriNex.Caret.MoveTo(...) You can move the caret using a line and
	//     offset, an absolute position in a document, or a SourcePoint.

	//FAQ: How do I insert text?
	//A:   SolriNex.Caret.Insert(...) You can insert text at the caret position.
	//     The caret will be moved after the text.

	//FAQ: How do I delete text?
	//A:   SolriNex.Caret.DeleteRight/SolriNex.Caret.DeleteLeft

	//FAQ: How do I determine if the caret is inside a string?
	//A:   SolriNex.Caret.InsideString

	//FAQ: How do I determine if the caret is inside a comment?
	//A:   SolriNex.Caret.InsideComment

	//FAQ: How do I find out the surrounding text?
	//A:   SolriNex.Caret.GetSurroundingText(...)
	#endregion

	/// <summary>
	/// Represents the Caret Service of the IDE.
	/// A "caret" is the technical name for the text I-Beam cursor in the IDE.
	/// </summary>
	public sealed class CaretServices : Service
	{
		#region Fields
		/// <summary>
		/// Cached caret SourcePoint. It is valid only while _CaretSourcePointValid is set, and
		/// CaretMoved clears that flag on every caret move.
		/// </summary>
		private SourcePoint _CaretSourcePoint;
		private bool _CaretSourcePointValid;

		/// <summary>
		/// Each On* value below is paired with a Valid flag. The value is computed lazily on first
		/// read and reused until CaretMoved clears the flag. Any new cached value must also be
		/// reset in CaretMoved, or it will go stale after the caret moves.
		/// </summary>
		private bool _OnDeclaration;
		private bool _OnDeclarationValid;
		private bool _OnDeclarationName;
		private bool _OnDeclarationNameValid;
		private bool _OnDeclarationType;
		private bool _OnDeclarationTypeValid;
		private bool _OnDeclarationVisibility;
		private bool _OnDeclarationVisibilityValid;
		private bool _OnDeclarationStartToken;
		private bool _OnDeclarationStartTokenValid;

		private bool _OnMethod;
		private bool _OnMethodValid;
		private bool _OnMethodName;
		private bool _OnMethodNameValid;
		private bool _OnMethodType;
		private bool _OnMethodTypeValid;
		private bool _OnMethodVisibility;
		private bool _OnMethodVisibilityValid;

		private bool _OnProperty;
		private bool _OnPropertyValid;
		private bool _OnPropertyName;
		private bool _OnPropertyNameValid;
		private bool _OnPropertyType;
		private bool _OnPropertyTypeValid;
		private bool _OnPropertyVisibility;
		private bool _OnPropertyVisibilityValid;
		#endregion
		#region Internals
		internal CaretServices()
		{
		}
		#endregion
		#region Service members
		/// <exclude/>
		protected internal override void InitializeService(InitializeCause cause)
		{
			base.InitializeService(cause);
			// The caches in this class only stay correct while this handler is attached, because
			// EventNexus_CaretMoved is the only place that invalidates them.
			EventNexus.CaretMoved += new CaretMovedEventHandler(EventNexus_CaretMoved);
		}
		/// <exclude/>
		protected internal override void FinalizeService(FinalizeCause cause)
		{
			// Removing a new delegate instance works because delegates compare equal by target and
			// method, so this detaches the handler added in InitializeService.
			EventNexus.CaretMoved -= new CaretMovedEventHandler(EventNexus_CaretMoved);
			base.FinalizeService(cause);
		}
		/// <exclude/>
		protected internal override string Name { get { return "Caret"; } }
		#endregion
		#region DTE
		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal EnvDTE.EditPoint CreateCaretEditPoint()
		{
			// Builds an EnvDTE edit point at the active end of the current selection, which is
			// where the caret sits. The result is null when there is no active text document or no
			// selection.
			TextDocument document = SolriNex.Documents.ActiveTextDocument;
			if (document == null)
				return null;
			EnvDTE.TextSelection selection = document.TextDocumentObject.Selection;
			if (selection != null)
				return selection.ActivePoint.CreateEditPoint();
			return null;
		}

		#endregion
		#region Non-Moving Methods

		/// <summary>
		/// Delete a number of characters to the left of the caret
		/// </summary>
		/// <param name="count">Number of characters to delete</param>
		public void DeleteLeft(int count)
		{
			// Every editing and moving member below does nothing when there is no active text
			// view, so callers get no error and no change.
			TextView active = SolriNex.TextViews.Active;
			if (active == null)
				return;
			active.Caret.DeleteLeft(count);
		}
		/// <summary>
		/// Delete a number of characters to the right of the caret
		/// </summary>
		/// <param name="count">Number of characters to delete</param>
		public void DeleteRight(int count)
		{
			TextView active = SolriNex.TextViews.Active;
			if (active == null)
				return;
			active.Caret.DeleteRight(count);
		}
		/// <summary>
		/// Deletes white space to the left of the caret.
		/// </summary>
		public int DeleteLeftWhiteSpace()
		{
			TextView active = SolriNex.TextViews.Active;
			if (active == null)
				return 0;
			return active.Caret.DeleteLeftWhiteSpace();
		}
		/// <summary>
		/// Deletes white space to the right of the caret.
		/// </summary>
		public int DeleteRightWhiteSpace()
		{
			TextView active = SolriNex.TextViews.Active;
			if (active == null)
				return 0;
			return active.Caret.DeleteRightWhiteSpace();
		}
		/// <summary>
		/// Determines the character at the caret, as well as its surronding neighbors
		/// </summary>
		/// <param name="leftChar">Character to the left of the caret</param>
		/// <param name="rightChar">Character to the right of the caret</param>
		public void GetSurroundingCharacters(out char leftChar, out char rightChar)
		{
			// With no active view, both characters come back as '\0' rather than leaving the out
			// parameters unassigned.
			TextView active = SolriNex.TextViews.Active;
			if (active == null)
			{
				leftChar = '\0';
				rightChar = '\0';
				return;
			}
			active.Caret.GetSurroundingChars(out leftChar, out rightChar);
		}
		/// <summary>
		/// Determines the text at the caret, as well as its surronding neighbors
		/// </summary>
		/// <param name="leftText">Text to the left of the caret</param>
		/// <param name="rightText">Text to the right of the caret</param>
		public void GetSurroundingText(out string leftText, out string rightText)
		{
			// With no active view, both texts come back as empty strings.
			TextView active = SolriNex.TextViews.Active;
			if (active == null)
			{
				leftText = string.Empty;
				rightText = string.Empty;
				return;
			}
			active.Caret.GetSurroundingText(out leftText, out rightText);
		}
		/// <summary>
		/// Determines the text at the caret, as well as its surronding neighbors
		/// in a given area. 
		/// </summary>
		/// <param name="startPoint">Start of the area to search</param>
		/// <param name="endPoint">End of the area to search</param>
		/// <param name="leftText">Text to the left of the caret</param>
		/// <param name="rightText">Text to the right of the caret</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void GetSurroundingText(SourcePoint startPoint, SourcePoint endPoint, out string leftText, out string rightText)
		{
			TextView active = SolriNex.TextViews.Active;
			if (active == null)
			{
				leftText = string.Empty;
				rightText = string.Empty;
				return;
			}
			active.Caret.GetSurroundingText(startPoint, endPoint, out leftText, out rightText);
		}
		/// <summary>
		/// Insert characters to the left of the caret</summary>
		/// <param name="ch">Character to insert</param>
		/// <param name="moveCaret">True if the caret should be moved after the inserted text.
		/// False if it should remain in place.</param>
		public void Insert(char ch, bool moveCaret)
		{
			// Inserts at the caret of the active view and passes moveCaret on to the caret call.
			TextView active = SolriNex.TextViews.Active;
			if (active == null)
				return;
			active.Caret.Insert(ch, moveCaret);
		}
		/// <summary>
		/// Insert characters to the left of the caret
		/// </summary>
		/// <param name="ch">Character to insert</param>
		public void Insert(char ch)
		{
			TextView active = SolriNex.TextViews.Active;
			if (active == null)
				return;
			active.Caret.Insert(ch);
		}
		/// <summary>
		/// Insert text to the left of the caret
		/// </summary>
		/// <param name="text">Text to insert</param>
		/// <param name="moveCaret">True if the caret should be moved after the inserted text.
		/// False if it should remain in place.</param>
		public void Insert(string text, bool moveCaret)
		{
			TextView active = SolriNex.TextViews.Active;
			if (active == null)
				return;
			active.Caret.Insert(text, moveCaret);
		}
		/// <summary>
		/// Insert text to the left of the caret
		/// </summary>
		/// <param name="text">Text to insert</param>
		public void Insert(string text)
		{
			TextView active = SolriNex.TextViews.Active;
			if (active == null)
				return;
			active.Caret.Insert(text);
		}
		/// <summary>
		/// Determines if the caret is deep in parenthesis that lay inside the given block.
		/// </summary>
		/// <param name="startPoint">SourcePoint set at the start of the block.</param>
		/// <param name="endPoint">SourcePoint set at the end of the block.</param>
		/// <returns>True is the caret is determined to be deep within a set of parens</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool InsideParensInBlock(SourcePoint startPoint, SourcePoint endPoint)
		{
			// The parens test only sees the text inside the given block around the caret, so
			// parentheses outside startPoint and endPoint are ignored.
			string leftText, rightText;
			this.GetSurroundingText(startPoint, endPoint, out leftText, out rightText);
			return SolriNex.StrUtil.InsideParens(leftText, rightText);
		}
		#endregion
		#region Moving Methods
		/// <summary>
		/// Move to a particular document text position, optionally extending the selection to the point.
		/// This is the preferred method to call.
		/// </summary>
		/// <param name="point">A TextPoint that describes the location to move to.</param>
		/// <param name="extend">true if the selection should be extended.</param>
		public void MoveTo(TextPoint point, bool extend)
		{
			TextView active = SolriNex.TextViews.Active;
			if (active == null)
				return;
			active.Caret.MoveTo(point, extend);
		}
		/// <summary>
		/// Move to a particular document text position.
		/// This is the preferred method to call.
		/// </summary>
		/// <param name="point">A TextPoint that describes the location to move to.</param>
		public void MoveTo(TextPoint point)
		{
			this.MoveTo(point, false);
		}
		/// <summary>
		/// Move to a particular document text position, optionally extending the selection to the point.
		/// This is the preferred method to call.
		/// </summary>
		/// <param name="point">A SourcePoint that describes the location to move to.</param>
		/// <param name="extend">true if the selection should be extended.</param>
		public void MoveTo(SourcePoint point, bool extend)
		{
			TextView active = SolriNex.TextViews.Active;
			if (active == null)
				return;
			active.Caret.MoveTo(point, extend);
		}
		/// <summary>
		/// Move to a particular document text position.
		/// This is the preferred method to call.
		/// </summary>
		/// <param name="point">A SourcePoint that describes the location to move to.</param>
		public void MoveTo(SourcePoint point)
		{
			this.MoveTo(point, false);
		}
		/// <summary>
		/// Move to an offset char within a certain line, optionally extending the selection to the location.
		/// Values passed for Lines and Offsets should follow a 1 based order. In other words, the topmost
		/// line in a document would is line # 1 and the left-most character in a line is offset #1.
		/// </summary>
		/// <param name="line">A 1-based Line number.</param>
		/// <param name="column">A 1-based column offset.</param>
		/// <param name="extend">true if the selection should be extended.</param>
		public void MoveTo(int line, int column, bool extend)
		{
			TextView active = SolriNex.TextViews.Active;
			if (active == null)
				return;
			active.Caret.MoveTo(line, column, extend);
		}
		/// <summary>
		/// Move to an offset char within a certain line, optionally extending the selection to the location.
		/// Values passed for Lines and Offsets should follow a 1 based order. In other words, the topmost
		/// line in a document would is line # 1 and the left-most character in a line is offset #1.
		/// </summary>
		/// <param name="line">A 1-based Line number.</param>
		/// <param name="column">A 1-based column offset.</param>
		public void MoveTo(int line, int column)
		{
			this.MoveTo(line, column, false);
		}
		/// <summary>
		/// Move to an absolute position in the active document, optionally extending the selection to the point.
		/// </summary>
		/// <param name="position">Absolute position in the active document.</param>
		/// <param name="extend">true if the selection should be extended.</param>
		public void MoveTo(int position, bool extend)
		{
			TextView active = SolriNex.TextViews.Active;
			if (active == null)
				return;
			active.Caret.MoveTo(position, extend);
		}
		/// <summary>
		/// Move to an absolute position in the active document.
		/// </summary>
		/// <param name="position">Absolute position in the active document.</param>
		public void MoveTo(int position)
		{
			this.MoveTo(position, false);
		}
		/// <summary>
		/// Move left a certain number of characters.
		/// </summary>
		/// <param name="numChars">Number of characters to move left.</param>
		public void MoveLeft(int numChars)
		{
			TextView active = SolriNex.TextViews.Active;
			if (active == null)
				return;
			active.Caret.MoveLeft(numChars);
		}
		/// <summary>
		/// Move right a certain number of characters.
		/// </summary>
		/// <param name="numChars">Number of characters to move right.</param>
		public void MoveRight(int numChars)
		{
			TextView active = SolriNex.TextViews.Active;
			if (active == null)
				return;
			active.Caret.MoveRight(numChars);
		}
		/// <summary>
		/// Move to the end of the current line.
		/// </summary>
		public void MoveToEndOfLine()
		{
			TextView active = SolriNex.TextViews.Active;
			if (active == null)
				return;
			active.Caret.MoveToEndOfLine();
		}
		/// <summary>
		/// Move to the start of the current line.
		/// </summary>
		public void MoveToStartOfLine()
		{
			TextView active = SolriNex.TextViews.Active;
			if (active == null)
				return;
			active.Caret.MoveToStartOfLine();
		}
		/// <summary>
		/// If the caret is in visual studio's "virtual space", this method will
		/// insert spaces and tabs as needed to physically move the cursor to where 
		/// it visually is.
		/// </summary>
		public void MoveOutOfVirtualSpace()
		{
			TextView active = SolriNex.TextViews.Active;
			if (active == null)
				return;
			active.Caret.MoveOutOfVirtualSpace();
		}
		#endregion
		#region Display Methods
		/// <summary>
		/// Hides the caret, but does not change its blink state.
		/// </summary>
		public void Hide()
		{
			// Works on the native caret directly and does not depend on an active text view.
			NativeMethods.HideCaret();
		}
		/// <summary>
		/// Returns the caret's position in the active view to it's blink
		/// state before Hide() was called.
		/// </summary>
		public void Show()
		{
			NativeMethods.ShowCaret();
		}
		#endregion
		#region InCodeSnippetField
		/// <summary>
		/// Treats the span as inclusive at both ends and accepts spans given end-first by swapping
		/// them into start-to-end order. For example, a span from (3,10) to (5,4) contains line 4
		/// at any index, contains (3,10) and (5,4), but not (3,9) or (5,5).
		/// </summary>
		private bool TextSpanContains(Microsoft.VisualStudio.TextManager.Interop.TextSpan span, int line, int index)
		{
			int startLine = span.iStartLine;
			int startIndex = span.iStartIndex;
			int endLine = span.iEndLine;
			int endIndex = span.iEndIndex;
			// A span whose end comes before its start is swapped so the four range tests below
			// only have to handle ordered spans.
			if ((endLine < startLine) || ((endLine == startLine) && (endIndex < startIndex)))
			{
				int tempLine = startLine;
				int tempIndex = startIndex;
				startLine = endLine;
				startIndex = endIndex;
				endLine = tempLine;
				endIndex = tempIndex;
			}

			// From here, a point is outside if its line is before the start or after the end, or
			// if it lies on a boundary line beyond the boundary index.
			if (startLine > line)
				return false;

			if (endLine < line)
				return false;

			if ((startLine == line) && (startIndex > index))
				return false;

			if ((endLine == line) && (endIndex < index))
				return false;

			return true;
		}
		/// <summary>
		/// Looks through every marker of one type in the whole buffer and reports whether any
		/// current marker span covers the given line and column. Line and column use the same
		/// zero-based coordinates as the text manager's TextSpan, so callers must not pass the
		/// one-based values used by MoveTo.
		/// </summary>
		private bool CheckMarkerType(Microsoft.VisualStudio.TextManager.Interop.MARKERTYPE type, int line, int column, IVsTextLines buffer)
		{ 

			// A null buffer is a caller error and throws. A failed enumeration, an empty
			// enumeration or a missing enumerator simply means no marker was found.
			if (buffer == null)
				throw new ArgumentNullException("buffer");

			IVsEnumLineMarkers enumLineMarkers;
			// The all-zero range together with the flag value asks the buffer for markers of this
			// type across the whole buffer, not just near the caret.
			int hr = buffer.EnumMarkers(0, 0, 0, 0, (int) type, 1u, out enumLineMarkers);
			if (HResult.Failed(hr) || enumLineMarkers == null)
				return false;

			int markerCount;
			hr = enumLineMarkers.GetCount(out markerCount);
			if (HResult.Failed(hr) || markerCount <= 0)
				return false;

			// The count is read once before the loop, so at most that many markers are visited. A
			// failed fetch skips that slot instead of ending the search.
			for (int i = 0; i < markerCount; i++)
			{
				Microsoft.VisualStudio.TextManager.Interop.IVsTextLineMarker marker;
				hr = enumLineMarkers.Next(out marker);
				if (HResult.Failed(hr) || enumLineMarkers == null)
					continue;
				// GetCurrentSpan fills a caller-supplied array, so a one-element array is enough
				// to receive the single span of this marker.
				Microsoft.VisualStudio.TextManager.Interop.TextSpan[] markerSpans = new Microsoft.VisualStudio.TextManager.Interop.TextSpan[1];
				marker.GetCurrentSpan(markerSpans);
				// Returns on the first covering marker. Overlapping markers do not change the
				// result.
				if (TextSpanContains(markerSpans[0], line, column))
					return true;
			}

			return false;
		}
		/// <summary>
		/// Returns true if the caret is inside a code snippet field. Generally defined as a greyed out block with a blue border.
		/// </summary>
		public bool InCodeSnippetField()
		{
			var vsVer = SolriNex.VSSettings.VisualStudioVersion;
			// Versions older than the one checked here always report false without touching the
			// text manager.
			if (!SolriNex.VSSettings.VersionAtLeast(VisualStudioVersion.VS2005))
				return false;

            IVsTextView activeView;
            // Works on the text manager's own active view and caret, not on
            // SolriNex.TextViews.Active, so the line and column here are zero-based.
            int hr = VisualStudioServices.VsTextManager.GetActiveView(Unmanaged.TrueAsInt32, null, out activeView);
            if (HResult.Failed(hr) || activeView == null)
                return false;

            IVsTextLines buffer;
            hr = activeView.GetBuffer(out buffer);
            if (HResult.Failed(hr) || buffer == null)
                return false;

            int line;
            int column;
            // GetCaretPos gives zero-based line and column values, which match the TextSpan
            // coordinates compared in TextSpanContains.
            hr = activeView.GetCaretPos(out line, out column);
            if (HResult.Failed(hr))
                return false;

            // Check for snippet marker types
            if (CheckMarkerType((Microsoft.VisualStudio.TextManager.Interop.MARKERTYPE) 16, line, column, buffer))
                return true;
            if (CheckMarkerType((Microsoft.VisualStudio.TextManager.Interop.MARKERTYPE)32, line, column, buffer))
                return true;
            if (CheckMarkerType((Microsoft.VisualStudio.TextManager.Interop.MARKERTYPE)15, line, column, buffer))
                return true;
            if (CheckMarkerType((Microsoft.VisualStudio.TextManager.Interop.MARKERTYPE)26, line, column, buffer))
                return true;

            // No markers -- we're not in a snippet
            return false;
        }
        #endregion

        #region Properties
        /// <summary>
		/// Edit point describing the caret.
		/// </summary>
		[Obsolete("Do not use -- deprecated"), EditorBrowsable(EditorBrowsableState.Never)]
		public EnvDTE.EditPoint Active { get { return this.CreateCaretEditPoint(); } }
		/// <summary>
		/// The active document line number where the caret is positioned
		/// </summary>
		public int Line
		{
			// Returns -1 when there is no active view, so callers should check for a negative
			// value before using it as a line number.
			get
			{
				TextView active = SolriNex.TextViews.Active;
				if (active == null)
					return -1;
				return active.Caret.Line;
			}
		}
		/// <summary>
		/// The absolute character position of the caret in the active text document.
		/// </summary>
		public int Offset
		{
			// Returns -1 when there is no active view.
			get
			{
				TextView active = SolriNex.TextViews.Active;
				if (active == null)
					return -1;
				return active.Caret.Offset;
			}
		}
		/// <summary>
		/// Structural parser's SourcePoint describing the caret.
		/// </summary>
		public SourcePoint SourcePoint
		{
			get
			{
				// After the first read, the same point is returned until the caret moves, even if
				// the text view changes in between.
				if (_CaretSourcePointValid)
					return _CaretSourcePoint;
                TextView active = SolriNex.TextViews.Active;
                // With no active view, SourcePoint.Empty is cached and stays in place until the
                // next caret move clears it.
                if (active == null)
                    _CaretSourcePoint = SourcePoint.Empty;
                else
                    _CaretSourcePoint = active.Caret.SourcePoint;
				_CaretSourcePointValid = true;
				return _CaretSourcePoint;
			}
		}

        public int ViewColumn
        {
            get
            {
                // Returns -1 when there is no active view.
                TextView active = SolriNex.TextViews.Active;
                if (active == null)
                    return -1;
                return active.Caret.ViewColumn;
            }
        }
        /// <summary>
		/// True if the caret is at the end of an identifier
		/// "cat|"
		/// </summary>
		public bool AtEndOfWord
		{
			get
			{
				// True when the left character can continue an identifier and the right one
				// cannot. For example, in "cat|(" the left character is 't' and the right one is
				// '('.
				char chBefore;
				char chAfter;
                this.GetSurroundingCharacters(out chBefore, out chAfter);
                return (SolriNex.Language.IsTrailingIdentifierChar(chBefore)) && (!SolriNex.Language.IsTrailingIdentifierChar(chAfter));
			}
		}
		/// <summary>
		/// True if the caret is at the start of an identifier
		/// "|cat"
		/// </summary>
		public bool AtStartOfWord
		{
			get
			{
				// The mirror of AtEndOfWord. For example, in " |cat" the right character is 'c'
				// and the left one is a space.
				char chBefore;
				char chAfter;
                this.GetSurroundingCharacters(out chBefore, out chAfter);
                return (SolriNex.Language.IsTrailingIdentifierChar(chAfter)) && (!SolriNex.Language.IsTrailingIdentifierChar(chBefore));
			}
		}
		/// <summary>
		/// True if the caret is inside of, or at the end of a compiler directive
		/// </summary>
		public bool AtCompilerDirective
		{
			get
			{
                // Matches only a directive's first or last line, so a caret on a middle line of a
                // directive spanning several lines is not reported.
                CompilerDirectiveCollection directives = SolriNex.Source.CompilerDirectives;
				if (directives == null || directives.Count == 0)
					return false;
				int caretLine = this.Line;
                foreach (CompilerDirective directive in directives)
					if (directive.StartLine == caretLine || directive.EndLine == caretLine)
						return true;
				return false;
			}
		}
		/// <summary>
		/// The position of the caret in physical screen coordinates.
		/// </summary>
		public Point ScreenPosition
		{
			get
			{
				// The native caret position is in client coordinates. It is converted to screen
				// coordinates only when the active view has a window handle, and is returned
				// unconverted otherwise. Where user32 is missing, the caret is where the active view shows it.
				TextView active = SolriNex.TextViews.Active;
				POINT resultPoint;
				try
				{
					resultPoint = NativeMethods.CaretPos;
				}
				catch (TypeLoadException) when (active != null)
				{
					return active.GetScreenPoint(active.Caret.SourcePoint);
				}

				if (active != null && active.Handle != IntPtr.Zero)
					return resultPoint.ClientToScreen(active);
				else
					return resultPoint;
			}
		}
		/// <summary>
		/// True if the caret is inside code
		/// </summary>
		public bool InsideCode { get { return SolriNex.Language.IsCode(this.Location); } }
		/// <summary>
		/// True if the caret is inside a comment
		/// </summary>
		public bool InsideComment { get { return SolriNex.Language.IsComment(this.Location); } }
		/// <summary>
		/// True if the caret is inside an XML Doc Comment
		/// </summary>
		public bool InsideXmlDocComment { get { return this.Location == CaretLocation.InDocComment; } }
		/// <summary>
		/// Determines whether the caret is nested deep in parens.
		/// </summary>
		public bool InsideParens
		{
			get
			{
				string leftText, rightText;
				GetSurroundingText(out leftText, out rightText);
				return SolriNex.StrUtil.InsideParens(leftText, rightText);
			}
		}
		/// <summary>
		/// True if the caret is inside a string
		/// </summary>
		public bool InsideString { get { return SolriNex.Language.IsString(Location); } }
		/// <summary>
		/// True if the caret is in virtual space.
		/// </summary>
		public bool InsideVirtualSpace
		{
			get
			{
				TextView active = SolriNex.TextViews.Active;
				if (active == null)
					return false;
				return active.Caret.InsideVirtualSpace;
			}
		}

		/// <summary>
		/// Describes the caret location within a document
		/// Values are reflected from the .Language Service
		/// </summary>
		public CaretLocation Location
		{
			// Not cached. Each read asks the language service again, so InsideCode, InsideComment
			// and InsideString each do a fresh lookup.
			get { return SolriNex.Language.GetCaretLocation(); }
		}

		/// <summary>
		/// True if the caret is on an empty line.
		/// </summary>
		public bool OnEmptyLine
		{
			get
			{
				TextView active = SolriNex.TextViews.Active;
				if (active == null)
					return false;
				return active.Caret.OnEmptyLine;
			}
		}
        /// <summary>
        /// Returns tre if the caret is placed anywhere inside a variable declaration.
        /// </summary>
        public bool OnDeclaration
        {
            get
            {
                // Uses the active declaration as reported by the source service. Its cached result
                // is cleared only by a caret move.
                if (!_OnDeclarationValid)
                {
                    BaseVariable variable = SolriNex.Source.ActiveDeclaration;
                    _OnDeclaration = variable != null;
                    _OnDeclarationValid = true;
                }
                return _OnDeclaration;
            }
        }
        /// <summary>
        /// Returns tre if the caret is placed inside a variable's name.
        /// </summary>
        public bool OnDeclarationName
        {
            get
            {
                if (!_OnDeclarationNameValid)
                {
                    BaseVariable variable = SolriNex.Source.ActiveDeclaration;
                    // Compares the name range against the cached caret SourcePoint, so both caches
                    // refresh together on the next caret move.
                    _OnDeclarationName = variable != null && variable.NameRange.Contains(this.SourcePoint);
                    _OnDeclarationNameValid = true;
                }
                return _OnDeclarationName;
            }
        }
        /// <summary>
        /// Returns tre if the caret is placed inside a variable's type.
        /// </summary>
        public bool OnDeclarationType
        {
            get
            {
                if (!_OnDeclarationTypeValid)
                {
                    BaseVariable variable = SolriNex.Source.ActiveDeclaration;
                    _OnDeclarationType = variable != null && variable.TypeRange.Contains(this.SourcePoint);
                    _OnDeclarationTypeValid = true;
                }
                return _OnDeclarationType;
            }
        }
        /// <summary>
        /// Returns tre if the caret is placed inside a variable's visibility keyword.
        /// </summary>
        public bool OnDeclarationVisibility
        {
            get
            {
                if (!_OnDeclarationVisibilityValid)
                {
                    BaseVariable variable = SolriNex.Source.ActiveDeclaration;
                    _OnDeclarationVisibility = variable != null && variable.VisibilityRange.Contains(this.SourcePoint);
                    _OnDeclarationVisibilityValid = true;
                }
                return _OnDeclarationVisibility;
            }
        }
        /// <summary>
        /// Returns tre if the caret is placed inside a variable's start token.
        /// </summary>
        public bool OnDeclarationStartToken
        {
            get
            {
                if (!_OnDeclarationStartTokenValid)
                {
                    BaseVariable variable = SolriNex.Source.ActiveDeclaration;
                    // The start-word range is requested before the null check on the variable. The
                    // result is still false whenever the variable is null.
                    SourceRange startTokenRange = SolriNex.Source.GetStartWordRange(variable);
                    _OnDeclarationStartToken = variable != null && startTokenRange.Contains(this.SourcePoint);
                    _OnDeclarationStartTokenValid = true;
                }
                return _OnDeclarationStartToken;
            }
        }

        /// <summary>
        /// Returns tre if the caret is placed anywhere inside a method's signature.
        /// </summary>
        public bool OnMethod
        {
            get
            {
                if (!_OnMethodValid)
                {
                    // True whenever there is an active method, whether or not the caret is on a
                    // specific part of it.
                    Method method = SolriNex.Source.ActiveMethod;
                    _OnMethod = method != null;
                    _OnMethodValid = true;
                }
                return _OnMethod;
            }
        }
        /// <summary>
        /// Returns tre if the caret is placed inside a method's name.
        /// </summary>
        public bool OnMethodName
        {
            get
            {
                if (!_OnMethodNameValid)
                {
                    Method method = SolriNex.Source.ActiveMethod;
                    _OnMethodName = method != null && method.NameRange.Contains(this.SourcePoint);
                    _OnMethodNameValid = true;
                }
                return _OnMethodName;
            }
        }
        /// <summary>
        /// Returns tre if the caret is placed inside a method's type.
        /// </summary>
        public bool OnMethodType
        {
            get
            {
                if (!_OnMethodTypeValid)
                {
                    Method method = SolriNex.Source.ActiveMethod;
                    _OnMethodType = method != null && method.TypeRange.Contains(this.SourcePoint);
                    _OnMethodTypeValid = true;
                }
                return _OnMethodType;
            }
        }
        /// <summary>
        /// Returns tre if the caret is placed inside a method's visibility keyword.
        /// </summary>
        public bool OnMethodVisibility
        {
            get
            {
                if (!_OnMethodVisibilityValid)
                {
                    Method method = SolriNex.Source.ActiveMethod;
                    _OnMethodVisibility = method != null && method.VisibilityRange.Contains(this.SourcePoint);
                    _OnMethodVisibilityValid = true;
                }
                return _OnMethodVisibility;
            }
        }

        /// <summary>
        /// Returns tre if the caret is placed anywhere inside a property's signature.
        /// </summary>
        public bool OnProperty
        {
            get
            {
                if (!_OnPropertyValid)
                {
                    // True whenever there is an active property, whether or not the caret is on a
                    // specific part of it.
                    StructuralParser.Property property = SolriNex.Source.ActiveProperty;
                    _OnProperty = property != null;
                    _OnPropertyValid = true;
                }
                return _OnProperty;
            }
        }
        /// <summary>
        /// Returns tre if the caret is placed inside a property's name.
        /// </summary>
        public bool OnPropertyName
        {
            get
            {
                if (!_OnPropertyNameValid)
                {
                    StructuralParser.Property property = SolriNex.Source.ActiveProperty;
                    _OnPropertyName = property != null && property.NameRange.Contains(this.SourcePoint);
                    _OnPropertyNameValid = true;
                }
                return _OnPropertyName;
            }
        }
        /// <summary>
        /// Returns tre if the caret is placed inside a property's type.
        /// </summary>
        public bool OnPropertyType
        {
            get
            {
                if (!_OnPropertyTypeValid)
                {
                    StructuralParser.Property property = SolriNex.Source.ActiveProperty;
                    _OnPropertyType = property != null && property.TypeRange.Contains(this.SourcePoint);
                    _OnPropertyTypeValid = true;
                }
                return _OnPropertyType;
            }
        }
        /// <summary>
        /// Returns tre if the caret is placed inside a property's visibility keyword.
        /// </summary>
        public bool OnPropertyVisibility
        {
            get
            {
                if (!_OnPropertyVisibilityValid)
                {
                    StructuralParser.Property property = SolriNex.Source.ActiveProperty;
                    _OnPropertyVisibility = property != null && property.VisibilityRange.Contains(this.SourcePoint);
                    _OnPropertyVisibilityValid = true;
                }
                return _OnPropertyVisibility;
            }
        }


		/// <summary>
		/// Character to the left of the caret.
		/// </summary>
		public char LeftChar
		{
			get
			{
				// Returns char.MinValue when there is no active view.
				TextView active = SolriNex.TextViews.Active;
				if (active == null)
					return char.MinValue;
				return active.Caret.LeftChar;
			}
		}
		/// <summary>
		/// Text to the left of the caret.
		/// </summary>
		public string LeftText
		{
			get
			{
				// Returns an empty string when there is no active view.
				TextView active = SolriNex.TextViews.Active;
				if (active == null)
					return string.Empty;
				return active.Caret.LeftText;
			}
		}
		/// <summary>
		/// Character to the right of the caret.
		/// </summary>
		public char RightChar
		{
			get
			{
				TextView active = SolriNex.TextViews.Active;
				if (active == null)
					return char.MinValue;
				return active.Caret.RightChar;
			}
		}
		/// <summary>
		/// Text to the right of the caret.
		/// </summary>
		public string RightText
		{
			get
			{
				TextView active = SolriNex.TextViews.Active;
				if (active == null)
					return string.Empty;
				return active.Caret.RightText;
			}
		}
		#endregion
		#region Caret Events And Dirty Flags
		/// <summary>
		/// Clears every cache flag so the next read of SourcePoint or any On* property recomputes
		/// against the new caret position. The cached values themselves are left in place and are
		/// simply ignored until they are recomputed.
		/// </summary>
		private void CaretMoved()
		{
			_CaretSourcePointValid = false;

			_OnDeclarationValid = false;
			_OnDeclarationNameValid = false;
			_OnDeclarationTypeValid = false;
			_OnDeclarationVisibilityValid = false;
            _OnDeclarationStartTokenValid = false;

			_OnMethodValid = false;
			_OnMethodNameValid = false;
			_OnMethodTypeValid = false;
			_OnMethodVisibilityValid = false;

			_OnPropertyValid = false;
			_OnPropertyNameValid = false;
			_OnPropertyTypeValid = false;
			_OnPropertyVisibilityValid = false;
		}
		private void EventNexus_CaretMoved(CaretMovedEventArgs ea)
		{
			CaretMoved();
		}
		#endregion

		#region Deprecated

        /// <summary>
        /// Forwards to ViewColumn, so it also returns -1 when there is no active view.
        /// </summary>
        [Obsolete("Use SolriNex.Caret.ViewColumn"), EditorBrowsable(EditorBrowsableState.Never)]
        public int Column
        {
            get { return this.ViewColumn; }
        }
        
        /// <summary>
		/// Delete a number of characters to the left of the caret
		/// </summary>
		/// <param name="numChars">Number of characters to delete</param>
		[Obsolete("Use SolriNex.Caret.DeleteLeft")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void DeleteCharsLeft(int numChars)
		{
			this.DeleteLeft(numChars);
		}
		/// <summary>
		/// Delete a number of characters to the right of the caret
		/// </summary>
		/// <param name="numChars">Number of characters to delete</param>
		[Obsolete("Use SolriNex.Caret.DeleteRight")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void DeleteCharsRight(int numChars)
		{
			this.DeleteRight(numChars);
		}
		/// <summary>
		/// Delete white space to the left of the caret
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Use SolriNex.Caret.DeleteLeftWhiteSpace")]
		public int DeleteWhiteSpaceLeft()
		{
			return this.DeleteLeftWhiteSpace();
		}
        /// <summary>
        /// Deletes white space to the right of the caret.
        /// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("Use SolriNex.Caret.DeleteRightWhiteSpace")]
        public int DeleteWhiteSpaceRight()
        {
            return this.DeleteRightWhiteSpace();
        }
		/// <summary>
		/// Gets the structural parser SourcePoint for the position of the caret.
		/// </summary>
		/// <returns>Point in file.</returns>
		[Obsolete("Use SolriNex.Caret.SourcePoint"), EditorBrowsable(EditorBrowsableState.Never)]
		public SourcePoint GetSourcePoint()
		{
			return this.SourcePoint;
		}
		/// <summary>
		/// Determines the text at the caret, as well as its surronding neighbors
		/// in a given area. 
		/// </summary>
		/// <param name="document">Document to search</param>
		/// <param name="lineNumber">Line number at which to look</param>
		/// <param name="characterOffset">Offset at which to look</param>
		/// <param name="leftText">Text to the left of the caret</param>
		/// <param name="rightText">Text to the right of the caret</param>
		[EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use TextDocument.GetSurroundingText")]
		public void GetSurroundingText(TextDocument document, int lineNumber, int characterOffset, out string leftText, out string rightText)
		{
			// Unlike the other members, this overload throws on a null document instead of
			// returning empty text.
			if (document == null)
				throw new System.ArgumentNullException("document");
			document.GetSurroundingText(lineNumber, characterOffset, out leftText, out rightText);
		}
        /// <summary>
        /// Determines the text at the caret, as well as its surronding neighbors
        /// in a given area. 
        /// </summary>
        /// <param name="lineNumber">Line number at which to look</param>
        /// <param name="characterOffset">Offset at which to look</param>
        /// <param name="leftText">Text to the left of the caret</param>
        /// <param name="rightText">Text to the right of the caret</param>
		[EditorBrowsable(EditorBrowsableState.Never),Obsolete("Use TextDocument.GetSurroundingText")]
        public void GetSurroundingText(int lineNumber, int characterOffset, out string leftText, out string rightText)
        {
            // With no active document, both texts come back empty.
            TextDocument activeDocument = SolriNex.Documents.ActiveTextDocument;
            if (activeDocument == null)
            {
                leftText = string.Empty;
                rightText = string.Empty;
                return;
            }
            activeDocument.GetSurroundingText(lineNumber, characterOffset, out leftText, out rightText);
        }
		/// <summary>
		/// Determines whether the specified CaretLocation value indicates that the caret
		/// is inside a comment.
		/// </summary>
		/// <param name="aCaretLocation">CanretLocation value to test.</param>
		/// <returns>True if the specified location indicates that the caret is inside a comment.</returns>
		[Obsolete("Use SolriNex.Language.IsComment"), EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsComment(CaretLocation aCaretLocation)
		{
			// Region declarations count as comments here, alongside doc, single-line and embedded
			// comments.
			return aCaretLocation == CaretLocation.InDocComment ||
				aCaretLocation == CaretLocation.InSingleLineComment ||
				aCaretLocation == CaretLocation.InEmbeddedComment1 ||
				aCaretLocation == CaretLocation.InEmbeddedComment2 ||
				aCaretLocation == CaretLocation.InRegionDeclaration;
		}
		/// <summary>
		/// Determines whether the specified CaretLocation value indicates that the caret
		/// is inside a string of any type.
		/// </summary>
		/// <param name="aCaretLocation">CanretLocation value to test.</param>
		/// <returns>True if the specified location indicates that the caret is inside a string.</returns>
		[EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use SolriNex.Language.IsString")]
		public bool IsString(CaretLocation aCaretLocation)
		{
			// Covers both character literals and string literals.
			return aCaretLocation == CaretLocation.InCharQuotes ||
				aCaretLocation == CaretLocation.InStringQuotes;
		}
		/// <summary>
		/// Determines whether the specified CaretLocation value indicates that the caret
		/// is NOT inside a string, a comment, nor code.
		/// </summary>
		/// <param name="aCaretLocation">CanretLocation value to test.</param>
		/// <returns>True if the specified location indicates that the caret is inside a not code, comment or string.</returns>
		[Obsolete("Use SolriNex.Language.IsCode"), EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsCode(CaretLocation aCaretLocation)
		{
			// Only class-level and method-level locations count as code.
			return aCaretLocation == CaretLocation.InClass ||
				aCaretLocation == CaretLocation.InMethod;
		}

		/// <summary>
		/// Character to the left of the carat location.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use SolriNex.Caret.LeftChar")]
		public char CharLeft { get { return LeftChar; } }
        /// <summary>
        /// Character to the right of the caret location.
        /// </summary>
        [Obsolete("Use SolriNex.Caret.RightChar"), EditorBrowsable(EditorBrowsableState.Never)]
        public char CharRight { get { return RightChar; } }
		/// <summary>
		/// Character offset in the current display line.
		/// </summary>
		[Obsolete("Use SolriNex.Caret.Column"), EditorBrowsable(EditorBrowsableState.Never)]
        public int DisplayColumn { get { return Column; } }
		/// <summary>
		/// Line number in the current document; look for issues calculating this number in documents
		/// with outlining, region, and other collapsable elements.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use SolriNex.Caret.Line")]
		public int LineNumber { get { return Line; } }

		/// <summary>
		/// Move to a particular document text position.
		/// </summary>
		/// <param name="point">TextPoint describing the location to move to.</param>
		/// <param name="extend">true if the selection should be extended.</param>
		[Obsolete("Use SolriNex.Caret.MoveTo")]
		[EditorBrowsable(EditorBrowsableState.Never)]		
		public void Move(TextPoint point, bool extend)
		{
			MoveTo(point, extend);
		}
		/// <summary>
		/// Move to a particular document text position.
		/// </summary>
		/// <param name="point">TextPoint describing the location to move to.</param>
		[Obsolete("Use SolriNex.Caret.MoveTo")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Move(TextPoint point)
		{
			MoveTo(point);
		}
		/// <summary>
		/// Move to a particular document text position.
		/// </summary>
		/// <param name="point">SourcePoint that describes the location to move to.</param>
		/// <param name="extend">true if the selection should be extended.</param>
		[Obsolete("Use SolriNex.Caret.MoveTo"), EditorBrowsable(EditorBrowsableState.Never)]
		public void Move(SourcePoint point, bool extend)
		{
			MoveTo(point, extend);
		}
		/// <summary>
		/// Move to a particular document text position.
		/// </summary>
		/// <param name="point">SourcePoint that describes the location to move to.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Use SolriNex.Caret.MoveTo")]
		public void Move(SourcePoint point)
		{
			MoveTo(point);
		}
		/// <summary>
		/// Move to an offset char within a certain line.
		/// </summary>
		/// <param name="line">1 based Line number.</param>
		/// <param name="column">1 based offset.</param>
		/// <param name="extend">true if the selection should be extended.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Use SolriNex.Caret.MoveTo")]
		public void Move(int line, int column, bool extend)
		{
			MoveTo(line, column, extend);
		}
		/// <summary>
		/// Move to an offset char within a certain line.
		/// </summary>
		/// <param name="line">1 based Line number.</param>
		/// <param name="column">1 based offset.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Use SolriNex.Caret.MoveTo")]
		public void Move(int line, int column)
		{
			MoveTo(line, column);
		}
		/// <summary>
		/// Move to an absolute position in the active document.
		/// </summary>
		/// <param name="position">Absolute position in the active document.</param>
		/// <param name="extend">true if the selection should be extended.</param>
		[Obsolete("Use SolriNex.Caret.MoveTo")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Move(int position, bool extend)
		{
			MoveTo(position, extend);
		}
		/// <summary>
		/// Move to an absolute position in the active document.
		/// </summary>
		/// <param name="position">Absolute position in the active document.</param>
		[Obsolete("Use SolriNex.Caret.MoveTo")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Move(int position)
		{
			MoveTo(position);
		}
		/// <summary>
		/// Move to an absolute position in the active document.
		/// </summary>
		/// <param name="offset">Absolute position in the active document.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Use SolriNex.Caret.MoveTo")]
		public void MoveToAbsoluteOffset(int offset)
		{
			MoveTo(offset);
		}
		/// <summary>
		/// Move to an absolute position in the active document.
		/// </summary>
		/// <param name="offset">Absolute position in the active document.</param>
		/// <param name="extend">true if the selection should be extended.</param>
		[Obsolete("Use SolriNex.Caret.MoveTo")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void MoveToAbsoluteOffset(int offset, bool extend)
		{
			MoveTo(offset, extend);
		}
		/// <summary>
		/// Move to an offset char within a certain line.
		/// </summary>
		/// <param name="line">1 based Line number.</param>
		/// <param name="column">1 based display column.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Use SolriNex.Caret.MoveTo")]
		public void MoveToDisplayColumn(int line, int column)
		{
			MoveTo(line, column);
		}
		/// <summary>
		/// Move to an offset char within a certain line.
		/// </summary>
		/// <param name="line">1 based Line number.</param>
		/// <param name="column">1 based display column.</param>
		/// <param name="extend">true if the selection should be extended.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Use SolriNex.Caret.MoveTo")]
		public void MoveToDisplayColumn(int line, int column, bool extend)
		{
			MoveTo(line, column, extend);
		}
		/// <summary>
		/// Move to an offset char within a certain line.
		/// </summary>
		/// <param name="line">1 based Line number.</param>
		/// <param name="offset">1 based offset.</param>
		[Obsolete("Use SolriNex.Caret.MoveTo")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void MoveToLineAndOffset(int line, int offset)
		{
			MoveTo(line, offset);
		}
		/// <summary>
		/// Move to an offset char within a certain line.
		/// </summary>
		/// <param name="line">1 based Line number.</param>
		/// <param name="offset">1 based offset.</param>
		/// <param name="extend">true if the selection should be extended.</param>
		[Obsolete("Use SolriNex.Caret.MoveTo")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void MoveToLineAndOffset(int line, int offset, bool extend)
		{
			MoveTo(line, offset, extend);
		}
		/// <summary>
		/// Move to a particular document text position.
		/// </summary>
		/// <param name="point">TextPoint describing the location to move to.</param>
		[Obsolete("Use SolriNex.Caret.MoveTo")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void MoveToPoint(TextPoint point)
		{
			MoveTo(point);
		}
		/// <summary>
		/// Move to a particular document text position.
		/// </summary>
		/// <param name="point">TextPoint describing the location to move to.</param>
		/// <param name="extend">true if the selection should be extended.</param>
		[Obsolete("Use SolriNex.Caret.MoveTo")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void MoveToPoint(TextPoint point, bool extend)
		{
			MoveTo(point, extend);
		}
		/// <summary>
		/// Move to a particular document text position.
		/// </summary>
		/// <param name="point">SourcePoint that describes the location to move to.</param>
		[Obsolete("Use SolriNex.Caret.MoveTo")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void MoveToSourcePoint(SourcePoint point)
		{
			MoveTo(point);
		}
		/// <summary>
		/// Move to a particular document text position.
		/// </summary>
		/// <param name="point">SourcePoint that describes the location to move to.</param>
		/// <param name="extend">true if the selection should be extended.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Use SolriNex.Caret.MoveTo")]
		public void MoveToSourcePoint(SourcePoint point, bool extend)
		{
			MoveTo(point, extend);
		}
		/// <summary>
		/// Actual column position on the line.  Does not take tab-expansion into account.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use SolriNex.Caret.DisplayColumn")]
		public int VirtualDisplayColumn
		{
			get
			{
				TextView active = SolriNex.TextViews.Active;
				if (active == null)
					return -1;
				// Reads the caret's Column, not ViewColumn, so its value can differ from the
				// Column property above.
				return active.Caret.Column;
			}
		}

		/// <summary>
		/// Text to the left of the caret location.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use SolriNex.Caret.LeftText")]
		public string TextLeft { get { return this.LeftText; } }
		/// <summary>
		/// Text to the right of the caret location.
		/// </summary>
		[Obsolete("Use SolriNex.Caret.RightText"), EditorBrowsable(EditorBrowsableState.Never)]
		public string TextRight { get { return this.RightText; } }

		/// <summary>
		/// Returns a Point in screen coordinates of the specified SourcePoint.
		/// </summary>
		/// <param name="point">Point in document to convert.</param>
		[EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use TextView.GetScreenPoint")]
		public System.Drawing.Point ToScreenPos(SourcePoint point)
		{
			// Returns Point.Empty when there is no active view, which cannot be told apart from a
			// real point at the origin.
			TextView activeView = SolriNex.TextViews.Active;
			if (activeView == null)
				return Point.Empty;
			return activeView.GetScreenPoint(point);
		}
		/// <summary>
		/// Returns a Point in screen coordinates of the specified TextPoint.
		/// </summary>
		/// <param name="point">Point in document to convert.</param>
		[Obsolete("Use TextView.GetScreenPoint"), EditorBrowsable(EditorBrowsableState.Never)]
		public System.Drawing.Point ToScreenPos(TextPoint point)
		{
			TextView activeView = SolriNex.TextViews.Active;
			if (activeView == null)
				return Point.Empty;
			return activeView.GetScreenPoint(point);
		}
		/// <summary>
		/// Returns a Point in screen coordinates of the specified line, offset combination.
		/// </summary>
		/// <param name="line">1-based line number.</param>
		/// <param name="offset">1-based char offset.</param>
		[Obsolete("Use TextView.GetScreenPoint"), EditorBrowsable(EditorBrowsableState.Never)]
		public System.Drawing.Point ToScreenPos(int line, int offset)
		{
			TextView activeView = SolriNex.TextViews.Active;
			if (activeView == null)
				return Point.Empty;
			return activeView.GetScreenPoint(line, offset);
		}
		#endregion
	}
}
