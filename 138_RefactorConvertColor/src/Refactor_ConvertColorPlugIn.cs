/*
 * Adds three editor refactorings that rewrite a CSS color value under the caret or selection,
 * switching between the rgb() function form, the # hex form and a color name. InitializeComponent
 * wires each provider to five handlers: a language check limited to ASP languages, an availability
 * check, a preview, a preview hide and an apply. The availability checks validate the element and
 * also store its source range in _StrikethroughRange, which the preview paint later reads, so a
 * check must run before its preview. All three providers share the preview window, the insertion
 * point and the paint-subscription flag, and each apply handler replaces the element's range with
 * the converted text.
 */
#region Using Directives
using System;
using System.Drawing;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Core.ASP;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.UserControls;
#endregion

namespace Refactor_ConvertColor
{
	/// <summary>
	/// Summary description for Refactor_ConvertColorPlugIn.
	/// </summary>
	public class Refactor_ConvertColorPlugIn : StandardPlugIn
	{
		/// <summary>
		/// Color.FromName gives zero red, green and blue both for black and for an unknown name, so
		/// this name is what tells a real black apart from an unrecognised identifier.
		/// </summary>
		const string STR_Black = "Black";

		private DevExpress.Refactor.Core.RefactoringProvider rpConvertColorToHex;
		private DevExpress.Refactor.Core.RefactoringProvider rpConvertColorToName;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// True while EventNexus_EditorPaintForeground is subscribed. The three PreparePreview
		/// handlers and HidePreview check it so the handler is added once and removed once.
		/// </summary>
		private bool _HandlingEditorForegroundPaint;
		/// <summary>
		/// Start of the replaced element, where the insert marker is drawn. It is set only when
		/// CreatePreviewElements gets a non-empty replacement.
		/// </summary>
		private SourcePoint _InsertionPoint;
		/// <summary>
		/// Range of the element that passed the last successful availability check. It is the range
		/// that gets struck through and then repainted.
		/// </summary>
		private SourceRange _StrikethroughRange;
		private DevExpress.Refactor.Core.RefactoringProvider rpConvertColorToRGB;
		/// <summary>
		/// Shared by all three providers. HidePreview closes it and sets it to null.
		/// </summary>
		protected CodePreviewWindow _ColorPreviewWindow;

		/// <summary>
		/// InitializeComponent must run first, because it creates the providers whose texts
		/// LoadUserInterfaceText then sets.
		/// </summary>
		public Refactor_ConvertColorPlugIn()
		{
			// This call is required by the DevExpress.SolriNex.Designer.

			InitializeComponent();

			// Localizable text
			LoadUserInterfaceText();
		}

		#region UI Text
		/// <summary>
		/// Replaces the "$"-prefixed description and hint texts set by the designer with the UI
		/// resource texts. It also sets each display name.
		/// </summary>
		public void LoadUserInterfaceText()
		{
			rpConvertColorToHex.Description = DevExpress.Refactor.Core.UI.ConvertColorToHEX.Description;
			rpConvertColorToHex.DisplayName = DevExpress.Refactor.Core.UI.ConvertColorToHEX.Name;
			rpConvertColorToHex.ActionHintText = DevExpress.Refactor.Core.UI.ConvertColorToHEX.ActionHintText;

			rpConvertColorToName.Description = DevExpress.Refactor.Core.UI.ConvertColorToName.Description;
			rpConvertColorToName.DisplayName = DevExpress.Refactor.Core.UI.ConvertColorToName.Name;
			rpConvertColorToName.ActionHintText = DevExpress.Refactor.Core.UI.ConvertColorToName.ActionHintText;

			rpConvertColorToRGB.Description = DevExpress.Refactor.Core.UI.ConvertColorToRGB.Description;
			rpConvertColorToRGB.DisplayName = DevExpress.Refactor.Core.UI.ConvertColorToRGB.Name;
			rpConvertColorToRGB.ActionHintText = DevExpress.Refactor.Core.UI.ConvertColorToRGB.ActionHintText;
		}
		#endregion

		#region Standard PlugIn Overrides
		public override void InitializePlugIn()
		{
			base.InitializePlugIn();

		}

		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();

		}

