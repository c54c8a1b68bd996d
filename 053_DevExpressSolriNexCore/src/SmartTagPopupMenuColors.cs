/*
 * Defines the palette a smart tag popup menu draws with. An abstract type declares read-only
 * colors for the background, text, selection, four borders and title states, and
 * CodePopupMenuColors supplies one fixed set of RGB values. Every property is get-only, so a
 * different look requires a new subclass rather than changing values at runtime.
 */
using System.Drawing;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Declares fifteen abstract, get-only colors that every palette must supply.
	/// </summary>
	public abstract class SmartTagPopupMenuColors
	{
		public abstract Color BackgroundColor { get; }
		public abstract Color TextColor { get; }
		public abstract Color SelectedTextColor { get; }
		public abstract Color SelectedBorderColor { get; }
		public abstract Color SelectedBackgroundColor { get; }
		/// <summary>
		/// The left and right borders each have an outer and an inner color. Top and bottom have
		/// one color each.
		/// </summary>
		public abstract Color BorderLeftOuterColor { get; }
		public abstract Color BorderLeftInnerColor { get; }
		public abstract Color BorderRightOuterColor { get; }
		public abstract Color BorderRightInnerColor { get; }
		public abstract Color BorderTopColor { get; }
		public abstract Color BorderBottomColor { get; }
		/// <summary>
		/// The title has separate normal and active colors for both text and background.
		/// </summary>
		public abstract Color TitleTextColor { get; }
		public abstract Color TitleActiveTextColor { get; }
		public abstract Color TitleBackgroundColor { get; }
		public abstract Color TitleActiveBackgroundColor { get; }
	}

	/// <summary>
	/// Each color is an opaque FromArgb(r, g, b) value kept in a private field and returned by its
	/// override. The fields are never reassigned, so an instance always returns the same palette.
	/// </summary>
	public class CodePopupMenuColors : SmartTagPopupMenuColors
	{
		private Color _CodeMenuTextColor = Color.FromArgb(85, 95, 113);
		private Color _CodeMenuBackgroundColor = Color.FromArgb(249, 250, 251);
		private Color _CodeMenuSelectedTextColor = Color.FromArgb(255, 255, 255);
		private Color _CodeMenuSelectedBackgroundColor = Color.FromArgb(118, 146, 194);
		private Color _CodeMenuSelectedBorderColor = Color.FromArgb(65, 89, 131);
		private Color _CodeMenuBorderRightOuterColor = Color.FromArgb(125, 162, 215);
		private Color _CodeMenuBorderRightInnerColor = Color.FromArgb(178, 201, 232);
		private Color _CodeMenuBorderLeftOuterColor = Color.FromArgb(195, 212, 240);
		private Color _CodeMenuBorderLeftInnerColor = Color.FromArgb(186, 205, 238);
		private Color _CodeMenuBorderTopColor = Color.FromArgb(186, 205, 238);
		private Color _CodeMenuBorderBottomColor = Color.FromArgb(200, 217, 242);
		private Color _CodeTitleTextColor = Color.FromArgb(159, 180, 211);
		private Color _CodeTitleActiveTextColor = Color.FromArgb(118, 146, 194);
		private Color _CodeTitleBackgroundColor = Color.FromArgb(233, 245, 255);
		private Color _CodeTitleActiveBackgroundColor = Color.FromArgb(241, 248, 255);

		public override Color TextColor{get{return _CodeMenuTextColor;}}
		public override Color BackgroundColor{get{return _CodeMenuBackgroundColor;}}
		public override Color SelectedTextColor{get{return _CodeMenuSelectedTextColor;}}
		public override Color SelectedBackgroundColor{get{return _CodeMenuSelectedBackgroundColor;}}
		public override Color SelectedBorderColor{get{return _CodeMenuSelectedBorderColor;}}
		public override Color BorderRightOuterColor{get{return _CodeMenuBorderRightOuterColor;}}
		public override Color BorderRightInnerColor{get{return _CodeMenuBorderRightInnerColor;}}
		public override Color BorderLeftOuterColor{get{return _CodeMenuBorderLeftOuterColor;}}
		public override Color BorderLeftInnerColor{get{return _CodeMenuBorderLeftInnerColor;}}
		public override Color BorderTopColor{get{return _CodeMenuBorderTopColor;}}
		public override Color BorderBottomColor{get{return _CodeMenuBorderBottomColor;}}
		public override Color TitleTextColor{get{return _CodeTitleTextColor;}}
		public override Color TitleActiveTextColor{get{return _CodeTitleActiveTextColor;}}
		public override Color TitleBackgroundColor{get{return _CodeTitleBackgroundColor;}}
		public override Color TitleActiveBackgroundColor{get{return _CodeTitleActiveBackgroundColor;}}
	}
}
