/*
 * Shows the code-fix hint when the mouse hovers in the editor, and hides it on mouse down,
 * scrolling, text edits and leaving the IDE. When the text view is deactivated or the mouse moves,
 * it hides the hint only if the mouse has left the hint area. The editor events are wired once in
 * InitializeComponent, which the constructor calls. The key handler is attached only between
 * InitializePlugIn and FinalizePlugIn, and there Escape closes an active document bar zoom window.
 */
using System.ComponentModel;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;

namespace CR_CodeIssueUI {
	public class CodeFixShowPlugin : StandardPlugIn {
		#region Fields
		private System.ComponentModel.IContainer components = null;
		#endregion

		public override void InitializePlugIn() {
			base.InitializePlugIn();
			EventNexus.KeyPressed += new KeyPressedEventHandler(EventNexus_KeyPressed);
		}

		public override void FinalizePlugIn() {
			EventNexus.KeyPressed -= new KeyPressedEventHandler(EventNexus_KeyPressed);
			base.FinalizePlugIn();
		}

		 #region Hide hint
		void HideHint() {
			CodeFixHintManager.HideHint();
		}
		void HideIfMouseNotInArea() {
			// Passes null as the view, unlike the mouse-move handler, which passes the event's
			// view.
			CodeFixHintManager.HideIfMouseNotInArea(null);
		}
		private void CodeFixShowPlugin_EditorMouseHover(EditorEventArgs ea) {
			CodeFixHintManager.ShowCodeFixHint(ea.TextView);
		}
		private void CodeFixShowPlugin_EditorMouseDown(EditorMouseEventArgs ea) {
			HideHint();
		}
		private void CodeFixShowPlugin_EditorScrolled(EditorScrolledEventArgs ea) {
			// While the hint manager reports a navigation direction other than None, scrolling
			// leaves the hint open.
			if (CodeFixHintManager.Instance != null && (CodeFixHintManager.Instance.NavigateDirection != NavigateDirection.None))
				return;
			HideHint();
		}
		private void CodeFixShowPlugin_TextChanged(TextChangedEventArgs ea) {
			HideHint();
		}
		private void CodeFixShowPlugin_VisualStudioDeactivated() {
			HideHint();
		}
		private void CodeFixShowPlugin_TextViewDeactivated(TextViewEventArgs ea) {
			HideIfMouseNotInArea();
		}
		private void CodeFixShowPlugin_EditorMouseMove(EditorMouseEventArgs ea) {
			CodeFixHintManager.HideIfMouseNotInArea(ea.TextView);
		}
		#endregion
		#region CodeFixHint
		/// <summary>
		/// Static so that CodeIssueNavigation.NavigateToIssue can call it after moving the caret;
		/// with no active text view it does nothing.
		/// </summary>
		public static void ShowCodeFixHintAtCaret() {
			TextView textView = SolriNex.TextViews.Active;
			if (textView == null) return;
			CodeFixHintManager.ShowCodeFixHintAtCaret(textView);
		}
		#endregion

		private void EventNexus_KeyPressed(KeyPressedEventArgs ea) {
			// The key is eaten only while the zoom window is active, so otherwise Escape still
			// reaches the editor.
			if (ea.KeyCode == (int)System.Windows.Forms.Keys.Escape && DocumentBarZoomWindow.IsActive) {
				ea.EatKey();
				DocumentBarZoomWindow.HideWindow(CloseHintMode.ForceClosing);
			}
		}

		#region Constructor, Destructor
		public CodeFixShowPlugin() {
			InitializeComponent();
		}

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		private void InitializeComponent() {
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.EditorMouseDown += new DevExpress.SolriNex.Core.EditorMouseEventHandler(this.CodeFixShowPlugin_EditorMouseDown);
			this.EditorMouseMove += new DevExpress.SolriNex.Core.EditorMouseEventHandler(this.CodeFixShowPlugin_EditorMouseMove);
			this.VisualStudioDeactivated += new DevExpress.SolriNex.Core.DefaultHandler(this.CodeFixShowPlugin_VisualStudioDeactivated);
			this.EditorMouseHover += new DevExpress.SolriNex.Core.EditorEventHandler(this.CodeFixShowPlugin_EditorMouseHover);
			this.TextViewDeactivated += new DevExpress.SolriNex.Core.TextViewHandler(this.CodeFixShowPlugin_TextViewDeactivated);
			this.EditorScrolled += new DevExpress.SolriNex.Core.EditorScrolledEventHandler(this.CodeFixShowPlugin_EditorScrolled);
			this.TextChanged += new DevExpress.SolriNex.Core.TextChangedEventHandler(this.CodeFixShowPlugin_TextChanged);
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
	}
}
