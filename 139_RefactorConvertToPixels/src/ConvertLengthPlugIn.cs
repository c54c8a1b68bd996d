/*
 * Offers two editor refactorings on a CSS length literal in HTML or CSS code: rewriting it in
 * pixels or rewriting it in points. For each provider, CheckAvailability tests the selection and
 * the unit. PreparePreview computes the replacement, shows it in a preview window and strikes
 * through the old text, Apply writes the replacement into the file, and HidePreview removes the
 * preview. Both directions share one path: GetNewLit looks up a coefficient for the source unit,
 * GetNewValue scales and rounds the number, and DoUpdate applies the text change. The preview
 * window, the paint-subscription flag and the strikethrough range are instance state shared by
 * PreparePreview, HidePreview and the paint handler.
 */
namespace Refactor_ConvertToPixels {
	using System;
    using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
    using DevExpress.SolriNex.Common;
    using DevExpress.SolriNex.Core;
    using DevExpress.SolriNex.Core.Replacement;
    using DevExpress.SolriNex.PlugInCore;
	using DevExpress.SolriNex.StructuralParser;
    using DevExpress.SolriNex.UserControls;
    using DevExpress.Refactor.Core;

	public class ConvertLengthPlugIn : StandardPlugIn {
		/// <summary>
		/// Owns both refactoring providers, because InitializeComponent creates them with this
		/// container, so Dispose releases them through it.
		/// </summary>
		private System.ComponentModel.IContainer components;

        /// <summary>
        /// Preview window that is alive only between PreparePreview and HidePreview; it is set back
        /// to null when it is hidden.
        /// </summary>
        private CodePreviewWindow _ConvPreview = null;
        /// <summary>
        /// Tracks whether EventNexus_EditorPaintForeground is subscribed, so it is added only once
        /// and removed only when it was added.
        /// </summary>
        private bool _HandlingEditorForegroundPaint;
        /// <summary>
        /// Range of the literal being replaced; InvalidatePreviews sets it and the paint handler
        /// draws the strikethrough over it.
        /// </summary>
        private SourceRange _StrikethroughRange;
        private DevExpress.Refactor.Core.RefactoringProvider rpConvertToPixels;
        private DevExpress.Refactor.Core.RefactoringProvider rpConvertToPoints;

        public override void InitializePlugIn() {
            base.InitializePlugIn();
		}

		public override void FinalizePlugIn() {
            base.FinalizePlugIn();
		}

        /// <summary>
        /// Points per one unit of the source unit, using 72pt per inch: 1cm is 72/2.54, about
        /// 28.35pt, 1px is 0.75pt, and em counts as a fixed 12pt. There is no pt entry, so a
        /// literal already in points gets no coefficient.
        /// </summary>
        private Dictionary<CssMeasureUnit, double> GetPointDictionary()
        {
            Dictionary<CssMeasureUnit, double> retVal = new Dictionary<CssMeasureUnit, double>();
            retVal.Add(CssMeasureUnit.mm, 72 / 25.4);
            retVal.Add(CssMeasureUnit.pc, 12.00000);
            retVal.Add(CssMeasureUnit.px, 0.75000);
            retVal.Add(CssMeasureUnit.cm, 72 / 2.54);
            retVal.Add(CssMeasureUnit.@in, 72.00000);
            retVal.Add(CssMeasureUnit.em, 12.00000);
            return retVal;
        }

        /// <summary>
        /// Pixels per one unit of the source unit, using 96px per inch: 1pt is 4/3px, 1pc is 16px,
        /// and em counts as a fixed 16px. There is no px entry, so a literal already in pixels gets
        /// no coefficient.
        /// </summary>
        private Dictionary<CssMeasureUnit, double> GetPixelDictionary()
        {
            Dictionary<CssMeasureUnit, double> retVal = new Dictionary<CssMeasureUnit, double>();
            retVal.Add(CssMeasureUnit.mm, 96 / 25.4);
            retVal.Add(CssMeasureUnit.pc, 16.00000);
            retVal.Add(CssMeasureUnit.cm, 96 / 2.54);
            retVal.Add(CssMeasureUnit.@in, 96.00000);
            retVal.Add(CssMeasureUnit.pt, 4 / 3.0);
            retVal.Add(CssMeasureUnit.em, 16.00000);
            return retVal;
        }

