/*
 * Defines the argument objects handed to handlers for host, command, document, view, caret,
 * text-change, debugger, undo and plug-in events. Most are set once through an internal
 * constructor and expose only getters, so only this assembly can create them. The reused ones
 * instead have an empty internal constructor and a SetValues/ClearValues pair: each override first
 * calls the EditorEventArgs base version with the view, then sets or resets its own fields.
 * Writable flags such as Cancel, CancelDefault, Handled and ExecutionAction carry a handler's
 * decision back through the shared object. CaretPosition is an immutable snapshot of one view's
 * caret, and CaretMovedEventArgs pairs two of them.
 */
using System;
using System.Drawing;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Win32;

namespace DevExpress.SolriNex.Core
{
	// The data of the events that EventNexus raises. The editor's frequent events reuse one
	// instance: SetValues before the event and ClearValues after it, so a handler must not keep it.

	#region Load and unload
	public class ZenmeRixLoadedEventArgs : EventArgs
	{
	}

	public class ZenmeRixUnloadingEventArgs : EventArgs
	{
	}

	/// <summary>
	/// Both delegates take only the argument object, with no sender parameter as the EventHandler
	/// pattern would have.
	/// </summary>
	public delegate void ZenmeRixLoadedEventHandler(ZenmeRixLoadedEventArgs ea);
	public delegate void ZenmeRixUnloadingEventHandler(ZenmeRixUnloadingEventArgs ea);
	#endregion

	#region Commands
	public class CommandExecutingEventArgs : CommandEventArgs
	{
		bool _CancelDefault;

		/// <summary>
		/// The raiser chooses the starting value of the cancel flag, so a handler may find it
		/// already true.
		/// </summary>
		internal CommandExecutingEventArgs(string commandGroup, int commandID, object customIn, object customOut, bool cancelDefault)
			: base(commandGroup, commandID, customIn, customOut)
		{
			_CancelDefault = cancelDefault;
		}

		/// <summary>
		/// Set by a handler to keep the host from running its own command.
		/// </summary>
		public bool CancelDefault
		{
			get { return _CancelDefault; }
			set { _CancelDefault = value; }
		}
	}
	#endregion

	#region Documents
	public class DocumentEventArgs : EventArgs
	{
		Document _Document;
		bool _SavedByCompoundAction;

		/// <summary>
		/// Chains to the two-argument constructor with false, so every subclass built through it,
		/// such as the language and extension events, always reports SavedByCompoundAction as
		/// false.
		/// </summary>
		internal DocumentEventArgs(Document document)
			: this(document, false)
		{
		}
		internal DocumentEventArgs(Document document, bool savedByCompoundAction)
		{
			_Document = document;
			_SavedByCompoundAction = savedByCompoundAction;
		}

		public Document Document
		{
			get { return _Document; }
		}
		/// <summary>
		/// True when the document was saved by a compound action that is still open.
		/// </summary>
		public bool SavedByCompoundAction
		{
			get { return _SavedByCompoundAction; }
		}
	}

	public class TextDocumentEventArgs : EventArgs
	{
		TextDocument _TextDocument;

		internal TextDocumentEventArgs(TextDocument textDocument)
		{
			_TextDocument = textDocument;
		}

		public TextDocument TextDocument
		{
			get { return _TextDocument; }
		}
	}

	public class DocumentOpeningEventArgs : EventArgs
	{
		string _FileName;
		bool _ReadOnly;

		internal DocumentOpeningEventArgs(string fileName, bool readOnly)
		{
			_FileName = fileName;
			_ReadOnly = readOnly;
		}

		public string FileName
		{
			get { return _FileName; }
		}
		public bool ReadOnly
		{
			get { return _ReadOnly; }
		}
	}

	public class DocumentRenamedEventArgs : EventArgs
	{
		string _OldName;
		string _NewName;

		internal DocumentRenamedEventArgs(string oldName, string newName)
		{
			_OldName = oldName;
			_NewName = newName;
		}

		/// <summary>
		/// The document's full path before the rename.
		/// </summary>
		public string OldName
		{
			get { return _OldName; }
		}
		public string NewName
		{
			get { return _NewName; }
		}
	}

