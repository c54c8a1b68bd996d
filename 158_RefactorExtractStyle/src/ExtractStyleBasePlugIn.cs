using System;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Core.ASP;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.UserControls;

namespace Refactor_ExtractStyle
{
	/// <summary>
	/// The base of the Extract Style refactorings: moves an element's inline style (the style
	/// attribute, or the declarations selected in it) into a new rule of the page's style block,
	/// and names the rule on the element with the attribute a subclass makes (an id). The rule is
	/// qualified by the element's tag or not, as the Extract Style options page says.
	/// </summary>
	public abstract class ExtractStyleBasePlugIn : StandardPlugIn
	{
		StyleScopesOptions _Options = StyleScopesOptions.Default;
		CodePreviewWindow _StylePreviewWindow;
		CodePreviewWindow _AttributePreviewWindow;
		StrikeThrough _StrikeThrough;

		protected abstract StyleDefinition CreateStyleDefinition(TextDocument doc, HtmlAttribute attribute, TextViewSelection selection);
		protected abstract AttributeDefinition CreateAttributeDefinition(string Value);
		/// <summary>
		/// The range of the style's name on the element, once the attribute definition is in at
		/// NewAttributeSourcePoint (or the element's own id when it has one).
		/// </summary>
		protected abstract SourceRange GetIDNameRange(HtmlAttribute attribute, bool currentElementHasID, AttributeDefinition attributeDef, SourcePoint NewAttributeSourcePoint);

		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
			_Options = OptExtractStyle.LoadOptions();
		}

		protected StyleScopesOptions Options
		{
			get { return _Options; }
		}

		protected void ESOptionsChanged(OptionsChangedEventArgs ea)
		{
			_Options = OptExtractStyle.LoadOptions();
		}

		/// <summary>
		/// The style attribute that the element is or lies in (one of its declarations); null
		/// elsewhere.
		/// </summary>
		protected HtmlAttribute GetStyleAttribute(LanguageElement element)
		{
			if (element == null)
				return null;
			HtmlAttribute attribute = element as HtmlAttribute;
			if (attribute == null)
				attribute = element.GetParent(LanguageElementType.HtmlAttribute) as HtmlAttribute;
			if (attribute == null || String.Compare(attribute.Name, "style", true) != 0)
				return null;
			return attribute;
		}

		/// <summary>
		/// The declarations that move: those the selection covers, or all of the style without one.
		/// </summary>
		static CssPropertyDeclarationCollection GetDeclarationsToMove(HtmlAttribute attribute, TextViewSelection selection)
		{
			CssPropertyDeclarationCollection result = new CssPropertyDeclarationCollection();
			foreach (CssPropertyDeclaration declaration in attribute.StyleProperties)
				if (selection == null || !selection.Exists || selection.Range.Contains(declaration.Range))
					result.Add(declaration);
			return result;
		}

		/// <summary>
		/// A style with declarations, with no selection or one that covers whole declarations of it
		/// and cuts none.
		/// </summary>
		protected bool IsValidStyleAttributeSelection(HtmlAttribute attribute, TextViewSelection selection)
		{
			if (attribute == null || attribute.StyleProperties.Count == 0)
				return false;
			if (selection == null || !selection.Exists)
				return true;
			return AspHelper.IsPartialSelectionValid(attribute);
		}

		/// <summary>
		/// The text of the declarations that move, as the page has it.
		/// </summary>
		protected string GetStyleCode(HtmlAttribute attribute, TextViewSelection selection)
		{
			CssPropertyDeclarationCollection declarations = GetDeclarationsToMove(attribute, selection);
			if (declarations.Count == 0)
				return String.Empty;
			SourceRange range = new SourceRange(declarations[0].Range.Start, declarations[declarations.Count - 1].Range.End);
			return selection.TextDocument.GetText(range).Trim();
		}

		/// <summary>
		/// Where the style's text goes: the whole attribute, or the selected declarations.
		/// </summary>
		static SourceRange GetRangeToDelete(HtmlAttribute attribute, TextViewSelection selection, bool isPartialSelection)
		{
			if (!isPartialSelection)
				return attribute.Range;
			SourceRange range = selection.Range;
			if (range.Start < attribute.ValueRange.Start)
				range.Start = attribute.ValueRange.Start;
			if (range.End > attribute.ValueRange.End)
				range.End = attribute.ValueRange.End;
			return range;
		}

