/*
 * Offers a refactoring on ASP.NET markup that inserts a validator tag right after the input
 * control at the caret. CheckAvailability first decides whether the element is an input control.
 * That is either an asp: or registered custom server control whose type carries
 * ValidationPropertyAttribute, or an HTML element with runat=server, an id and an input-like tag.
 * If so, it lists one submenu item per validator kind and stores the insertion point in a field.
 * PreparePreview and Apply both build the chosen validator through CreateValidator and
 * GenerateValidatorCode; the preview shows plain values in a window, while Apply inserts
 * text-expansion fields at the stored point. Because both read _InsertionPoint, CheckAvailability
 * must run first for the same element.
 */
using System;
using System.Collections;

using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.UserControls;       // CodePreviewWindow
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Core.ASP;
using Constants = DevExpress.ZenmeRix.Constants;

namespace Refactor_AddValidator {
	public partial class Refactor_AddValidator : StandardPlugIn {
		/// <summary>
		/// Full assembly name used to load System.Web when the environment reports Visual Studio
		/// 2005 or later; otherwise the short name "System.Web" is loaded.
		/// </summary>
		const string STR_SystemWebFullName = "System.Web, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a";

		private CodeProvider rpAddValidator;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Set by CreateValidatorPreviewWindow and non-null only while a preview is shown;
		/// HidePreview closes it and clears the field.
		/// </summary>
		private DevExpress.SolriNex.UserControls.CodePreviewWindow _StylePreviewWindow;
		/// <summary>
		/// End of the control to validate, computed once in CheckAvailability and reused unchanged
		/// by the preview and by Apply.
		/// </summary>
		private SourcePoint _InsertionPoint;

		#region Constructor, Initializer / Finalizer
		/// <summary>
		/// Hint texts for the submenu items; these initial values are replaced by localized text in
		/// LoadUserInterfaceText.
		/// </summary>
		string CompareValidatorHintText = @"$Adds a validator to compare the value entered to the value of another input control or to a fixed value using a specified comparison operator (<, =, >, etc.).";
		string CustomValidatorHintText = @"$Adds a validator to check the value entered using custom validation code placed in a callback method.";
		string RangeValidatorHintText = @"$Adds a validator to ensure the value entered falls between the specified lower and upper bounds (of numbers, characters, or dates).";
		string RegularExpressionValidatorHintText = @"$Adds a validator to ensure the value entered matches the specified regular expression pattern.";
		string RequiredFieldValidatorHintText = @"$Adds a validator to prevent the user from skipping over this control.";
		
		/// <summary>
		/// InitializeComponent must run before LoadUserInterfaceText, which writes to the provider
		/// that InitializeComponent creates.
		/// </summary>
		public Refactor_AddValidator() {
			InitializeComponent();
			LoadUserInterfaceText();
		}
		
		public void LoadUserInterfaceText() {
			this.rpAddValidator.Description = DevExpress.Refactor.Core.UI.AddValidator.Description;
			this.rpAddValidator.DisplayName = DevExpress.Refactor.Core.UI.AddValidator.Name;
			this.rpAddValidator.ActionHintText = DevExpress.Refactor.Core.UI.AddValidator.Name;
			CompareValidatorHintText = DevExpress.Refactor.Core.UI.AddValidator.CompareValidatorHintText;
			CustomValidatorHintText = DevExpress.Refactor.Core.UI.AddValidator.CustomValidatorHintText;
			RangeValidatorHintText = DevExpress.Refactor.Core.UI.AddValidator.RangeValidatorHintText;
			RegularExpressionValidatorHintText = DevExpress.Refactor.Core.UI.AddValidator.RegularExpressionValidatorHintText;
			RequiredFieldValidatorHintText = DevExpress.Refactor.Core.UI.AddValidator.RequiredFieldValidatorHintText;
		}

		public override void InitializePlugIn() {
			base.InitializePlugIn();
		}

		public override void FinalizePlugIn() {
			base.FinalizePlugIn();
		}
		#endregion

