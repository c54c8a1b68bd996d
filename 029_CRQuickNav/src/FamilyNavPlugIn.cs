/*
 * Provides five commands that move the caret to the start of the next or previous sibling, the
 * parent, or the first or last child of the active language element, and reports each use as a
 * navigation feature. InitializeComponent creates the actions inside the component container and
 * wires their Execute handlers, and Dispose releases that container. The sibling commands first
 * climb to the outermost ancestor starting at the same point.
 */
using System;
using System.Drawing;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.UserControls;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Extensions;

namespace CR_QuickNav {
	public class FamilyNavPlugIn : DevExpress.SolriNex.PlugInCore.StandardPlugIn {
		private DevExpress.SolriNex.Core.Action cmdNavNextSibling;
		private DevExpress.SolriNex.Core.Action cmdNavPreviousSibling;
		private DevExpress.SolriNex.Core.Action cmdNavParent;
		private DevExpress.SolriNex.Core.Action cmdNavFirstChild;
		private DevExpress.SolriNex.Core.Action cmdNavLastChild;
		private System.ComponentModel.IContainer components;

		public	FamilyNavPlugIn() {
			InitializeComponent();
		}
		public override void InitializePlugIn() {
			base.InitializePlugIn();
		}
		public override void FinalizePlugIn() {
			base.FinalizePlugIn();
		}
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FamilyNavPlugIn));
			this.cmdNavNextSibling = new DevExpress.SolriNex.Core.Action(this.components);
			this.cmdNavPreviousSibling = new DevExpress.SolriNex.Core.Action(this.components);
			this.cmdNavParent = new DevExpress.SolriNex.Core.Action(this.components);
			this.cmdNavFirstChild = new DevExpress.SolriNex.Core.Action(this.components);
			this.cmdNavLastChild = new DevExpress.SolriNex.Core.Action(this.components);
			((System.ComponentModel.ISupportInitialize)(this.cmdNavNextSibling)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cmdNavPreviousSibling)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cmdNavParent)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cmdNavFirstChild)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cmdNavLastChild)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// cmdNavNextSibling
			// 
			this.cmdNavNextSibling.ActionName = "NavNextSibling";
			this.cmdNavNextSibling.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
			this.cmdNavNextSibling.Description = "Moves the caret to the next language element.";
			this.cmdNavNextSibling.Image = ((Bitmap)(resources.GetObject("cmdNavNextSibling.Image")));
			this.cmdNavNextSibling.ImageBackColor = Color.FromArgb(0, 0, 0, 0);
			this.cmdNavNextSibling.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.cmdNavNextSibling_Execute);
			// 
			// cmdNavPreviousSibling
			// 
			this.cmdNavPreviousSibling.ActionName = "NavPreviousSibling";
			this.cmdNavPreviousSibling.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
			this.cmdNavPreviousSibling.Description = "Moves the caret to the previous language element.";
			this.cmdNavPreviousSibling.Image = ((Bitmap)(resources.GetObject("cmdNavPreviousSibling.Image")));
			this.cmdNavPreviousSibling.ImageBackColor = Color.FromArgb(0, 0, 0, 0);
			this.cmdNavPreviousSibling.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.cmdNavPreviousSibling_Execute);
			// 
			// cmdNavParent
			// 
			this.cmdNavParent.ActionName = "NavParent";
			this.cmdNavParent.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
			this.cmdNavParent.Description = "Moves the caret to the parent language element.";
			this.cmdNavParent.Image = ((Bitmap)(resources.GetObject("cmdNavParent.Image")));
			this.cmdNavParent.ImageBackColor = Color.FromArgb(0, 0, 0, 0);
			this.cmdNavParent.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.cmdNavParent_Execute);
			// 
			// cmdNavFirstChild
			// 
			this.cmdNavFirstChild.ActionName = "NavFirstChild";
			this.cmdNavFirstChild.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
			this.cmdNavFirstChild.Description = "Moves the caret to the first child node of this language element.";
			this.cmdNavFirstChild.Image = ((Bitmap)(resources.GetObject("cmdNavFirstChild.Image")));
			this.cmdNavFirstChild.ImageBackColor = Color.FromArgb(0, 0, 0, 0);
			this.cmdNavFirstChild.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.cmdNavFirstChild_Execute);
			// 
			// cmdNavLastChild
			// 
			this.cmdNavLastChild.ActionName = "NavLastChild";
			this.cmdNavLastChild.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
			this.cmdNavLastChild.Description = "Moves the caret to the last child node of this language element.";
			this.cmdNavLastChild.Image = ((Bitmap)(resources.GetObject("cmdNavLastChild.Image")));
			this.cmdNavLastChild.ImageBackColor = Color.FromArgb(0, 0, 0, 0);
			this.cmdNavLastChild.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.cmdNavLastChild_Execute);
			((System.ComponentModel.ISupportInitialize)(this.cmdNavNextSibling)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cmdNavPreviousSibling)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cmdNavParent)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cmdNavFirstChild)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cmdNavLastChild)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		protected override void Dispose( bool aDisposing ){
			if( aDisposing && components != null ) {
				components.Dispose();
			}
			base.Dispose( aDisposing );
		}
		private void MoveToNodeStart(LanguageElement aLanguageElement){
			if(aLanguageElement == null)
				return;
			// No move happens without an active text view.
			TextView activeTextView = SolriNex.TextViews.Active;
			if(activeTextView == null)
				return;
			SolriNex.Caret.MoveTo(aLanguageElement.Range.Start);
		}
		/// <summary>
		/// If the caret already sits at the element's start, it climbs through further parents, at
		/// most five of them, so the command still moves somewhere; it stops without moving when a
		/// parent is null.
		/// </summary>
		private void MoveToParentNodeStart( LanguageElement aLanguageElement ){
			if (aLanguageElement == null)
				return;
			SourcePoint caretPosition = SolriNex.Caret.SourcePoint;
			SourcePoint elementPosition = aLanguageElement.Range.Start;
			for (int nRecursionStep = 5; caretPosition == elementPosition && nRecursionStep > 0; elementPosition = aLanguageElement.Range.Start, nRecursionStep--) {
				aLanguageElement = aLanguageElement.Parent;
				if (aLanguageElement == null)
					return;
			}
			MoveToNodeStart(aLanguageElement);
		}
		/// <summary>
		/// Climbs while the parent starts at the same point as the element, stopping below a
		/// namespace, so siblings are taken from the outermost element beginning there.
		/// </summary>
		private LanguageElement GetFarthersParent(LanguageElement element){
			if (element == null) return null;
			LanguageElement result = element;
			while (result != null) {
				if (result.Parent != null && result.Parent.ElementType != LanguageElementType.Namespace &&
					result.Range.Start == result.Parent.Range.Start) {
					result = result.Parent;
				} else {
					return result;
				}
			}
			return result;
		}
		private void cmdNavNextSibling_Execute(DevExpress.SolriNex.Core.ExecuteEventArgs ea) {
			LanguageElement element = SolriNex.Source.Active;
			element = GetFarthersParent(element);
			if (element != null) {
				MoveToNodeStart(element.NextSibling);
				EventNexus.OnFeatureInvoked( "Navigation", "Move to Next Sibling" );
			}
		}
		/// <summary>
		/// sourceElement is not used, and a null target does nothing.
		/// </summary>
		public void MoveUp(LanguageElement sourceElement, LanguageElement target) {
			if(target == null)
				return;
			MoveToNodeStart(target);
		}
		/// <summary>
		/// With no target, it tries the parent's next code sibling and keeps climbing until one
		/// exists or no parent remains, so FirstChild on a leaf jumps forward past its ancestor.
		/// </summary>
		public void MoveDown(LanguageElement sourceElement, LanguageElement target) {
			if(target == null) {
				sourceElement = sourceElement.Parent;
				if(sourceElement == null)
					return;
				MoveDown(sourceElement, sourceElement.NextCodeSibling);
			}
			else
				MoveToNodeStart(target);
		}
		private void cmdNavPreviousSibling_Execute(DevExpress.SolriNex.Core.ExecuteEventArgs ea) {
			LanguageElement element = SolriNex.Source.Active;
			element = GetFarthersParent(element);
			if (element != null) {
				MoveUp(element, element.PreviousSibling);
				EventNexus.OnFeatureInvoked("Navigation", "Move to Previous Sibling");
			}
		}
		private void cmdNavParent_Execute(DevExpress.SolriNex.Core.ExecuteEventArgs ea) {
			LanguageElement element = SolriNex.Source.Active;
			if (element != null) {
				// Passes the parent, which may be null; MoveToParentNodeStart then does nothing.
				MoveToParentNodeStart(element.Parent);
				EventNexus.OnFeatureInvoked("Navigation", "Move to Parent");
			}
		}
		private void cmdNavFirstChild_Execute(DevExpress.SolriNex.Core.ExecuteEventArgs ea) {
			LanguageElement element = SolriNex.Source.Active;
			if (element != null) {
				MoveDown(element, element.FirstChild);
				EventNexus.OnFeatureInvoked("Navigation", "Move to First Child");
			}
		}
		private void cmdNavLastChild_Execute(DevExpress.SolriNex.Core.ExecuteEventArgs ea) {
			LanguageElement element = SolriNex.Source.Active;
			if (element != null) {
				// Unlike the first-child command, a missing last child just leaves the caret in
				// place.
				MoveToNodeStart(element.LastChild);
				EventNexus.OnFeatureInvoked("Navigation", "Move to Last Child");
			}
		}
	}
}