		/// <summary>
		/// Puts the attribute that names the style on the element, where the style attribute
		/// started; before what is left of the style when only a part of it moves.
		/// </summary>
		protected virtual void InsertAttributeDefinition(TextDocument doc, HtmlAttribute attribute, AttributeDefinition attributeDef, SourcePoint NewAttributeSourcePoint, bool isPartialSelection)
		{
			doc.InsertText(NewAttributeSourcePoint, isPartialSelection ? attributeDef.AttributeString + " " : attributeDef.AttributeString);
		}

		protected void Apply(ApplyRefactoringEventArgs ea)
		{
			TextDocument doc = ea.TextDocument;
			HtmlAttribute attribute = GetStyleAttribute(ea.Element);
			if (doc == null || attribute == null)
				return;
			TextViewSelection selection = ea.TextView.Selection;
			StyleDefinition styleDef = CreateStyleDefinition(doc, attribute, selection);
			if (styleDef == null)
				return;
			AttributeDefinition attributeDef = CreateAttributeDefinition(styleDef.StyleName);
			bool currentElementHasID = AspHelper.HasIDAttribute(attribute.Parent as HtmlElement);
			bool isPartialSelection = GetDeclarationsToMove(attribute, selection).Count < attribute.StyleProperties.Count;
			SourcePoint newAttributePoint = attribute.Range.Start;
			// The element's own id is bound before the edits move it; a new attribute's name once it is in.
			SourceRange nameRange = SourceRange.Empty;
			if (currentElementHasID)
			{
				nameRange = GetIDNameRange(attribute, true, attributeDef, newAttributePoint);
				nameRange.BindToCode(doc);
			}
			doc.DeleteText(GetRangeToDelete(attribute, selection, isPartialSelection));
			InsertAttributeDefinition(doc, attribute, attributeDef, newAttributePoint, isPartialSelection);
			if (!currentElementHasID)
			{
				nameRange = GetIDNameRange(attribute, false, attributeDef, newAttributePoint);
				nameRange.BindToCode(doc);
			}
			styleDef.Insert();
			ILinkedIdentifierList liList = AspHelper.CreateNewLIDList(doc);
			if (liList == null)
			{
				nameRange.RemoveBinding();
				return;
			}
			liList.Add(nameRange);
			nameRange.RemoveBinding();
			SourceFile fileNode = doc.FileNode;
			SourceRange styleDefRange = AspHelper.GetStyleDefinitionRange(styleDef.Options.StyleScope, fileNode, styleDef.StyleName, styleDef.CssClassIndicator, styleDef.ElementType);
			if (styleDefRange.IsEmpty)
				return;
			liList.Add(styleDefRange);
			doc.Selection.Select(styleDefRange);
			liList.Invalidate();
		}

		/// <summary>
		/// Strikes the style's text through and shows the new rule and the new attribute where they
		/// will go.
		/// </summary>
		protected void PreparePreview(PrepareRefactoringPreviewEventArgs ea)
		{
			HtmlAttribute attribute = GetStyleAttribute(ea.Element);
			if (attribute == null || ea.TextView == null)
				return;
			TextViewSelection selection = ea.TextView.Selection;
			StyleDefinition styleDef = CreateStyleDefinition(ea.TextDocument, attribute, selection);
			if (styleDef == null)
				return;
			bool isPartialSelection = GetDeclarationsToMove(attribute, selection).Count < attribute.StyleProperties.Count;
			_StrikeThrough = new StrikeThrough();
			_StrikeThrough.TextView = ea.TextView;
			_StrikeThrough.FillColor = RefactorColors.StrikeThrough;
			_StrikeThrough.Range = GetRangeToDelete(attribute, selection, isPartialSelection);
			_StrikeThrough.Show();
			_StylePreviewWindow = new CodePreviewWindow(ea.TextView, styleDef.PreviewPoint);
			_StylePreviewWindow.AddCode(styleDef.StyleCode.Trim());
			_StylePreviewWindow.ShowPreview();
			_AttributePreviewWindow = new CodePreviewWindow(ea.TextView, attribute.Range.Start);
			_AttributePreviewWindow.AddCode(CreateAttributeDefinition(styleDef.StyleName).AttributeString);
			_AttributePreviewWindow.ShowPreview();
		}

		protected void HidePreview(HideRefactoringPreviewEventArgs ea)
		{
			if (_StylePreviewWindow != null)
			{
				_StylePreviewWindow.HidePreview();
				_StylePreviewWindow = null;
			}
			if (_AttributePreviewWindow != null)
			{
				_AttributePreviewWindow.HidePreview();
				_AttributePreviewWindow = null;
			}
			if (_StrikeThrough != null)
			{
				_StrikeThrough.Dispose();
				_StrikeThrough = null;
			}
		}
	}
}
