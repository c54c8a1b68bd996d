/*
 * Builds the visual preview of an extract-method refactoring from an ExtractMethodInfo.
 * CreateParamPreviewInfoCollection turns each parameter, and the return parameter, into a
 * ParamPreviewInfo with four source ranges: the last reference before the selection, the first and
 * last references inside it, and the first reference after it. GetPreviewArrows uses that
 * collection to set the hint legend, paint underlines, and build arrows into the selection for
 * input and ref values and out of it for out, ref and return values, registering each painted area
 * on the event args. CreateCodePreviewWindow shows the calling-side code over the selection, and
 * SetCursor uses the arrows returned earlier to change the cursor and toggle highlighting under
 * the mouse.
 */
using System.Collections;
using System.Collections.Specialized;

// This block of code is needed for proper automatic indent
// inside namespace and class.
#pragma warning disable 1587
/// <summary>
/// Represents <see cref="Refactor_Extractions"/> namespace.
/// </summary>
#pragma warning restore 1587
namespace Refactor_Extractions
{
	using System;
	using System.Drawing;
    using System.Windows.Forms;

	using DevExpress.SolriNex.Core;
	using DevExpress.SolriNex.PlugInCore;
	using DevExpress.SolriNex.StructuralParser;
    using DevExpress.SolriNex.UserControls;
    using DevExpress.Refactor.Core;
	
    /// <summary>
    /// Static helpers only; the private constructor prevents instances.
    /// </summary>
    public sealed class ExtractionPreview
    {
        private ExtractionPreview()
        {
        }

        /// <summary>
        /// Finds the local declaration of paramName, searching from the first root statement inside
        /// the selection, and passes the declaration together with its references to
        /// GetParamPreviewInfoFromReferences. Returns Empty when no statement lies in the range,
        /// when no BaseVariable declaration is found, or when the variable has no references, which
        /// lets the caller fall back to CreateParamInfo.
        /// </summary>
        private static ParamPreviewInfo CreateParamPreviewInfo(LanguageElement target, SourceRange selection, string paramName)
        {
            LanguageElement[] arr = SourceModelUtils.GetRootStatementsInsideRange(target, selection);
            if (arr == null || arr.Length == 0)
            {
                return ParamPreviewInfo.Empty;
            }
            LanguageElement root = arr[0];
            if (root == null)
            {
                return ParamPreviewInfo.Empty;
            }
            LanguageElement decl = SolriNex.Refactoring.FindLocalDeclaration(root, paramName);
            BaseVariable var = decl as BaseVariable;
            if (var == null) {
                return ParamPreviewInfo.Empty;
            }
            ArrayList references = var.References;
            if (references.Count == 0)
            {
                return ParamPreviewInfo.Empty;
            }
            // The declaration goes first in the list so that its own name range takes part in the
            // scan and can become the reference before the selection.
            references.Insert(0, decl);
            return GetParamPreviewInfoFromReferences(selection, paramName, references);
        }

        private static ParamPreviewInfo GetParamPreviewInfoFromReferences(SourceRange selection, string paramName, ArrayList references)
        {
            SourceRange preDecl = SourceRange.Empty;
            SourceRange firstIn = SourceRange.Empty;
            SourceRange lastIn = SourceRange.Empty;
            SourceRange lastOut = SourceRange.Empty;
            references.Sort(new ReferenceBeforeAssignmentComparer());

            // After the first reference inside the selection, found becomes false, and references
            // before the selection are no longer taken as ReferenceAbove.
            bool found = true;
            for (int i = 0; i < references.Count; i++)
            {
                LanguageElement reference = references[i] as LanguageElement;
                if (reference != null)
                {
                    SourceRange nmRng = reference.NameRange;
                    if (nmRng.Start < selection.Start && found != false)
                    {
                        preDecl = nmRng;
                    }
                    else if (selection.Contains(nmRng))
                    {
                        found = false;
                        if (firstIn.IsEmpty)
                        {
                            firstIn = nmRng;
                        }
                        lastIn = nmRng;
                    }
                    else if (lastOut.IsEmpty)
                    {
                        lastOut = nmRng;
                    }
                }
            }
            // Without a reference before the selection, FirstInside is cleared; without one after
            // it, LastInside is cleared. Each arrow therefore has either both of its ranges or
            // neither.
            if (preDecl.IsEmpty)
            {
                firstIn = SourceRange.Empty;
            }
            if (lastOut.IsEmpty)
            {
                lastIn = SourceRange.Empty;
            }
            return new ParamPreviewInfo(paramName, preDecl, firstIn, lastIn, lastOut);
        }

