using System;
using System.Collections.Generic;
using System.Drawing;

using DevExpress.Refactor.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.UserControls;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// What a content provider's preview item paints: a strike through its range, an insert symbol
	/// at its point, both, or nothing (the range is only repainted when the preview comes and goes).
	/// </summary>
	public enum DrawPreviewItems
	{
		None,
		StrikeThrough,
		InsertSymbol,
		Everything
	}

	/// <summary>
	/// One mark a content provider's preview paints over the editor.
	/// </summary>
	public class PreviewItem
	{
		private readonly SourceRange _Range;
		private readonly SourcePoint _Point;
		private readonly Color _Color;
		private readonly DrawPreviewItems _DrawItem;

		public PreviewItem(SourceRange range, SourcePoint point, Color color, DrawPreviewItems drawItem)
		{
			_Range = range;
			_Point = point;
			_Color = color;
			_DrawItem = drawItem;
		}

		public SourceRange Range
		{
			get { return _Range; }
		}
		public SourcePoint Point
		{
			get { return _Point; }
		}
		public Color Color
		{
			get { return _Color; }
		}
		public DrawPreviewItems DrawItem
		{
			get { return _DrawItem; }
		}
	}

	/// <summary>
	/// The captions a content provider shows in the menu and its hint.
	/// </summary>
	public class UIStrings
	{
		private string _MenuCaption;
		private string _HintCaption;
		private string _HintText;

		public UIStrings(string menuCaption, string hintCaption, string hintText)
		{
			_MenuCaption = menuCaption;
			_HintCaption = hintCaption;
			_HintText = hintText;
		}

		public void SetMenuCaption(string value)
		{
			_MenuCaption = value;
		}
		public void SetHintCaption(string value)
		{
			_HintCaption = value;
		}
		public void SetHintText(string value)
		{
			_HintText = value;
		}

		public string MenuCaption
		{
			get { return _MenuCaption; }
		}
		public string HintCaption
		{
			get { return _HintCaption; }
		}
		public string HintText
		{
			get { return _HintText; }
		}
	}

	public class CheckContentAvailabilityEventArgs : CheckAvailabilityEventArgs
	{
		public CheckContentAvailabilityEventArgs(string menuCaption, string hintCaption, string hintText, SmartTagContext context)
			: base(menuCaption, hintCaption, hintText, context)
		{
		}
	}

	public class ApplyContentEventArgs : ApplyRefactoringEventArgs
	{
		/// <summary>
		/// In the current smart tag context.
		/// </summary>
		public ApplyContentEventArgs(SubMenuItem selectedSubMenuItem)
			: this(selectedSubMenuItem, null)
		{
		}
		public ApplyContentEventArgs(SubMenuItem selectedSubMenuItem, SmartTagContext context)
			: base(selectedSubMenuItem, context)
		{
		}
	}

	/// <summary>
	/// The preview a content provider shows while it is highlighted: strikes, insert symbols and
	/// code windows. The provider paints the items and hides the windows when the preview ends.
	/// </summary>
	public class PrepareContentPreviewEventArgs : PrepareRefactoringPreviewEventArgs
	{
		private readonly List<PreviewItem> _PreviewItems = new List<PreviewItem>();
		private readonly List<ICodePreviewWindow> _PreviewWindows = new List<ICodePreviewWindow>();

		public PrepareContentPreviewEventArgs(Rectangle menuRect, SubMenuItem selectedSubMenuItem, SmartTagContext context)
			: base(menuRect, selectedSubMenuItem, context)
		{
		}

		public void AddStrikethrough(SourceRange range)
		{
			AddStrikethrough(range, RefactorColors.StrikeThrough);
		}
		public void AddStrikethrough(SourceRange range, Color color)
		{
			_PreviewItems.Add(new PreviewItem(range, range.Start, color, DrawPreviewItems.StrikeThrough));
		}

		public void AddInsertSymbol(SourcePoint point)
		{
			AddInsertSymbol(point, RefactorColors.InsertSymbol);
		}
		public void AddInsertSymbol(SourcePoint point, Color color)
		{
			_PreviewItems.Add(new PreviewItem(new SourceRange(point, point), point, color, DrawPreviewItems.InsertSymbol));
		}

		/// <summary>
		/// A range the preview covers without marking it, so that it is repainted when the preview
		/// is shown and hidden.
		/// </summary>
		public void AddPreviewRange(SourceRange range)
		{
			_PreviewItems.Add(new PreviewItem(range, range.Start, Color.Empty, DrawPreviewItems.None));
		}

		public void AddPreviewWindow(CodePreviewWindow window)
		{
			_PreviewWindows.Add(window);
		}

		public void AddCodePreview(SourcePoint point, string code)
		{
			AddCodePreview(point, code, false);
		}
		/// <summary>
		/// Shows the code in a preview window at the point; moveByHalfLineUp puts the window between
		/// the point's line and the one above, where inserted lines go.
		/// </summary>
		public void AddCodePreview(SourcePoint point, string code, bool moveByHalfLineUp)
		{
			CodePreviewWindow window = new CodePreviewWindow(TextView, point, moveByHalfLineUp);
			window.AddCode(code);
			window.ShowPreview();
			AddPreviewWindow(window);
		}

		public PreviewItem[] PreviewItems
		{
			get { return _PreviewItems.ToArray(); }
		}
		public ICodePreviewWindow[] PreviewWindows
		{
			get { return _PreviewWindows.ToArray(); }
		}
	}

	public class HideContentPreviewEventArgs : HideRefactoringPreviewEventArgs
	{
		public HideContentPreviewEventArgs(Rectangle menuRect, SmartTagContext context)
			: base(menuRect, context)
		{
		}
	}

	public class SetUpContentEventArgs : SetUpRefactoringEventArgs
	{
	}

	public class TearDownContentEventArgs : TearDownRefactoringEventArgs
	{
	}

	public class ContentCancelledEventArgs : RefactoringCancelledEventArgs
	{
	}

	public class GetContentAvailabilityContextStringEventArgs : GetAvailabilityContextStringEventArgs
	{
	}
}