        /// <summary>
        /// Rebuilds the table for the chosen direction on every call and scans it for the unit. A
        /// unit that is missing, such as the target unit itself or None, yields NaN, and GetNewLit
        /// uses that as the signal to stop.
        /// </summary>
        private double GetCoeff(CssMeasureUnit unit, bool IsPixelConvertion)
        {
            Dictionary<CssMeasureUnit, double> dict;
            if (IsPixelConvertion)
                dict = GetPixelDictionary();
            else
                dict = GetPointDictionary();
            
            foreach(KeyValuePair<CssMeasureUnit, double> kp in dict)
            {
                if (kp.Key == unit)
                    return kp.Value;
            }
            return Double.NaN;
        }

        /// <summary>
        /// Replaces the literal's source range in the named file with the new literal's text, as
        /// one change applied under the label "Convert". A null literal or an empty file name does
        /// nothing.
        /// </summary>
        private void DoUpdate(CssLengthLiteral newLit, string name, SourceRange range)
        {
            if (newLit == null || string.IsNullOrEmpty(name))
                return;
             
            try
            {
                FileChangeCollection fcc = new FileChangeCollection();
                FileChange fc = new FileChange(name, range, newLit.Name);
                fcc.Add(fc);
                SolriNex.File.ApplyChanges(fcc, "Convert", true);
            }
            catch(Exception ex)
            {
                throw ex;
            }
            
        }

        /// <summary>
        /// Only a decimal value is converted; any other type, or an exception in conversion, gives
        /// null. The product is floored, and an odd result is raised by one to the next even
        /// number. For example, 10pt to pixels gives 10 × 4/3 = 13.33, which floors to 13, is odd,
        /// and becomes 14. 12pt gives exactly 16 and stays 16.
        /// </summary>
        private object GetNewValue(object value, double c, bool IsPixelConvertion)
        {
            if (value == null)
                return null;
            
            double a;
            decimal b = new decimal(0);
            decimal d = new decimal(0);
            try
            {
                if (value is decimal)
                {
                    a = Convert.ToDouble(value);        
                    d = decimal.Floor(Convert.ToDecimal(a * c));
                    // An even floor keeps b at zero, so the result is unchanged.
                    if ((d % 2) != decimal.Zero)
                    {
                        if (IsPixelConvertion)
                            b = new decimal(1);
                        else
                            b = new decimal(1);
                    }

                    return (d + b);
                }
            }
            catch (System.Exception)
            {
                return null;
            }
            return null;
        }

        /// <summary>
        /// Runs the whole apply path: it builds the replacement literal and then writes it into the
        /// file. It returns silently when there is no value, no file name, no coefficient for the
        /// unit, or no convertible value.
        /// </summary>
        private void DoConversion(CssMeasureUnit unit, object value, string name, SourceRange range, bool IsPixelConvertion)
        {
            if (value == null || string.IsNullOrEmpty(name))
                return;

            bool shouldReturn;
            CssLengthLiteral newLit;

            GetNewLit(unit, value, IsPixelConvertion, out newLit, out shouldReturn);
            if (shouldReturn)
                return;

            DoUpdate(newLit, name, range);
        }

        /// <summary>
        /// Returns zero for a null literal; otherwise casts its Value to decimal.
        /// </summary>
        private decimal GetActiveValue(CssLengthLiteral active)
        {
            if (active == null)
                return decimal.Zero;
            
            return (decimal)active.Value;
        }

        /// <summary>
        /// Returns None for a null literal, and None has no coefficient in either table.
        /// </summary>
        private CssMeasureUnit GetActiveUnit(CssLengthLiteral active)
        {
            if (active == null)
                return CssMeasureUnit.None;

            return active.Unit;
        }