		#endregion

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			rpConvertColorToHex = new DevExpress.Refactor.Core.RefactoringProvider(components);
			rpConvertColorToName = new DevExpress.Refactor.Core.RefactoringProvider(components);
			rpConvertColorToRGB = new DevExpress.Refactor.Core.RefactoringProvider(components);
			((System.ComponentModel.ISupportInitialize)(this.rpConvertColorToHex)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rpConvertColorToName)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rpConvertColorToRGB)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpConvertColorToHex
			// 
			this.rpConvertColorToHex.ActionHintText = "$";
			this.rpConvertColorToHex.AutoActivate = true;
			this.rpConvertColorToHex.AutoUndo = true;
			this.rpConvertColorToHex.Description = "$Converts a color to the equivalent hexadecimal representation.";
			this.rpConvertColorToHex.ProviderName = "Convert Color to HEX";
			this.rpConvertColorToHex.Register = true;
			this.rpConvertColorToHex.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpConvertColorToHex_CheckAvailability);
			this.rpConvertColorToHex.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpConvertColorToHex_PreparePreview);
			this.rpConvertColorToHex.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpConvertColorToHex_HidePreview);
			this.rpConvertColorToHex.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpConvertColorToHex_LanguageSupported);
			this.rpConvertColorToHex.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpConvertColorToHex_Apply);
			// 
			// rpConvertColorToName
			// 
			this.rpConvertColorToName.ActionHintText = "$";
			this.rpConvertColorToName.AutoActivate = true;
			this.rpConvertColorToName.AutoUndo = false;
			this.rpConvertColorToName.Description = "$Converts a color to the equivalent named color representation.";
			this.rpConvertColorToName.ProviderName = "Convert Color to Named Color";
			this.rpConvertColorToName.Register = true;
			this.rpConvertColorToName.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpConvertColorToName_CheckAvailability);
			this.rpConvertColorToName.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpConvertColorToName_PreparePreview);
			this.rpConvertColorToName.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpConvertColorToName_HidePreview);
			this.rpConvertColorToName.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpConvertColorToName_LanguageSupported);
			this.rpConvertColorToName.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpConvertColorToName_Apply);
			// 
			// rpConvertColorToRGB
			// 
			this.rpConvertColorToRGB.ActionHintText = "$";
			this.rpConvertColorToRGB.AutoActivate = true;
			this.rpConvertColorToRGB.AutoUndo = true;
			this.rpConvertColorToRGB.Description = "$Converts a color to the equivalent rgb representation.";
			this.rpConvertColorToRGB.ProviderName = "Convert Color to RGB";
			this.rpConvertColorToRGB.Register = true;
			this.rpConvertColorToRGB.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpConvertColorToRGB_CheckAvailability);
			this.rpConvertColorToRGB.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpConvertColorToRGB_PreparePreview);
			this.rpConvertColorToRGB.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpConvertColorToRGB_HidePreview);
			this.rpConvertColorToRGB.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpConvertColorToRGB_LanguageSupported);
			this.rpConvertColorToRGB.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpConvertColorToRGB_Apply);
			((System.ComponentModel.ISupportInitialize)(this.rpConvertColorToHex)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rpConvertColorToName)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rpConvertColorToRGB)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion

		#region Helpers
		/// <summary>
		/// Accepts an rgb function whose first three parameters all convert to numbers, such as
		/// rgb(255,0,0) with the caret on "0". The caret element may be the function itself or one
		/// of its parameters, which is why the parent is also tested.
		/// </summary>
		bool IsCaretInValidRGBValue(LanguageElement element, TextViewSelection selection)
		{
			if (element == null)
				return false;
			CssFunctionReference rgbFunction = element as CssFunctionReference;
			if (rgbFunction == null)
				rgbFunction = element.Parent as CssFunctionReference;
			if (rgbFunction == null)
				return false;
			if (string.Compare(rgbFunction.Name, "rgb", true) != 0 || rgbFunction.Parameters.Count < 3)
				return false;
			int red = GetNumericValue(rgbFunction.Parameters[0]);
			int green = GetNumericValue(rgbFunction.Parameters[1]);
			int blue = GetNumericValue(rgbFunction.Parameters[2]);
			if (red == -1 || green == -1 || blue == -1)
				return false;
			// With no selection, the caret must fall inside the function. With a selection, the
			// whole selection must fall inside the function.
			if (selection == null || !selection.Exists)
			{
				SourceRange caretRange = rgbFunction.Range;
				if (!caretRange.Contains(SolriNex.Caret.SourcePoint))
					return false;
			}
			else if (!rgbFunction.Range.Contains(selection.Range))
				return false;
			// Recorded only on success, for the strikethrough paint.
			_StrikethroughRange = rgbFunction.Range;
			return true;
		}
		/// <summary>
		/// Accepts identifiers that Color.FromName recognises. For example, "Navy" gives blue 128
		/// and passes, "foo" gives all zeros and fails, and "black" gives all zeros but matches
		/// STR_Black ignoring case, so it passes.
		/// </summary>
		bool IsCaretInValidNamedValue(LanguageElement element, TextViewSelection selection)
		{
			if (element == null)
				return false;
			CssIdentifierReference identifier = element as CssIdentifierReference;
			if (identifier == null)
				return false;
			Color color = Color.FromName(identifier.Name);
			if (color.R == 0 && color.G == 0 && color.B == 0 && string.Compare(STR_Black, identifier.Name,true) != 0)
				return false;
			if (selection == null || !selection.Exists)
			{
				SourceRange caretRange = identifier.Range;
				if (!caretRange.Contains(SolriNex.Caret.SourcePoint))
					return false;
			}
			else if (!identifier.Range.Contains(selection.Range))
				return false;
			_StrikethroughRange = identifier.Range;
			return true;
		}
		/// <summary>
		/// Any CssColorReference qualifies; its text is not checked here. Only its position
		/// relative to the caret or selection is tested.
		/// </summary>
		bool IsCaretInValidHEXValue(LanguageElement element, TextViewSelection selection)
		{
			if (element == null)
				return false;
			CssColorReference colorReference = element as CssColorReference;
			if (colorReference == null)
				return false;
			if (selection == null || !selection.Exists)
			{
				SourceRange caretRange = colorReference.Range;
				if (!caretRange.Contains(SolriNex.Caret.SourcePoint))
					return false;
			}
			else if (!colorReference.Range.Contains(selection.Range))
				return false;
			_StrikethroughRange = colorReference.Range;
			return true;
		}
		/// <summary>
		/// Used by the named-color refactoring so that it is offered only when a color name exists
		/// for the rgb or hex value. An empty result from the converter means there is no such
		/// name.
		/// </summary>
		bool IsKnownColor(LanguageElement element)
		{
			CssFunctionReference rgbFunction = GetRGBElement(element);
			if (rgbFunction != null)
				return !SolriNex.StrUtil.IsNullOrEmpty(GetNamedColorFromRGB(rgbFunction));
			CssColorReference colorReference = element as CssColorReference;
			if (colorReference != null)
				return !SolriNex.StrUtil.IsNullOrEmpty(GetNamedColorFromHEX(colorReference.Name));
			return false;
		}
		/// <summary>
		/// Returns 0 to 255, or -1 when the parameter is missing or is neither a decimal nor a
		/// percent literal. Decimals are clamped, so 300 becomes 255 and -5 becomes 0.
		/// </summary>
		int GetNumericValue(CssTerm rgbParameter)
		{
			if (rgbParameter == null)
				return -1;

			if (rgbParameter.CssElementType == CssLanguageElementType.DecimalLiteral)
			{
				CssNumberLiteral numericValue = rgbParameter as CssNumberLiteral;
				int result = Convert.ToInt32(numericValue.Value);
				if (result < 0)
					return 0;
				if (result > 255)
					return 255;
				return result;
			}
			else if (rgbParameter.CssElementType == CssLanguageElementType.PercentLiteral)
			{
				CssPercentLiteral numericValue = rgbParameter as CssPercentLiteral;
				// Percentages scale to 0 to 255. For example, 50% gives (50 / 100) * 255 = 127.5,
				// and Convert.ToInt32 rounds that to the even 128. Anything over 100% gives 255.
				float value = Convert.ToInt32(numericValue.Value);
				if (value < 0)
					return 0;
				if (value > 100)
					return 255;
				return Convert.ToInt32((value / 100) * 255);
			}
			return -1;
		}
		/// <summary>
		/// Applies the same lookup as IsCaretInValidRGBValue, but without the numeric or caret
		/// checks. It returns null unless the element or its parent is an rgb function with at
		/// least three parameters.
		/// </summary>
		CssFunctionReference GetRGBElement(LanguageElement element)
		{
			if (element == null)
				return null;
			CssFunctionReference rgbFunction = element as CssFunctionReference;
			if (rgbFunction == null)
				rgbFunction = element.Parent as CssFunctionReference;
			if (rgbFunction == null || string.Compare(rgbFunction.Name, "rgb", true) != 0 || rgbFunction.Parameters.Count < 3)
				return null;
			return rgbFunction;
		}
		string GetHEXValueFromRGB(CssFunctionReference rgb)
		{
			if (rgb == null)
				return string.Empty;
			int red = GetNumericValue(rgb.Parameters[0]);
			int green = GetNumericValue(rgb.Parameters[1]);
			int blue = GetNumericValue(rgb.Parameters[2]);
			// The converter's result gets a "#" prefix, so the replacement text is a complete CSS
			// hex color.
			return "#" + ColorConverter.GetHexFromRGB(red, green, blue);
		}
		string GetHEXValueFromName(string name)
		{
			if (SolriNex.StrUtil.IsNullOrEmpty(name))
				return string.Empty;
			Color color = Color.FromName(name);
			return "#" + ColorConverter.GetHexFromColor(color);
		}
		string GetNamedColorFromRGB(CssFunctionReference rgb)
		{
			if(rgb == null)
				return string.Empty;
			int red = GetNumericValue(rgb.Parameters[0]);
			int green = GetNumericValue(rgb.Parameters[1]);
			int blue = GetNumericValue(rgb.Parameters[2]);
			return ColorConverter.GetKnownColorNameFromRGB(red,green,blue);
		}
		string GetNamedColorFromHEX(string hex)
		{
			if (SolriNex.StrUtil.IsNullOrEmpty(hex))
				return string.Empty;
			return ColorConverter.GetKnownColorNameFromHEX(hex);
		}
		#region Preview Helpers
		/// <summary>
		/// Runs on each editor foreground paint while a preview is active. It strikes through the
		/// old value and draws an insert marker at the replacement's start.
		/// </summary>
		void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea)
		{
			using (StrikeThrough strikeThrough = new StrikeThrough())
			{
				strikeThrough.TextView = ea.TextView;
				strikeThrough.FillColor = RefactorColors.StrikeThrough;
				strikeThrough.Range = _StrikethroughRange;
				strikeThrough.Paint(ea.Graphics);
			}
			using (InsertSymbol symbol = new InsertSymbol())
			{
				symbol.TextView = ea.TextView;
				symbol.FillColor = RefactorColors.InsertSymbol;
				symbol.Point = _InsertionPoint;
				symbol.Paint(ea.Graphics);
			}
		}
		/// <summary>
		/// Repaints the struck-through area so the preview marks appear or disappear. The rectangle
		/// grows by two space widths on each side and one line height above and below, so that
		/// marks just outside the text range are covered; with 7-pixel spaces it grows by 14 pixels
		/// on each side.
		/// </summary>
		void InvalidatePreviews(RefactoringPreviewEventArgs ea)
		{
			int xDelta = ea.TextView.SpaceWidth * 2;
			int yDelta = ea.TextView.LineHeight;
			Rectangle rectStrike = ea.TextView.GetRectangleFromRange(_StrikethroughRange);
			rectStrike.Inflate(xDelta, yDelta);
			ea.TextView.Invalidate(rectStrike);
		}
		/// <summary>
		/// Returns without any change when the view, point or text is missing, so a null or empty
		/// conversion shows no preview window.
		/// </summary>
		void CreatePreviewElements(TextView view, SourcePoint insertPoint, string newColorRepresentation)
		{
			if (view == null || insertPoint == SourcePoint.Empty || SolriNex.StrUtil.IsNullOrEmpty(newColorRepresentation))
				return;
			_InsertionPoint = insertPoint;

			_ColorPreviewWindow = new CodePreviewWindow(view, insertPoint);
			_ColorPreviewWindow.AddCode(newColorRepresentation);
			_ColorPreviewWindow.ShowPreview();
		}
		void HidePreview(HideRefactoringPreviewEventArgs ea)
		{
			if (_ColorPreviewWindow != null)
			{
				_ColorPreviewWindow.HidePreview();
				_ColorPreviewWindow = null;
			}
			// The flag check keeps the handler from being removed when it was never added.
			if (_HandlingEditorForegroundPaint)
			{
				_HandlingEditorForegroundPaint = false;
				EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
			}
			// Repaints after unsubscribing, so the next paint clears the marks.
			InvalidatePreviews(ea);
		}
		#endregion
		#endregion

		private void rpConvertColorToHex_LanguageSupported(LanguageSupportedEventArgs ea)
		{
			ea.Handled = AspHelper.IsAspLanguage(ea.LanguageID);
		}

		/// <summary>
		/// The short-circuit means that only the first matching check records the strikethrough
		/// range. An rgb function is tested before a named color.
		/// </summary>
		private void rpConvertColorToHex_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
		{
			if (IsCaretInValidRGBValue(ea.Element, ea.TextView.Selection) || IsCaretInValidNamedValue(ea.Element, ea.TextView.Selection))
				ea.Availability = RefactoringAvailability.Available;
		}

		private void rpConvertColorToHex_Apply(object sender, ApplyRefactoringEventArgs ea)
		{
			// The rgb form is tested first because the element under the caret may be a parameter
			// of the function. In that case the whole function range is replaced, not just the
			// parameter.
			CssFunctionReference rgbFunction = GetRGBElement(ea.Element);
			if(rgbFunction != null)
			{
				string newHexValue = GetHEXValueFromRGB(rgbFunction);
				ea.TextDocument.Replace(rgbFunction.Range, newHexValue, "RGBColorConvertedToHEX");
				return;
			}
			CssIdentifierReference identifierReference = ea.Element as CssIdentifierReference;
			if (identifierReference != null)
			{
				string newHexValue = GetHEXValueFromName(identifierReference.Name);
				ea.TextDocument.Replace(identifierReference.Range, newHexValue, "NamedColorConvertedToHEX");
				return;
			}
		}

		/// <summary>
		/// Both type tests run, but an element cannot be both an rgb function and an identifier, so
		/// at most one preview is made.
		/// </summary>
		private void rpConvertColorToHex_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea)
		{
			CssFunctionReference rgbFunction = GetRGBElement(ea.Element);
			if(rgbFunction != null)
				CreatePreviewElements(ea.TextView, rgbFunction.Range.Start, GetHEXValueFromRGB(rgbFunction));
			CssIdentifierReference identifierReference = ea.Element as CssIdentifierReference;
			if (identifierReference != null)
				CreatePreviewElements(ea.TextView, identifierReference.Range.Start, GetHEXValueFromName(identifierReference.Name));
			// The subscription is shared by all three providers; the flag stops a second
			// attachment while a preview is already showing.
			if (!_HandlingEditorForegroundPaint)
			{
				_HandlingEditorForegroundPaint = true;
				EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
			}
			InvalidatePreviews(ea);
		}

		private void rpConvertColorToHex_HidePreview(object sender, HideRefactoringPreviewEventArgs ea)
		{
			HidePreview(ea);
		}

		private void rpConvertColorToName_LanguageSupported(LanguageSupportedEventArgs ea)
		{
			ea.Handled = AspHelper.IsAspLanguage(ea.LanguageID);
		}

		private void rpConvertColorToName_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
		{
			// Offered only when the position is valid and IsKnownColor finds a name, so the apply
			// step has a non-empty replacement.
			if (IsCaretInValidRGBValue(ea.Element, ea.TextView.Selection) || IsCaretInValidHEXValue(ea.Element, ea.TextView.Selection))
				if (IsKnownColor(ea.Element))
					ea.Availability = RefactoringAvailability.Available;
		}

		/// <summary>
		/// Replaces the rgb function or hex reference with the color name returned by the
		/// converter.
		/// </summary>
		private void rpConvertColorToName_Apply(object sender, ApplyRefactoringEventArgs ea)
		{
			CssFunctionReference rgbFunction = GetRGBElement(ea.Element);
			if(rgbFunction != null)
			{
				string knownHexValue = GetNamedColorFromRGB(rgbFunction);
				ea.TextDocument.Replace(rgbFunction.Range, knownHexValue, "RGBColorConvertedToName");
				return;
			}
			CssColorReference colorReference = ea.Element as CssColorReference;
			if(colorReference != null)
			{
				string knownHexValue = GetNamedColorFromHEX(colorReference.Name);
				ea.TextDocument.Replace(colorReference.Range, knownHexValue, "HEXColorConvertedToName");
				return;
			}
		}

		/// <summary>
		/// Mirrors the apply logic, but shows the name in the preview window instead of editing the
		/// document.
		/// </summary>
		private void rpConvertColorToName_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea)
		{
			CssFunctionReference rgbFunction = GetRGBElement(ea.Element);
			if(rgbFunction != null)
				CreatePreviewElements(ea.TextView, rgbFunction.Range.Start, GetNamedColorFromRGB(rgbFunction));
			CssColorReference colorReference = ea.Element as CssColorReference;
			if (colorReference != null)
				CreatePreviewElements(ea.TextView, colorReference.Range.Start, GetNamedColorFromHEX(colorReference.Name));
			if (!_HandlingEditorForegroundPaint)
			{
				_HandlingEditorForegroundPaint = true;
				EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
			}
			InvalidatePreviews(ea);
		}

		private void rpConvertColorToName_HidePreview(object sender, HideRefactoringPreviewEventArgs ea)
		{
			HidePreview(ea);
		}

		private void rpConvertColorToRGB_LanguageSupported(LanguageSupportedEventArgs ea)
		{
			ea.Handled = AspHelper.IsAspLanguage(ea.LanguageID);
		}

		/// <summary>
		/// Hex is tested before a named color, so that order decides which range is recorded for
		/// the strikethrough.
		/// </summary>
		private void rpConvertColorToRGB_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
		{
			if (IsCaretInValidHEXValue(ea.Element, ea.TextView.Selection) || IsCaretInValidNamedValue(ea.Element, ea.TextView.Selection))
				ea.Availability = RefactoringAvailability.Available;
		}

		/// <summary>
		/// A hex reference is passed straight to the converter. A color name is first turned into
		/// hex through Color.FromName and then converted, so both forms share one conversion path
		/// that depends on the active language.
		/// </summary>
		private void rpConvertColorToRGB_Apply(object sender, ApplyRefactoringEventArgs ea)
		{
			CssColorReference colorReference = ea.Element as CssColorReference;
			if(colorReference != null)
			{
				string knownHexValue = ColorConverter.GetRGBFunctionFromHex(colorReference.Name, ea.ActiveLanguage);
				ea.TextDocument.Replace(colorReference.Range, knownHexValue, "HEXColorConvertedToRGB");
				return;
			}
			CssIdentifierReference identifierReference = ea.Element as CssIdentifierReference;
			if(identifierReference != null)
			{
				string hexValue = GetHEXValueFromName(identifierReference.Name);
				string knownHexValue = ColorConverter.GetRGBFunctionFromHex(hexValue, ea.ActiveLanguage);
				ea.TextDocument.Replace(identifierReference.Range, knownHexValue, "NamedColorConvertedToRGB");
				return;
			}
		}

		/// <summary>
		/// Builds the same text as the apply handler, so the preview matches what will be inserted.
		/// </summary>
		private void rpConvertColorToRGB_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea)
		{
			CssColorReference colorReference = ea.Element as CssColorReference;
			if(colorReference != null)
				CreatePreviewElements(ea.TextView, colorReference.Range.Start, ColorConverter.GetRGBFunctionFromHex(colorReference.Name,ea.ActiveLanguage));
			CssIdentifierReference identifierReference = ea.Element as CssIdentifierReference;
			if (identifierReference != null)
				CreatePreviewElements(ea.TextView, identifierReference.Range.Start, ColorConverter.GetRGBFunctionFromHex(GetHEXValueFromName(identifierReference.Name), ea.ActiveLanguage));
			if (!_HandlingEditorForegroundPaint)
			{
				_HandlingEditorForegroundPaint = true;
				EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
			}
			InvalidatePreviews(ea);
		}

		/// <summary>
		/// All three providers share this single hide path, because they share the window and the
		/// paint subscription.
		/// </summary>
		private void rpConvertColorToRGB_HidePreview(object sender, HideRefactoringPreviewEventArgs ea)
		{
			HidePreview(ea);
		}
	}
}
