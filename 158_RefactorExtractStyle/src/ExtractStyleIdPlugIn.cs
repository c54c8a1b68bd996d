/*
 * Offers an ASP refactoring that turns an element's inline style attribute into a named id style.
 * The designer code registers one refactoring provider and routes its availability, preview, apply
 * and language events here, and most of the work is passed to the base class. The id-specific
 * overrides pick the style name, reusing an element's existing id or asking AspHelper for a
 * generated one. They also skip inserting a new id attribute when one exists and compute the text
 * range of the id value.
 */
using DevExpress.SolriNex.Core;
using DevExpress.Refactor.Core.ASP;
using System.ComponentModel;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.Refactor.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.UserControls;
using System.Windows.Forms;
using HtmlElement = DevExpress.SolriNex.StructuralParser.HtmlElement;
using UI = DevExpress.Refactor.Core.UI;

namespace Refactor_ExtractStyle
{
	public class ExtractStyleIdPlugIn : ExtractStyleBasePlugIn
	{
		/// <summary>
		/// The designer texts set in InitializeComponent are replaced by the UI.ExtractStyleID
		/// strings as soon as the provider exists.
		/// </summary>
		public ExtractStyleIdPlugIn()
		{
			InitializeComponent();
			LoadUserInterfaceText();
		}

		#region public void LoadUserInterfaceText()
		public void LoadUserInterfaceText()
		{
			rpExtractStyleId.Description = UI.ExtractStyleID.Description;
			rpExtractStyleId.DisplayName = UI.ExtractStyleID.Name;
			rpExtractStyleId.ActionHintText = UI.ExtractStyleID.Name;
		}
		#endregion

		#region public override void InitializePlugIn()
		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
			LoadUserInterfaceText();
		}
		#endregion