        /// <summary>
        /// Fallback used when no local declaration is found. It resolves a declaration from the
        /// parameter's DefaultValue when that is set, and otherwise from its MemberType. With a
        /// DefaultValue, references to that declaration across the solution are classified the same
        /// way as local references. Without one, all four ranges are set to the declaration's own
        /// name range. Returns Empty on a null start or param, an empty range, or a declaration
        /// that cannot be resolved.
        /// </summary>
        private static ParamPreviewInfo CreateParamInfo(LanguageElement start, SourceRange range, Param param, string paramName)
        {
            if (start == null || range.IsEmpty || param == null)
            {
                return ParamPreviewInfo.Empty;
            }

            IElement decl = null;
            if (String.IsNullOrEmpty(param.DefaultValue))
            {
                decl = SolriNex.Source.GetDeclaration(start, param.MemberType);
            }
            else
            {
                decl = SolriNex.Source.GetDeclaration(start, param.DefaultValue);
            }
            if (decl == null)
            {
                return ParamPreviewInfo.Empty;
            }

            LanguageElement le = decl.ToLanguageElement();
            if (le == null)
            {
                return ParamPreviewInfo.Empty;
            }
            if (!String.IsNullOrEmpty(param.DefaultValue))
            {
                // search for references
                ReferenceSearcher rse = new ReferenceSearcher();
                LanguageElementCollection references = new LanguageElementCollection();
                references.Add(le);
                references.AddRange(rse.FindReferences(le.Solution, le));

                return GetParamPreviewInfoFromReferences(range, paramName, references.ToArrayList());
            }
            else
            {
                return new ParamPreviewInfo(paramName, le.NameRange, le.NameRange, le.NameRange, le.NameRange);
            }
        }

        /// <summary>
        /// Out and Ref map to the matching preview direction; every other value becomes In.
        /// </summary>
        private static ParamDirection GetParamDirection(ArgumentDirection direction)
        {
            switch (direction)
            {
                case ArgumentDirection.Out:
                    return ParamDirection.Out;
                case ArgumentDirection.Ref:
                    return ParamDirection.Ref;
                default:
                    return ParamDirection.In;
            }
        }

        /// <summary>
        /// Returns an empty collection for null info. Each name in info.Parameters is paired with
        /// the parameter at the same index of info.ExtractedMethod.Parameters, so ExtractedMethod
        /// must be set whenever Parameters is non-empty. Entries that are still empty after both
        /// lookups are dropped.
        /// </summary>
        public static ParamPreviewInfoCollection CreateParamPreviewInfoCollection(ExtractMethodInfo info)
        {
            ParamPreviewInfoCollection data = new ParamPreviewInfoCollection();
            if (info == null)
            {
                return data;
            }

            StringCollection parameters = info.Parameters;
            for (int i = 0; i < parameters.Count; i++)
            {
                string paramName = parameters[i];
                Param param = info.ExtractedMethod.Parameters[i] as Param;
                if (paramName != null && param != null)
                {
                    ParamPreviewInfo ppi = CreateParamPreviewInfo(info.Target, info.SelectionRange, paramName);
                    if (ppi.IsEmpty)
                    {
                        ppi = CreateParamInfo(info.Target, info.SelectionRange, param, paramName);
                    }
                    // The direction is set before the emptiness check; empty entries are discarded
                    // anyway.
                    ppi.Direction = GetParamDirection(param.Direction);
                    if (!ppi.IsEmpty)
                    {
                        data.Add(ppi);
                    }
                }
            }
            // The return parameter uses only the local-declaration lookup, with no CreateParamInfo
            // fallback, and is tagged Return.
            if (info.ReturnParameter != null)
            {
                string paramName = info.ReturnParameter.Name;
                ParamPreviewInfo ppi = CreateParamPreviewInfo(info.Target, info.SelectionRange, paramName);
                ppi.Direction = ParamDirection.Return;
                if (!ppi.IsEmpty)
                {
                    data.Add(ppi);
                }
            }

            return data;
        }