	public class DocumentLanguageChangedEventArgs : DocumentEventArgs
	{
		string _NewLanguage;

		internal DocumentLanguageChangedEventArgs(Document document, string newLanguage)
			: base(document)
		{
			_NewLanguage = newLanguage;
		}

		public string NewLanguage
		{
			get { return _NewLanguage; }
		}
	}

	public class DocumentExtensionChangedEventArgs : DocumentEventArgs
	{
		internal DocumentExtensionChangedEventArgs(Document document)
			: base(document)
		{
		}
	}
	#endregion

	#region Views and the editor
	public class TextViewEventArgs : EventArgs
	{
		TextView _TextView;

		internal TextViewEventArgs(TextView textView)
		{
			_TextView = textView;
		}

		public TextView TextView
		{
			get { return _TextView; }
		}
	}

	public class EditorCharacterTypingEventArgs : EditorEventArgs
	{
		char _Character;
		bool _Cancel;

		internal EditorCharacterTypingEventArgs()
		{
		}

		/// <summary>
		/// Resets the base part first, then blanks the character and clears Cancel so the idle
		/// shared instance holds nothing from the last keystroke.
		/// </summary>
		protected internal override void ClearValues()
		{
			base.ClearValues();
			_Character = '\0';
			_Cancel = false;
		}
		protected internal void SetValues(TextView view, char character)
		{
			SetValues(view);
			_Character = character;
			// Cancel is reset on every raise, because a handler's true from an earlier keystroke
			// would otherwise carry over and swallow this character too.
			_Cancel = false;
		}

		public char Character
		{
			get { return _Character; }
		}
		/// <summary>
		/// Set by a handler to keep the character from reaching the editor.
		/// </summary>
		public bool Cancel
		{
			get { return _Cancel; }
			set { _Cancel = value; }
		}
	}

	public class EditorCharacterTypedEventArgs : EditorEventArgs
	{
		char _Character;

		internal EditorCharacterTypedEventArgs()
		{
		}

		/// <summary>
		/// Same reset order as the typing event: the base part first, then the character back to
		/// the null character.
		/// </summary>
		protected internal override void ClearValues()
		{
			base.ClearValues();
			_Character = '\0';
		}
		protected internal void SetValues(TextView view, char character)
		{
			SetValues(view);
			_Character = character;
		}

		public char Character
		{
			get { return _Character; }
		}
	}

	public class EditorCharacterCancelledEventArgs : EditorEventArgs
	{
		internal EditorCharacterCancelledEventArgs(TextView view)
			: base(view)
		{
		}
	}

	public class EditorContextMenuShowingEventArgs : EditorEventArgs
	{
		internal EditorContextMenuShowingEventArgs(TextView view)
			: base(view)
		{
		}
	}

	public class EditorMappingChangedEventArgs : EditorEventArgs
	{
		internal EditorMappingChangedEventArgs(TextView view)
			: base(view)
		{
		}
	}

	public class EditorScrolledEventArgs : EditorEventArgs
	{
		System.Windows.Forms.ScrollBars _Bar;
		int _FirstVisibleUnit;

		internal EditorScrolledEventArgs()
		{
		}

		/// <summary>
		/// Bar returns to None and FirstVisibleUnit to 0 between raises, which is how None marks
		/// the idle state.
		/// </summary>
		protected internal override void ClearValues()
		{
			base.ClearValues();
			_Bar = System.Windows.Forms.ScrollBars.None;
			_FirstVisibleUnit = 0;
		}
		protected internal void SetValues(TextView view, ScrollBarConstants bar, int firstVisibleUnit)
		{
			SetValues(view);
			// Any value other than Vertical is taken as Horizontal: a vertical scroll gives
			// ScrollBars.Vertical, and every other constant gives ScrollBars.Horizontal, so Bar is
			// never None while the event is raised.
			_Bar = bar == ScrollBarConstants.Vertical ? System.Windows.Forms.ScrollBars.Vertical : System.Windows.Forms.ScrollBars.Horizontal;
			_FirstVisibleUnit = firstVisibleUnit;
		}