        /// <summary>
        /// Shared by Apply and PreparePreview, so the preview shows exactly the text that Apply
        /// writes. shouldReturn is true when the unit has no coefficient or the value cannot be
        /// converted, and newLit is then not usable.
        /// </summary>
        private void GetNewLit(CssMeasureUnit unit, object value, bool IsPixelConvertion, out CssLengthLiteral newLit, out bool shouldReturn)
        {
            newLit = null;
            shouldReturn = false;

            double c = GetCoeff(unit, IsPixelConvertion);
            if (double.IsNaN(c))
            {
                shouldReturn = true;
                return;
            }

            newLit = new CssLengthLiteral();
            // GetNewValue is evaluated a second time below; it has no side effects, so both calls
            // yield the same value.
            if (GetNewValue(value, c, IsPixelConvertion) == null)
            {
                shouldReturn = true;
                return;
            }

            newLit.Value = GetNewValue(value, c, IsPixelConvertion);

            // The text written to the file is the number followed directly by the unit suffix,
            // e.g. "14px".
            if (IsPixelConvertion)
            {
                newLit.Unit = CssMeasureUnit.px;
                newLit.Name = newLit.Value.ToString() + "px";
            }
            else
            {
                newLit.Unit = CssMeasureUnit.pt;
                newLit.Name = newLit.Value.ToString() + "pt";
            }
        }

        #region Common events
        /// <summary>
        /// Returns without action if the active element is not a length literal, because the failed
        /// cast is caught.
        /// </summary>
        private void DoApply(ApplyRefactoringEventArgs ea, bool IsPixelConvertion)
        {
            CssLengthLiteral active;
            try
            {
                active = (CssLengthLiteral)ea.CodeActive;
            }
            catch
            {
                return;
            }
            
            // The literal's own unit picks the coefficient, and its range in its file is what gets
            // replaced.
            DoConversion(active.Unit, active.Value, active.FileNode.Name, active.Range, IsPixelConvertion);
        }

        /// <summary>
        /// When nodes are selected, every node must be a length literal and the trimmed selection
        /// must be no longer than any node's generated text; the first node then becomes active.
        /// With no selected nodes, a non-empty trimmed selection must appear inside the generated
        /// text of the element at the caret. In both cases the result is true only for a
        /// CssLengthLiteral.
        /// </summary>
        private bool IsValidSelection(CheckAvailabilityEventArgs ea, TextSelection selection, ref LanguageElement active)
        {
            if (ea == null || selection == null || ea.SelectedNodes == null || selection.Text == null || ea.CodeActive == null)
                return false;

            if (ea.SelectedNodes.Length > 0)
            {
                foreach (LanguageElement node in ea.SelectedNodes)
                {
                    if (!(node is CssLengthLiteral) || selection.Text.Trim().Length > SolriNex.Language.GenerateElement(node).Length)
                        return false;
                }
                active = ea.SelectedNodes[0];
            }
            else
            {
                string text = SolriNex.Language.GenerateElement(ea.CodeActive);
                if (string.IsNullOrEmpty(text))
                    return false;

                if (selection.Text.Length > 0 && !text.Contains(selection.Text.Trim()))
                    return false;
                
                active = ea.CodeActive;
            }
            
            if (active == null)
                return false;

            if (!(active is CssLengthLiteral))
                return false;
            
            return true;
        }

        /// <summary>
        /// Offered for any unit except pt. Pixel values below 2 are excluded; for example, 1px ×
        /// 0.75 = 0.75 would floor to 0pt.
        /// </summary>
        private RefactoringAvailability GetPointConvAvailability(CheckAvailabilityEventArgs ea) {
            TextSelection selection = SolriNex.Selection.Active;

            LanguageElement active = null;
            if (!IsValidSelection(ea, selection, ref active))
                return RefactoringAvailability.NotAvailable;

            CssMeasureUnit unit = GetActiveUnit(active as CssLengthLiteral);
            decimal val = GetActiveValue(active as CssLengthLiteral);
            if (val < 2 && unit == CssMeasureUnit.px)
                return RefactoringAvailability.NotAvailable;

            if (active != null && unit != CssMeasureUnit.pt)
                return RefactoringAvailability.Available;

            return RefactoringAvailability.NotAvailable;
        }

        /// <summary>
        /// Offered for any length literal whose unit is not already px.
        /// </summary>
        private RefactoringAvailability GetPixelConvAvailability(CheckAvailabilityEventArgs ea)
        {
            TextSelection selection = SolriNex.Selection.Active;

            LanguageElement active = null;
            if (!IsValidSelection(ea, selection, ref active))
                return RefactoringAvailability.NotAvailable;

            CssMeasureUnit unit = GetActiveUnit(active as CssLengthLiteral);

            if (active != null && unit != CssMeasureUnit.px)
                return RefactoringAvailability.Available;

            return RefactoringAvailability.NotAvailable;
        }