        /// <summary>
        /// Tallies the entries by direction into the legend's four groups and adds one Return when
        /// an extracted expression has an assignment target. Output is then raised to at least the
        /// out-parameter count of the extracted method, which does not change total. Example: two
        /// In entries, one Out entry, a returned value and two out parameters give Input 2, Output
        /// 2, Return 1 and total 4. When total is zero the method returns null, so ea.HintLegend is
        /// set to null.
        /// </summary>
        private static HintSurface CreateHintLegend(ExtractMethodInfo info, ParamPreviewInfoCollection data, bool hasReturnedValue)
        {
            ExtractMethodHintLegend hint = new ExtractMethodHintLegend();
            hint.Input.Name = DevExpress.Refactor.Core.UI.ExtractMethod.Input;
            hint.Output.Name = DevExpress.Refactor.Core.UI.ExtractMethod.Output;
            hint.Reference.Name = DevExpress.Refactor.Core.UI.ExtractMethod.ReferenceValue;
            hint.Return.Name = DevExpress.Refactor.Core.UI.ExtractMethod.ReturnValue;

            hint.Input.ArrowColor = ExtractMethodPreviewColor.InputArrow;
            hint.Output.ArrowColor = ExtractMethodPreviewColor.OutArrow;
            hint.Reference.ArrowColor = ExtractMethodPreviewColor.ReferenceArrow;
            hint.Return.ArrowColor = ExtractMethodPreviewColor.ReturnArrow;
            hint.Input.UnderlineColor = ExtractMethodPreviewColor.InputUnderline;
            hint.Output.UnderlineColor = ExtractMethodPreviewColor.OutUnderline;
            hint.Reference.UnderlineColor = ExtractMethodPreviewColor.ReferenceUnderline;
            hint.Return.UnderlineColor = ExtractMethodPreviewColor.ReturnUnderline;

            int total = 0;
            for (int i = 0; i < data.Count; i++)
            {
                ParamPreviewInfo ppi = data[i];

                switch (ppi.Direction)
                {
                    case ParamDirection.In:
                        hint.Input.Count = hint.Input.Count + 1;
                        total++;
                        break;
                    case ParamDirection.Out:
                        hint.Output.Count = hint.Output.Count + 1;
                        total++;
                        break;
                    case ParamDirection.Ref:
                        hint.Reference.Count = hint.Reference.Count + 1;
                        total++;
                        break;
                    case ParamDirection.Return:
                        hint.Return.Count = hint.Return.Count + 1;
                        total++;
                        break;
                }
            }
            if (hasReturnedValue)
            {
                hint.Return.Count = hint.Return.Count + 1;
                total++;
            }
            int count = info.CountOutParameters();
            hint.Output.Count = Math.Max(hint.Output.Count, count);
            if (total == 0)
            {
                return null;
            }

            return hint;
        }

        /// <summary>
        /// Applies only to an expression extract. If the extracted expression's parent is an
        /// Assignment or an AssignmentExpression, its left side is returned; if the parent is an
        /// InitializedValue, the parent itself is returned. Any other parent gives null, which
        /// means no return arrow is drawn.
        /// </summary>
        private static LanguageElement GetReturnValueTarget(ExtractMethodInfo info)
        {
            if (info == null)
            {
                return null;
            }
            if (!info.IsExpressionExtract)
            {
                return null;
            }
            if (info.Expression == null)
            {
                return null;
            }
            Expression extractedExpression = info.Expression;
            LanguageElement parent = extractedExpression.Parent;

            if (parent is Assignment)
            {
                return ((Assignment)parent).LeftSide;
            }
            else if (parent is InitializedValue)
            {
                return parent;
            }
            else if (parent is AssignmentExpression)
            {
                return ((AssignmentExpression)parent).LeftSide;
            }

            return null;
        }

        private static bool HasReturnValueArrow(ExtractMethodInfo info)
        {
            return (GetReturnValueTarget(info) != null);
        }