		#region ASP helpers
		/// <summary>
		/// Returns the tag prefix before the first colon, e.g. "asp:TextBox" gives "asp"; a name
		/// with no colon, an empty name or a null control gives an empty string.
		/// </summary>
		string GetPrefix(ServerControlElement control) {
			if(control != null) {
				string name = control.Name;
				if(!SolriNex.StrUtil.IsNullOrEmpty(name)) {
					int index = name.IndexOf(":");
					if(index != -1)
						return name.Substring(0, index);
				}
			}
			return string.Empty;
		}
		/// <summary>
		/// Returns the text after the first colon; with no colon IndexOf yields -1, so Substring(0)
		/// returns the whole name, e.g. "TextBox" stays "TextBox".
		/// </summary>
		string GetType(ServerControlElement control) {
			if(control == null)
				return string.Empty;
			string name = control.Name;
			if(!SolriNex.StrUtil.IsNullOrEmpty(name))
				return name.Substring(name.IndexOf(":") + 1);
			return string.Empty;
		}

		/// <summary>
		/// Loads the assembly by name, looks the type up case-insensitively, and reports whether
		/// the type itself declares ValidationPropertyAttribute, since inherited attributes are not
		/// searched. Any failure while loading or reflecting is caught and treated as false.
		/// </summary>
		bool HasValidationPropertyAttribute(string assemblyName, string controlType) {
			if(SolriNex.StrUtil.IsNullOrEmpty(assemblyName) || SolriNex.StrUtil.IsNullOrEmpty(controlType))
				return false;
			try {
				System.Reflection.Assembly assembly = System.Reflection.Assembly.Load(assemblyName);
				System.Reflection.MemberInfo memberInfo = assembly.GetType(controlType, false, true);
				if(memberInfo == null)
					return false;
				object[] attributes = memberInfo.GetCustomAttributes(typeof(System.Web.UI.ValidationPropertyAttribute), false);
				if(attributes.Length <= 0)
					return false;
			}
			catch {
				return false;
			}
			return true;
		}

		/// <summary>
		/// Thin guard over HasValidationPropertyAttribute, used for the built-in asp: prefix.
		/// </summary>
		bool IsAspInputControl(string assemblyName, string controlType) {
			if(SolriNex.StrUtil.IsNullOrEmpty(assemblyName) || SolriNex.StrUtil.IsNullOrEmpty(controlType))
				return false;
			return HasValidationPropertyAttribute(assemblyName, controlType);
		}

		/// <summary>
		/// Resolves a custom control's type through the page's Register directives: the first
		/// directive whose TagPrefix matches the prefix, ignoring case, supplies assembly and
		/// namespace. For example, prefix "uc" with namespace "My.Controls" and tag "uc:Box" checks
		/// type "My.Controls.Box". Later directives with the same prefix are not consulted.
		/// </summary>
		bool IsCustomInputControl(ServerControlElement control) {
			if(control == null)
				return false;
			string prefix = GetPrefix(control);
			string controlType = GetType(control);
			ArrayList registerDirectives = AspHelper.GetRegisterDirectives(control.FileNode);
			foreach(RegisterDirective registerDirective in registerDirectives) {
				if(string.Compare(registerDirective.TagPrefix, prefix, true) == 0) {
					return HasValidationPropertyAttribute(registerDirective.Assembly, registerDirective.Namespace + "." + controlType);
				}
			}
			return false;
		}