		/// <summary>
		/// The scroll bar that moved (None between two scrolls).
		/// </summary>
		public System.Windows.Forms.ScrollBars Bar
		{
			get { return _Bar; }
		}
		public int FirstVisibleUnit
		{
			get { return _FirstVisibleUnit; }
		}
	}

	public class EditorSetCursorEventArgs : EditorEventArgs
	{
		HitTestCode _HitTest;
		WindowMessage _Message;
		int _X;
		int _Y;
		bool _Cancel;

		internal EditorSetCursorEventArgs()
		{
		}

		protected internal override void ClearValues()
		{
			base.ClearValues();
			// Zero is cast implicitly to both enum types, giving each enum's zero value whether or
			// not it is named.
			_HitTest = 0;
			_Message = 0;
			_X = 0;
			_Y = 0;
			_Cancel = false;
		}
		/// <summary>
		/// Takes the mouse position in the view's client coordinates at the time of the message.
		/// </summary>
		protected internal void SetValues(TextView view, HitTestCode hitTest, WindowMessage message)
		{
			SetValues(view);
			_HitTest = hitTest;
			_Message = message;
			// The position is read from the mouse at the moment SetValues runs, not taken from the
			// message, and Control.MousePosition gives screen coordinates.
			Point position = System.Windows.Forms.Control.MousePosition;
			// With no view the screen coordinates are kept unchanged, so X and Y then mean screen
			// pixels rather than client pixels.
			if (view != null)
				position = view.ToClientPoint(position);
			_X = position.X;
			_Y = position.Y;
			_Cancel = false;
		}

		public HitTestCode HitTest
		{
			get { return _HitTest; }
		}
		public WindowMessage Message
		{
			get { return _Message; }
		}
		public int X
		{
			get { return _X; }
		}
		public int Y
		{
			get { return _Y; }
		}
		/// <summary>
		/// Set by a handler that has set the cursor itself.
		/// </summary>
		public bool Cancel
		{
			get { return _Cancel; }
			set { _Cancel = value; }
		}
	}

	public class EditorIdleEventArgs : EventArgs
	{
		int _MillisecondsIdle;

		internal EditorIdleEventArgs(int millisecondsIdle)
		{
			_MillisecondsIdle = millisecondsIdle;
		}

		public int MillisecondsIdle
		{
			get { return _MillisecondsIdle; }
		}
	}

	public class EditorPaintLanguageElementEventArgs : NodeIterationEventArgs
	{
		EditorPaintEventArgs _PaintArgs;

		/// <summary>
		/// The paint arguments are stored alongside the node-iteration data, and null is passed to
		/// the NodeIterationEventArgs constructor.
		/// </summary>
		internal EditorPaintLanguageElementEventArgs(EditorPaintEventArgs paintArgs)
			: base(null)
		{
			_PaintArgs = paintArgs;
		}

		public EditorPaintEventArgs PaintArgs
		{
			get { return _PaintArgs; }
		}
	}
	#endregion

	#region Caret and selection
	public enum CaretMovedReason
	{
		Unknown,
		MouseClick,
		TextChange,
		KeyboardNavigation,
		ViewFocusChangeToEditor,
		/// <summary>
		/// A move over the control characters the editor shows (a line break or tab typed).
		/// </summary>
		ControlCharacters,
		/// <summary>A plug-in moved the caret.</summary>
		FromProvider,
		/// <summary>Text deleted at the caret moved it.</summary>
		DeleteText,
		/// <summary>A new selection moved it.</summary>
		NewSelection
	}

	/// <summary>
	/// Where the caret of a view stands: the view, its document and the line and offset (both
	/// 1-based). Two positions are equal when they name the same view, line and offset.
	/// </summary>
	public class CaretPosition
	{
		TextView _TextView;
		int _Line;
		int _Offset;

		/// <summary>
		/// Private, so GetCurrentPosition is the only way to get an instance, and it always copies
		/// line and offset as plain integers: the snapshot does not follow later caret moves.
		/// </summary>
		CaretPosition(TextView view, int line, int offset)
		{
			_TextView = view;
			_Line = line;
			_Offset = offset;
		}