        /// <summary>
        /// Builds the data and the legend first, then paints each underline directly with the text
        /// view's graphics, clipped to the view's bounds. An In or Ref entry gets an arrow from
        /// ReferenceAbove to FirstInside, and an Out, Ref or Return entry gets one from LastInside
        /// to ReferenceBelow, so a Ref entry yields two arrows. Each arrow's preview rectangle and
        /// underline bounds are registered on ea. An assignment target adds a final Return arrow
        /// from the whole selection to the target's name.
        /// </summary>
        public static ExtractMethodArrowCollection GetPreviewArrows(PrepareRefactoringPreviewEventArgs ea, ExtractMethodInfo info)
        {
            ParamPreviewInfoCollection data = CreateParamPreviewInfoCollection(info);
            bool hasReturnedValue = HasReturnValueArrow(info);

            ea.HintLegend = CreateHintLegend(info, data, hasReturnedValue);

            Graphics gr = ea.TextView.Graphics;
            gr.Clip = new Region(ea.TextView.Bounds);

            RangeArrow rangeArrow = new RangeArrow();
            rangeArrow.TextView = ea.TextView;

            ExtractMethodArrowCollection arrows = new ExtractMethodArrowCollection();
            foreach (ParamPreviewInfo ppi in data)
            {
                if (ppi.Direction == ParamDirection.In || ppi.Direction == ParamDirection.Ref)
                {
                    ExtractMethodArrow arrowPair = new ExtractMethodArrow(ea.TextView);
                    Color fillColor, arrowColor;
                    if (ppi.Direction == ParamDirection.Ref)
                    {
                        fillColor = ExtractMethodPreviewColor.ReferenceUnderline;
                        arrowColor = ExtractMethodPreviewColor.ReferenceArrow;
                    }
                    else
                    {
                        fillColor = ExtractMethodPreviewColor.InputUnderline;
                        arrowColor = ExtractMethodPreviewColor.InputArrow;
                    }
                    // Color.FromArgb with an alpha and a base colour keeps the base colour's RGB
                    // and replaces its alpha with UnderlineOpacity.
                    arrowPair.Underline.FillColor = Color.FromArgb(ExtractMethodPreviewColor.UnderlineOpacity, fillColor);
                    arrowPair.Underline.Range = ppi.ReferenceAbove;
                    arrowPair.Underline.Paint(gr);
                    arrowPair.RangeArrow.StartRange = ppi.ReferenceAbove;
                    arrowPair.RangeArrow.EndRange = ppi.FirstInside;
                    arrowPair.RangeArrow.Color = arrowColor;
                    arrows.Add(arrowPair);
                    ea.AddPreviewRectangle(arrowPair.RangeArrow.PreviewRect);
                    ea.AddPreviewRectangle(arrowPair.Underline.Bounds);
                }

                if (ppi.Direction == ParamDirection.Out || ppi.Direction == ParamDirection.Ref || ppi.Direction == ParamDirection.Return)
                {
                    ExtractMethodArrow arrowPair = new ExtractMethodArrow(ea.TextView);
                    Color fillColor, arrowColor;
                    if (ppi.Direction == ParamDirection.Ref)
                    {
                        fillColor = ExtractMethodPreviewColor.ReferenceUnderline;
                        arrowColor = ExtractMethodPreviewColor.ReferenceArrow;
                    }
                    else if (ppi.Direction == ParamDirection.Return)
                    {
                        fillColor = ExtractMethodPreviewColor.ReturnUnderline;
                        arrowColor = ExtractMethodPreviewColor.ReturnArrow;
                    }
                    else
                    {
                        fillColor = ExtractMethodPreviewColor.OutUnderline;
                        arrowColor = ExtractMethodPreviewColor.OutArrow;
                    }
                    arrowPair.Underline.FillColor = Color.FromArgb(ExtractMethodPreviewColor.UnderlineOpacity, fillColor);
                    arrowPair.Underline.Range = ppi.ReferenceBelow;
                    arrowPair.Underline.Paint(gr);
                    arrowPair.RangeArrow.StartRange = ppi.LastInside;
                    arrowPair.RangeArrow.EndRange = ppi.ReferenceBelow;
                    arrowPair.RangeArrow.Color = arrowColor;
                    arrows.Add(arrowPair);
                    ea.AddPreviewRectangle(arrowPair.RangeArrow.PreviewRect);
                    ea.AddPreviewRectangle(arrowPair.Underline.Bounds);
                }
            }
            if (hasReturnedValue)
            {
                // The target is looked up again here; hasReturnedValue means the result is not
                // null, so reading NameRange does not fail.
                LanguageElement le = GetReturnValueTarget(info);
                SourceRange rng = le.NameRange;
                ExtractMethodArrow arrowPair = new ExtractMethodArrow(ea.TextView);
                Color fillColor, arrowColor;

                fillColor = ExtractMethodPreviewColor.ReturnUnderline;
                arrowColor = ExtractMethodPreviewColor.ReturnArrow;
                
                arrowPair.Underline.FillColor = Color.FromArgb(ExtractMethodPreviewColor.UnderlineOpacity, fillColor);
                arrowPair.Underline.Range = rng;
                arrowPair.Underline.Paint(gr);

                arrowPair.RangeArrow.StartRange = info.SelectionRange;
                arrowPair.RangeArrow.EndRange = rng;
                arrowPair.RangeArrow.Color = arrowColor;
                arrows.Add(arrowPair);
                ea.AddPreviewRectangle(arrowPair.RangeArrow.PreviewRect);
                ea.AddPreviewRectangle(arrowPair.Underline.Bounds);
            }

            return arrows;
        }

