/*
 * Registers two refactoring providers that collapse or expand the getter and setter bodies of a
 * property when the caret or selection is inside a suitable property in a language other than
 * Basic. Each provider's availability handler stores which accessors qualify in a field for that
 * operation, and the matching Apply handler reads that field back. Apply therefore depends on the
 * availability check having run for the same property. Applying clones and orders the accessors,
 * binds their ranges to the document so the ranges follow edits, and rewrites each qualifying
 * accessor through AccessorHelper. It then reformats the property range and removes the bindings.
 * The preview handlers do nothing.
 */
using System;
using System.ComponentModel;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Diagnostics;

namespace Refactor_Formatting
{
    /// <summary>
    /// Records which of a property's accessors qualify for an operation; None means the refactoring
    /// is not offered.
    /// </summary>
    public enum AccessorsList
    {
        None,
        Getter,
        Setter,
        Both
    }

    /// <summary>
    /// Decides which validity rules IsValidAccessor applies and which AccessorHelper rewrite
    /// TogglePropertyAccessor runs.
    /// </summary>
    public enum AccessorOperation
    {
        Collapse,
        Expand
    }


    public class TogglePropertyAccessorsPlugIn : StandardPlugIn
    {
        #region 2. Add code to the InitializeComponent method.
        /// <summary>
        /// Creates both providers in one container and wires their handlers between BeginInit and
        /// EndInit. The $-prefixed texts set here are replaced by LoadUserInterfaceText, which the
        /// constructor calls next.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            rpCollapseAccessors = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            rpExpandAccessors = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpCollapseAccessors)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpExpandAccessors)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpCollapseAccessors
            // 
            this.rpCollapseAccessors.ActionHintText = "$Collapse Accessors";
            this.rpCollapseAccessors.AutoActivate = true;
            this.rpCollapseAccessors.AutoUndo = true;
            this.rpCollapseAccessors.Description = "$Collapses simple getter or setter code onto a single line.";
            this.rpCollapseAccessors.ProviderName = "Collapse Accessors";
            this.rpCollapseAccessors.Register = true;
            this.rpCollapseAccessors.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpCollapseAccessors_CheckAvailability);
            this.rpCollapseAccessors.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpCollapseAccessors_PreparePreview);
            this.rpCollapseAccessors.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpCollapseAccessors_HidePreview);
            this.rpCollapseAccessors.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpCollapseAccessors_Apply);
            // 
            // rpExpandAccessors
            // 
            this.rpExpandAccessors.ActionHintText = "$Expand Accessors";
            this.rpExpandAccessors.AutoActivate = true;
            this.rpExpandAccessors.AutoUndo = true;
            this.rpExpandAccessors.Description = "$Expands single-line getter or setter code onto multiple lines.";
            this.rpExpandAccessors.ProviderName = "Expand Accessors";
            this.rpExpandAccessors.Register = true;
            this.rpExpandAccessors.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpExpandAccessors_CheckAvailability);
            this.rpExpandAccessors.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpExpandAccessors_PreparePreview);
            this.rpExpandAccessors.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpExpandAccessors_HidePreview);
            this.rpExpandAccessors.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpExpandAccessors_Apply);
            ((System.ComponentModel.ISupportInitialize)(this.rpCollapseAccessors)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpExpandAccessors)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion

        #region 3. Declare the RefactoringProvider object.
        private DevExpress.Refactor.Core.RefactoringProvider rpCollapseAccessors;
        private DevExpress.Refactor.Core.RefactoringProvider rpExpandAccessors;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Written by the collapse availability check through a ref parameter and read by the
        /// collapse Apply handler; it holds the result of the most recent check.
        /// </summary>
        private AccessorsList _CollapsableAccessors;
        /// <summary>
        /// Same role as _CollapsableAccessors, but for the expand provider.
        /// </summary>
        private AccessorsList _ExpandableAccessors;
        #endregion

        #region 4. Add LoadUserInterfaceText method.
        //
        // Contains all the display text for the PlugIn and its Providers
        // Used to support localization on non-english versions of SolriNex
        public void LoadUserInterfaceText()
        {
            // Replaces the Description and ActionHintText set in InitializeComponent; DisplayName
            // is set only here.
            rpCollapseAccessors.DisplayName = DevExpress.Refactor.Core.UI.CollapseAccessors.Name;
            rpCollapseAccessors.Description = DevExpress.Refactor.Core.UI.CollapseAccessors.Description;
            rpCollapseAccessors.ActionHintText = DevExpress.Refactor.Core.UI.CollapseAccessors.Name;

            rpExpandAccessors.DisplayName = DevExpress.Refactor.Core.UI.ExpandAccessors.Name;
            rpExpandAccessors.Description = DevExpress.Refactor.Core.UI.ExpandAccessors.Description;
            rpExpandAccessors.ActionHintText = DevExpress.Refactor.Core.UI.ExpandAccessors.Name;
        }
        #endregion

        public TogglePropertyAccessorsPlugIn()
            : base()
        {
            // Must come first, because LoadUserInterfaceText dereferences the providers that
            // InitializeComponent creates.
            InitializeComponent();
            LoadUserInterfaceText();
        }

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }

        #region Support Methods

        /// <summary>
        /// A null accessor is invalid. The height check applies to both operations, Expand needs
        /// nothing more, and Collapse also needs the accessor to contain a single node.
        /// </summary>
        private bool IsValidAccessor(Accessor accessor, AccessorOperation operation)
        {
            if (accessor != null && AccessorHelper.IsValidAccessorHeight(accessor, operation))
            {
                if (operation == AccessorOperation.Expand)
                    return true;

                return AccessorHelper.ContainsSingleNode(accessor);
            }

            return false;
        }
        /// <summary>
        /// Resets the list to None first, so a null property yields None rather than the caller's
        /// earlier value. Example: a valid getter with no setter gives Getter.
        /// </summary>
        private void CheckPropertyAccessors(Property property, AccessorOperation operation, ref AccessorsList accessorList)
        {
            accessorList = AccessorsList.None;

            if (property == null)
                return;

            Accessor getter = property.Getter;
            Accessor setter = property.Setter;

            bool isValidGetter = false;
            bool isValidSetter = false;

            if (IsValidAccessor(getter, operation))
                isValidGetter = true;

            if (IsValidAccessor(setter, operation))
                isValidSetter = true;

            if (isValidGetter && isValidSetter)
            {
                accessorList = AccessorsList.Both;
                return;
            }
            if (isValidGetter)
            {
                accessorList = AccessorsList.Getter;
                return;
            }
            if (isValidSetter)
            {
                accessorList = AccessorsList.Setter;
                return;
            }

            // Reached only when neither accessor passed IsValidAccessor.
            accessorList = AccessorsList.None;
        }
        /// <summary>
        /// Both uses the multi caption; Getter and Setter both use the single caption. The same
        /// text is used for the menu and the hint.
        /// </summary>
        private void SetupDisplayMenu(CheckAvailabilityEventArgs ea, AccessorOperation operation, AccessorsList accessorsList)
        {
            string displayMenuStr = string.Empty;

            switch (operation)
            {
                case AccessorOperation.Collapse:
                    if (accessorsList == AccessorsList.Both)
                        displayMenuStr = DevExpress.Refactor.Core.UI.CollapseAccessors.NameMulti;
                    else
                        displayMenuStr = DevExpress.Refactor.Core.UI.CollapseAccessors.NameSingle;
                    break;

                case AccessorOperation.Expand:
                    if (accessorsList == AccessorsList.Both)
                        displayMenuStr = DevExpress.Refactor.Core.UI.ExpandAccessors.NameMulti;
                    else
                        displayMenuStr = DevExpress.Refactor.Core.UI.ExpandAccessors.NameSingle;
                    break;
            }

            ea.MenuCaption = displayMenuStr;
            ea.HintCaption = displayMenuStr;
        }
        /// <summary>
        /// Each early return before CheckPropertyAccessors leaves the ref field unchanged and
        /// Availability unset, so the refactoring is not offered for that element.
        /// </summary>
        private void CheckAvailability(CheckAvailabilityEventArgs ea, AccessorOperation operation, ref AccessorsList accessorsList)
        {
            // Basic-language documents are excluded before any property lookup.
            if (SolriNex.Language.IsBasic)
                return;

            Property property = AccessorHelper.GetActiveProperty(ea.Element);
            if (property == null)
                return;

            // Check for property validity
            if (!AccessorHelper.IsValidProperty(property))
            {
                return;
            }

            if (!AccessorHelper.AreValidPropertyAttributes(property))
            {
                return;
            }

            if (!AccessorHelper.IsValidPropertySelection(property, ea.TextView.Selection, ea.Caret))
            {
                return;
            }

            // The only step here that writes the caller's field.
            CheckPropertyAccessors(property, operation, ref accessorsList);

            if (accessorsList != AccessorsList.None)
            {
                SetupDisplayMenu(ea, operation, accessorsList);

                // Full availability is granted only when at least one accessor qualifies.
                ea.Availability = RefactoringAvailability.Full;
            }
        }

        /// <summary>
        /// Binds the property-range copy and up to two accessor ranges so their positions shift
        /// with later edits. Nothing is bound when the document is null or the array is empty. The
        /// property range is still bound when both accessor slots are null.
        /// </summary>
        private void BindSourceRanges(TextDocument document, Accessor[] accessors, SourceRange propertyRange)
        {
            if (document == null || accessors == null || accessors.Length == 0)
                return;

            propertyRange.BindToCode(document);

            if (accessors.Length > 0 && accessors[0] != null)
            {
                SourceRange range0 = accessors[0].Range;
                range0.BindToCode(document);
            }

            if (accessors.Length > 1 && accessors[1] != null)
            {
                accessors[1].Range.BindToCode(document);
            }
        }
        /// <summary>
        /// Undoes BindSourceRanges for the same objects and is called from a finally block.
        /// </summary>
        private void RemoveRangeBindings(SourceRange propertyRange, Accessor[] accessors)
        {
            if (accessors == null || accessors.Length == 0)
                return;

            propertyRange.RemoveAllBindings();

            if (accessors.Length > 0 && accessors[0] != null)
            {
                SourceRange range0 = accessors[0].Range;
                range0.RemoveAllBindings();
            }

            if (accessors.Length > 1 && accessors[1] != null)
            {
                accessors[1].Range.RemoveAllBindings();
            }
        }
        private bool AccessorsOnTheSameLine(Accessor[] accessors)
        {
            if (accessors == null)
                return false;
            if (accessors.Length != 2)
                return false;
            if (accessors[0] == null || accessors[1] == null)
                return false;

            return accessors[0].StartLine == accessors[1].EndLine;
        }
        /// <summary>
        /// Always returns a two-element array, with a null slot for any missing accessor. When only
        /// one accessor exists, the property's own object is stored rather than a clone.
        /// </summary>
        private Accessor[] GetPropertyAccessors(Property property)
        {
            Accessor[] accessors = new Accessor[2];
            if (property == null)
                return accessors;

            Get getter = property.Getter;
            Set setter = property.Setter;

            accessors[0] = getter;
            accessors[1] = setter;

            if (setter != null && getter != null)
            {
                accessors[0] = property.Getter.Clone() as Get;
                accessors[1] = property.Setter.Clone() as Set;

                if (setter.Range.StartsAfter(getter.Range))
                {
                    // After reversing, index 0 holds whichever accessor starts later. Rewriting it
                    // first leaves the earlier accessor's text offsets in place.
                    Array.Reverse(accessors);
                }
            }

            return accessors;
        }

        /// <summary>
        /// Skips the accessor unless its kind is included in accessorList, and skips any element
        /// that is neither a get nor a set. The rewrite runs on a clone, and the helper replaces
        /// the accessor's code in the document.
        /// </summary>
        private void TogglePropertyAccessor(TextDocument document, Accessor accessor, AccessorOperation operation, AccessorsList accessorList, bool onTheSameLine)
        {
            if (document == null || accessor == null)
                return;

            if (accessor.ElementType == LanguageElementType.PropertyAccessorGet)
            {
                switch (accessorList)
                {
                    case AccessorsList.Getter:
                    case AccessorsList.Both:
                        break;
                    default:
                        return;
                }
            }
            else if (accessor.ElementType == LanguageElementType.PropertyAccessorSet)
            {
                if (!(accessorList == AccessorsList.Setter || accessorList == AccessorsList.Both))
                    return;
            }
            else
            {
                return;
            }

            Accessor newAccessor = accessor.Clone() as Accessor;

            string accessorText = string.Empty;
            switch (operation)
            {
                case AccessorOperation.Collapse:
                    accessorText = AccessorHelper.CollapseAccessor(newAccessor);
                    break;
                case AccessorOperation.Expand:
                    accessorText = AccessorHelper.ExpandAccessor(newAccessor);
                    break;
            }

            // Only the earlier accessor (index 1) receives this flag. Appending a line break
            // splits two accessors that shared a line onto separate lines.
            if (onTheSameLine)
                accessorText = accessorText + "\r\n";

            AccessorHelper.ReplaceAccessorCode(document, newAccessor, accessorText, false);
        }
        /// <summary>
        /// Looks up the property again from the Apply arguments and applies the accessor list
        /// stored by the last availability check.
        /// </summary>
        private void ApplyRefactoring(ApplyRefactoringEventArgs ea, AccessorOperation operation, AccessorsList accessorList)
        {
            Property property = AccessorHelper.GetActiveProperty(ea.Element);

            // Should never happen
            if (property == null)
            {
                Log.SendErrorWithStackTrace("Active Property is null.");
                return;
            }

            // A bound clone of the range tracks the rewrites, so Format covers the property after
            // its text has changed length.
            SourceRange propertyRange = property.Range.Clone();
            Accessor[] accessors = GetPropertyAccessors(property);
            try
            {
                BindSourceRanges(ea.TextDocument, accessors, propertyRange);

                bool onTheSameLine = AccessorsOnTheSameLine(accessors);

                TogglePropertyAccessor(ea.TextDocument, accessors[0], operation, accessorList, false);
                TogglePropertyAccessor(ea.TextDocument, accessors[1], operation, accessorList, onTheSameLine);

                // Formats the bound copy of the property range, which tracks the edits above.
                ea.TextDocument.Format(propertyRange);
            }
            finally
            {
                // Runs even when a rewrite throws, so no bindings are left on the document.
                RemoveRangeBindings(propertyRange, accessors);
            }
        }

        #endregion

        private void rpCollapseAccessors_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            // Passed by ref so the result persists until the matching Apply handler runs.
            CheckAvailability(ea, AccessorOperation.Collapse, ref _CollapsableAccessors);
        }

        private void rpCollapseAccessors_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            ApplyRefactoring(ea, AccessorOperation.Collapse, _CollapsableAccessors);
        }

        private void rpExpandAccessors_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            CheckAvailability(ea, AccessorOperation.Expand, ref _ExpandableAccessors);
        }

        private void rpExpandAccessors_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            ApplyRefactoring(ea, AccessorOperation.Expand, _ExpandableAccessors);
        }

        /// <summary>
        /// The preview handlers are subscribed in InitializeComponent but have empty bodies.
        /// </summary>
        private void rpCollapseAccessors_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea)
        {
        }

        private void rpCollapseAccessors_HidePreview(object sender, HideRefactoringPreviewEventArgs ea)
        {
        }

        private void rpExpandAccessors_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea)
        {
        }

        private void rpExpandAccessors_HidePreview(object sender, HideRefactoringPreviewEventArgs ea)
        {
        }
    }
}