		#region public override void FinalizePlugIn()
		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}
		#endregion

		#region private bool HasIDAttributeWithStyleDefinition(HtmlAttribute styleAttribute)
		/// <summary>
		/// True only when the style attribute belongs to an HTML element whose id value already
		/// matches a style definition in the same file; a null attribute, a non-element parent or a
		/// missing id each give false.
		/// </summary>
		private bool HasIDAttributeWithStyleDefinition(HtmlAttribute styleAttribute)
		{
			if (styleAttribute != null)
			{
				HtmlElement parentElement = styleAttribute.Parent as HtmlElement;
				if (parentElement != null)
				{
					HtmlAttribute idAttribute = parentElement.Attributes["id"];
					if (idAttribute != null && AspHelper.StyleNameDefinitionExists(parentElement.FileNode, idAttribute.Value))
						return true;
				}
			}
			return false;
		}
		#endregion

		#region protected override StyleDefinition CreateStyleDefinition(TextDocument doc, HtmlAttribute attribute, TextViewSelection selection)
		/// <summary>
		/// The new style is named after the element's existing id when there is one, otherwise
		/// after a name AspHelper.GetStyleName makes for the element's tag; the style code comes
		/// from the attribute and the current selection.
		/// </summary>
		protected override StyleDefinition CreateStyleDefinition(TextDocument doc, HtmlAttribute attribute, TextViewSelection selection)
		{
			if (doc == null || attribute == null)
				return null;

			HtmlElement parent = attribute.Parent as HtmlElement;
			string styleName = string.Empty;

			if (AspHelper.HasIDAttribute(parent))
				styleName = parent.Attributes["id"].Value;
			else
				styleName = AspHelper.GetStyleName(doc, parent.Name);

			return new StyleIDDefinition(doc, styleName, GetStyleCode(attribute, selection), parent.Name, Options);
		}
		#endregion

		#region protected override void InsertAttributeDefinition(TextDocument doc, HtmlAttribute attribute, AttributeDefinition attributeDef, SourcePoint NewAttributeSourcePoint, bool isPartialSelection)
		/// <summary>
		/// An element that already has an id keeps it, because CreateStyleDefinition reused that id
		/// as the style name, so only elements without an id get a new attribute from the base
		/// class.
		/// </summary>
		protected override void InsertAttributeDefinition(TextDocument doc, HtmlAttribute attribute, AttributeDefinition attributeDef, SourcePoint NewAttributeSourcePoint, bool isPartialSelection)
		{
			if (!AspHelper.HasIDAttribute(attribute.Parent as HtmlElement))
			{
				base.InsertAttributeDefinition(doc, attribute, attributeDef, NewAttributeSourcePoint, isPartialSelection);
			}
		}
		#endregion

		#region protected override SourceRange GetIDNameRange(HtmlAttribute attribute, bool currentElementHasID, AttributeDefinition attributeDef, SourcePoint NewAttributeSourcePoint)
		/// <summary>
		/// Gives the range of the id value: the existing id's value range when the element has one,
		/// or a range computed from where the new attribute is inserted; missing inputs give
		/// SourceRange.Empty.
		/// </summary>
		protected override SourceRange GetIDNameRange(HtmlAttribute attribute, bool currentElementHasID, AttributeDefinition attributeDef, SourcePoint NewAttributeSourcePoint)
		{
			if (attribute == null || attributeDef == null || NewAttributeSourcePoint == SourcePoint.Empty)
				return SourceRange.Empty;

			if (currentElementHasID)
				return (attribute.Parent as HtmlElement).Attributes["id"].ValueRange;

			int line = NewAttributeSourcePoint.Line;
			int offset = NewAttributeSourcePoint.Offset + 4;
			return new SourceRange(line, offset, line, offset + attributeDef.Value.Length);
		}
		#endregion

		#region protected override AttributeDefinition CreateAttributeDefinition(string Value)
		protected override AttributeDefinition CreateAttributeDefinition(string Value)
		{
			return new AttributeIDDefinition(Value);
		}
		#endregion

		#region Event handlers
        /// <summary>
        /// Availability is set only when a style attribute is found for the element, a text view
        /// exists, the selection over the attribute is valid, the file has an HTML element and the
        /// element's id does not already name a style; otherwise the event's value is left
        /// unchanged.
        /// </summary>
        private void rpExtractStyleId_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            HtmlAttribute styleAttribute = GetStyleAttribute(ea.Element);
            if (styleAttribute == null || ea.TextView == null)
                return;

            if (IsValidStyleAttributeSelection(styleAttribute, ea.TextView.Selection) && AspHelper.HasHtmlElement(styleAttribute.FileNode))
            {
                if (!HasIDAttributeWithStyleDefinition(styleAttribute))
                    ea.Availability = RefactoringAvailability.Available;
            }
        }

        private void rpExtractStyleId_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            Apply(ea);
        }

        /// <summary>
        /// Reports support only for languages that AspHelper.IsAspLanguage accepts.
        /// </summary>
        private void rpExtractStyleId_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            ea.Handled = AspHelper.IsAspLanguage(ea.LanguageID);
        }

        private void rpExtractStyleId_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea)
        {
            PreparePreview(ea);
        }

        private void rpExtractStyleId_HidePreview(object sender, HideRefactoringPreviewEventArgs ea)
        {
            HidePreview(ea);
        }

        private void ExtractStyleIdPlugIn_OptionsChanged(OptionsChangedEventArgs ea)
        {
            ESOptionsChanged(ea);
        }
		#endregion

        #region Component Designer generated code
        /// <summary>
        /// Hooks every provider event to the handlers above, plus the plug-in's OptionsChanged
        /// event.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.rpExtractStyleId = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpExtractStyleId)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpExtractStyleId
            // 
            this.rpExtractStyleId.ActionHintText = "$Extract Style (id)";
            this.rpExtractStyleId.AutoActivate = true;
            this.rpExtractStyleId.AutoUndo = true;
            this.rpExtractStyleId.Description = "$Converts an inline style to a named id style.";
            this.rpExtractStyleId.ProviderName = "Extract Style (id)";
            this.rpExtractStyleId.Register = true;
            this.rpExtractStyleId.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpExtractStyleId_CheckAvailability);
            this.rpExtractStyleId.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpExtractStyleId_PreparePreview);
            this.rpExtractStyleId.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpExtractStyleId_HidePreview);
            this.rpExtractStyleId.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpExtractStyleId_LanguageSupported);
            this.rpExtractStyleId.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpExtractStyleId_Apply);
            // 
            // ExtractStyleIdPlugIn
            // 
            this.OptionsChanged += new DevExpress.SolriNex.Core.OptionsChangedEventHandler(this.ExtractStyleIdPlugIn_OptionsChanged);
            ((System.ComponentModel.ISupportInitialize)(this.rpExtractStyleId)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion

		private System.ComponentModel.IContainer components;

        private RefactoringProvider rpExtractStyleId;
	}
}
