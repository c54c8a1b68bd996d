namespace Refactor_OptimizeUsings {
    using System;
    using System.ComponentModel;
    using System.Drawing;

    using DevExpress.SolriNex.Core;
    using DevExpress.SolriNex.Core.Replacement;
    using DevExpress.SolriNex.PlugInCore;
    using DevExpress.SolriNex.StructuralParser;

    using DevExpress.Refactor.Core;
    using DevExpress.Refactor.Diagnostics;

    using DR = DevExpress.Refactor.Core;

    /// <summary>
    /// The Inline Alias refactoring plugin class.
    /// </summary>
    public class InlineAliasPlugIn : StandardPlugIn {
        #region Components
	        private DevExpress.Refactor.Core.RefactoringProvider rpInlineAlias;
	        private System.ComponentModel.IContainer components;
        #endregion

        #region Fields
        private SourceTreeResolver _Resolver;
        private ReferenceSearcher _Searcher;
        private bool _HandlingEditorForegroundPaint;
        private SourceRange _AliasRange;
        private SourceRange _AliasNameRange;
        private Arrow90 _Arrow90;
        #endregion

        #region Constructors
        /// <summary>
        /// Default constructor.
        /// </summary>
        public InlineAliasPlugIn() : base() {
            // This call is required by the ZenmeRix Designer for DXperience.NET
            InitializeComponent();

            // Do NOT add any other initialization code here.
            // Use the InitializePlugIn method instead. The plug-in
            // is not fully constructed at this moment.

            LoadUserInterfaceText();
        }
        #endregion

        #region User Interface Text
        /// <summary>
        /// References IUserInterface for localized strings and applies them.
        /// </summary>
        public void LoadUserInterfaceText() {
            // Display and hint text come from the shared UI strings and replace the designer
            // values that start with "$".
            rpInlineAlias.DisplayName = DevExpress.Refactor.Core.UI.InlineAlias.Name;

            //Apply general refactoring catalog text
            this.rpInlineAlias.Description = DevExpress.Refactor.Core.UI.InlineAlias.Description;
            this.rpInlineAlias.ActionHintText = DevExpress.Refactor.Core.UI.InlineAlias.Name;
        }
        #endregion

        #region InitializePlugIn/FinalizePlugIn
        /// <summary>
        /// Called when the plug-in is being initialized.
        /// </summary>
        public override void InitializePlugIn() {
            // Lazily created services are reset in the CheckAvailability handler, not here.
            base.InitializePlugIn();
        }

        /// <summary>
        /// Called when the plug-in is being finalized.
        /// </summary>
        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
		}
	#endregion
	#region InitializeComponent

	private void InitializeComponent() {
		this.components = new System.ComponentModel.Container();
		this.rpInlineAlias = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
		((System.ComponentModel.ISupportInitialize)(this.rpInlineAlias)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
		// 
		// rpInlineAlias
		// 
		this.rpInlineAlias.ActionHintText = "$Inline Alias";
		this.rpInlineAlias.AutoActivate = true;
		this.rpInlineAlias.AutoUndo = true;
		this.rpInlineAlias.Description = "$Replaces all references to a type or namespace alias with the full name that it" +
			" aliases.";
		this.rpInlineAlias.ProviderName = "Inline Alias";
		this.rpInlineAlias.Register = true;
		this.rpInlineAlias.SupportsAsyncMode = true;
		this.rpInlineAlias.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpInlineAlias_Apply);
		this.rpInlineAlias.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpInlineAlias_HidePreview);
		this.rpInlineAlias.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpInlineAlias_CheckAvailability);
		this.rpInlineAlias.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpInlineAlias_PreparePreview);
		((System.ComponentModel.ISupportInitialize)(this.rpInlineAlias)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this)).EndInit();
	}
	#endregion

        #region Helper methods
        /// <summary>
        /// Verifies that a user has selected an alias (e.g. the caret is
        /// in a valid position and no text is selected).
        /// </summary>
        /// <param name="selectionExists"></param>
        /// <param name="caretPos"></param>
        /// <param name="active"></param>
        /// <returns></returns>
        private bool IsValidSelection(bool selectionExists, SourcePoint caretPos, NamespaceReference active) {
            // The refactoring is offered only for a bare caret; any selection disables it.
            if (active == null || selectionExists) {
                return false;
            }
            // The accepted span runs from the start of the alias name to the end of the aliased
            // name. The caret can sit anywhere on the alias declaration, e.g. on either side of
            // the equals sign.
            SourceRange nameRange = new SourceRange(active.AliasNameRange.Start, active.NameRange.End);
            return nameRange.Contains(caretPos);
        }

        /// <summary>
        /// Determines whether the refactoring can be applied to the selected alias. This
        /// occurs when the user can place the caret in the alias name.
        /// </summary>
        /// <param name="ea"></param>
        /// <returns></returns>
        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea) {
            NamespaceReference active = this.GetNamespaceReference(ea.Element);
            if (active == null) {
                return RefactoringAvailability.Unapplicable;
            }
            
            if (!active.IsAlias) {
                return RefactoringAvailability.Unapplicable;
            }

            if (!this.IsValidSelection(ea.SelectionExists, ea.Caret, active)) {
                return RefactoringAvailability.Unapplicable;
            }

            //Next, we need to find any references to the alias so that they can be resolved to the
            //fully qualified type that is being aliased.
            IElementCollection references = this.FindReferences(active.FirstDetail);
            // An alias with no uses is not offered, since inlining would only delete the
            // declaration.
            if (references == null || references.Count == 0) {
                return RefactoringAvailability.Unapplicable;
            }
            return RefactoringAvailability.Available;
        }

        /// <summary>
        /// Finds any references to the specified alias in the code base by searching for
        /// type references and method references.
        /// </summary>
        /// <param name="active"></param>
        /// <returns></returns>
        private IElementCollection FindReferences(LanguageElement active) {
            // Only an element reference expression can be resolved to a declaration; anything else
            // yields an empty collection rather than null.
            ElementReferenceExpression ere = active as ElementReferenceExpression;
            if (ere == null) {
                return IElementCollection.Empty;
            }
            IElement definition = this.Resolver.FindFirstElementDeclaration(active);
            // The search is limited to the alias's own file, because a using alias is visible only
            // within that file.
            LanguageElement searchStart = active.FileNode;
            return this.Searcher.FindLiteReferences(searchStart, definition);
        }

        /// <summary>
        /// Determines the appropriate namespace alias using the active element instance.  
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        private NamespaceReference GetNamespaceReference(LanguageElement element) {
            if (element == null) {
                return null;
            }
            NamespaceReference active = element as NamespaceReference;
            if (active == null) {
                // The caret element may be a child of the using declaration, such as the aliased
                // name, so the nearest enclosing namespace reference is used.
                active = element.GetParent(LanguageElementType.NamespaceReference) as NamespaceReference;
            }
            return active;
        }

        /// <summary>
        /// Removes the "using alias" statement for the alias name.
        /// </summary>
        /// <param name="document"></param>
        /// <param name="active"></param>
        private void RemoveAlias(TextDocument document, NamespaceReference active) {
            if (document == null || active == null) {
                return;
            }
            // The cut range covers the whole declaration, so the line is removed along with the
            // alias.
            SourceRange range = active.GetCutRange();
            document.DeleteText(range);
        }
        /// <summary>
        /// Replaces each element instance that corresponds to the substituted element
        /// with the name of the
        /// <see cref="DevExpress.SolriNex.StructuralParser.NamespaceReference"/> that is sourcing it.  
        /// </summary>
        /// <param name="document"></param>
        /// <param name="active"></param>
        /// <param name="references"></param>
        private void InlineAlias(TextDocument document, NamespaceReference active, IElementCollection references) {
            if (document == null || active == null || references == null) {
                return;
            }
            FileChangeCollection changes = new FileChangeCollection();
            foreach (IElement reference in references) {
                LanguageElement languageReference = reference.ToLanguageElement();
                if (languageReference == null) {
                    continue;
                }
                // Every use is replaced with the aliased full name (active.Name), not the alias
                // name. All edits are collected first and then applied in one batch, so the
                // reference ranges are still valid when they are applied.
                FileChange change = new FileChange(document.FileNode.Name, languageReference.Range, 
                                                active.Name);
                changes.Add(change);
            }
            SolriNex.File.ApplyChanges(changes);
            // The alias is deleted only after the replacements are applied, so the reference
            // ranges found earlier still match the text when they are used.
            this.RemoveAlias(document, active);
        }

        /// <summary>
        /// Replaces all references to the type or namespace alias with the fully qualified
        /// name that it aliases.
        /// </summary>
        /// <param name="document"></param>
        /// <param name="active"></param>
        private void ApplyRefactoring(TextDocument document, LanguageElement active) {
            if (document == null) {
                Log.SendErrorWithStackTrace("Active TextDocument is null.");
                return;
            }
            if (active == null) {
                Log.SendErrorWithStackTrace("Active element is null.");
                return;
            }
            //Determine if we have a namespace reference either as the active element iteself 
            //or as the direct parent of the active element
            NamespaceReference nameReference = this.GetNamespaceReference(active);

            //Resolve the alias, determine any references to it and replace those references
            //with the fully qualified name
            IElementCollection references = FindReferences(nameReference.FirstDetail);
            // The apply path does not check IsAlias or the reference count again. It relies on
            // CheckAvailability having passed for the same element.
            this.InlineAlias(document, nameReference, references);
        }

        /// <summary>
        /// Initializes any lazy loaded fields.
        /// </summary>
        private void InitializeFields() {
            // The searcher and resolver are rebuilt on each availability check, so they do not
            // carry stale state between checks.
            _Searcher = null;
            _Resolver = null;
        }

        /// <summary>
        /// Gets an instance of the source tree resolver.
        /// </summary>
        private SourceTreeResolver Resolver {
            get {
                if (_Resolver == null) {
                    _Resolver = new SourceTreeResolver();
                    // Alias resolution must be on, or a use of the alias would not resolve back to
                    // its declaration.
                    _Resolver.Options.ResolveAliases = true;
                }
                return _Resolver;
            }
        }

        /// <summary>
        /// Gets an instance of the reference searcher.
        /// </summary>
        private ReferenceSearcher Searcher {
            get {
                if (_Searcher == null) {
                    _Searcher = new ReferenceSearcher();
                }
                return _Searcher;
            }
        }
        #endregion

        #region RefactoringProvider event handlers
        private void rpInlineAlias_CheckAvailability(object sender, DevExpress.Refactor.Core.CheckAvailabilityEventArgs ea) {
            // The lazy services are reset before they are used for this check.
            this.InitializeFields();
            ea.Availability = this.GetAvailability(ea);
        }

        private void rpInlineAlias_Apply(object sender, ApplyRefactoringEventArgs ea) {
            this.ApplyRefactoring(ea.TextDocument, ea.Element);
        }
        #endregion

        #region Properties
        private void CreateArrow90(PrepareRefactoringPreviewEventArgs ea) {
            _Arrow90 = new Arrow90();
            _Arrow90.FillColor = RefactorColors.ArrowFill;
            _Arrow90.OutlineColor = RefactorColors.ArrowOutline;
            // The arrow sits at the end of the aliased name, half a space to the right, to mark
            // where that text goes.
            _Arrow90.Point = _AliasNameRange.End;
            _Arrow90.HorizontalOffset = ea.TextView.SpaceWidth / 2;
            _Arrow90.TextView = ea.TextView;
            _Arrow90.Show();
        }

        private void rpInlineAlias_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea) {
            NamespaceReference active = this.GetNamespaceReference(ea.Element);
            if (active == null) {
                return;
            }
            // The ranges are cloned so the preview keeps fixed positions even if the parsed
            // element changes while the preview is shown.
            _AliasRange = active.Range.Clone();
            _AliasNameRange = active.NameRange.Clone();

            // The flag prevents the paint handler from being subscribed twice when the preview is
            // prepared repeatedly.
            if (!_HandlingEditorForegroundPaint) {
                _HandlingEditorForegroundPaint = true;
                EventNexus.EditorPaintForeground += new EditorPaintEventHandler(this.EventNexus_EditorPaintForeground);
            }
            // Invalidation makes the editor repaint, which calls the foreground handler that draws
            // the highlights.
            this.InvalidatePreviews(ea);

            this.CreateArrow90(ea);
        }

        #endregion

        #region Previews
        private void rpInlineAlias_HidePreview(object sender, HideRefactoringPreviewEventArgs ea) {
            if (_Arrow90 != null) {
                _Arrow90.Hide();
                _Arrow90 = null;
            }
            // The handler is unsubscribed before invalidating, so the final repaint clears the
            // highlights instead of drawing them again.
            if (_HandlingEditorForegroundPaint) {
                _HandlingEditorForegroundPaint = false;
                EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(this.EventNexus_EditorPaintForeground);
            }
            this.InvalidatePreviews(ea);
        }

        private void InvalidatePreviews(RefactoringPreviewEventArgs ea) {
            //Take the space width into consideration as we want to invalidate the area around the
            //element that is going to be removed as well.
            int spaceWidth = ea.TextView.SpaceWidth * 2;

            //We also want to take the line height into consideration
            int lineHeight = ea.TextView.LineHeight;

            Rectangle invalidRect = ea.TextView.GetRectangleFromRange(_AliasRange);
            invalidRect.Inflate(spaceWidth, lineHeight);
            ea.TextView.Invalidate(invalidRect);
        }

        private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea) {
            using (StrikeThrough st = new StrikeThrough()) {
                st.TextView = ea.TextView;
                st.FillColor = RefactorColors.StrikeThrough;
                // The strike-through covers everything from the declaration start up to the
                // aliased name: the keyword, the alias and the equals sign. The aliased name
                // itself is painted as code being moved.
                st.Range = new SourceRange(_AliasRange.Start, _AliasNameRange.Start);
                st.Paint(ea.Graphics);
            }
            using (BrushStrokeHighlighter bsh = new BrushStrokeHighlighter()) {
                bsh.TextView = ea.TextView;
                bsh.FillColor = RefactorColors.MoveCode;
                bsh.Range = _AliasNameRange;
                bsh.Paint(ea.Graphics);
            }
        }
        #endregion
    }
}