		/// <summary>
		/// The caret of the given view now, or null when there is no view.
		/// </summary>
		public static CaretPosition GetCurrentPosition(TextView view)
		{
			if (view == null)
				return null;
			// Reads the caret of the given view once; line and offset are taken from that single
			// SourcePoint so they belong to the same moment.
			SourcePoint caret = view.Caret.SourcePoint;
			return new CaretPosition(view, caret.Line, caret.Offset);
		}

		public override bool Equals(object obj)
		{
			CaretPosition other = obj as CaretPosition;
			// The cast to object uses reference comparison and avoids calling the overloaded ==
			// operator, which would call Equals again; non-CaretPosition objects become null
			// through as and compare unequal.
			if ((object)other == null)
				return false;
			// The views are compared with ==, while line and offset must match exactly.
			return other._TextView == _TextView && other._Line == _Line && other._Offset == _Offset;
		}
		public override int GetHashCode()
		{
			return _Line ^ (_Offset << 16);
		}
		public static bool operator ==(CaretPosition a, CaretPosition b)
		{
			// The object casts keep the operator from calling itself; two nulls are equal, and a
			// null left side never equals a non-null right side.
			if ((object)a == null)
				return (object)b == null;
			return a.Equals(b);
		}
		public static bool operator !=(CaretPosition a, CaretPosition b)
		{
			return !(a == b);
		}

		public TextView TextView
		{
			get { return _TextView; }
		}
		public TextDocument TextDocument
		{
			// The document is looked up through the view on each read rather than stored, so it is
			// whatever the view holds at that time.
			get { return _TextView == null ? null : _TextView.TextDocument; }
		}
		public int Line
		{
			get { return _Line; }
		}
		public int Offset
		{
			get { return _Offset; }
		}
		public SourcePoint SourcePoint
		{
			// Builds a new SourcePoint on each read from the stored line and offset.
			get { return new SourcePoint(_Line, _Offset); }
		}
	}

	public class CaretMovedEventArgs : EventArgs
	{
		CaretPosition _OldPosition;
		CaretPosition _NewPosition;
		CaretMovedReason _Reason;

		internal CaretMovedEventArgs()
		{
		}

		internal void SetValues(CaretPosition oldPosition, CaretPosition newPosition, CaretMovedReason reason)
		{
			_OldPosition = oldPosition;
			_NewPosition = newPosition;
			_Reason = reason;
		}
		internal void ClearValues()
		{
			// Clearing reuses SetValues with both positions null and reason Unknown, so the two
			// stay consistent.
			SetValues(null, null, CaretMovedReason.Unknown);
		}

		/// <summary>
		/// Null for the first move after the caret's position was reset.
		/// </summary>
		public CaretPosition OldPosition
		{
			get { return _OldPosition; }
		}
		public CaretPosition NewPosition
		{
			get { return _NewPosition; }
		}
		public CaretMovedReason Reason
		{
			get { return _Reason; }
		}
	}

	public class SelectionChangedEventArgs : EditorEventArgs
	{
		SourceRange _OldSelection;
		SourceRange _NewSelection;
		bool _AnchorIsAtStart;
		SelectionChangedReason _Reason;

		internal SelectionChangedEventArgs()
		{
		}

		protected internal override void ClearValues()
		{
			base.ClearValues();
			// Both ranges return to SourceRange.Empty after each raise, and the flag and reason to
			// their defaults.
			_OldSelection = SourceRange.Empty;
			_NewSelection = SourceRange.Empty;
			_AnchorIsAtStart = false;
			_Reason = SelectionChangedReason.Unknown;
		}
		protected internal void SetValues(TextView view, SourceRange oldSelection, SourceRange newSelection, bool anchorIsAtStart, SelectionChangedReason reason)
		{
			// The view goes to the base first; the ranges are stored as given, without checking
			// their order.
			SetValues(view);
			_OldSelection = oldSelection;
			_NewSelection = newSelection;
			_AnchorIsAtStart = anchorIsAtStart;
			_Reason = reason;
		}

