/*
 * Turns an auto-implemented property into a property with a private field and explicit accessors,
 * run as a refactoring provider. CheckAvailability offers it only for an auto-implemented property
 * whose caret and selection PropertyHelper accepts. Apply builds the new text with the active
 * language's element builder: the field first, then any doc comment and attributes, then a
 * property whose getter returns the field and whose setter, if the original had one, assigns value
 * to it. The old property's full range is then deleted, and the text is inserted at its former
 * start. While a preview is shown, the property is struck through by a paint handler that is
 * subscribed at most once, tracked by a flag and cleared on hide.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.StructuralParser.CodeAnalysis;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.Refactor.Core;
using CR = DevExpress.SolriNex.Core.SolriNex;
using UI = DevExpress.Refactor.Core.UI.CreateBackingStore;
using C = DevExpress.SolriNex.StructuralParser.SourcePoint;

namespace Refactor_Properties
{
    public class CreateBackingStorePlugIn : StandardPlugIn
    {
        // ZenmeRix-generated code...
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

        #region Dev Express User Interface Elements

        /// <summary>
        /// Replaces the display name, description and hint set in InitializeComponent with the UI
        /// resource strings. The constructor calls this after InitializeComponent, so these values
        /// are the ones that stay.
        /// </summary>
        public void LoadUserInterfaceText()
        {
            this.rpCreateStore.DisplayName = UI.Name;
            this.rpCreateStore.Description = UI.Description;
            this.rpCreateStore.ActionHintText = UI.ActionHintText;
            }
        #endregion

        #region Constructor
        public CreateBackingStorePlugIn()
        {
            InitializeComponent();
            LoadUserInterfaceText();
            }
        #endregion

        #region InitializeComponent
        /// <summary>
        /// Creates the provider inside the components container and wires its availability,
        /// preview, hide and apply events to the handlers below.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.rpCreateStore = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpCreateStore)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpCreateStore
            // 
            this.rpCreateStore.ActionHintText = "$Create Backing Store";
            this.rpCreateStore.AutoActivate = true;
            this.rpCreateStore.AutoUndo = true;
            this.rpCreateStore.Description = "$Converts an auto-implemented property to a conventional property with a backing" +
                    " store.";
            this.rpCreateStore.ProviderName = "Create Backing Store";
            this.rpCreateStore.Register = true;
            this.rpCreateStore.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpCreateStore_CheckAvailability);
            this.rpCreateStore.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpCreateStore_PreparePreview);
            this.rpCreateStore.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpCreateStore_HidePreview);
            this.rpCreateStore.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpCreateStore_Apply);
            ((System.ComponentModel.ISupportInitialize)(this.rpCreateStore)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            }
        #endregion

        #region Main Methods

        #region GetAvailability
        /// <summary>
        /// Checks run in order and any failure gives None: missing arguments, no property at the
        /// element, a property that already has explicit accessors, then a caret or selection that
        /// PropertyHelper rejects.
        /// </summary>
        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea)
        {
            if (ea == null)
                return RefactoringAvailability.None;

            Property property = GetActiveProperty(ea.Element);
            if (property == null)
                return RefactoringAvailability.None;

            // Only a form such as "public int Count { get; set; }" qualifies, so a property this
            // refactoring has already converted is not offered again.
            if (!property.IsAutoImplemented)
                return RefactoringAvailability.None;

            if (!PropertyHelper.IsValidSelection(property, ea.TextView.Selection, ea.Caret))
                return RefactoringAvailability.None;
            
            return RefactoringAvailability.Available;
            }
        #endregion

        #region AddVariable
        /// <summary>
        /// Called before AddProperty, so the field's declaration comes first in the generated code.
        /// </summary>
        private void AddVariable(ElementBuilder builder, Property property, string fieldName)
        {
            Variable variable = builder.AddVariable(null, property.MemberType, fieldName);

            variable.Visibility = MemberVisibility.Private;
            // Cloning gives the field its own copy of the property's specifiers. Override and
            // virtual are then cleared because they belong to the property, not to a field.
            variable.AccessSpecifiers = property.AccessSpecifiers.Clone();
            variable.IsOverride = false;
            variable.IsVirtual = false;
            }
        #endregion
        #region AddProperty
        private void AddProperty(ElementBuilder builder, Property property, string propName, string fieldName)
        {
            // The trailing line terminator is trimmed before the text goes in as a snippet
            // statement. When there is neither a doc comment nor attributes, the result is empty
            // and nothing is added.
            string supportElementsCode = CR.StrUtil.RemoveLastLineTerminator(GetSupportElementsCode(property));
            if (!CR.StrUtil.IsNullOrEmpty(supportElementsCode))
                builder.AddStatement(null, new SnippetCodeStatement(supportElementsCode, false));

            // The caret marker is written into the generated name, so it lands just before the new
            // property's name in the generated text.
            propName = DevExpress.ZenmeRix.Constants.TextCommands.Caret + propName;
            Get getter;
            Set setter;
            GetGetterAndSetter(builder, property, fieldName, out getter, out setter);
            Property newProperty = builder.AddProperty(null, property.MemberType, propName, getter, setter);
            
            newProperty.Visibility = property.Visibility;
            newProperty.AccessSpecifiers = property.AccessSpecifiers.Clone();
            }
        #endregion
        #region GetActiveProperty
        private Property GetActiveProperty(LanguageElement element)
        {
            return PropertyHelper.GetActiveProperty(element);
            }
        #endregion
        #region GetBackingStoreCode
        /// <summary>
        /// Returns an empty string when any input is missing, for example a blank field name from
        /// an empty property name. InsertBackingStore then leaves the document untouched.
        /// </summary>
        private string GetBackingStoreCode(ElementBuilder builder, Property property, string propName, string fieldName)
        {
            if (builder == null || property == null || CR.StrUtil.IsNullOrEmpty(propName) || CR.StrUtil.IsNullOrEmpty(fieldName))
                return String.Empty;
            AddVariable(builder, property, fieldName);
            AddProperty(builder, property, propName, fieldName);
            string code = builder.GenerateCode();
            return CR.StrUtil.RemoveLastLineTerminator(code);
            }
        #endregion
        #region GetCaretOffset
        private int GetCaretOffset(string code, C propertyStart)
        {
            int caretOffset = code.IndexOf("\r\n");

            for (int i = caretOffset; i < code.Length; i++)
            {
                if (!Char.IsWhiteSpace(code[i]))
                    break;
                caretOffset++;
                }

            return caretOffset + CR.Caret.SourcePoint.Offset - propertyStart.Offset;
            }
        #endregion
        #region GetFieldName
        /// <summary>
        /// The "FormatFieldName" string is applied to the property name, and the result is made
        /// unique within the active type so it cannot clash with an existing member.
        /// </summary>
        private string GetFieldName(string propName)
        {
            if (propName == null || propName.Length == 0)
                return string.Empty;
            LanguageElement scope = CR.Source.ActiveType;
            string format = CR.Strings.Get("FormatFieldName", propName);
            return NameCollision.GetUniqueNameInsideScope(scope, format);
            }
        #endregion
        #region GetGetterAndSetter
        /// <summary>
        /// Example: "public int Count { get; private set; }" yields a getter that returns the field
        /// and a private setter that assigns value to it. Each accessor keeps the visibility of its
        /// counterpart.
        /// </summary>
        static void GetGetterAndSetter(ElementBuilder builder, Property property, string fieldName, out Get getter,
            out Set setter)
        {
             getter = builder.BuildGetter();
             getter.Visibility = property.Getter.Visibility;
             builder.AddReturn(getter, fieldName);
             setter = null;
             // A get-only property gets no setter, and setter is left null for
             // builder.AddProperty.
             if (property.Setter == null)
                 return;
             setter = builder.BuildSetter();
             setter.Visibility = property.Setter.Visibility;
             builder.AddAssignment(setter, fieldName, "value");
            }
        #endregion
        #region GetPropertyRange
        private SourceRange GetPropertyRange(Property property)
        {
            if (property == null)
                return SourceRange.Empty;
            // Head plus body includes the declaration line and the accessor block, and the doc
            // comment and attributes are taken too, since AddProperty writes them anew; so the
            // whole property is replaced.
            BlockElements blockElements = BlockElements.Head | BlockElements.Body | BlockElements.XmlComment | BlockElements.Attribute;
            return property.GetFullBlockCutRange(blockElements);
            }
        #endregion
        #region GetSupportElementsCode
        /// <summary>
        /// Collects clones of the doc comment and of each attribute section, then renders them
        /// together with the active language's generator. A member with neither yields the
        /// generator's output for an empty list.
        /// </summary>
        private string GetSupportElementsCode(Member member)
        {
            if (member == null)
                return String.Empty;
            LanguageElement element = null;
            ElementList elementList = new ElementList();
            
            if (member.DocComment != null)
            {
                element = member.DocComment.Clone() as LanguageElement;
                elementList.AddNode(element);
                }

            for (int i = 0; i < member.AttributeSectionsCount; i++)
            {
                // The "as" cast together with the null check skips any section that is not a
                // LanguageElement.
                element = member.AttributeSections[i] as LanguageElement;
                if (element != null)
                {
                    element = element.Clone() as LanguageElement;
                    elementList.AddNode(element);
                    }
                }

            return CR.Language.GenerateElement(elementList);
            }
        #endregion

        #region InsertBackingStore
        /// <summary>
        /// Deletes the old property, then inserts the new code at the point where it began. This is
        /// done through text expansions, the path that processes the caret marker added in
        /// AddProperty.
        /// </summary>
        private void InsertBackingStore(TextDocument document, Property property, string code)
        {
            if (document == null || property == null || CR.StrUtil.IsNullOrEmpty(code))
                return;

            SourceRange propertyRange = GetPropertyRange(property);
            // The start point is copied before DeleteText, so the insertion point is a separate
            // object from the range being removed.
            SourcePoint propertyStart = propertyRange.Top.Clone();

            document.DeleteText(propertyRange);

            SourceRange codeRange = CR.TextExpansions.Insert(document, propertyStart, code, false, true);
            if (document.ActiveView != null)
                document.ActiveView.MakeVisible(codeRange);
            }
        #endregion

        #region CreateBackingStore
        /// <summary>
        /// The field name is worked out before the builder is fetched, and all generation then goes
        /// through that single builder.
        /// </summary>
        private string CreateBackingStore(Property property)
        {
            if (property == null)
                return string.Empty;

            string propName = property.Name;
            string fieldName = GetFieldName(propName);

            ElementBuilder builder = CR.Language.GetActiveElementBuilder();

            return GetBackingStoreCode(builder, property, propName, fieldName);
            }
        #endregion
        #region ApplyRefactoring
        /// <summary>
        /// Errors are logged and the method returns instead of throwing, so a failed apply leaves
        /// the document unchanged.
        /// </summary>
        private void ApplyRefactoring(TextDocument document, Property property)
        {
            if (document == null)
            {
                DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace("Active TextDocument is null.");
                return;
                }

            if (property == null)
            {
                DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace("Active Property is null.");
                return;
                }
            
            string code = CreateBackingStore(property);
            InsertBackingStore(document, property, code);
            }
        #endregion

        #region Events

        private void rpCreateStore_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            ea.Availability = GetAvailability(ea);
            }

        private void rpCreateStore_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            // The property is resolved again from the element at apply time rather than reused
            // from the availability check.
            Property property = GetActiveProperty(ea.Element);
            ApplyRefactoring(ea.TextDocument, property);
            }
        private void rpCreateStore_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea)
        {
            Property property = GetActiveProperty(ea.Element);
            if (property == null)
                return;

            // The struck-through area is property.Range, which may be narrower than the cut range
            // Apply deletes.
            _PropertyRange = property.Range;

            // The flag keeps the paint handler from being subscribed twice if PreparePreview runs
            // again before HidePreview.
            if (!_HandlingEditorForegroundPaint)
            {
                _HandlingEditorForegroundPaint = true;
                EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
                }

            InvalidatePreviews(ea);
            }

        private void rpCreateStore_HidePreview(object sender, HideRefactoringPreviewEventArgs ea)
        {
            if (_HandlingEditorForegroundPaint)
            {
                _HandlingEditorForegroundPaint = false;
                // Removal works with a new delegate instance because delegates compare equal by
                // target and method.
                EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
                }

            // The invalidation must happen before the range is cleared, since InvalidatePreviews
            // does nothing for an empty range and the strike-through would otherwise stay on
            // screen.
            InvalidatePreviews(ea);
            _PropertyRange = SourceRange.Empty;
            }

        private void InvalidatePreviews(RefactoringPreviewEventArgs ea)
        {
            if (_PropertyRange.IsEmpty)
                return;

            // The area is inflated so the strike-through near its edges is repainted too. With a
            // space width of 7 and a line height of 16, Inflate grows the rectangle by 14 pixels
            // on the left and right and by 16 at the top and bottom.
            int horzInflation = ea.TextView.SpaceWidth * 2;
            int vertInflation = ea.TextView.LineHeight;

            System.Drawing.Rectangle invalidateRect = ea.TextView.GetRectangleFromRange(_PropertyRange);
            invalidateRect.Inflate(horzInflation, vertInflation);
            ea.TextView.Invalidate(invalidateRect);
            }

        private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea)
        {
            if (_PropertyRange.IsEmpty)
                return;

            // The StrikeThrough object is disposed after every paint call, and a new one is built
            // for each paint event.
            using (StrikeThrough strikeThrough = new StrikeThrough())
            {
                strikeThrough.TextView = ea.TextView;
                strikeThrough.FillColor = RefactorColors.StrikeThrough;
                strikeThrough.Range = _PropertyRange;
                strikeThrough.Paint(ea.Graphics);
                }
            }

        #endregion

        #endregion

        #region Fields
        private DevExpress.Refactor.Core.RefactoringProvider rpCreateStore;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// True exactly while EventNexus_EditorPaintForeground is subscribed to the editor's
        /// foreground paint.
        /// </summary>
        private bool _HandlingEditorForegroundPaint = false;
        /// <summary>
        /// Holds the property range shown in the preview. It is empty when no preview is active,
        /// and both the paint and invalidate paths then do nothing.
        /// </summary>
        private SourceRange _PropertyRange;
        #endregion

    }
}