		/// <summary>
		/// Uses the element or, failing that, its direct parent when that is an HtmlElement, and
		/// requires runat="server" (any case) plus an ID attribute. The tag must then be select,
		/// textarea or fileupload, or an input whose type is file, password or text; an input
		/// without a type attribute is rejected.
		/// </summary>
		bool IsHtmlInputControl(LanguageElement element) {
			if(element == null)
				return false;
			HtmlElement htmlElement = element as HtmlElement;
			if(htmlElement == null) {
				htmlElement = element.Parent as HtmlElement;
				if(htmlElement == null)
					return false;
			}
			HtmlAttribute runatAttribute = htmlElement.Attributes["runat"];
			if(runatAttribute == null)
				return false;
			if(string.Compare(runatAttribute.Value, "server", true) != 0)
				return false;

			if(!AspHelper.HasIDAttribute(htmlElement))
				return false;

			string[] controls = {"select", "textarea", "fileupload"};
			string[] types = {"file", "password", "text"};

			foreach(string name in controls) {
				if(string.Compare(htmlElement.Name, name, true) == 0)
					return true;
			}

			if(string.Compare(htmlElement.Name, "input", true) == 0) {
				HtmlAttribute typeAttribute = htmlElement.Attributes["type"];
				if(typeAttribute != null) {
					foreach(string type in types) {
						if(string.Compare(typeAttribute.Value, type, true) == 0)
							return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Controls with the asp: prefix are checked against System.Web.UI.WebControls.&lt;type&gt;
		/// in System.Web. The prefix comparison is case-sensitive, so "ASP:" falls through to the
		/// Register-directive lookup. A control without an id attribute is never accepted.
		/// </summary>
		bool IsServerInputControl(LanguageElement element) {
			if(element == null)
				return false;
			ServerControlElement control = GetServerControl(element);
			if(control == null)
				return false;
			if(control.Attributes["id"] == null) return false;
			string prefix = GetPrefix(control);
			string controlType = GetType(control);
			string systemWebString = "System.Web";
			if(SolriNex.VSSettings.VersionAtLeast(VisualStudioVersion.VS2005))
				systemWebString = STR_SystemWebFullName;
			if(string.Compare(prefix, "asp", false) == 0)
				return IsAspInputControl(systemWebString, "System.Web.UI.WebControls." + controlType);

			return IsCustomInputControl(control);
		}

		/// <summary>
		/// Only the direct parent is considered, and only if its range contains the caret; anything
		/// nested deeper yields null.
		/// </summary>
		ServerControlElement GetParentServerControl(LanguageElement element) {
			if(element == null)
				return null;
			SourcePoint sp = SolriNex.Caret.SourcePoint;
			ServerControlElement parentControl = element.Parent as ServerControlElement;
			if(parentControl != null)
				if(parentControl.Range.Contains(sp))
					return parentControl;
			return null;
		}

		ServerControlElement GetServerControl(LanguageElement element) {
			if(element == null)
				return null;
			ServerControlElement control = element as ServerControlElement;
			if(control != null) return control;
			return GetParentServerControl(element);
		}

		/// <summary>
		/// Returns the element or its direct parent when either is an HtmlElement, without checking
		/// runat or id.
		/// </summary>
		HtmlElement GetHtmlServerControl(LanguageElement element) {
			if(element == null)
				return null;
			HtmlElement htmlElement = element as HtmlElement;
			if(htmlElement == null)
				htmlElement = element.Parent as HtmlElement;
			return htmlElement;
		}

		#endregion

		/// <summary>
		/// Does nothing if any argument is null or empty. For Apply (isPreview false) each editable
		/// value is wrapped as a text-expansion field, and the ID also gets block-anchor and caret
		/// markers; the preview writes plain values. Attributes are added in a fixed order: id,
		/// ControlToValidate, the kind-specific ones, ErrorMessage, then runat.
		/// </summary>
		void SetValidatorAttributes(ServerControlElement validator, string tagName, string newValidatorID, string controlToValidateID, bool isPreview) {
			if(validator == null || SolriNex.StrUtil.IsNullOrEmpty(tagName) || SolriNex.StrUtil.IsNullOrEmpty(newValidatorID) || SolriNex.StrUtil.IsNullOrEmpty(controlToValidateID))
				return;
			if(!isPreview)
				newValidatorID = Constants.TextCommands.BlockAnchor + Constants.TextCommands.Field(newValidatorID) + Constants.TextCommands.Caret;
			validator.AddAttribute("id", newValidatorID);
			validator.AddAttribute("ControlToValidate", controlToValidateID);

			// Tag names match case-insensitively; RequiredFieldValidator has no branch and gets
			// only the shared attributes. CompareValidator starts with ControlToCompare set to the
			// validated control's own ID.
			if(string.Compare(tagName, "CompareValidator", true) == 0) {
				string value = isPreview ? controlToValidateID : Constants.TextCommands.Field(controlToValidateID);
				validator.AddAttribute("ControlToCompare", value);
			}
			if(string.Compare(tagName, "RangeValidator", true) == 0) {
				validator.AddAttribute("Type", isPreview ? "String" : Constants.TextCommands.Field("String"));
				validator.AddAttribute("MinimumValue", isPreview ? string.Empty : Constants.TextCommands.Field(string.Empty));
				validator.AddAttribute("MaximumValue", isPreview ? string.Empty : Constants.TextCommands.Field(string.Empty));
			}
			if(string.Compare(tagName, "CustomValidator", true) == 0) {
				validator.AddAttribute("ClientValidationFunction", isPreview ? string.Empty : Constants.TextCommands.Field(string.Empty));
				validator.AddAttribute("OnServerValidate", isPreview ? string.Empty : Constants.TextCommands.Field(string.Empty));
			}
			if(string.Compare(tagName, "RegularExpressionValidator", true) == 0) {
				string value = isPreview ? string.Empty : Constants.TextCommands.Field(string.Empty);
				validator.AddAttribute("ValidationExpression", value);
			}
			// ErrorMessage defaults to the tag name, e.g. "RangeValidator".
			validator.AddAttribute("ErrorMessage", isPreview ? tagName : Constants.TextCommands.Field(tagName));
			validator.AddAttribute("runat", "server");
		}

		/// <summary>
		/// Takes the id from the server control found by GetServerControl, or else from the HTML
		/// element. It then builds an empty asp:&lt;tagName&gt; tag whose ID AspHelper.GetUniqueID
		/// derives from the file and the tag name.
		/// </summary>
		ServerControlElement CreateValidator(LanguageElement element, string tagName, bool isPreview) {
			if(element == null || SolriNex.StrUtil.IsNullOrEmpty(tagName))
				return null;
			// get control to validate's ID
			string controlToValidateID = string.Empty;
			ServerControlElement serverControl = GetServerControl(element);
			HtmlElement htmlElement;
			if(serverControl != null) {
				controlToValidateID = serverControl.Attributes["id"].Value;
			}
			else {
				htmlElement = GetHtmlServerControl(element);
				controlToValidateID = htmlElement.Attributes["id"].Value;
			}

			ServerControlElement validator = new ServerControlElement();
			validator.Name = "asp:" + tagName;
			validator.IsEmptyTag = true;
			string newValidatorID = AspHelper.GetUniqueID(element.FileNode, tagName);
			SetValidatorAttributes(validator, tagName, newValidatorID, controlToValidateID, isPreview);
			return validator;
		}

		/// <summary>
		/// Renders the single element through AspElementBuilder in the active language and strips
		/// the trailing line terminator; returns an empty string for a null validator or empty
		/// language.
		/// </summary>
		string GenerateValidatorCode(ServerControlElement validator, string activeLanguage) {
			if(validator == null || SolriNex.StrUtil.IsNullOrEmpty(activeLanguage))
				return string.Empty;
			AspElementBuilder addValidatorBuilder = new AspElementBuilder();
			addValidatorBuilder.AddNode(null, validator);
			string validatorCode = addValidatorBuilder.GenerateCode(activeLanguage);
			return SolriNex.StrUtil.RemoveLastLineTerminator(validatorCode);
		}

		/// <summary>
		/// The validator is placed directly after the end of the control's range.
		/// </summary>
		SourcePoint GetInsertionPoint(LanguageElement element) {
			if(element == null)
				return SourcePoint.Empty;
			ServerControlElement serverControl = GetServerControl(element);
			if(serverControl != null)
				return serverControl.Range.End;
			HtmlElement htmlControl = GetHtmlServerControl(element);
			return htmlControl.Range.End;
		}


		/// <summary>
		/// Offered only when there is no text selection and the element is an input control; the
		/// insertion point is captured here for the later preview and Apply calls.
		/// </summary>
		void rpAddValidator_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
			TextViewSelection selection = ea.TextView.Selection;
			if(selection != null && selection.Exists)
				return;
			if(!IsServerInputControl(ea.Element) && !IsHtmlInputControl(ea.Element))
				return;

			ea.AddSubMenuItem("CompareValidator", "CompareValidator", CompareValidatorHintText);
			ea.AddSubMenuItem("CustomValidator", "CustomValidator", CustomValidatorHintText);
			ea.AddSubMenuItem("RangeValidator", "RangeValidator", RangeValidatorHintText);
			ea.AddSubMenuItem("RegularExpressionValidator", "RegularExpressionValidator", RegularExpressionValidatorHintText);
			ea.AddSubMenuItem("RequiredFieldValidator", "RequiredFieldValidator", RequiredFieldValidatorHintText);

			_InsertionPoint = GetInsertionPoint(ea.Element);
			ea.Availability = RefactoringAvailability.AvailableWithPreview;
		}

		/// <summary>
		/// Returns silently if no submenu item is chosen or the validator or its code could not be
		/// built.
		/// </summary>
		void rpAddValidator_Apply(object sender, ApplyRefactoringEventArgs ea) {
			SubMenuItem selectedItem = ea.SelectedSubMenuItem;
			if(selectedItem == null || SolriNex.StrUtil.IsNullOrEmpty(selectedItem.Name))
				return;
			// create validator control
			ServerControlElement validator = CreateValidator(ea.Element, selectedItem.Name, false);
			if(validator == null) return;
			// Generate validator control code
			string validatorCode = GenerateValidatorCode(validator, ea.ActiveLanguage);
			if(SolriNex.StrUtil.IsNullOrEmpty(validatorCode))
				return;
			TextDocument textDocument = ea.TextDocument;
			// The point is cloned so _InsertionPoint stays unchanged. The clone's offset is
			// advanced by the generated code length, e.g. offset 10 plus 60 characters gives 70,
			// and the range between the two points is formatted after the expansion, which is
			// prefixed with the FinalTarget command.
			SolriNex.Caret.MoveTo(_InsertionPoint);
			SourcePoint newInsertionPoint = _InsertionPoint.Clone();
			newInsertionPoint.Offset += validatorCode.Length;
			SolriNex.TextExpansions.Insert(textDocument, _InsertionPoint, Constants.TextCommands.FinalTarget + validatorCode);
			ea.TextDocument.Format(new SourceRange(_InsertionPoint, newInsertionPoint));
		}

		/// <summary>
		/// Clearing the field lets the next preview create a fresh window.
		/// </summary>
		void rpAddValidator_HidePreview(object sender, HideRefactoringPreviewEventArgs ea) {
			if(_StylePreviewWindow != null) {
				_StylePreviewWindow.HidePreview();
				_StylePreviewWindow = null;
			}
		}

		/// <summary>
		/// Builds the validator in preview mode so values appear without field markers, then shows
		/// it in a window anchored at _InsertionPoint.
		/// </summary>
		void rpAddValidator_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea) {
			SubMenuItem selectedItem = ea.SelectedSubMenuItem;
			if(selectedItem == null)
				return;
			if(SolriNex.StrUtil.IsNullOrEmpty(selectedItem.Name))
				return;
			// create validator control
			ServerControlElement validator = CreateValidator(ea.Element, selectedItem.Name, true);
			// Generate validator control code
			string previewCode = GenerateValidatorCode(validator, ea.ActiveLanguage);
			CreateValidatorPreviewWindow(ea.Element, ea.TextView, previewCode);
		}

		/// <summary>
		/// Restricts the provider to languages that AspHelper recognizes as ASP.
		/// </summary>
		void rpAddValidator_LanguageSupported(LanguageSupportedEventArgs ea) {
			ea.Handled = AspHelper.IsAspLanguage(ea.LanguageID);
		}
		/// <summary>
		/// Does nothing when the code is empty, so no window is created and HidePreview has nothing
		/// to close.
		/// </summary>
		void CreateValidatorPreviewWindow(LanguageElement element, TextView textView, string previewCode) {
			if(element == null || textView == null || SolriNex.StrUtil.IsNullOrEmpty(previewCode))
				return;
			this._StylePreviewWindow = new CodePreviewWindow(textView, this._InsertionPoint);
			this._StylePreviewWindow.AddCode(previewCode);
			this._StylePreviewWindow.ShowPreview();
		}
	}
}