        /// <summary>
        /// Returns null for an empty selection. Otherwise it strips one trailing line terminator
        /// and the preview tags from the calling-side code, then shows the code highlighted in a
        /// window anchored at the top line of the selection's logical range.
        /// </summary>
        public static CodePreviewWindow CreateCodePreviewWindow(PrepareRefactoringPreviewEventArgs ea, string callingSideCode, SourceRange selection)
        {
            if (selection == SourceRange.Empty)
            {
                return null;
            }
            string newCode = callingSideCode;
            if (SolriNex.StrUtil.EndsWithLineTerminator(newCode))
            {
                newCode = SolriNex.StrUtil.RemoveLastLineTerminator(newCode);
            }
            SolriNex.StrUtil.RemoveTagsForPreview(ref newCode);
            CodePreviewWindow preview = new CodePreviewWindow(ea.TextView, selection.LogicalRange.Top);
            preview.AddHighlightedCode(newCode);
            preview.ShowPreview();
            return preview;
        }

        /// <summary>
        /// Does nothing when there are no arrows. If the mouse point lies on any arrow, default
        /// cursor handling is cancelled and the standard arrow cursor is shown. Then, for the
        /// active text view only, it walks the arrows from last to first, so the arrow added most
        /// recently under the point is the only one highlighted and all others are unhighlighted.
        /// </summary>
        public static void SetCursor(EditorSetCursorEventArgs ea, ExtractMethodArrowCollection arrows)
        {
            if (arrows == null || arrows.Count <= 0)
            {
                return;
            }
            Point pos = new Point(ea.X, ea.Y);
            foreach (ExtractMethodArrow arrow in arrows)
            {
                if (arrow.RangeArrow.Contains(pos))
                {
                    ea.Cancel = true;
                    Cursor.Current = Cursors.Arrow;
                    break;
                }
            }

            TextView view = SolriNex.TextViews.Active;
            if (view == null || view != ea.TextView)
            {
                return;
            }

            bool found = false;
            Graphics gr = null;
            for (int i = arrows.Count - 1; i >= 0; i--)
            {
                ExtractMethodArrow arrow = arrows[i];
                bool locationPastRangeArrow;
                if (found) 
                {
                    locationPastRangeArrow = false;
                }
                else 
                {
                    locationPastRangeArrow = arrow.RangeArrow.Contains(pos);
                    if (locationPastRangeArrow) 
                    {
                        found = true;
                    }
                }
                // Only arrows whose highlight state changes are repainted. The graphics object is
                // fetched and clipped once, on first need, and both end ranges are invalidated so
                // the view redraws around the arrow.
                if (locationPastRangeArrow != arrow.RangeArrow.Highlight) 
                {
                    if (gr == null) 
                    {
                        gr = view.Graphics;
                        gr.Clip = new Region(view.Bounds);
                    }
                    arrow.RangeArrow.Highlight = locationPastRangeArrow;
                    arrow.RangeArrow.PaintMainOnly(gr);
                    view.Invalidate(arrow.RangeArrow.StartRange);
                    view.Invalidate(arrow.RangeArrow.EndRange);
                }
            }
        }
    }
}
