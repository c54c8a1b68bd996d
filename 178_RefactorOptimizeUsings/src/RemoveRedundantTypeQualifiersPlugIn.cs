/*
 * Offers two refactorings that strip redundant type qualifiers: one works in a scope chosen by the
 * user's options, the other across the enclosing namespace or file. Availability and preview ask a
 * helper for qualifier ranges without type resolution; applying asks again with resolution and
 * builds one text replacement per range. Each call to GetQualifierRanges stores the helper's
 * namespace name, source reference and alias flag in fields that later steps read, so it must run
 * before GetTypeQualifierChangeText and DeclareNamespaceReference. Changes run at once, or in
 * Manual mode through an interactive representor whose Stopped event finishes the work. Previews
 * draw a strike-through over each range from an editor paint hook.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;

using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Common;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Core.Replacement;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.UserControls;

using DevExpress.Refactor.Core;

namespace Refactor_OptimizeUsings
{
	public class RemoveRedundantTypeQualifiersPlugIn : StandardPlugIn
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

		/// <summary>
		/// Owns both refactoring providers, which are constructed with it; the change representor
		/// is not added to it.
		/// </summary>
		private IContainer components;    // required by Visual Designer

		private RefactoringProvider rpRemoveTypeQualifier;
		private RefactoringProvider rpRemoveTypeQualifierRemoveAll;
		/// <summary>
		/// Only used when Options.RemoveTypeMethod is Manual and the scoped provider applies.
		/// </summary>
		private InteractiveChangeRepresentor crRemoveTypeQualifier;

		public RemoveRedundantTypeQualifiersPlugIn()
		{
			//
			// Required for Windows.Forms Class Composition Designer support
			//
			InitializeComponent();
			// Must follow InitializeComponent: the providers have to exist, and these texts
			// overwrite the ones assigned there.
			LoadUserInterfaceText();
		}

		private void LoadUserInterfaceText()
		{
			this.rpRemoveTypeQualifier.Description = DevExpress.Refactor.Core.UI.RemoveTypeQualifier.Description;
			this.rpRemoveTypeQualifier.DisplayName = DevExpress.Refactor.Core.UI.RemoveTypeQualifier.Name;
			this.rpRemoveTypeQualifier.ActionHintText = DevExpress.Refactor.Core.UI.RemoveTypeQualifier.ActionHintText;

			this.rpRemoveTypeQualifierRemoveAll.Description = DevExpress.Refactor.Core.UI.RemoveTypeQualifierRemoveAll.Description;
			this.rpRemoveTypeQualifierRemoveAll.DisplayName = DevExpress.Refactor.Core.UI.RemoveTypeQualifierRemoveAll.Name;
			this.rpRemoveTypeQualifierRemoveAll.ActionHintText = DevExpress.Refactor.Core.UI.RemoveTypeQualifierRemoveAll.ActionHintText;

			// Both providers register the same two issue names.
			this.rpRemoveTypeQualifier.SolvedIssues.Add("Redundant type qualifier");
			this.rpRemoveTypeQualifier.SolvedIssues.Add("Can remove type qualifier");
			this.rpRemoveTypeQualifierRemoveAll.SolvedIssues.Add("Redundant type qualifier");
			this.rpRemoveTypeQualifierRemoveAll.SolvedIssues.Add("Can remove type qualifier");
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		///</summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.rpRemoveTypeQualifier = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			this.crRemoveTypeQualifier = new DevExpress.Refactor.Core.InteractiveChangeRepresentor();
			this.rpRemoveTypeQualifierRemoveAll = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpRemoveTypeQualifier)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.crRemoveTypeQualifier)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rpRemoveTypeQualifierRemoveAll)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();

			// 
			// rpRemoveTypeQualifier
			// 
			this.rpRemoveTypeQualifier.ActionHintText = "$Remove Qualifier";
			this.rpRemoveTypeQualifier.AutoActivate = true;
			this.rpRemoveTypeQualifier.AutoUndo = true;
			this.rpRemoveTypeQualifier.Description = "$Removes redundant type qualifier";
			this.rpRemoveTypeQualifier.ProviderName = "Remove Type Qualifier";
			this.rpRemoveTypeQualifier.Register = true;
			this.rpRemoveTypeQualifier.SupportsAsyncMode = true;
			this.rpRemoveTypeQualifier.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpRemoveTypeQualifier_Apply);
			this.rpRemoveTypeQualifier.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpRemoveTypeQualifier_HidePreview);
			this.rpRemoveTypeQualifier.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpRemoveTypeQualifier_CheckAvailability);
			this.rpRemoveTypeQualifier.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpRemoveTypeQualifier_PreparePreview);

			// 
			// crRemoveTypeQualifier
			// 
			this.crRemoveTypeQualifier.IsPaused = false;
			this.crRemoveTypeQualifier.LeaveMarkers = false;
			this.crRemoveTypeQualifier.PrepareForStart += new ChangeRepresentorPrepareEventHandler(this.crRemoveTypeQualifier_PrepareForStart);
			this.crRemoveTypeQualifier.Stopped += new EventHandler(this.crRemoveTypeQualifier_Stopped);

			// 
			// rpRemoveTypeQualifierRemoveAll
			// 
			this.rpRemoveTypeQualifierRemoveAll.ActionHintText = "$Remove Qualifier";
			this.rpRemoveTypeQualifierRemoveAll.AutoActivate = true;
			this.rpRemoveTypeQualifierRemoveAll.AutoUndo = true;
			this.rpRemoveTypeQualifierRemoveAll.Description = "$Removes redundant type qualifier";
			this.rpRemoveTypeQualifierRemoveAll.ProviderName = "Remove Type Qualifier (remove all)";
			this.rpRemoveTypeQualifierRemoveAll.Register = true;
			this.rpRemoveTypeQualifierRemoveAll.SupportsAsyncMode = true;
			this.rpRemoveTypeQualifierRemoveAll.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpRemoveTypeQualifierRemoveAll_Apply);
			this.rpRemoveTypeQualifierRemoveAll.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpRemoveTypeQualifierRemoveAll_HidePreview);
			this.rpRemoveTypeQualifierRemoveAll.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpRemoveTypeQualifierRemoveAll_CheckAvailability);
			this.rpRemoveTypeQualifierRemoveAll.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpRemoveTypeQualifierRemoveAll_PreparePreview);
			this.OptionsChanged += new OptionsChangedEventHandler(this.RemoveTypeQualifierPlugIn_OptionsChanged);

			((System.ComponentModel.ISupportInitialize)(this.rpRemoveTypeQualifier)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.crRemoveTypeQualifier)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rpRemoveTypeQualifierRemoveAll)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion

		/// <summary>
		/// Any text selection makes both refactorings unavailable. The per-document caches are
		/// reset first so this check does not reuse a document captured by an earlier call.
		/// </summary>
		private RefactoringAvailability GetCommonAvailability(CheckAvailabilityEventArgs ea, bool removeAll)
		{
			if (ea.SelectionExists)
				return RefactoringAvailability.NotAvailable;
			InitializeFields();
			return GetAvailability(ea.CodeActive, ea.TextViewRange, removeAll);
		}
		private RefactoringAvailability GetAvailability(LanguageElement element, SourceRange textViewRange, bool removeAll)
		{
			if (element == null)
				return RefactoringAvailability.NotAvailable;
			// Elements inside a namespace reference directive are never offered.
			if (element.GetParent(LanguageElementType.NamespaceReference) != null)
				return RefactoringAvailability.NotAvailable;
			SourceRange[] ranges = GetQualifierRanges(element, textViewRange, removeAll, true, false);
			if (ranges == null || ranges.Length == 0)
				return RefactoringAvailability.NotAvailable;
			// Relies on the fields that GetQualifierRanges just set. If the file already has an
			// alias for this namespace and the source reference is that alias, nothing would
			// change.
			NamespaceReference aliasRef = this.FindAliasNamespaceReference(_NamespaceReferenceFullName);
			if (aliasRef != null && aliasRef.AliasName == _SourceReferenceFullName)
				return RefactoringAvailability.NotAvailable;
			return RefactoringAvailability.Available;
		}

		/// <summary>
		/// Scans every namespace reference of the active file and returns the first alias whose
		/// Name equals namespaceName, or null when none does.
		/// </summary>
		private NamespaceReference FindAliasNamespaceReference(string namespaceName)
		{
			LanguageElement node = SolriNex.Source.ActiveFileNode;
			LanguageElementCollection refCollection = SolriNex.Refactoring.FindAllNamespaceReferences(node, true);
			foreach (NamespaceReference nsReference in refCollection)
				if (nsReference.IsAlias && nsReference.Name == namespaceName)
					return nsReference;
			return null;
		}

		/// <summary>
		/// Availability and preview pass onlyOne true and resolveTypes false; applying passes false
		/// and true. The three fields set after the helper call are overwritten on every call.
		/// </summary>
		private SourceRange[] GetQualifierRanges(LanguageElement active, SourceRange textViewRange, bool removeAll,
		  bool onlyOne, bool resolveTypes)
		{
			LanguageElement referencesScope = GetReferencesScope(active, removeAll);
			RedundantTypeQualifierHelper helper = new RedundantTypeQualifierHelper();
			// Passes null when the active element is not an Expression.
			SourceRange[] ranges = helper.GetRedundantQualifiers(referencesScope, textViewRange, active as Expression,
																 onlyOne, resolveTypes, false);
			_NamespaceReferenceFullName = helper.NamespaceReference;
			_SourceReferenceFullName = helper.SourceReference;
			_ShouldIntroduceAlias = helper.ShouldIntroduceAlias;
			return ranges;
		}

		/// <summary>
		/// With removeAll, or any option value other than OnlyCurrent and Scope (Manual included),
		/// the scope is the parent namespace or else the file node.
		/// </summary>
		private LanguageElement GetReferencesScope(LanguageElement active, bool removeAll)
		{
			LanguageElement scope = active;
			if (active == null)
				return scope;
			if (removeAll)
			{
				if (active.GetParentNamespace() != null)
					return active.GetParentNamespace();
				return active.FileNode;
			}
			switch (this.Options.RemoveTypeMethod)
			{
				// Tries ever wider fallbacks in turn: statement or variable, parenting statement,
				// enclosing parameter, parenting statement's parent, and finally the outermost
				// expression.
				case RemoveTypeMethod.OnlyCurrent:
					scope = active.GetParentStatementOrVariable();
					if (scope == null)
						scope = active.GetParentParentingStatement();
					if (scope == null)
					{
						Param param = active.GetParent(LanguageElementType.Parameter) as Param;
						if (param != null)
							scope = param;
						else
							scope = active.GetParentingStatementParent();
					}
					if (scope == null)
					{
						scope = active;
						// Climbs while the parent is still an Expression, so the scope becomes the
						// top of the expression chain that contains the element.
						while (active.Parent != null && active.Parent is Expression)
						{
							scope = active.Parent;
							active = scope;
						}
					}
					break;
				case RemoveTypeMethod.Scope:
					scope = active.GetParentMethodOrPropertyOrEvent();
					if (scope == null)
						scope = active.GetParentClassInterfaceStructOrModule();
					break;
				default:
					if (active.GetParentNamespace() != null)
						return active.GetParentNamespace();
					return active.FileNode;
			}
			return scope;
		}

		/// <summary>
		/// Computes the one replacement text used for every range. Without an alias it is empty.
		/// When an alias is needed, a unique name based on "Alias" is chosen and the stored
		/// namespace becomes an alias declaration. For example, with namespace N and the name Alias
		/// free, the field becomes "Alias = N" and the text becomes Alias followed by the type
		/// access operator.
		/// </summary>
		private string GetTypeQualifierChangeText()
		{
			_ShouldDeclareReference = true;
			string result = string.Empty;
			// Kept because the alias branch overwrites the field, and the lookup below needs the
			// plain namespace name.
			string oldNameSpaceReferenceFullName = _NamespaceReferenceFullName;
			if (_ShouldIntroduceAlias)
			{
				string aliasName = "Alias";
				if (SolriNex.Language.IsKeyword(aliasName))
					aliasName += "1";
				string uniqueAliasName = NameCollision.GetUniqueNameInsideScope(SolriNex.Source.ActiveFileNode, aliasName);
				_NamespaceReferenceFullName = uniqueAliasName + " = " + _NamespaceReferenceFullName;
				result = uniqueAliasName + SolriNex.Language.TypeAccessOperator;
			}
			// An existing alias for the namespace wins over everything above: no reference is
			// declared, and the text is empty or that alias plus the operator.
			NamespaceReference aliasNSReference = this.FindAliasNamespaceReference(oldNameSpaceReferenceFullName);
			if (aliasNSReference == null)
				return result;
			else
				_ShouldDeclareReference = false;
			if (_SourceReferenceFullName == aliasNSReference.AliasName)
				return string.Empty;
			return aliasNSReference.AliasName + SolriNex.Language.TypeAccessOperator;
		}
		/// <summary>
		/// Manual mode applies only to the scoped provider. EndUpdate sits in finally so the update
		/// bracket always closes.
		/// </summary>
		private void RemoveQualifiers(CodeReplacer replacer, bool removeAll)
		{
			SolriNex.Source.BeginUpdate();
			bool manual = Options.RemoveTypeMethod == RemoveTypeMethod.Manual && !removeAll;
			try
			{
				if (manual)
					crRemoveTypeQualifier.Start(replacer.ValidDocChangeElements);
				else
					replacer.ExecuteAllChanges();
			}
			finally
			{
				// In non-manual mode the reference is declared even if ExecuteAllChanges throws.
				// In manual mode this waits for crRemoveTypeQualifier_Stopped.
				if (!manual)
					DeclareNamespaceReference();
				SolriNex.Source.EndUpdate();
			}
		}
		private void DeclareNamespaceReference()
		{
			if (!_ShouldDeclareReference)
				return;
			// Skips the declaration inside a nested namespace. For example, an active namespace
			// A.B.C with reference A.B starts with "A.B" plus the operator, so nothing is
			// declared.
			string activeNSName = SolriNex.Source.ActiveNamespaceName;
			if (!SolriNex.StrUtil.IsNullOrEmpty(activeNSName) &&
				activeNSName.StartsWith(_NamespaceReferenceFullName + SolriNex.Language.TypeAccessOperator))
				return;
			SolriNex.Source.DeclareNamespaceReference(_NamespaceReferenceFullName);
		}

		private void ApplyRefactoring(LanguageElement element, SourceRange textViewRange, bool removeAll)
		{
			try
			{
				SourceRange[] ranges = GetQualifierRanges(element, textViewRange, removeAll, false, true);
				CodeReplacer replacer = GetCodeReplacer(ranges);
				RemoveQualifiers(replacer, removeAll);
			}
			finally
			{
				// The fields are cleared even if collecting or replacing fails, so later calls
				// start from a fresh resolver and document; in manual mode they are cleared
				// when the interactive session stops.
				if (Options.RemoveTypeMethod != RemoveTypeMethod.Manual || removeAll)
					ClearFields();
			}
		}
		/// <summary>
		/// The change text is computed once, before the loop, so one alias name is generated and
		/// the flags are set once. With zero ranges the replacer is empty, but those fields are
		/// still updated.
		/// </summary>
		private CodeReplacer GetCodeReplacer(SourceRange[] ranges)
		{
			CodeReplacer replacer = new CodeReplacer();
			string changeText = GetTypeQualifierChangeText();
			for (int i = 0; i < ranges.Length; i++)
			{
				// Every element targets the document cached by the TextDocument property, so all
				// changes of one apply go to the same document.
				DocChangeElement docChangeElement = new DocChangeElement(this.TextDocument);
				SetTextChange change = new SetTextChange(docChangeElement, ranges[i], changeText);
				docChangeElement.AddChange(change);
				replacer.AddChangeElement(docChangeElement);
			}
			return replacer;
		}

		private StringCollection _ReferencesCollection;
		/// <summary>
		/// Guards against subscribing the paint handler more than once.
		/// </summary>
		private bool _HandlingEditorForegroundPaint;
		private SourceTreeResolver _Resolver;

		private TextDocument _TextDocument;
		private CodeReplacer _CodeReplacer;
		/// <summary>
		/// Boxed SourceRange values. The list is set by PreparePreview and set back to null by
		/// HidePreview.
		/// </summary>
		private ArrayList _PreviewRanges;
		private RemoveRedundantTypeOptions _Options;
		private string _NamespaceReferenceFullName;
		private string _SourceReferenceFullName;
		/// <summary>
		/// Set by GetTypeQualifierChangeText and read by DeclareNamespaceReference, which skips its
		/// work when it is false.
		/// </summary>
		private bool _ShouldDeclareReference;
		private bool _ShouldIntroduceAlias;

		/// <summary>
		/// Builds a new resolver that caches elements from assemblies. The Resolver property keeps
		/// it until ClearFields runs.
		/// </summary>
		private SourceTreeResolver GetResolver()
		{
			SourceTreeResolverOptions options = new SourceTreeResolverOptions();
			options.CacheElementsFromAssemblies = true;
			return new SourceTreeResolver(options, SolriNex.Language);
		}
		/// <summary>
		/// Unlike ClearFields, this keeps the resolver and the namespace name and resets the
		/// references collection.
		/// </summary>
		private void InitializeFields()
		{
			_TextDocument = null;
			_ReferencesCollection = null;
			_CodeReplacer = null;
		}
		private void ClearFields()
		{
			_Resolver = null;
			_TextDocument = null;
			_CodeReplacer = null;
			_NamespaceReferenceFullName = null;
		}
		private StringCollection ReferencesCollection
		{
			get
			{
				if (_ReferencesCollection == null)
					_ReferencesCollection = new StringCollection();
				return _ReferencesCollection;
			}
		}
		private void LoadOptions()
		{
			_Options = OptRemoveRedundantType.LoadOptions();
		}

		private SourceTreeResolver Resolver
		{
			get
			{
				if (_Resolver == null)
					_Resolver = GetResolver();
				return _Resolver;
			}
		}
		/// <summary>
		/// Loaded on first access, and loaded again when this plug-in's options page reports a
		/// change.
		/// </summary>
		public RemoveRedundantTypeOptions Options
		{
			get
			{
				if (_Options == null)
					LoadOptions();
				return _Options;
			}
		}
		/// <summary>
		/// Captures the document that is active on first access and keeps it until the fields are
		/// reset.
		/// </summary>
		private TextDocument TextDocument
		{
			get
			{
				if (_TextDocument == null)
					_TextDocument = SolriNex.Documents.ActiveTextDocument;
				return _TextDocument;
			}
		}

		private void rpRemoveTypeQualifier_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
		{
			// The scoped provider passes removeAll false; the remove-all handlers below pass true.
			ea.Availability = GetCommonAvailability(ea, false);
		}

		private void rpRemoveTypeQualifier_Apply(object sender, ApplyRefactoringEventArgs ea)
		{
			ApplyRefactoring(ea.Element, ea.TextViewRange, false);
		}
		private void rpRemoveTypeQualifierRemoveAll_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
		{
			ea.Availability = GetCommonAvailability(ea, true);
		}

		private void rpRemoveTypeQualifierRemoveAll_Apply(object sender, ApplyRefactoringEventArgs ea)
		{
			ApplyRefactoring(ea.Element, ea.TextViewRange, true);
		}
		private void crRemoveTypeQualifier_PrepareForStart(object sender, out IDocChangeElementCollection docChanges)
		{
			docChanges = _CodeReplacer.ValidDocChangeElements;
		}

		/// <summary>
		/// Finishes a manual session in the same way RemoveQualifiers and ApplyRefactoring finish
		/// the automatic path.
		/// </summary>
		private void crRemoveTypeQualifier_Stopped(object sender, EventArgs e)
		{
			DeclareNamespaceReference();
			ClearFields();
		}
		/// <summary>
		/// When no range is found this returns early and leaves any earlier preview ranges in
		/// place.
		/// </summary>
		private void PreparePreview(PrepareRefactoringPreviewEventArgs ea, bool removeAll)
		{
			SourceRange[] ranges = GetQualifierRanges(ea.Element, ea.TextViewRange, removeAll, true, false);
			if (ranges == null || ranges.Length == 0)
				return;
			_PreviewRanges = new ArrayList();
			_PreviewRanges.AddRange(ranges);
			if (!this._HandlingEditorForegroundPaint)
			{
				_HandlingEditorForegroundPaint = true;
				EventNexus.EditorPaintForeground += new EditorPaintEventHandler(this.EventNexus_EditorPaintForeground);
			}
			InvalidatePreviews(ea);
		}
		/// <summary>
		/// The old ranges are invalidated before they are set to null. In the other order
		/// InvalidatePreviews would return early and the strike-throughs would stay on screen.
		/// </summary>
		private void HidePreview(HideRefactoringPreviewEventArgs ea)
		{
			if (_HandlingEditorForegroundPaint)
			{
				_HandlingEditorForegroundPaint = false;
				EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(this.EventNexus_EditorPaintForeground);
			}
			InvalidatePreviews(ea);
			_PreviewRanges = null;
		}
		private void rpRemoveTypeQualifier_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea)
		{
			PreparePreview(ea, false);
		}

		private void rpRemoveTypeQualifier_HidePreview(object sender, HideRefactoringPreviewEventArgs ea)
		{
			HidePreview(ea);
		}
		private void rpRemoveTypeQualifierRemoveAll_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea)
		{
			PreparePreview(ea, true);
		}
		private void rpRemoveTypeQualifierRemoveAll_HidePreview(object sender, HideRefactoringPreviewEventArgs ea)
		{
			HidePreview(ea);
		}
		private void InvalidatePreviews(RefactoringPreviewEventArgs ea)
		{
			if (_PreviewRanges == null)
				return;
			// Rectangle.Inflate adds to each side. For example, with SpaceWidth 7 and LineHeight
			// 16 a rectangle grows by 14 pixels left and right and 16 up and down.
			int width = ea.TextView.SpaceWidth * 2;
			int height = ea.TextView.LineHeight;
			for (int i = 0; i < _PreviewRanges.Count; i++)
			{
				SourceRange range = (SourceRange)_PreviewRanges[i];
				Rectangle rect = ea.TextView.GetRectangleFromRange(range);
				rect.Inflate(width, height);
				ea.TextView.Invalidate(rect);
			}
		}

		private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea)
		{
			if (_PreviewRanges == null)
				return;
			// One painter is reused for all ranges and disposed after the loop.
			using (StrikeThrough painter = new StrikeThrough())
			{
				painter.TextView = ea.TextView;
				painter.FillColor = RefactorColors.StrikeThrough;
				for (int i = 0; i < _PreviewRanges.Count; i++)
				{
					SourceRange range = (SourceRange)_PreviewRanges[i];
					painter.Range = range;
					painter.Paint(ea.Graphics);
				}
			}
		}

		private void RemoveTypeQualifierPlugIn_OptionsChanged(OptionsChangedEventArgs ea)
		{
			// Options are reloaded only when the changed pages include this plug-in's options
			// page.
			if (ea.OptionsPages.Contains(typeof(OptRemoveRedundantType)))
				LoadOptions();
		}
	}
}
