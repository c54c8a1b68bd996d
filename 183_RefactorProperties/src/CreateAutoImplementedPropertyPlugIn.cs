/*
 * Offers two C# refactorings that turn a property backed by a single field into an
 * auto-implemented property, either for the property at the caret or for every qualifying property
 * in its type. The availability, apply and preview handlers of both providers call shared helpers
 * that take a ConvertPropertyMode. Applying first records bound delete ranges, insertion points
 * and generated code in instance lists. It then renames field references outside the properties to
 * the property name, and finally deletes and inserts. Previewing fills _PreviewRanges, which a
 * foreground paint handler strikes through while subscribed, and opens code preview windows.
 */
using System;
using System.Collections;
using System.ComponentModel;
using DevExpress.Refactor.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.UserControls;
using DevExpress.SolriNex.Core.Replacement;
using DevExpress.SolriNex.Common;
using DevExpress.Refactor.Diagnostics;
using DevExpress.ZenmeRix.TextBuffers;
using DEVSOURCE = DevExpress.Refactor.Core.UI.CreateAutoImplementedProperty;
using CONVERTALLSOURCE = DevExpress.Refactor.Core.UI.CreateAutoImplementedPropertyConvertAll;
namespace Refactor_Properties
{
	public class CreateAutoImplementedPropertyPlugIn : StandardPlugIn
	{
		public CreateAutoImplementedPropertyPlugIn() : base()
		{
			// InitializeComponent has to run first because it creates the providers whose texts
			// LoadUserInterfaceText then overwrites.
			InitializeComponent();
            LoadUserInterfaceText();
		}
        /// <summary>
        /// Overwrites the display name, description and action hint set in InitializeComponent with
        /// the texts from the aliased UI classes; only the single-property provider gets a code
        /// issue message.
        /// </summary>
        public void LoadUserInterfaceText()
        {
            this.rpCreateProperty.DisplayName = DEVSOURCE.Name;
            this.rpCreateProperty.Description = DEVSOURCE.Description;
            this.rpCreateProperty.ActionHintText = DEVSOURCE.ActionHintText;
            this.rpCreatePropertyCA.DisplayName = CONVERTALLSOURCE.Name;
            this.rpCreatePropertyCA.Description = CONVERTALLSOURCE.Description;
            this.rpCreatePropertyCA.ActionHintText = CONVERTALLSOURCE.ActionHintText;
            this.rpCreateProperty.CodeIssueMessage = "Property can be auto-implemented";
        }
		#region InitializePlugIn
		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
		}
		#endregion
		#region FinalizePlugIn
		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}
		#endregion
		#region Component Designer generated code
		/// <summary>
		/// Each provider's Apply, PreparePreview, HidePreview and CheckAvailability events go to
		/// its own handler, and those handlers pass a different ConvertPropertyMode to the shared
		/// helpers. Both providers set AutoUndo to false, and ApplyRefactoring opens its own
		/// compound action around the edits.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.rpCreateProperty = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            this.crCreateProperty = new DevExpress.SolriNex.PlugInCore.ChangeRepresentor(this.components);
            this.rpCreatePropertyCA = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpCreateProperty)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.crCreateProperty)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpCreatePropertyCA)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpCreateProperty
            // 
            this.rpCreateProperty.ActionHintText = "$Create Property";
            this.rpCreateProperty.AutoActivate = true;
            this.rpCreateProperty.AutoUndo = false;
            this.rpCreateProperty.Description = "$Removes the backing store and converts this property to an Auto-implemented Prop" +
                "erty.";
            this.rpCreateProperty.ProviderName = "Convert to Auto-implemented Property";
            this.rpCreateProperty.Register = true;
            this.rpCreateProperty.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpCreateProperty_Apply);
            this.rpCreateProperty.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpCreateProperty_PreparePreview);
            this.rpCreateProperty.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpCreateProperty_HidePreview);
            this.rpCreateProperty.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpCreateProperty_CheckAvailability);
            // 
            // crCreateProperty
            // 
            this.crCreateProperty.IsPaused = false;
            this.crCreateProperty.LeaveMarkers = false;
            this.crCreateProperty.PrepareForStart += new DevExpress.SolriNex.PlugInCore.ChangeRepresentorPrepareEventHandler(this.crCreateProperty_PrepareForStart);
            this.crCreateProperty.Stopped += new System.EventHandler(this.crCreateProperty_Stopped);
            // 
            // rpCreatePropertyCA
            // 
            this.rpCreatePropertyCA.ActionHintText = "$Create Property";
            this.rpCreatePropertyCA.AutoActivate = true;
            this.rpCreatePropertyCA.AutoUndo = false;
            this.rpCreatePropertyCA.Description = "$Removes the backing store and converts this property to an Auto-implemented Prop" +
                "erty.";
            this.rpCreatePropertyCA.ProviderName = "Convert to Auto-implemented Property (convert all)";
            this.rpCreatePropertyCA.Register = true;
            this.rpCreatePropertyCA.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpCreatePropertyCA_Apply);
            this.rpCreatePropertyCA.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpCreatePropertyCA_PreparePreview);
            this.rpCreatePropertyCA.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpCreatePropertyCA_HidePreview);
            this.rpCreatePropertyCA.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpCreatePropertyCA_CheckAvailability);
            ((System.ComponentModel.ISupportInitialize)(this.rpCreateProperty)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.crCreateProperty)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpCreatePropertyCA)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
        #endregion
        /// <summary>
        /// Used by both modes: IsConvertibleProperty checks availability against this provider, and
        /// ApplyRefactoring names the compound action after its display name.
        /// </summary>
        RefactoringProvider rpCreateProperty;
        private IContainer components;
        /// <summary>
        /// Reference renames built by SetupReferencesReplacement and applied by
        /// ReplaceFieldReferences; set to null when crCreateProperty stops.
        /// </summary>
        private FileChangeCollection _ChangeCollection;
        /// <summary>
        /// Holds two entries per converted property, the property range followed by its field's
        /// range, all bound to the document.
        /// </summary>
        private ArrayList _RemoveRanges;
        /// <summary>
        /// Parallel to _ExpansionData: the code at index i is inserted at the point at index i.
        /// </summary>
        private ArrayList _ExpansionPoints;
        private ArrayList _ExpansionData;
        /// <summary>
        /// True while EventNexus_EditorPaintForeground is subscribed; it keeps PreparePreview from
        /// subscribing twice and HidePreview from unsubscribing a handler that was never added.
        /// </summary>
        private bool _HandlingEditorForegroundPaint;
        /// <summary>
        /// Windows opened by CreatePreviewWindows; HidePreview hides each one and drops the list.
        /// </summary>
        private ArrayList _PreviewWindows;
        private ChangeRepresentor crCreateProperty;
        private RefactoringProvider rpCreatePropertyCA;
        /// <summary>
        /// Ranges painted with a strike-through during preview; null means there is nothing to
        /// paint or invalidate.
        /// </summary>
        private SourceRangeCollection _PreviewRanges;
        /// <summary>
        /// Null is rejected here; every other decision is left to SolriNex.Content.IsAvailable with
        /// the single-property provider, in both modes.
        /// </summary>
        private bool IsConvertibleProperty(Property property)
        {
            if (property == null)
                return false;
            return SolriNex.Content.IsAvailable(this.rpCreateProperty, property);
        }
        /// <summary>
        /// Needs VS2008 or later and a C# file. It then checks the active property itself: it must
        /// not already be auto-implemented or indexed, and PropertyHelper must accept the selection
        /// and caret. These checks also apply in Multiple mode, so convert-all is offered only from
        /// a property that qualifies on its own.
        /// </summary>
        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea, ConvertPropertyMode mode)
        {
            if (!SolriNex.VSSettings.VersionAtLeast(VisualStudioVersion.VS2008))
                return RefactoringAvailability.NotAvailable;
            if (!SolriNex.Language.IsCSharp)
                return RefactoringAvailability.NotAvailable;
            Property property = PropertyHelper.GetActiveProperty(ea.Element);
            if (property == null)
                return RefactoringAvailability.NotAvailable;
            if (property.IsAutoImplemented)
                return RefactoringAvailability.NotAvailable;
            if (property.IsIndexed)
                return RefactoringAvailability.NotAvailable;
            if (!PropertyHelper.IsValidSelection(property, ea.TextView.Selection, ea.Caret))
                return RefactoringAvailability.NotAvailable;
            LanguageElementCollection properties = GetAllConvertibleProperties(property, mode);
            if (properties == null)
                return RefactoringAvailability.NotAvailable;
            // Single needs at least one convertible property, and Multiple at least two. For
            // example, a type with exactly one convertible property offers only the
            // single-property refactoring.
            switch (mode)
            {
                case ConvertPropertyMode.Single:
                    if (properties.Count > 0)
                        return RefactoringAvailability.Available;
                    break;
                case ConvertPropertyMode.Multiple:
                    if (properties.Count > 1)
                        return RefactoringAvailability.Available;
                    break;
            }
            return RefactoringAvailability.NotAvailable;
        }
        /// <summary>
        /// Acts only when the original has no getter, so a write-only property gets a private get
        /// accessor added to the clone.
        /// </summary>
        private void AddGetter(Property property, Property autoProperty)
        {
            if (property == null || autoProperty == null)
                return;
            if (property.Getter == null)
            {
                Get getter = new Get();
                getter.Visibility = MemberVisibility.Private;
                autoProperty.AddNode(getter);
            }
        }
        /// <summary>
        /// Rebuilds the clone's accessor list with at most one getter followed by one setter,
        /// choosing the setter's visibility from the original setter and the backing field.
        /// </summary>
        private static void AddSetter(Property property, Variable variable, Property autoProperty)
        {
            if (property == null || variable == null || autoProperty == null)
                return;
            // The getter comes from the clone, so it includes any private get that AddGetter just
            // added.
            Get getter = null;
            Set setter = null;
            if (autoProperty.Getter != null)
                getter = autoProperty.Getter;
            // An existing setter is kept, either the clone's own or a clone of the original;
            // without one, a new private Set is made.
            if (property.Setter != null)
            {
                if (autoProperty.Setter != null)
                    setter = autoProperty.Setter;
                else
                    setter = (Set)property.Setter.Clone();
            }
            else
            {
                setter = new Set();
                setter.Visibility = MemberVisibility.Private;
            }
            MemberVisibility mv = variable.Visibility;
            // Without an original setter, the new setter takes the field's visibility, e.g. a
            // get-only property over a private field gets a private setter. An internal setter
            // over a protected internal field becomes ProtectedOrInternal. Otherwise the field's
            // visibility replaces the setter's when its enum value is higher, a getter exists and
            // the setter is not Illegal.
            if (property.Setter == null)
                setter.Visibility = mv;
            else if (setter.Visibility == MemberVisibility.Internal && mv == MemberVisibility.ProtectedInternal)
                setter.Visibility = MemberVisibility.ProtectedOrInternal;
            else if (((int)(setter.Visibility)) < ((int)(mv)) && getter != null && setter.Visibility != MemberVisibility.Illegal)
                setter.Visibility = mv;
            // Clearing and re-adding puts the getter first and the setter second, and drops any
            // other child nodes of the clone.
            autoProperty.RemoveAllNodes();
            if (getter != null)
                autoProperty.AddNode(getter);
            autoProperty.AddNode(setter);
        }
        /// <summary>
        /// Returns an empty collection, never null, when the property is null. In Multiple mode it
        /// takes every property of the enclosing type that passes IsConvertibleProperty, including
        /// the active one if it qualifies. It returns empty when the parent is not a
        /// TypeDeclaration.
        /// </summary>
        private LanguageElementCollection GetAllConvertibleProperties(Property property, ConvertPropertyMode mode)
        {
            LanguageElementCollection result = new LanguageElementCollection();
            if (property == null)
                return result;
            switch (mode)
            {
                case ConvertPropertyMode.Single:
                    if (IsConvertibleProperty(property))
                        result.Add(property);
                    break;
                case ConvertPropertyMode.Multiple:
                    TypeDeclaration typeDeclaration = property.GetParentClassInterfaceStructOrModule() as TypeDeclaration;
                    
                    if (typeDeclaration == null)
                        return result;
                    foreach (Property prop in typeDeclaration.AllProperties)
                    {
                        if (IsConvertibleProperty(prop))
                            result.Add(prop);
                    }
                    break;
            }
            return result;
        }
        /// <summary>
        /// Builds the replacement text: clone, mark as auto-implemented, adjust accessors, generate
        /// language code, then strip the final line terminator. Returns an empty string if either
        /// argument is null.
        /// </summary>
        private string GetAutoImplementedPropertyCode(Property property, Variable field)
        {
            if (property == null || field == null)
                return String.Empty;
            Property autoProperty = GetAutoProperty(property);
            AddGetter(property, autoProperty);
            AddSetter(property, field, autoProperty);
            string code = SolriNex.Language.GenerateElement(autoProperty);
            return SolriNex.StrUtil.RemoveLastLineTerminator(code);
        }
        /// <summary>
        /// IsAutoImplemented is set only on the returned clone; AddGetter and AddSetter then rework
        /// that clone's accessors.
        /// </summary>
        private Property GetAutoProperty(Property property)
        {
            Property autoProperty = (Property)property.Clone();
            autoProperty.IsAutoImplemented = true;
            return autoProperty;
        }
        /// <summary>
        /// Looks only at the first statement of one accessor: the expression of the getter's
        /// leading return, as in return _name;. When the getter is missing or empty, it uses the
        /// left side of the setter's leading assignment, as in _name = value;. A non-empty getter
        /// that does not start with a return gives null without trying the setter.
        /// </summary>
        private ElementReferenceExpression GetFieldReference(Property property)
        {
            if (property == null)
                return null;
            ElementReferenceExpression elementReference = null;
            Get getter = property.Getter;
            if (getter != null && getter.NodeCount > 0)
            {
                Return ret = getter.Nodes[0] as Return;
                if (ret == null)
                    return null;
                elementReference = ret.Expression as ElementReferenceExpression;
            }
            else
            {
                Set setter = property.Setter;
                if (setter != null && setter.NodeCount > 0)
                {
                    Assignment assignment = setter.Nodes[0] as Assignment;
                    if (assignment == null)
                        return elementReference;
                    elementReference = assignment.LeftSide as ElementReferenceExpression;
                }
            }
            return elementReference;
        }
        /// <summary>
        /// Resolves the field reference to its declaration; the result is null unless that
        /// declaration is a Variable.
        /// </summary>
        private Variable GetFieldVariable(Property property)
        {
            if (property == null)
                return null;
            ElementReferenceExpression reference = GetFieldReference(property);
            if (reference == null)
                return null;
            IElement declaration = reference.GetDeclaration();
            if (declaration == null)
                return null;
            return declaration.ToLanguageElement() as Variable;
        }
        /// <summary>
        /// For a field in a shared list such as int a, b; ElementDeletion supplies a range covering
        /// only that variable. Otherwise the whole declaration block is cut, along with its
        /// attributes, XML and block comments and surrounding whitespace.
        /// </summary>
        private SourceRange GetFieldVariableRemoveRange(Variable field)
        {
            if (field == null)
                return SourceRange.Empty;
            if (field.IsInDeclarationList)
                return ElementDeletion.GetMultiVariableRemoveRange(field);
            BlockElements be = BlockElements.Attribute | BlockElements.XmlComment | BlockElements.CommentBlock | BlockElements.WhitespaceBlock | BlockElements.TrailingWhitespace | BlockElements.CharacterSet;
            return field.GetFullBlockCutRange(be).Clone();
        }        
        /// <summary>
        /// Scrolls only when the document has an active view.
        /// </summary>
        private void MakeSourceRangeVisible(TextDocument document, SourceRange propRange)
        {
            if (document == null)
                return;
            if (document.ActiveView != null)
                document.ActiveView.MakeVisible(propRange);
        }
        private void RemoveFieldDeclaration(TextDocument document, Variable fieldVariable)
        {
            if (document == null || fieldVariable == null)
                return;
            if (fieldVariable.IsInDeclarationList)
            {
                ElementDeletion.RemoveVariableFromMultipleDeclaration(fieldVariable);
                return;
            }
            BlockElements be = BlockElements.Attribute | BlockElements.XmlComment | BlockElements.CommentBlock | BlockElements.WhitespaceBlock | BlockElements.TrailingWhitespace | BlockElements.CharacterSet;
            SourceRange removeRange = fieldVariable.GetFullBlockCutRange(be).Clone();
            document.DeleteText(removeRange);
        }
        /// <summary>
        /// Records the work for each property that has a backing field; the others are skipped
        /// silently. Each converted property adds one insertion point, one code string and two
        /// remove ranges.
        /// </summary>
        private void SetupPropertiesReplacement(TextDocument document, LanguageElementCollection properties)
        {
            if (document == null || properties == null)
                return;
            _ExpansionData = new ArrayList();
            _ExpansionPoints = new ArrayList();
            _RemoveRanges = new ArrayList();
            foreach (Property property in properties)
            {
                Variable field = GetFieldVariable(property);
                if (field != null)
                {
                    // The generated code is taken now, while the property and field are still
                    // unchanged.
                    string autoProperty = GetAutoImplementedPropertyCode(property, field);
                    SourceRange removeFieldRange = GetFieldVariableRemoveRange(field);
                    SourceRange removePropertyRange = property.Range;
                    // The top of the property range is cloned into its own point, which becomes
                    // the place where the generated code is inserted.
                    SourcePoint top = removePropertyRange.Top.Clone();
                    // All three positions are bound to the document before the reference renames
                    // and deletions change the text.
                    removeFieldRange.BindToCode(document);
                    removePropertyRange.BindToCode(document);
                    top.BindToCode(document);

                    _ExpansionPoints.Add(top);
                    _ExpansionData.Add(autoProperty);
                    _RemoveRanges.Add(removePropertyRange);
                    _RemoveRanges.Add(removeFieldRange);
                }
            }
        }
        /// <summary>
        /// Every reference outside the property becomes a FileChange that puts the property name in
        /// place of the field name.
        /// </summary>
        private void AddFileChanges(LanguageElementCollection references, Property property)
        {
            if (references == null || property == null)
                return;
            for (int index = 0; index < references.Count; index++)
            {
                LanguageElement reference = references[index];
                if (IsValidReference(reference, property))
                {
                    FileChange change = GetFileChange(reference, property.Name);
                    if (change != null)
                        _ChangeCollection.Add(change);
                }
            }            
        }
        /// <summary>
        /// Searches only the scope chosen by GetFieldReferencesScope.
        /// </summary>
        private LanguageElementCollection FindVariableReferences(Variable field)
        {
            LanguageElement referencesScope = GetFieldReferencesScope(field);
            ReferenceSearcher searcher = new ReferenceSearcher();
            return searcher.FindReferences(referencesScope, field);
        }
        /// <summary>
        /// Replaces the reference's first name range with the property name in the reference's
        /// file; returns null when the reference has no file node.
        /// </summary>
        private FileChange GetFileChange(LanguageElement reference, string propertyName)
        {
            if (reference == null || propertyName == null)
                return null;
            SourceFile fileNode = reference.FileNode;
            if (fileNode == null)
                return null;
            return new FileChange(fileNode.Name, reference.NameRanges[0], propertyName);
        }
        /// <summary>
        /// A private field is searched only within its enclosing type; a field of any other
        /// visibility is searched across the whole solution.
        /// </summary>
        private LanguageElement GetFieldReferencesScope(Variable variable)
        {
            if (variable == null)
                return null;
            if (variable.Visibility == MemberVisibility.Private)
                return variable.GetParentClassInterfaceStructOrModule();
            return variable.Solution;
        }     
        /// <summary>
        /// References inside the property's own range are excluded, e.g. the _name in return _name;
        /// because the whole property is deleted and regenerated.
        /// </summary>
        private bool IsValidReference(LanguageElement reference, Property property)
        {
            if (reference == null || property == null)
                return false;
            SourceRange propRange = property.Range;
            SourceRange refRange = reference.Range;
            if (propRange.Contains(refRange))
                return false;
            return true;
        }
        /// <summary>
        /// A fresh change collection is created on every call, even when properties is null, so
        /// earlier renames never carry over.
        /// </summary>
        private void SetupReferencesReplacement(LanguageElementCollection properties)
        {            
            _ChangeCollection = new FileChangeCollection();
            if (properties == null)
                return;
            foreach (Property property in properties)
            {
                Variable field = GetFieldVariable(property);
                LanguageElementCollection references = FindVariableReferences(field);
                if (references == null || references.Count == 0)
                    continue;
                AddFileChanges(references, property);
            }
        }
        /// <summary>
        /// Deletes every recorded range first and removes each binding once its text is gone.
        /// TextExpansions.Insert then places datas[i] at points[i], and the first returned range is
        /// scrolled into view. properties is used only for the null check.
        /// </summary>
        private void CreateAutoImplementedProperty(TextDocument document, LanguageElementCollection properties)
        {
            if (document == null || properties == null)
                return;
            SourcePoint[] points = (SourcePoint[])_ExpansionPoints.ToArray(typeof(SourcePoint));
            string[] datas = (string[])_ExpansionData.ToArray(typeof(string));
            SourceRange[] ranges = (SourceRange[])_RemoveRanges.ToArray(typeof(SourceRange));
            foreach (SourceRange range in ranges)
            {
                document.DeleteText(range);
                range.RemoveBinding();
            }
            SourceRange[] rangesToReformat = SolriNex.TextExpansions.Insert(document, points, datas, false, true);
            if (rangesToReformat != null && rangesToReformat.Length > 0)
                MakeSourceRangeVisible(document, rangesToReformat[0]);
        }
        /// <summary>
        /// Applies every accumulated reference rename in a single call.
        /// </summary>
        private void ReplaceFieldReferences()
        {
            SolriNex.File.ApplyChanges(_ChangeCollection, false);
        }
        /// <summary>
        /// Order matters: SetupPropertiesReplacement captures generated code and binds positions on
        /// unchanged code, references are renamed next, and deletion and insertion come last. The
        /// compound action is closed in finally even when a step throws.
        /// </summary>
        private void ApplyRefactoring(TextDocument document, LanguageElement active, ConvertPropertyMode mode)
        {
            if (document == null)
            {
                Log.SendErrorWithStackTrace("Active TextDocument is null.");
                return;
            }
            if (active == null)
            {
                Log.SendErrorWithStackTrace("Active LanguageElement is null.");
                return;
            }
            Property property = PropertyHelper.GetActiveProperty(active);
            LanguageElementCollection properties = GetAllConvertibleProperties(property, mode);
            if (properties == null || properties.Count == 0)
            {
                Log.SendErrorWithStackTrace("There are no properties to convert.");
                return;
            }
            // Both modes name the compound action after the single-property provider's display
            // name.
            ICompoundAction compound = SolriNex.TextBuffers.NewMultiFileCompoundAction(this.rpCreateProperty.DisplayName, true);
            try
            {
                SetupPropertiesReplacement(document, properties);
                SetupReferencesReplacement(properties);
                ReplaceFieldReferences();
                CreateAutoImplementedProperty(document, properties);
            }
            finally
            {
                compound.Close();
            }
        }
        private void rpCreateProperty_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            ea.Availability = GetAvailability(ea, ConvertPropertyMode.Single);
        }
        private void rpCreateProperty_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            ApplyRefactoring(ea.TextDocument, ea.Element, ConvertPropertyMode.Single);
        }
        /// <summary>
        /// Hands no document changes to the change representor.
        /// </summary>
        private void crCreateProperty_PrepareForStart(object sender, out IDocChangeElementCollection docChanges)
        {
            docChanges = null;
        }
        /// <summary>
        /// Drops the pending reference renames once the representor stops.
        /// </summary>
        private void crCreateProperty_Stopped(object sender, EventArgs e)
        {
            _ChangeCollection = null;
        }
        private void rpCreatePropertyCA_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            ea.Availability = GetAvailability(ea, ConvertPropertyMode.Multiple);
        }
        private void rpCreatePropertyCA_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            ApplyRefactoring(ea.TextDocument, ea.Element, ConvertPropertyMode.Multiple);
        }
        /// <summary>
        /// A reference is previewed only if its start lies on a visible line and it is outside the
        /// property being replaced.
        /// </summary>
        private bool CanShowReferencePreview(TextView textView, Property prop, LanguageElement reference)
        {
            if (textView == null || prop == null || reference == null)
                return false;
            return textView.LineOffsetIsVisible(reference.Range.Start) && IsValidReference(reference, prop);
        }        
        /// <summary>
        /// For each property with a backing field, shows the generated auto-property at the
        /// property's top and the property name over each visible outside reference. Every window
        /// is kept so HidePreview can close it.
        /// </summary>
        private void CreatePreviewWindows(TextView textView, LanguageElementCollection properties)
        {
            if (textView == null || properties == null)
                return;
            _PreviewWindows = new ArrayList();
            foreach (Property property in properties)
            {
                Variable variable= GetFieldVariable(property);
                if (variable == null)
                    continue;
                string autoCode = GetAutoImplementedPropertyCode(property, variable);
                CodePreviewWindow window = new CodePreviewWindow(textView, property.Range.Top);
                window.AddCode(autoCode);
                window.ShowPreview();
                _PreviewWindows.Add(window);
                LanguageElementCollection references = FindVariableReferences(variable);
                if (references != null && references.Count != 0)
                foreach (LanguageElement reference in references)
                {
                    if (CanShowReferencePreview(textView, property, reference))
                    {
                        window = new CodePreviewWindow(textView, reference.NameRange.Top);
                        window.AddCode(property.Name);
                        window.ShowPreview();
                        _PreviewWindows.Add(window);
                    }
                }
            }
        }
        /// <summary>
        /// Collects what gets struck through: the property, the field declaration and the names of
        /// visible outside references; properties without a field are skipped.
        /// </summary>
        private void SetupPreviewRanges(TextView textView, LanguageElementCollection properties)
        {
            if (textView == null || properties == null)
                return;
            _PreviewRanges = new SourceRangeCollection();
            foreach (Property property in properties)
            {
                if (property == null)
                    continue;
                Variable variable = GetFieldVariable(property);
                if (variable == null)
                    continue;
                _PreviewRanges.Add(property.Range);
                _PreviewRanges.Add(variable.Range);               
                LanguageElementCollection references = FindVariableReferences(variable);
                if (references != null && references.Count != 0)
                    foreach (LanguageElement reference in references)
                        if (CanShowReferencePreview(textView, property, reference))
                            _PreviewRanges.Add(reference.NameRange);
            }
        }
        /// <summary>
        /// Ranges are set before the invalidation so the repaint can see them. The paint handler is
        /// subscribed at most once, and the preview windows open last.
        /// </summary>
        private void PreparePreview(PrepareRefactoringPreviewEventArgs ea, ConvertPropertyMode mode)
        {
            Property property = PropertyHelper.GetActiveProperty(ea.Element);
            LanguageElementCollection properties = GetAllConvertibleProperties(property, mode);
            if (properties == null || properties.Count == 0)
                return;
            SetupPreviewRanges(ea.TextView, properties);
            if (!_HandlingEditorForegroundPaint)
            {
                _HandlingEditorForegroundPaint = true;
                EventNexus.EditorPaintForeground +=new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
            }
            InvalidatePreviews(ea);
            CreatePreviewWindows(ea.TextView, properties);
        }
        /// <summary>
        /// Hides and drops the windows, then unsubscribes the paint handler. The old ranges are
        /// invalidated before _PreviewRanges is set to null, because InvalidatePreviews does
        /// nothing once it is null.
        /// </summary>
        private void HidePreview(HideRefactoringPreviewEventArgs ea)
        {
            if (_PreviewWindows != null)
            {
                foreach (CodePreviewWindow window in _PreviewWindows)
                    window.HidePreview();
                _PreviewWindows = null;
            }
            if (_HandlingEditorForegroundPaint)
            {
                _HandlingEditorForegroundPaint = false;
                EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
            }
            InvalidatePreviews(ea);    
            _PreviewRanges = null;
        }
        private void rpCreateProperty_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea)
        {
            PreparePreview(ea, ConvertPropertyMode.Single);
        }
        private void rpCreateProperty_HidePreview(object sender, HideRefactoringPreviewEventArgs ea)
        {
            HidePreview(ea);
        }
        private void rpCreatePropertyCA_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea)
        {
            PreparePreview(ea, ConvertPropertyMode.Multiple);
        }
        private void rpCreatePropertyCA_HidePreview(object sender, HideRefactoringPreviewEventArgs ea)
        {
            HidePreview(ea);
        }
        /// <summary>
        /// Each range's rectangle grows by two space widths on the left and right and one line
        /// height above and below. For example, with SpaceWidth 7 and LineHeight 16 it gains 14
        /// pixels on each side and 16 above and below.
        /// </summary>
        private void InvalidatePreviews(RefactoringPreviewEventArgs ea)
        {
            if (_PreviewRanges == null)
                return;
            int horInflate = ea.TextView.SpaceWidth * 2;
            int verInflate = ea.TextView.LineHeight;
            foreach (SourceRange range in _PreviewRanges)
            {
                System.Drawing.Rectangle rect = ea.TextView.GetRectangleFromRange(range);
                rect.Inflate(horInflate, verInflate);
                ea.TextView.Invalidate(rect);
            }
        }
        /// <summary>
        /// One StrikeThrough marker is reused for every range and disposed when painting ends; with
        /// no ranges recorded, nothing is drawn.
        /// </summary>
        private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea)
        {
            if (_PreviewRanges == null)
                return;
            using (StrikeThrough lineMarker = new StrikeThrough())
            {
                lineMarker.TextView = ea.TextView;
                lineMarker.FillColor = RefactorColors.StrikeThrough;
                foreach (SourceRange range in _PreviewRanges)
                {
                    lineMarker.Range = range;
                    lineMarker.Paint(ea.Graphics);
                }
            }
        }
	}
}
