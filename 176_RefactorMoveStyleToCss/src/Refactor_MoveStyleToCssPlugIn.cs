/*
 * Implements a refactoring that moves a web server control's style attributes into a new CSS class
 * and sets that class on the control through a CssClass attribute. The RefactoringProvider built
 * in InitializeComponent raises the events: CheckAvailability decides whether the action is
 * offered, PreparePreview and HidePreview draw and remove the on-screen preview, and Apply edits
 * the document. Each event first resolves the server control from the caret element, then collects
 * the attributes to move. With a text selection, only style attributes fully inside it are used.
 * Without one, every style attribute on the control is used. If an equal CSS selector already
 * exists, its name is reused and no new class is written.
 */
using System;
using System.ComponentModel;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.SolriNex.UserControls;
using DevExpress.Refactor.Core.ASP;
using System.Drawing;
using System.Collections;

namespace Refactor_MoveStyleToCss {
	///<summary>
	/// Refactoring plugin that enables users to move style properties from a web server control into a new CSS class used by the server control.
	///</summary>
	public class Refactor_MoveStyleToCssPlugIn : StandardPlugIn {
		/// <summary>
		/// Its event handlers are wired in InitializeComponent, and LoadUserInterfaceText sets its
		/// display texts.
		/// </summary>
		private RefactoringProvider rpMoveStyleToCss;
		private IContainer components = null;
		/// <summary>
		/// True while EventNexus_EditorPaintForeground is subscribed, so PreparePreview adds the
		/// handler only once and HidePreview removes it only if it was added.
		/// </summary>
		private bool _HandlingEditorForegroundPaint = false;
		private CodePreviewWindow _StylePreviewWindow = null;
		private CodePreviewWindow _AttributePreviewWindow = null;
		private InsertSymbol _InsertSymbol = null;
		/// <summary>
		/// Set by PreparePreview and read by the paint handler, which has no element of its own to
		/// start from.
		/// </summary>
		private HtmlAttributeCollection _AttributesToMove = null;
		/// <summary>
		/// Decides which attribute name and value pairs count as style attributes, and builds the
		/// CSS code from them.
		/// </summary>
		private StyleProperties styleprops = new StyleProperties();

		///<summary>
		/// Creates a new instance of Refactor_MoveStyleToCssPlugIn - called by VS.NET
		///</summary>
		public Refactor_MoveStyleToCssPlugIn() {
			// The texts set by InitializeComponent are overwritten here with the resource texts;
			// InitializePlugIn does this again.
			InitializeComponent();
			LoadUserInterfaceText();
		}

