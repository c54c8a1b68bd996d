// Stand-in for the control suite's tab control (DevExpress.ZenmeRix.Controls.XtraTab): pages with a header strip,
// on the Windows Forms tab control, with a close button in the header that raises CloseButtonClick.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.ZenmeRix.Controls.XtraTab {
	[Flags]
	public enum TabButtons { None = 0, Prev = 1, Next = 2, Close = 4, Default = 8 }

	public class XtraTabPage : TabPage {
		public XtraTabPage() { }
		public XtraTabPage(string text) : base(text) { }
		public string Tooltip { get { return ToolTipText; } set { ToolTipText = value; } }
	}

	public class XtraTabPageCollection : IEnumerable {
		// The owner as the Windows Forms tab control, whose pages these are (its own TabPages is this collection).
		readonly TabControl owner;
		internal XtraTabPageCollection(XtraTabControl owner) { this.owner = owner; }
		public int Count { get { return owner.TabPages.Count; } }
		public XtraTabPage this[int index] { get { return (XtraTabPage)owner.TabPages[index]; } }
		public XtraTabPage Add(string text) {
			XtraTabPage page = new XtraTabPage(text);
			owner.TabPages.Add(page);
			return page;
		}
		public void Add(XtraTabPage page) { owner.TabPages.Add(page); }
		public void AddRange(XtraTabPage[] pages) { owner.TabPages.AddRange(pages); }
		public void Remove(XtraTabPage page) { owner.TabPages.Remove(page); }
		public IEnumerator GetEnumerator() { return owner.TabPages.GetEnumerator(); }
	}

	public class XtraTabControl : TabControl, ISupportInitialize {
		readonly XtraTabPageCollection pages;
		public event EventHandler CloseButtonClick;
		public XtraTabControl() { pages = new XtraTabPageCollection(this); ShowToolTips = true; }
		public new XtraTabPageCollection TabPages { get { return pages; } }
		public XtraTabPage SelectedTabPage { get { return (XtraTabPage)SelectedTab; } set { SelectedTab = value; } }
		/// <summary>
		/// With Close among them, the header shows a close button at its right end.
		/// </summary>
		public TabButtons HeaderButtons { get; set; }
		Rectangle CloseButtonBounds { get { return new Rectangle(Width - 18, 2, 16, Math.Max(12, ItemSize.Height - 4)); } }
		public void BeginInit() { SuspendLayout(); }
		public void EndInit() { ResumeLayout(); }
		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint(e);
			if((HeaderButtons & TabButtons.Close) != 0) ControlPaint.DrawCaptionButton(e.Graphics, CloseButtonBounds, CaptionButton.Close, ButtonState.Flat);
		}
		protected override void OnMouseUp(MouseEventArgs e) {
			base.OnMouseUp(e);
			if((HeaderButtons & TabButtons.Close) != 0 && CloseButtonBounds.Contains(e.Location) && CloseButtonClick != null) CloseButtonClick(this, EventArgs.Empty);
		}
	}
}