        /// <summary>
        /// Records the literal's range for the strikethrough and repaints it. The area grows by two
        /// space widths on the left and right and by one line height above and below, so the
        /// strikethrough and its surroundings are redrawn.
        /// </summary>
        private void InvalidatePreviews(RefactoringPreviewEventArgs ea) 
        {
            TextView tv = ea.TextView;
            LanguageElement active = ea.CodeActive;

            if (ea == null || active == null || active.Range == null || tv == null) 
                return;

            _StrikethroughRange = active.Range;
            Rectangle r = tv.GetRectangleFromRange(_StrikethroughRange);
            int width = tv.SpaceWidth * 2;
            int height = tv.LineHeight;
            r.Inflate(width, height);
            tv.Invalidate(r);
        }

        /// <summary>
        /// The handler is unsubscribed before the repaint, so the invalidated area is redrawn
        /// without the strikethrough.
        /// </summary>
        private void HidePreview(HideRefactoringPreviewEventArgs ea) 
        {
            if (_HandlingEditorForegroundPaint) 
            {
                _HandlingEditorForegroundPaint = false;
                EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
            }

            InvalidatePreviews(ea);

            if (_ConvPreview != null) 
            {
                _ConvPreview.HidePreview();
                _ConvPreview = null;
            }
        }

        /// <summary>
        /// Builds the same literal that Apply would write and shows its generated text at the start
        /// of the old literal. The paint handler is subscribed before the invalidation, so the
        /// repaint that follows draws the strikethrough over the old text.
        /// </summary>
        private void PreparePreview(PrepareRefactoringPreviewEventArgs ea, bool IsPixelConvertion) {
            bool shouldReturn;
            CssLengthLiteral newLit;
            CssLengthLiteral active = ea.CodeActive as CssLengthLiteral;
            if (active == null)
                return;

            GetNewLit(active.Unit, active.Value, IsPixelConvertion, out newLit, out shouldReturn);
            // With no coefficient or no convertible value, no preview window is created and
            // nothing is struck through.
            if (shouldReturn)
                return;

            TextDocument doc = ea.TextDocument;
            string newLitUpdated = SolriNex.Language.GenerateElement(newLit);
            if (doc == null || string.IsNullOrEmpty(newLitUpdated))
                return; 

            _ConvPreview = new CodePreviewWindow();
            _ConvPreview.InsertionPoint = active.Range.Start;
            _ConvPreview.AddCode(newLitUpdated);
            _ConvPreview.ShowPreview();

            // The flag keeps a repeated prepare from adding a second subscription, which would
            // paint the strikethrough twice.
            if (!_HandlingEditorForegroundPaint) {
                _HandlingEditorForegroundPaint = true;
                EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
            }
            InvalidatePreviews(ea);
        }
        
        #endregion

        #region Point conversion
        private void rpConvertToPoints_HidePreview(object sender, HideRefactoringPreviewEventArgs ea) {
            HidePreview(ea);
        }

        private void rpConvertToPoints_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea) {
            PreparePreview(ea, false);
        }

        private void rpConvertToPoints_Apply(object sender, ApplyRefactoringEventArgs ea) {
            DoApply(ea, false);
        }

