using System;
using System.Drawing;
using DevExpress.SolriNex.Menus;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	// The data of the core's other events: actions and their menu buttons, tiles, hints, linked
	// identifiers, the edits' commits, tests and the events that plug-ins subscribe to by name.

	#region Actions
	public class ShowHelpEventArgs : EventArgs
	{
		object _VarIn;
		object _VarOut;
		bool _Handled;
		Action _Action;

		public object VarIn
		{
			get { return _VarIn; }
			set { _VarIn = value; }
		}
		public object VarOut
		{
			get { return _VarOut; }
			set { _VarOut = value; }
		}
		public bool Handled
		{
			get { return _Handled; }
			set { _Handled = value; }
		}
		public Action Action
		{
			get { return _Action; }
			set { _Action = value; }
		}
	}

	/// <summary>
	/// The host asks an action for its status, or for its text (NeededText). One instance is kept
	/// per action and filled again on each query.
	/// </summary>
	public class QueryStatusEventArgs : EventArgs
	{
		Action _Action;
		EnvDTE.vsCommandStatusTextWanted _NeededText;
		EnvDTE.vsCommandStatus _Status;
		object _ActionText;

		internal void SetValues(Action action, EnvDTE.vsCommandStatusTextWanted neededText, EnvDTE.vsCommandStatus status, object actionText)
		{
			_Action = action;
			_NeededText = neededText;
			_Status = status;
			_ActionText = actionText;
		}

		public Action Action
		{
			get { return _Action; }
		}
		public EnvDTE.vsCommandStatusTextWanted NeededText
		{
			get { return _NeededText; }
		}
		public EnvDTE.vsCommandStatus Status
		{
			get { return _Status; }
			set { _Status = value; }
		}
		public object ActionText
		{
			get { return _ActionText; }
			set { _ActionText = value; }
		}
	}

	public class PositionMenuButtonEventArgs : EventArgs
	{
		IMenuContainer _Container;
		IMenuButton _Button;

		public PositionMenuButtonEventArgs(IMenuContainer container, IMenuButton button)
		{
			_Container = container;
			_Button = button;
		}

		public IMenuContainer Container
		{
			get { return _Container; }
		}
		/// <summary>
		/// The action's new button, for the handler to move where it belongs.
		/// </summary>
		public IMenuButton Button
		{
			get { return _Button; }
		}
	}
	#endregion

	#region Tiles
	public class TileEventArgs : EventArgs
	{
		Tile _Tile;

		public TileEventArgs(Tile tile)
		{
			_Tile = tile;
		}

		public Tile Tile
		{
			get { return _Tile; }
		}
	}

	public class TileMouseEventArgs : TileEventArgs
	{
		EditorMouseEventArgs _MouseArgs;

		public TileMouseEventArgs(Tile tile, EditorMouseEventArgs mouseArgs)
			: base(tile)
		{
			_MouseArgs = mouseArgs;
		}

		public EditorMouseEventArgs MouseArgs
		{
			get { return _MouseArgs; }
		}
	}

	public class TileSetCursorEventArgs : TileEventArgs
	{
		EditorSetCursorEventArgs _SetCursorArgs;

		public TileSetCursorEventArgs(Tile tile, EditorSetCursorEventArgs setCursorArgs)
			: base(tile)
		{
			_SetCursorArgs = setCursorArgs;
		}

		public EditorSetCursorEventArgs SetCursorArgs
		{
			get { return _SetCursorArgs; }
		}
	}
	#endregion

	#region Hints
	public class SlideStepDoneEventArgs : EventArgs
	{
		SlideType _SlideType;

		public SlideStepDoneEventArgs(SlideType slideType)
		{
			_SlideType = slideType;
		}

		public SlideType SlideType
		{
			get { return _SlideType; }
		}
	}

	/// <summary>
	/// Asks where a sliding hint starts; a handler that sets Handled gives the location and the
	/// direction of the slide.
	/// </summary>
	public class GetLocationEventArgs : EventArgs
	{
		Point _Location;
		bool _InvertSlide;
		bool _Handled;

		public Point Location
		{
			get { return _Location; }
			set { _Location = value; }
		}
		public bool InvertSlide
		{
			get { return _InvertSlide; }
			set { _InvertSlide = value; }
		}
		public bool Handled
		{
			get { return _Handled; }
			set { _Handled = value; }
		}
	}
	#endregion

	#region Linked identifiers
	public class LinkedIdentifierEventArgs : EventArgs
	{
		ILinkedIdentifier _LinkedIdentifier;

		public LinkedIdentifierEventArgs(ILinkedIdentifier linkedIdentifier)
		{
			_LinkedIdentifier = linkedIdentifier;
		}

		public ILinkedIdentifier LinkedIdentifier
		{
			get { return _LinkedIdentifier; }
		}
	}

	public class LinkedIdentifierCommittedEventArgs : LinkedIdentifierEventArgs
	{
		string _OldText;
		string _NewText;

		public LinkedIdentifierCommittedEventArgs(ILinkedIdentifier linkedIdentifier, string oldText, string newText)
			: base(linkedIdentifier)
		{
			_OldText = oldText;
			_NewText = newText;
		}

		public string OldText
		{
			get { return _OldText; }
		}
		public string NewText
		{
			get { return _NewText; }
		}
	}

	public class MultiDocumentLidContainerCommittedEventArgs : EventArgs
	{
		string _OldText;
		string _NewText;

		public MultiDocumentLidContainerCommittedEventArgs(string oldText, string newText)
		{
			_OldText = oldText;
			_NewText = newText;
		}
		/// <summary>
		/// As a container raises it on its commit.
		/// </summary>
		public MultiDocumentLidContainerCommittedEventArgs(IMultiDocumentLinkedIdentifierContainter container, string oldText, string newText)
			: this(oldText, newText)
		{
		}

		public string OldText
		{
			get { return _OldText; }
		}
		public string NewText
		{
			get { return _NewText; }
		}
	}
	#endregion

	#region Edits, parsing and tests
	/// <summary>
	/// A commit of the buffer's text changes: its kind and the range it spans.
	/// </summary>
	public class TextChangeCommitEventArgs : EventArgs
	{
		TextCommitFlags _Flags;
		SourceRange _Range;

		public TextChangeCommitEventArgs(TextCommitFlags flags, SourceRange range)
		{
			_Flags = flags;
			_Range = range;
		}

		public TextCommitFlags Flags
		{
			get { return _Flags; }
		}
		public SourceRange Range
		{
			get { return _Range; }
		}
	}

	public class CacheElementUpdateEventArgs : EventArgs
	{
		string _FileName;

		public CacheElementUpdateEventArgs(string fileName)
		{
			_FileName = fileName;
		}

		public string FileName
		{
			get { return _FileName; }
		}
	}

	/// <summary>
	/// Iterating the nodes of a view; a handler stops the iteration by setting StopIteration.
	/// </summary>
	public class NodeIterationEventArgs : EventArgs
	{
		LanguageElement _LanguageElement;
		bool _StopIteration;

		public NodeIterationEventArgs(LanguageElement languageElement)
		{
			_LanguageElement = languageElement;
		}

		/// <summary>
		/// Called by the walk before the handler sees the next element.
		/// </summary>
		internal void SetLanguageElement(LanguageElement element)
		{
			_LanguageElement = element;
		}

		public LanguageElement LanguageElement
		{
			get { return _LanguageElement; }
		}
		public bool StopIteration
		{
			get { return _StopIteration; }
			set { _StopIteration = value; }
		}
	}

	public class TestEventArgs : EventArgs
	{
		TestInfo _Info;

		public TestEventArgs(TestInfo info)
		{
			_Info = info;
		}

		public TestInfo Info
		{
			get { return _Info; }
		}
	}

	public class VisualStudioSupportedEventArgs : EventArgs
	{
		VisualStudioVersion _Version;
		bool _Handled;

		public VisualStudioSupportedEventArgs(VisualStudioVersion version)
		{
			_Version = version;
		}

		public VisualStudioVersion Version
		{
			get { return _Version; }
		}
		/// <summary>
		/// Cleared by a handler for a version it does not support.
		/// </summary>
		public bool Handled
		{
			get { return _Handled; }
			set { _Handled = value; }
		}
	}
	#endregion

	#region Events that plug-ins subscribe to
	public class OfficeButtonEventArgs : EventArgs
	{
		OfficeButton _Button;

		public OfficeButtonEventArgs(OfficeButton button)
		{
			_Button = button;
		}

		public OfficeButton Button
		{
			get { return _Button; }
		}
	}

	public class WindowEventArgs : EventArgs
	{
	}

	public class ProjectEventArgs : EventArgs
	{
	}

	public class SolutionItemsChangedEventArgs : EventArgs
	{
	}

	public class SolutionItemsRenamedEventArgs : EventArgs
	{
	}

	public class RefactoringActivationEventArgs : EventArgs
	{
	}

	public class ViewPaneEventArgs : EventArgs
	{
	}

	public class ViewPaneShowingEventArgs : ViewPaneEventArgs
	{
	}

	public class ViewPaneBestSizeEventArgs : ViewPaneEventArgs
	{
	}

	public class ViewPaneAvailabilityEventArgs : ViewPaneEventArgs
	{
	}

	public class ModifierKeyStateChangedEventArgs : EventArgs
	{
	}

	public class LockKeyStateChangedEventArgs : EventArgs
	{
	}
	#endregion
}