		public SourceRange OldSelection
		{
			get { return _OldSelection; }
		}
		public SourceRange NewSelection
		{
			get { return _NewSelection; }
		}
		public bool AnchorIsAtStart
		{
			get { return _AnchorIsAtStart; }
		}
		public SelectionChangedReason Reason
		{
			get { return _Reason; }
		}
	}
	#endregion

	#region Text changes
	public class TextChangedEventArgs : EventArgs
	{
		TextDocument _TextDocument;
		TextChangeType _ChangeType;
		SourceRange _Deletion;
		SourceRange _Insertion;

		/// <summary>
		/// A deletion has an empty insertion, an insertion an empty deletion; a replacement has
		/// both.
		/// </summary>
		internal TextChangedEventArgs(TextDocument textDocument, SourceRange deletion, SourceRange insertion)
		{
			_TextDocument = textDocument;
			_Deletion = deletion;
			_Insertion = insertion;
			// Empty ranges decide the type: deletion (2,1)-(2,5) with an empty insertion gives
			// Deletion, both non-empty gives Replacement, and both empty gives None.
			if (!deletion.IsEmpty && !insertion.IsEmpty)
				_ChangeType = TextChangeType.Replacement;
			else if (!deletion.IsEmpty)
				_ChangeType = TextChangeType.Deletion;
			else if (!insertion.IsEmpty)
				_ChangeType = TextChangeType.Insertion;
			else
				_ChangeType = TextChangeType.None;
		}

		public TextDocument TextDocument
		{
			get { return _TextDocument; }
		}
		public TextChangeType ChangeType
		{
			get { return _ChangeType; }
		}
		public SourceRange Deletion
		{
			get { return _Deletion; }
		}
		public SourceRange Insertion
		{
			get { return _Insertion; }
		}
	}
	#endregion

	#region Debugger, solution and build
	public class DebuggerEnterModeEventArgs : EventArgs
	{
		EnvDTE.dbgEventReason _Reason;

		internal DebuggerEnterModeEventArgs(EnvDTE.dbgEventReason reason)
		{
			_Reason = reason;
		}

		public EnvDTE.dbgEventReason Reason
		{
			get { return _Reason; }
		}
	}

	public class DebuggerEnterBreakModeEventArgs : DebuggerEnterModeEventArgs
	{
		EnvDTE.dbgExecutionAction _ExecutionAction;

		internal DebuggerEnterBreakModeEventArgs(EnvDTE.dbgEventReason reason, EnvDTE.dbgExecutionAction executionAction)
			: base(reason)
		{
			// The action starts as the debugger's own choice; a handler that sets ExecutionAction
			// replaces it.
			_ExecutionAction = executionAction;
		}

		/// <summary>
		/// What the debugger does next; a handler may change it.
		/// </summary>
		public EnvDTE.dbgExecutionAction ExecutionAction
		{
			get { return _ExecutionAction; }
			set { _ExecutionAction = value; }
		}
	}

	public class SolutionBuildStartingEventArgs : EventArgs
	{
	}

	public class SolutionBuildDoneEventArgs : EventArgs
	{
	}

	public class SolutionConfigurationChangedEventArgs : EventArgs
	{
	}
	#endregion

	#region Undo and redo
	public class UndoExecutingEventArgs : EventArgs
	{
		bool _Cancel;

		/// <summary>
		/// The object is created with the default constructor, so Cancel starts false and only a
		/// handler sets it.
		/// </summary>
		public bool Cancel
		{
			get { return _Cancel; }
			set { _Cancel = value; }
		}
	}

	public class UndoExecutedEventArgs : EventArgs
	{
	}

	public class RedoExecutingEventArgs : EventArgs
	{
		bool _Cancel;

		/// <summary>
		/// Same as the undo case: false unless a handler sets it.
		/// </summary>
		public bool Cancel
		{
			get { return _Cancel; }
			set { _Cancel = value; }
		}
	}

	public class RedoExecutedEventArgs : EventArgs
	{
	}
	#endregion