		#region LoadUserInterfaceText
		/// <summary>
		/// Assign the text for all the user interface elements from the resource file.
		/// </summary>
		public void LoadUserInterfaceText() {
			this.rpMoveStyleToCss.Description = DevExpress.Refactor.Core.UI.MoveStyleToCss.Description;
			this.rpMoveStyleToCss.DisplayName = DevExpress.Refactor.Core.UI.MoveStyleToCss.Name;
			this.rpMoveStyleToCss.ActionHintText = DevExpress.Refactor.Core.UI.MoveStyleToCss.ActionHintText;
		}
		#endregion
		#region InitializePlugIn
		public override void InitializePlugIn() {
			base.InitializePlugIn();
			LoadUserInterfaceText();
		}
		#endregion
		#region FinalizePlugIn
		public override void FinalizePlugIn() {
			base.FinalizePlugIn();
		}
		#endregion
		#region private InitializeComponent
		private void InitializeComponent() {

			this.components = new System.ComponentModel.Container();
			this.rpMoveStyleToCss = new DevExpress.Refactor.Core.RefactoringProvider(components);
			((System.ComponentModel.ISupportInitialize)(this.rpMoveStyleToCss)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpMoveStyleToCss
			// 
			this.rpMoveStyleToCss.ActionHintText = "$";
			this.rpMoveStyleToCss.AutoActivate = true;
			this.rpMoveStyleToCss.AutoUndo = true;
			this.rpMoveStyleToCss.Description = "$Moves styling attributes from the active control to a new CSS class and applies " +
				"the class to the control.";
			this.rpMoveStyleToCss.ProviderName = "Move Style Attributes to CSS";
			this.rpMoveStyleToCss.Register = true;
			this.rpMoveStyleToCss.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpMoveStyleToCSS_CheckAvailability);
			this.rpMoveStyleToCss.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpMoveStyleToCss_PreparePreview);
			this.rpMoveStyleToCss.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpMoveStyleToCss_HidePreview);
			this.rpMoveStyleToCss.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpMoveStyleToCss_LanguageSupported);
			this.rpMoveStyleToCss.Apply += new ApplyRefactoringEventHandler(this.rpMoveStyleToCSS_Apply);
			((System.ComponentModel.ISupportInitialize)(this.rpMoveStyleToCss)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion

		/// <summary>
		/// Pulls the end of a range back to two characters before the control's end, so the closing
		/// '/&gt;' is never struck through or deleted. For example, a control ending at offset 40
		/// on its line clips a range ending at offset 40 to offset 38. Ranges ending earlier are
		/// returned unchanged.
		/// </summary>
		private SourceRange GetRangeWithoutClosingTag(ServerControlElement control, SourceRange range) {
			if (control == null) {
				return range;
			}
			SourcePoint controlEnd = control.Range.End;
			SourcePoint adjustedControlEnd = controlEnd.OffsetPoint(0, -2);	// To account for '/>'.
			if (range.End > adjustedControlEnd) {
				range.End = adjustedControlEnd;
			}
			return range;
		}

		/// <summary>
		/// Accepts the control itself, an attribute of it, or an element nested in an attribute,
		/// and climbs to the owning control. Any other element gives null.
		/// </summary>
		private ServerControlElement GetServerControl(LanguageElement element) {
			if (element == null) {
				return null;
			}
			ServerControlElement serverControl = element as ServerControlElement;
			if (serverControl != null) {
				return serverControl;
			}
			HtmlAttribute attrib = element as HtmlAttribute;
			if (attrib == null) {
				attrib = element.GetParent(LanguageElementType.HtmlAttribute) as HtmlAttribute;
			}
			if (attrib == null) {
				return null;
			}
			return attrib.Parent as ServerControlElement;
		}		
		
		/// <summary>
		/// Removes the moved attributes together with the whitespace between them, using one of two
		/// strategies depending on whether the user made a text selection.
		/// </summary>
		private void DeleteAttributes(TextDocument doc, HtmlAttributeCollection attributesToMove,
										TextViewSelection selection) {
			if (doc == null || attributesToMove == null || attributesToMove.Count == 0 || selection == null) {
				return;
			}
			if (selection.Exists) {		// More accurate deletion with a text selection.
				SourceRange rangeToDelete = selection.Range;
				// Take whitespaces into consideration.
				HtmlAttribute lastAttrib = attributesToMove[attributesToMove.Count-1];
				// Trimming the end to one character before the next attribute leaves a single
				// space in front of it.
				if (lastAttrib != null) {	// Remove any lagging whitespaces.
					LanguageElement nextAttrib = lastAttrib.NextSibling;
					if (nextAttrib != null && nextAttrib is HtmlAttribute) {
						SourcePoint nextAttribStart = nextAttrib.Range.Start;
						rangeToDelete.End = nextAttribStart.OffsetPoint(0, -1);
					}
					// Delete from end of opening tag. 
					ServerControlElement control = GetServerControl(lastAttrib);
					// At most the one space before the first attribute goes with it, so the CssClass
					// attribute lands before the next attribute, as it does without a selection.
					SourcePoint firstAttribSpace = control.Attributes[0].Range.Start.OffsetPoint(0, -1);
					if (rangeToDelete.Start < firstAttribSpace)
						rangeToDelete.Start = firstAttribSpace;
					doc.DeleteText(GetRangeWithoutClosingTag(control, rangeToDelete));
				}
			} else {
				// From the last to the first, so that each range still stands where it was parsed.
				for (int i = attributesToMove.Count - 1; i >= 0; i--) {
					// Each range is widened to the start of the next sibling attribute, so its
					// trailing whitespace goes too. With A at offsets 10–20 and B at 21–30, B is
					// deleted first, then 10–21.
					HtmlAttribute attrib = attributesToMove[i];
					SourceRange rangeToDelete = attrib.Range.Clone();
					LanguageElement nextElement = attrib.NextSibling;
					if (nextElement != null && nextElement is HtmlAttribute) {
						rangeToDelete.End = nextElement.Range.Start;
					}
					doc.DeleteText(rangeToDelete);
				}
			}
		}

		/// <summary>
		/// Gets its class name from AspHelper.GetStyleName for the control's Name and its CSS body
		/// from styleprops. Apply and PreparePreview both call it, so the preview and the edit show
		/// the same class.
		/// </summary>
		protected StyleDefinition CreateCssStyleDefinition(TextDocument doc, ServerControlElement control,
															HtmlAttributeCollection attributesToMove) {
			if (doc == null || control == null || attributesToMove == null) {
				return null;
			}
			string name = control.Name;
			return new StyleCssClassDefinition(doc, AspHelper.GetStyleName(doc, name), styleprops.GetStyleCode(attributesToMove), name);
		}

		protected AttributeDefinition CreateAttributeDefinition(string Value) {
			return new AttributeCssClassDefinition(Value);
		}

		/// <summary>
		/// The returned range covers only the class name inside the inserted attribute, ten
		/// characters past the insertion point. For example, with the point at offset 12 and a
		/// value of length 6, the range spans offsets 22–28 on that line.
		/// </summary>
		protected SourceRange GetIDNameRange(AttributeDefinition attributeDef, SourcePoint NewAttributeSourcePoint) {
			if (attributeDef == null || NewAttributeSourcePoint == SourcePoint.Empty) {
				return SourceRange.Empty;
			}
			int line			= NewAttributeSourcePoint.Line;
			int offset			= NewAttributeSourcePoint.Offset + 10;	// 10 for length of ' CssClass="'
			return new SourceRange(line, offset, line, offset + attributeDef.Value.Length);
		}

		/// <summary>
		/// True as soon as one attribute is recognised by styleprops; a control without any gets no
		/// refactoring offered.
		/// </summary>
		private bool ServerControlHasStyleAttributes(ServerControlElement control) {
			if (control == null) {
				return false;
			}
			for (int i = 0; i < control.Attributes.Count; i++) {
				HtmlAttribute attrib = control.Attributes[i];
				if (attrib != null && styleprops.Contains(attrib.Name, attrib.Value)) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// A control that already has a CssClass attribute is excluded, so the refactoring never
		/// adds a second one.
		/// </summary>
		private bool HasCssClassAttribute(ServerControlElement control) {
			if (control == null) {
				return false;
			}
			return control.Attributes["CssClass"] != null;
		}

		/// <summary>
		/// No selection means every style attribute is moved, which is always valid. A selection
		/// must lie inside the control and yield at least one attribute without cutting through
		/// any.
		/// </summary>
		private bool ValidSelection(ServerControlElement control, TextViewSelection selection) {
			if (control == null) {
				return false;
			}
			if (selection == null || (!selection.Exists)) {
				return true;
			}
			if (!control.Range.Contains(selection.Range)) {
				return false;
			}
			HtmlAttributeCollection attribsToMove = GetAttributesToMove(control, selection);
			return attribsToMove != null && attribsToMove.Count > 0;
		}

		/// <summary>
		/// Returns null, not an empty collection, when the selection cuts across an attribute.
		/// Callers treat null and empty alike as nothing to move.
		/// </summary>
		private HtmlAttributeCollection GetAttributesToMove(ServerControlElement control, TextViewSelection selection) {
			if (control == null || selection == null) {
				return null;
			}
			HtmlAttributeCollection attribsToMove = new HtmlAttributeCollection();
			for (int i = 0; i < control.Attributes.Count; i++) {
				HtmlAttribute attrib = control.Attributes[i];
				if (attrib != null) {
					if (selection.Exists) {
						SourceRange range = selection.Range;
						// A style attribute is taken only when the selection covers it completely.
						if (range.Contains(attrib.Range) && styleprops.Contains(attrib.Name, attrib.Value)) {
							attribsToMove.Add(attrib);
						} else if ((attrib.Range.Start > selection.Range.LogicalRange.Start) && (attrib.Range.Start < selection.Range.LogicalRange.End) ||
									(attrib.Range.End > selection.Range.LogicalRange.Start) && (attrib.Range.End < selection.Range.LogicalRange.End)) {
							return null;
						}
					} else {
						if (styleprops.Contains(attrib.Name, attrib.Value)) {
							attribsToMove.Add(attrib);
						}
					}
				}
			}
			return attribsToMove;
		}

		/// <summary>
		/// Normalises a style string into "name:value" entries for comparison. For example, "color
		/// : red; font-size:10pt ;" becomes "color:red" and "font-size:10pt". Empty pieces between
		/// semicolons are dropped, and only the first colon splits a pair.
		/// </summary>
		private ArrayList GetNewPropertiesTrimmed(string styleValue) {
			string[] props =	styleValue.Split(new char[] { ';' });
			ArrayList newProps = new ArrayList();
			for (int i = 0; i < props.Length; i++) {
				string prop = props[i].Trim();
				if (prop != string.Empty) {
					string[] propValues = prop.Split(new char[] { ':' }, 2);
					newProps.Add(propValues[0].Trim() + ":" + propValues[1].Trim());
				}
			}
			return newProps;
		}
		
		/// <summary>
		/// Returns the name of the first selector in the page's style block whose property list
		/// equals the new one, or an empty string when none matches or there are no selectors.
		/// </summary>
		private string StyleDefinitionExists(string styleValue, SourceFile fileNode) {
			if (SolriNex.StrUtil.IsNullOrEmpty(styleValue) || fileNode == null) {
				return string.Empty;
			}
			ArrayList newProps = GetNewPropertiesTrimmed(styleValue);
			if (newProps == null || newProps.Count == 0) {
				return string.Empty;
			}
			// Find the head element and then its styles.
			HtmlStyleDefinition styleDef = AspHelper.GetStyleDefinition(fileNode);
			CssSelectorCollection selectors = AspHelper.GetCssSelectors(styleDef);
			if (selectors == null || selectors.Count == 0) {
				return string.Empty;
			}
			// Iterate through the selectors and the selector values.
			foreach (CssSelector selector in selectors) {
				ArrayList propertyValues = AspHelper.GetSelectorValues(selector);
				if (AspHelper.AreEqualArrayLists(propertyValues, newProps)) {
					return selector.Name;
				}
			}
			return string.Empty;
		}

		private void rpMoveStyleToCSS_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
			ServerControlElement control = GetServerControl(ea.Element);
			if (control == null) {
				return;
			}
			TextViewSelection selection = ea.TextView.Selection;
			// All four conditions must hold: the page has an HTML element, the control has no
			// CssClass yet, it carries style attributes, and any selection is usable.
			if (AspHelper.HasHtmlElement(control.FileNode) && !HasCssClassAttribute(control) &&
				ServerControlHasStyleAttributes(control) && ValidSelection(control, selection)) {
				// The hint tells a partial move, with a selection, from a move of every style
				// attribute, without one.
				ea.HintText = selection.Exists ? DevExpress.Refactor.Core.UI.MoveStyleToCss.Description : DevExpress.Refactor.Core.UI.MoveStyleToCss.DescriptionAll;
				ea.Availability = RefactoringAvailability.Available;
			}
		}

		/// <summary>
		/// Applies the refactoring in stages. It replaces the attributes with CssClass, stops there
		/// if a matching class already exists, and otherwise writes the new class and links both
		/// occurrences of its name so they can be renamed together.
		/// </summary>
		private void rpMoveStyleToCSS_Apply(object sender, ApplyRefactoringEventArgs ea) {
			TextDocument doc = ea.TextDocument;
			ServerControlElement control = GetServerControl(ea.Element);
			if (control == null) {
				return;
			}
			HtmlAttributeCollection attributesToMove = GetAttributesToMove(control, ea.TextView.Selection);
			if (attributesToMove == null || attributesToMove.Count == 0) {
				return;
			}
			StyleDefinition styleDef = CreateCssStyleDefinition(doc, control, attributesToMove);
			if (styleDef == null) {
				return;
			}
			// Check to see if the same css style already exists and create attribute.
			string newStyleName = StyleDefinitionExists(styleDef.StyleValue, ea.Element.FileNode);
			string attributeValue = (SolriNex.StrUtil.IsNullOrEmpty(newStyleName)) ? styleDef.StyleName : newStyleName;
			AttributeDefinition attributeDef = CreateAttributeDefinition(attributeValue);
			if (attributeDef == null) {
				return;
			}
			// The point is taken before any deletion, from the control's first attribute.
			SourcePoint cssClassInsertionPoint =	((control.Attributes[0]).Range.Start);	// Earliest'ish insert point for Attribute definition.
			DeleteAttributes(doc, attributesToMove, ea.TextView.Selection);
			// The trailing space separates the new attribute from whatever follows at that point.
			doc.InsertText(cssClassInsertionPoint, attributeDef.AttributeString + " ");
			SolriNex.Markers.Drop(doc, cssClassInsertionPoint, MarkerStyle.Smart, 0, false, true);
			
			// bail if new css style already exists.
			if (!SolriNex.StrUtil.IsNullOrEmpty(newStyleName)) {
				return;
			}
			// Use a Linked Identifier List for the new name of the style.
			SourceRange IDNameRange = GetIDNameRange(attributeDef, cssClassInsertionPoint);
			// The range is bound to the code while styleDef.Insert() edits the document, and the
			// binding is removed once the range has been added to the list.
			IDNameRange.BindToCode(doc);
			styleDef.Insert();
			ILinkedIdentifierList liList = AspHelper.CreateNewLIDList(doc);
			if (liList == null) {
				IDNameRange.RemoveBinding();
				return;
			}
			liList.Add(IDNameRange);
			IDNameRange.RemoveBinding();

			// Add to LID list the new style name.
			SolriNex.Source.ParseIfTextChanged();
			SourceFile fileNode = (SourceFile) SolriNex.Source.ActiveFileNode;
			if (fileNode == null) {
				return;
			}
			SourceRange styleDefRange = AspHelper.GetStyleDefinitionRange(StyleScopes.Unknown, fileNode, styleDef.StyleName, styleDef.CssClassIndicator, string.Empty);
			if (styleDefRange == SourceRange.Empty) {
				return;
			}
			liList.Add(styleDefRange);
			// Make sure the user see's the action taking place and
			// format document. Since we are only inserting selectors for supported
			// languages, this should successfully format.
			doc.Selection.Select(styleDefRange);
			liList.Invalidate();
			HtmlElement headNode = AspHelper.GetHeadElement(fileNode);
			// Only the head element's range is formatted, which is where the new style definition
			// is looked up.
			doc.Format(headNode.Range);
		}

		private void rpMoveStyleToCss_LanguageSupported(LanguageSupportedEventArgs ea) {
			// Limits the refactoring to the languages AspHelper recognises as ASP.
			ea.Handled = AspHelper.IsAspLanguage(ea.LanguageID);
		}
		
		/// <summary>
		/// Undoes everything PreparePreview set up: both preview windows, the insert marker and the
		/// paint subscription. It then repaints the attribute areas so no strike-through stays on
		/// screen.
		/// </summary>
		private void rpMoveStyleToCss_HidePreview(object sender, HideRefactoringPreviewEventArgs ea) {
			if (_StylePreviewWindow != null) {
				_StylePreviewWindow.HidePreview();
				_StylePreviewWindow = null;
			}
			if (_AttributePreviewWindow != null) {
				_AttributePreviewWindow.HidePreview();
				_AttributePreviewWindow = null;
			}
			if (_InsertSymbol != null) {
				_InsertSymbol.Hide();
				_InsertSymbol = null;
			}
			if (_HandlingEditorForegroundPaint) {
				_HandlingEditorForegroundPaint = false;
				EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
			}
			InvalidatePreviews(ea);
		}
		
		private void rpMoveStyleToCss_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea) {
			TextViewSelection selection = ea.TextView.Selection;
			ServerControlElement control = GetServerControl(ea.Element);
			if (control == null) {
				return;
			}
			// Stored for EventNexus_EditorPaintForeground, which strikes these attributes out
			// while the preview is shown.
			_AttributesToMove = GetAttributesToMove(control, selection);
			if (_AttributesToMove == null || _AttributesToMove.Count == 0) {
				return;
			}
			TextDocument doc = ea.TextDocument;
			StyleDefinition styleDef = CreateCssStyleDefinition(doc, control, _AttributesToMove);
			if (styleDef == null) {
				return;
			}
			string newProps = styleDef.StyleValue;
			string newStyleName = StyleDefinitionExists(newProps, ea.Element.FileNode);
			string attributeValue = (SolriNex.StrUtil.IsNullOrEmpty(newStyleName)) ? styleDef.StyleName : newStyleName;
			AttributeDefinition attributeDef = CreateAttributeDefinition(attributeValue);
			if (attributeDef == null) {
				return;
			}
			// Preview stuff from here to bail.
			if (!_HandlingEditorForegroundPaint) {
				_HandlingEditorForegroundPaint = true;
				EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
			}
			SourcePoint cssClassInsertionPoint =	(control.Attributes[0]).Range.Start;	// Earliest insert point for Attribute definition.

			CreateInsertSymbol(ea.TextView, cssClassInsertionPoint);
			// The style preview is shown only when a new class will be written; an existing
			// matching selector needs none.
			if (SolriNex.StrUtil.IsNullOrEmpty(newStyleName)) {
				CreateStylePreviewWindow(ea.TextView, styleDef);
			}
			CreateCssClassPreviewWindow(ea.TextView, cssClassInsertionPoint, attributeDef.AttributeString);
			InvalidatePreviews(ea);
		}

		/// <summary>
		/// Paints the strike-through on each editor repaint while the preview is active. A
		/// selection is struck through as one clipped range; otherwise each moved attribute is
		/// struck through separately.
		/// </summary>
		private void EventNexus_EditorPaintForeground(DevExpress.SolriNex.Core.EditorPaintEventArgs ea) {
			TextViewSelection selection = ea.TextView.Selection;
			if (selection.Exists) {	// We have a text selection.
				using (StrikeThrough strikeThrough = new StrikeThrough()) {
					ServerControlElement control = GetServerControl(_AttributesToMove[0]);
					strikeThrough.TextView = ea.TextView;
					strikeThrough.FillColor = RefactorColors.StrikeThrough;
					strikeThrough.Range = GetRangeWithoutClosingTag(control, selection.Range);	// Handle the closing '/>' gotcha!
					strikeThrough.Paint(ea.Graphics);
				}
			} else {
				// Iterate through the attributes to strike through and create a
				// SourceRangeCollection for drawing.
				SourceRangeCollection attribRanges = GetAttributeRanges(_AttributesToMove);
				foreach (SourceRange attribRange in attribRanges) {
					using (StrikeThrough strikeThrough = new StrikeThrough()) {
						strikeThrough.TextView = ea.TextView;
						strikeThrough.FillColor = RefactorColors.StrikeThrough;
						strikeThrough.Range = attribRange;
						strikeThrough.Paint(ea.Graphics);
					}
				}
			}
		}

		/// <summary>
		/// Recomputes the moved attributes from the current selection and repaints an enlarged area
		/// around each one. Rectangle.Inflate grows every side, so with a space width of 7 and a
		/// line height of 16 each rectangle gains 28 pixels of width and 32 of height.
		/// </summary>
		private void InvalidatePreviews(DevExpress.Refactor.Core.RefactoringPreviewEventArgs ea) {
			ServerControlElement control = GetServerControl(ea.Element);
			if (control == null) {
				return;
			}
			HtmlAttributeCollection attribsToMove = GetAttributesToMove(control, ea.TextView.Selection);
			if (attribsToMove == null || attribsToMove.Count == 0) {
				return;
			}
			SourceRangeCollection ranges = GetAttributeRanges(attribsToMove);
			// Iterate over all of the ranges and invalidate each range.  This is
			// necessary due to issues with the cleanup of the painting of the
			// strikethroughs on the attributes.
			foreach (SourceRange range in ranges) {
				Rectangle rect = ea.TextView.GetRectangleFromRange(range);
				// We need to grow the rectangle because in C# it seems to be short the width double of a space char.  Why?  Don't know.
				int widthInflate = ea.TextView.SpaceWidth * 2;
				int heightInflate = ea.TextView.LineHeight;
				rect.Inflate(widthInflate, heightInflate);
				ea.TextView.Invalidate(rect);
			}
		}

		/// <summary>
		/// Gathers the ranges in collection order for painting and invalidation.
		/// </summary>
		private SourceRangeCollection GetAttributeRanges(HtmlAttributeCollection attributesToMove) {
			SourceRangeCollection ranges = new SourceRangeCollection();
			foreach (HtmlAttribute attrib in attributesToMove) {
				ranges.Add(attrib.Range);
			}
			return ranges;
		}

		#region create InsertSymbol Preview
		/// <summary>
		/// Marks where the CssClass attribute will be inserted. The instance is kept so that
		/// HidePreview can hide it.
		/// </summary>
		private void CreateInsertSymbol(TextView textView, SourcePoint cssClassInsertionPoint) {
			if (textView == null || cssClassInsertionPoint == SourcePoint.Empty) {
				return;
			}
			_InsertSymbol =	new InsertSymbol();
			_InsertSymbol.TextView =	textView;
			_InsertSymbol.FillColor =	RefactorColors.InsertSymbol;
			_InsertSymbol.Point =	cssClassInsertionPoint;
			_InsertSymbol.Show();
		}
		#endregion

		#region create StylePreview Preview
		/// <summary>
		/// Opens at the style definition's preview point and shows the CSS code that Apply would
		/// insert.
		/// </summary>
		private void CreateStylePreviewWindow(TextView view, StyleDefinition styleDef) {
			if (view == null || styleDef == null) {
				return;
			}
			_StylePreviewWindow = new CodePreviewWindow(view, styleDef.PreviewPoint);
			_StylePreviewWindow.AddCode(styleDef.StyleCode.Trim());	// Format will take care of the indentation.
			_StylePreviewWindow.ShowPreview();
		}
		#endregion

		#region create CssClassPreview Preview
		/// <summary>
		/// Shows, at the insertion point, the CssClass attribute text that Apply would insert.
		/// </summary>
		private void CreateCssClassPreviewWindow(TextView view, SourcePoint cssClassInsertionPoint, string previewCode) {
			if (view == null || SolriNex.StrUtil.IsNullOrEmpty(previewCode)) {
				return;
			}
			_AttributePreviewWindow = new CodePreviewWindow(view, cssClassInsertionPoint);
			_AttributePreviewWindow.AddCode(previewCode);
			_AttributePreviewWindow.ShowPreview();
		}
		#endregion
	}
}