        private void rpConvertToPoints_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
            ea.Availability = GetPointConvAvailability(ea);
        }
        #endregion

        #region Pixel conversion
        private void rpConvertToPixels_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
            ea.Availability = GetPixelConvAvailability(ea);
        }

        private void rpConvertToPixels_Apply(object sender, ApplyRefactoringEventArgs ea) {
            DoApply(ea, true);
        }

        private void rpConvertToPixels_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea) {
            PreparePreview(ea, true);
        }

        private void rpConvertToPixels_HidePreview(object sender, HideRefactoringPreviewEventArgs ea) {
            HidePreview(ea);
        }
        #endregion

        /// <summary>
        /// Draws the strikethrough over _StrikethroughRange in the shared refactoring colour; the
        /// painter is disposed after each paint.
        /// </summary>
        private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea) {
            using (StrikeThrough strikeThrough = new StrikeThrough()) {
                strikeThrough.TextView = ea.TextView;
                strikeThrough.FillColor = RefactorColors.StrikeThrough;
                strikeThrough.Range = _StrikethroughRange;
                strikeThrough.Paint(ea.Graphics);
            }
        }

        /// <summary>
        /// Enables the provider only in HTML, HTML/XML and CSS documents; both providers use the
        /// same list.
        /// </summary>
        private void rpConvertToPixels_LanguageSupported(LanguageSupportedEventArgs ea) {
            ea.Handled = ea.LanguageID == "HTML" || ea.LanguageID == "HTML/XML" || ea.LanguageID == "CSS";
        }

        private void rpConvertToPoints_LanguageSupported(LanguageSupportedEventArgs ea) {
            ea.Handled = ea.LanguageID == "HTML" || ea.LanguageID == "HTML/XML" || ea.LanguageID == "CSS";
        }

		/// <summary>
		/// InitializeComponent must run first, because LoadUserInterfaceText writes to the
		/// providers it creates.
		/// </summary>
		public ConvertLengthPlugIn() {
			InitializeComponent();
			
            LoadUserInterfaceText();
        }

        #region UI Texts
		/// <summary>
		/// Replaces the designer strings set in InitializeComponent with the provider names and
		/// hint texts from the shared UI text classes.
		/// </summary>
		public void LoadUserInterfaceText() {
            this.rpConvertToPixels.Description = DevExpress.Refactor.Core.UI.ConvertToPixels.Description;
            this.rpConvertToPixels.DisplayName = DevExpress.Refactor.Core.UI.ConvertToPixels.Name;
            this.rpConvertToPixels.ActionHintText = DevExpress.Refactor.Core.UI.ConvertToPixels.ActionHintText;
            this.rpConvertToPoints.Description = DevExpress.Refactor.Core.UI.ConvertToPoints.Description;
            this.rpConvertToPoints.DisplayName = DevExpress.Refactor.Core.UI.ConvertToPoints.Name;
            this.rpConvertToPoints.ActionHintText = DevExpress.Refactor.Core.UI.ConvertToPoints.ActionHintText;
		}
        #endregion

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates both providers inside the components container and sets them to auto-activate
		/// without automatic undo. It then wires each provider's language, availability, preview
		/// and apply events to the handlers above.
		/// </summary>
		private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.rpConvertToPixels = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            this.rpConvertToPoints = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpConvertToPixels)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpConvertToPoints)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpConvertToPixels
            // 
            this.rpConvertToPixels.ActionHintText = "$ConvertToPixels";
            this.rpConvertToPixels.AutoActivate = true;
            this.rpConvertToPixels.AutoUndo = false;
            this.rpConvertToPixels.Description = "$Converts to the equivalent pixel amount.";
            this.rpConvertToPixels.ProviderName = "Convert Length to Pixels";
            this.rpConvertToPixels.Register = true;
            this.rpConvertToPixels.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpConvertToPixels_LanguageSupported);
            this.rpConvertToPixels.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpConvertToPixels_HidePreview);
            this.rpConvertToPixels.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpConvertToPixels_Apply);
            this.rpConvertToPixels.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpConvertToPixels_CheckAvailability);
            this.rpConvertToPixels.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpConvertToPixels_PreparePreview);
            // 
            // rpConvertToPoints
            // 
            this.rpConvertToPoints.ActionHintText = "$ConvertToPoints";
            this.rpConvertToPoints.AutoActivate = true;
            this.rpConvertToPoints.AutoUndo = false;
            this.rpConvertToPoints.Description = "$Converts to the equivalent point amount.";
            this.rpConvertToPoints.ProviderName = "Convert Length to Points";
            this.rpConvertToPoints.Register = true;
            this.rpConvertToPoints.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpConvertToPoints_LanguageSupported);
            this.rpConvertToPoints.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpConvertToPoints_HidePreview);
            this.rpConvertToPoints.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpConvertToPoints_Apply);
            this.rpConvertToPoints.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpConvertToPoints_CheckAvailability);
            this.rpConvertToPoints.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpConvertToPoints_PreparePreview);
            ((System.ComponentModel.ISupportInitialize)(this.rpConvertToPixels)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpConvertToPoints)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
	}
}