	#region Text fields, features and the rest
	public class TextFieldEventArgs : EventArgs
	{
		TextField _TextField;

		public TextFieldEventArgs(TextField textField)
		{
			_TextField = textField;
		}

		public TextField TextField
		{
			get { return _TextField; }
		}
	}

	public class FeatureInvokedEventArgs : EventArgs
	{
		string _Category;
		string _Name;
		Color _Color;
		string _Description;

		/// <summary>
		/// Every value is fixed at construction and can only be read afterwards.
		/// </summary>
		public FeatureInvokedEventArgs(string category, string name, Color color, string description)
		{
			_Category = category;
			_Name = name;
			_Color = color;
			_Description = description;
		}

		public string Category
		{
			get { return _Category; }
		}
		public string Name
		{
			get { return _Name; }
		}
		public Color Color
		{
			get { return _Color; }
		}
		public string Description
		{
			get { return _Description; }
		}
	}

	public class HookWindowEventArgs : EventArgs
	{
		IntPtr _Handle;
		string _ClassName;

		/// <summary>
		/// The handle and class name are stored as given, with no check that the window exists.
		/// </summary>
		internal HookWindowEventArgs(IntPtr handle, string className)
		{
			_Handle = handle;
			_ClassName = className;
		}

		public IntPtr Handle
		{
			get { return _Handle; }
		}
		public string ClassName
		{
			get { return _ClassName; }
		}
	}

	public class PopupMemberMenuEventArgs : EventArgs
	{
		LanguageElement _Element;
		/// <summary>
		/// The list is created once for the lifetime of the instance and reused on every raise,
		/// never replaced.
		/// </summary>
		System.Collections.ArrayList _MemberItems = new System.Collections.ArrayList();

		internal PopupMemberMenuEventArgs()
		{
		}

		internal void SetValues(LanguageElement element)
		{
			_Element = element;
			// Clearing the same list on each raise drops the previous menu's items; a handler that
			// kept the MemberItems reference sees it emptied on the next raise.
			_MemberItems.Clear();
		}
		internal void ClearValues()
		{
			// Clearing goes through SetValues with null, so the element is dropped and the list
			// emptied in one step.
			SetValues(null);
		}

		public LanguageElement Element
		{
			get { return _Element; }
		}
		/// <summary>
		/// The items that handlers add to the member's menu.
		/// </summary>
		public System.Collections.ArrayList MemberItems
		{
			get { return _MemberItems; }
		}
	}

	public class SetNewOptionPageEventArgs : EventArgs
	{
		string _NewOptionPagePath;

		public SetNewOptionPageEventArgs(string newOptionPagePath)
		{
			_NewOptionPagePath = newOptionPagePath;
		}

		public string NewOptionPagePath
		{
			get { return _NewOptionPagePath; }
		}
	}

	public class ProcessTemplateExpansionEventArgs : EventArgs
	{
		/// <summary>
		/// The expansion text cannot change after construction, while Handled and CancelExpansion
		/// start false and only handlers set them.
		/// </summary>
		readonly string _Expansion;
		bool _Handled;
		bool _CancelExpansion;

		public ProcessTemplateExpansionEventArgs(string expansion)
		{
			_Expansion = expansion;
		}

		/// <summary>
		/// The text of the template expansion about to be inserted.
		/// </summary>
		public string Expansion
		{
			get { return _Expansion; }
		}

		public bool Handled
		{
			get { return _Handled; }
			set { _Handled = value; }
		}
		public bool CancelExpansion
		{
			get { return _CancelExpansion; }
			set { _CancelExpansion = value; }
		}
	}

	public class ImportEventArgs : EventArgs
	{
	}

	public class ReferenceEventArgs : EventArgs
	{
	}

	public class LanguageElementActivatedEventArgs : EventArgs
	{
	}

	public class LanguageOptionsChangedEventArgs : EventArgs
	{
	}

	public class MarkerEventArgs : EventArgs
	{
	}

	public class SmartTagShowingEventArgs : EventArgs
	{
	}
	#endregion
}
