/*
 * Implements an editor refactoring that moves a selected block of code out of a method, property
 * accessor or delegate into a new method declared in another type, and replaces the selection with
 * a call. The provider's CheckAvailability handler runs GetAvailability, which records the
 * selection, the enclosing source member and the candidate target types, and builds either one
 * menu caption or a submenu. PreparePreview picks the destination, builds the extraction info and
 * shows the calling-side window, arrows and strike-through painting; HidePreview undoes all of
 * that. Apply either inserts straight into an empty type or starts the target picker, whose
 * TargetSelected event performs the edit. The fields _SourceTarget, _Selection, _TargetCollection,
 * _DestinationTarget, _EMInfo and _EMRefactoring are shared across these events, so the
 * availability check must run before the preview or Apply handlers.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;

using DevExpress.Refactor.Core;
using DevExpress.Refactor.Core.UI;

using DevExpress.SolriNex.UserControls;
using DevExpress.ZenmeRix.Common;
using DevExpress.ZenmeRix.Constants;
using DevExpress.ZenmeRix.TextBuffers;

namespace Refactor_Extractions {
	#region Plugin
	public partial class ExtractMethodToTypePlugIn : StandardPlugIn {
		#region Initialize
		/// <summary>
		/// Base initialization runs first, then the designer's placeholder strings are replaced
		/// with localized text.
		/// </summary>
		public override void InitializePlugIn() {
			base.InitializePlugIn();
			LoadUserInterfaceText();
		}
		public override void FinalizePlugIn() {
			base.FinalizePlugIn();
		}

		/// <summary>
		/// The four action names passed to ChangeBehaviorDescription are the same strings as the
		/// ActionName values of the hint rows added in InitializeComponent.
		/// </summary>
		private void LoadUserInterfaceText(){
			rpExtractMethodToType.DisplayName = DevExpress.Refactor.Core.UI.ExtractMethodToType.DisplayName;
			rpExtractMethodToType.Description = DevExpress.Refactor.Core.UI.ExtractMethodToType.Description;
			rpExtractMethodToType.ActionHintText = DevExpress.Refactor.Core.UI.ExtractMethodToType.Description;

			keyHntExtractMethod.ChangeBehaviorDescription("Refactor Target Move Up", SharedText.MoveTargetPickerUp);
			keyHntExtractMethod.ChangeBehaviorDescription("Refactor Target Move Down", SharedText.MoveTargetPickerDown);
			keyHntExtractMethod.ChangeBehaviorDescription("Refactor Accept", ExtractMethod.DeclareAtTarget);
			keyHntExtractMethod.ChangeBehaviorDescription("Refactor Cancel", SharedText.CancelThisRefactoring);

			keyHntExtractMethod.Key = ShortCutHint.Key;
			keyHntExtractMethod.Behavior = ShortCutHint.Behavior;
			keyHntExtractMethod.UndefinedText = ShortCutHint.UndefinedText;
			keyHntExtractMethod.OrText = ShortCutHint.OrText;
			keyHntExtractMethod.Title = DevExpress.Refactor.Core.UI.ExtractMethodToType.TargetingTitle;
		}
		#endregion

		#region EM Info
		/// <summary>
		/// Loaded lazily through the Options property and reloaded when the OptionsChanged event
		/// fires.
		/// </summary>
		private ExtractMethodOptions _Options = null;
		/// <summary>
		/// Set only by a successful GetAvailability. _Selection is written at the start of every
		/// availability check that has a selection, even when that check then fails.
		/// </summary>
		private LanguageElement _SourceTarget = null;
		private SourceRange _Selection = SourceRange.Empty;

		/// <summary>
		/// These two fields are built together by SetEctractMethodInfo and cleared together, so the
		/// calling code treats them as a pair.
		/// </summary>
		private ExtractMethodInfo _EMInfo = null;
		private ExtractMethodRefactoring _EMRefactoring = null;

		private void SetEctractMethodInfo() {
			SetEctractMethodInfo(false);
		}

		/// <summary>
		/// When the source member, the selection or the destination is missing, both cached objects
		/// are cleared. Otherwise they are rebuilt only when absent, when the source member or
		/// selection differs from the cached info, or when update is true. A destination change
		/// alone therefore needs update = true, which is why PreparePreview passes true.
		/// </summary>
		private void SetEctractMethodInfo(bool update) {
			if (_SourceTarget == null
				|| _Selection.IsEmpty
				|| _DestinationTarget == null) {
				_EMInfo = null;
				_EMRefactoring = null;
				return;
			}

			if (_EMRefactoring == null
				|| _EMInfo == null
				|| _EMInfo.Target != _SourceTarget
				|| _EMInfo.SelectionRange != _Selection
				|| update) {
				_EMRefactoring = new ExtractMethodRefactoring(Options, _SourceTarget, _Selection, _DestinationTarget);
				_EMInfo = _EMRefactoring.BuildExtractMethodInfo();
			}
		}

		/// <summary>
		/// Leaves _Selection, _Options and the preview fields untouched. Only the per-invocation
		/// targets and the extraction info are reset.
		/// </summary>
		private void ClearFields() {
			_SourceTarget = null;
			_EMInfo = null;
			_EMRefactoring = null;
			_TargetCollection = null;
			_DestinationTarget = null;
		}

		/// <summary>
		/// Memoizes element.GetDeclaration() in DeclarationsCache. A null result is stored too, so
		/// a second lookup of the same element returns null without resolving again. The cache is
		/// dropped after each availability check.
		/// </summary>
		private IElement GetDeclaration(IElement element) {
			if (element == null)
				return null;
			if (DeclarationsCache.Contains(element))
				return DeclarationsCache[element] as IElement;
			IElement result = element.GetDeclaration();
			DeclarationsCache.Add(element, result);
			return result;
		}
		private ExtractMethodOptions Options {
			get {
				if (_Options == null)
					_Options = OptExtractMethod.LoadOptions();
				return _Options;
			}
		}

		private Hashtable _DeclarationsCache = null;
		private Hashtable DeclarationsCache {
			get {
				if (_DeclarationsCache == null)
					_DeclarationsCache = new Hashtable();
				return _DeclarationsCache;
			}
		}
		/// <summary>
		/// Walks up the parents to the nearest Method, PropertyAccessor, DelegateDefinition or
		/// AnonymousMethodExpression whose range is not inside the selection. For example, if the
		/// selection covers a whole anonymous method, that anonymous method is skipped and the
		/// outer method is returned. The result is null when the walk runs out of parents.
		/// </summary>
		private LanguageElement GetTargetElement(LanguageElement active, SourceRange selection) {
			if (active == null || selection.IsEmpty)
				return null;
			while (active != null && (selection.Contains(active.Range) || !(active is Method || active is PropertyAccessor || active is DelegateDefinition || active is AnonymousMethodExpression)))
				active = active.Parent;
			return active;
		}

		/// <summary>
		/// The steps run in order: record the selection, find the source member, require an
		/// enclosing method or accessor, check that the selected text can be extracted, then
		/// collect targets. _SourceTarget is assigned only after every check has passed.
		/// </summary>
		private bool GetAvailability(CheckContentAvailabilityEventArgs ea) {
			if (!ea.SelectionExists)
				return false;

			_Selection = ea.Selection.LogicalRange;

			LanguageElement sourcetarget = GetTargetElement(ea.Element, _Selection);
			if (sourcetarget == null)
				return false;

			LanguageElement sourceMethod = ea.Element.GetParentMethodOrAccessor();
			if (sourceMethod == null)
				return false;

			if (!ExtractionUtils.SelectionCanBeExtracted(sourceMethod, _Selection, ea.Selection.Text))
				return false;

			_TargetCollection = GetAvailableTargets(sourcetarget, _Selection, ea.SelectedNodes);
			if (_TargetCollection == null || _TargetCollection.Count == 0)
				return false;

			// Reset before SetupMenu, because SetupOneMenu preselects the destination when there
			// is a single candidate. A stale value from an earlier check would otherwise survive
			// into Apply.
			_DestinationTarget = null;

			SetupMenu(ea, _TargetCollection);

			_SourceTarget = sourcetarget;
			return true;
		}

		/// <summary>
		/// One candidate produces a single caption naming the target type. Two or more produce a
		/// submenu with one item per target.
		/// </summary>
		private void SetupMenu(CheckContentAvailabilityEventArgs ea, ExtractMethodToTypeTargetElementCollection availableTargets) {
			if (ea == null || availableTargets == null)
				return;

			if (availableTargets.Count == 1) {
				SetupOneMenu(ea, availableTargets[0]);
				return;
			}

			SetupSubMenus(ea, availableTargets);
		}

		/// <summary>
		/// Each item's text names the target type and the target. For targets that need a static
		/// method, the text is replaced by a format that uses only the type name. The Apply and
		/// PreparePreview handlers later look the target up in _TargetCollection by the selected
		/// item's Name.
		/// </summary>
		private void SetupSubMenus(CheckContentAvailabilityEventArgs ea, ExtractMethodToTypeTargetElementCollection availableTargets) {
			if (ea == null || availableTargets == null)
				return;

			ea.MenuCaption = DevExpress.Refactor.Core.UI.ExtractMethodToType.Name;

			string text;
			foreach (ExtractMethodToTypeTargetElement target in availableTargets) {
				text = string.Format(DevExpress.Refactor.Core.UI.ExtractMethodToType.SubMenuItem, target.TargetTypeName, target.Name);
				if (target.NeedCreateStaticMethod)
					text = string.Format(DevExpress.Refactor.Core.UI.ExtractMethodToType.SubMenuItemForStatic, target.TargetTypeName);
				ea.AddSubMenuItem(target.SubMenuIndex, text);
			}
		}

		private void SetupOneMenu(CheckContentAvailabilityEventArgs ea, ExtractMethodToTypeTargetElement target) {
			if (ea == null || target == null)
				return;

			ea.MenuCaption = string.Format(DevExpress.Refactor.Core.UI.ExtractMethodToType.NameTo, target.TargetTypeName);

			_DestinationTarget = target;
		}

		/// <summary>
		/// Drops candidate targets that cannot see the types of the parameters the extracted code
		/// would need. Required parameters come from analysing the method's text over the
		/// selection, plus one type-reference parameter per qualified reference's declaring type. A
		/// target is removed if it has no TargetType, or if its Visibility compares greater than
		/// the Visibility of a parameter type declared in source.
		/// </summary>
		private void RemoveInvalidTargets(ExtractMethodToTypeTargetElementCollection result, LanguageElement targetMethod, SourceRange selection) {
			if (result == null || result.Count == 0 || targetMethod == null)
				return;

			SmartTextBuffer myBuffer = new SmartTextBuffer(GetCodeForElement(targetMethod));

			MethodRange methodInfo = new MethodRange(targetMethod, myBuffer, selection);
			methodInfo.DetectItems(selection);

			LanguageElementCollection requaredParams = ParametersHelper.CalculateRequiredParameters(targetMethod, selection, methodInfo.GetVariableDeclarations(), methodInfo.GetReferencesHash());

			Param q;
			foreach (LocalReference r in methodInfo.QualifiedReferences) {
				if (r.DeclarationParentType != null) {
					q = new Param(r.DeclarationParentType.Name, string.Empty);
					q.MemberTypeReference = new TypeReferenceExpression(r.DeclarationParentType.Name);
					requaredParams.Add(q);
				}
			}

			if (requaredParams == null || requaredParams.Count == 0)
				return;

			// Removing an item while enumerating the collection invalidates the enumerator. The
			// inner loop therefore breaks after each removal and sets repeat to false, which
			// restarts the whole scan until a pass removes nothing.
			bool repeat = false;
			while (!repeat) {
				repeat = true;
				foreach (Param p in requaredParams) {
					// The code first resolves the type reference directly, then falls back to
					// resolving its name in the scope of the source method.
					ITypeElement type = ParserServices.SourceTreeResolver.ResolveType(p.MemberTypeReference) as ITypeElement;
					if (type == null)
						type = ParserServices.SourceTreeResolver.ResolveType(targetMethod, p.MemberTypeReference.Name) as ITypeElement;
					// Types from referenced assemblies are not compared; only types that have a
					// source declaration can exclude targets.
					if (type != null && !type.InReferencedAssembly) {
						TypeDeclaration typeDeclaration = type.ToLanguageElement() as TypeDeclaration;
						if (typeDeclaration != null)
							foreach (ExtractMethodToTypeTargetElement currentTarget in result)
								if (currentTarget.TargetType == null || currentTarget.TargetType.Visibility > typeDeclaration.Visibility) {
									repeat = false;
									result.Remove(currentTarget);
									break;
								}
					}
				}
			}
		}

		/// <summary>
		/// The text is read from the currently active document over the element's range. The result
		/// is empty when the element is null or no text document is active.
		/// </summary>
		private string GetCodeForElement(LanguageElement element) {
		  TextDocument doc = SolriNex.Documents.ActiveTextDocument;
			if (element == null || doc == null)
				return string.Empty;
			return doc.GetText(element.Range);
		}

		/// <summary>
		/// Returns an empty collection, never null, on bad input. Only a Method or an
		/// AnonymousMethodExpression qualifies as the source here; accessors yield no targets.
		/// </summary>
		private ExtractMethodToTypeTargetElementCollection GetAllTargets(LanguageElement[] selectedNodes, LanguageElement method, ITypeElement methodType) {
			ExtractMethodToTypeTargetElementCollection result = new ExtractMethodToTypeTargetElementCollection();
			if (selectedNodes == null || methodType == null || method == null || (!(method is Method) && !(method is AnonymousMethodExpression)))
				return result;

			foreach (LanguageElement item in selectedNodes) {
				AddTargetIfNeeded(item, methodType, result);
			}

			return result;
		}

		/// <summary>
		/// Returns true for an initialized variable with no initializer expression or with a
		/// literal null. Returns false for non-initialized variables and for any other expression.
		/// </summary>
		private bool IsNullInitialization(BaseVariable variable) {
			if (variable == null || !(variable is InitializedVariable))
				return false;

			InitializedVariable initializedVariable = variable as InitializedVariable;
			if (initializedVariable.Expression == null)
				return true;

			PrimitiveExpression expression = initializedVariable.Expression as PrimitiveExpression;
			if (expression == null)
				return false;

			return expression.IsNullLiteral;
		}

		/// <summary>
		/// Keeps the targets whose TargetTypeFullName equals the type's FullName exactly.
		/// </summary>
		private ExtractMethodToTypeTargetElementCollection GetTargets(TypeDeclaration type, ExtractMethodToTypeTargetElementCollection targets) {
			ExtractMethodToTypeTargetElementCollection result = new ExtractMethodToTypeTargetElementCollection();
			if (type == null || targets == null)
				return result;

			foreach (ExtractMethodToTypeTargetElement target in targets)
				if (target.TargetTypeFullName == type.FullName)
					result.Add(target);

			return result;
		}

		/// <summary>
		/// All edits go into one multi-file compound action and one linked-identifier group. The
		/// finally block closes both, clears the fields and deactivates the provider on every exit,
		/// including the early return when a file view cannot be obtained.
		/// </summary>
		private void Refactoring(LanguageElement source, SourceRange range, SourcePoint insertionPoint, LanguageElement target) {
			if (source == null || range.IsEmpty || insertionPoint.IsEmpty)
				return;

			ICompoundAction action = SolriNex.TextBuffers.NewMultiFileCompoundAction(DevExpress.Refactor.Core.UI.ExtractMethodToType.Name, true);
			IMultiLidContainerGroup group = SolriNex.LinkedIdentifiers.OpenMultiLidContainerGroup();
			try {
				TextView tvSource = GetTextView(source);
				TextView tvDest = GetTextView(target);
				if (tvSource == null || tvDest == null)
					return;

				// The insertion point is bound to the destination document before the source text
				// changes, and its bindings are removed once the new method has been inserted.
				insertionPoint.BindToCode(tvDest.TextDocument);
				tvSource.TextDocument.Activate();

				// Called without update, so the info built during the preview is reused when the
				// source member and selection are unchanged.
				SetEctractMethodInfo();

				Refactoring(source, range, insertionPoint, tvSource, tvDest);

				insertionPoint.RemoveAllBindings();

			} finally {
				group.Close();
				action.Close();
				ClearFields();
				rpExtractMethodToType.Deactivate();
			}
		}

		/// <summary>
		/// Both expansions are built from _EMInfo before any text changes. The source selection is
		/// replaced with the call first. Then the destination gets the needed namespace references,
		/// and finally the new method is inserted at the insertion point.
		/// </summary>
		private void Refactoring(LanguageElement source, SourceRange range, SourcePoint insertionPoint, TextView tvSource, TextView tvDest) {
			if (source == null || range.IsEmpty || insertionPoint.IsEmpty || tvSource == null || tvDest == null || _EMInfo == null)
				return;

			string emExpansion = EmExpansionBuilder.BuildExtractedMethodExpansion(_EMInfo) + Environment.NewLine;
			string ecExpansion = EmExpansionBuilder.BuildCallingSideExpansion(_EMInfo);
			// An empty InvokeExpression combined with a selection spanning several lines makes
			// ExtractionUtils adjust the call text against the source document's layout.
			if (_EMInfo.InvokeExpression == null || _EMInfo.InvokeExpression.Length == 0) {
				if (range.LineCount > 1)
					ecExpansion = ExtractionUtils.AdjustExpansion(tvSource.TextDocument, range, ecExpansion);
			}

			// '$' at the beginning and at the end for source-formatting:
			ecExpansion = TextCommands.BeginFormat + ecExpansion + TextCommands.EndFormat;

			// The range is selected and deleted, and the call expansion is inserted at the range's
			// start, so the call takes the place of the removed code.
			tvSource.Selection.Set(range);
			tvSource.TextDocument.DeleteText(range);
			SolriNex.TextExpansions.Insert(tvSource.TextDocument, new SourcePoint(range.Start), ecExpansion, false, true);

			tvDest.TextDocument.Activate();

			AddNamespaceReferences(_EMRefactoring.UsedNamespaces, tvDest.TextDocument);

			SolriNex.TextExpansions.Insert(tvDest.TextDocument, insertionPoint, emExpansion, false, true);
		}

		/// <summary>
		/// Activates the element's file by its name and returns that document's first view. The
		/// result is null when the element has no file node or the file is not a text document.
		/// </summary>
		private TextView GetTextView(LanguageElement target) {
			if (target == null || target.FileNode == null)
				return null;
			string fileName = target.FileNode.Name;
			TextDocument doc = SolriNex.File.Activate(fileName) as TextDocument;
			if (doc == null)
				return null;
			return doc.FirstView;
		}

		/// <summary>
		/// Filled by GetAvailability. _DestinationTarget is set by SetupOneMenu for a single
		/// candidate, or from the submenu item's Name otherwise.
		/// </summary>
		private ExtractMethodToTypeTargetElementCollection _TargetCollection = null;
		private ExtractMethodToTypeTargetElement _DestinationTarget = null;

		/// <summary>
		/// A destination type with no children gets the method at the start of its block code range
		/// immediately, without the target picker. Otherwise the picker starts at the type's first
		/// child, with the configured insertion option. The picker receives TargetType as its
		/// state, which TargetSelected casts back to the target element.
		/// </summary>
		private void ExtractMethodToType(ApplyContentEventArgs ea) {
			if (ea.SelectedSubMenuItem != null)
				_DestinationTarget = _TargetCollection[ea.SelectedSubMenuItem.Name];

			if (_DestinationTarget.TargetType != null && _DestinationTarget.TargetType.FirstChild == null) {
				Refactoring(_SourceTarget, _Selection, _DestinationTarget.TargetType.BlockCodeRange.Start, _DestinationTarget.TargetType);
				return;
			}
			// A destination without a TargetType reaches this point; GetTextView then returns null
			// and Apply does nothing.
			TextView tv = GetTextView(_DestinationTarget.TargetType);
			if (tv == null)
				return;

			InsertCode newCodePositionInMethod = SourceUtils.GetInsertCodeOption(Options.InsertCode);
			InsertCode reorderPositionInMethod = newCodePositionInMethod;
			reorderPositionInMethod = newCodePositionInMethod;

			rpExtractMethodToType.Activate();
			tpExtractMethodToType.Start(tv, _DestinationTarget.TargetType.FirstChild, reorderPositionInMethod, _DestinationTarget.TargetType);
		}

		/// <summary>
		/// Fills the range's rectangle, then draws an outline. The outline is shrunk by one pixel
		/// in width and height because DrawRectangle covers one pixel more than the rectangle's
		/// size. The original text is then drawn again on top so it stays readable over the fill.
		/// </summary>
		private void HighlightRange(EditorPaintEventArgs ea, SourceRange range, Color textColor, Color backColor, Color outlineColor) {
			////// highlight text and show inserted text:
			string textToOverlay = ea.TextDocument.GetText(range);
			SourcePoint pt = range.Start;

			Rectangle copyRect = ea.TextView.GetRectangleFromRange(range);

			//// hightlight
			Brush copyBackBrush = new SolidBrush(backColor);
			ea.Graphics.FillRectangle(copyBackBrush, copyRect);
			copyBackBrush.Dispose();

			Pen copyOutlinePen = new Pen(outlineColor);
			copyRect.Width -= 1;
			copyRect.Height -= 1;
			ea.Graphics.DrawRectangle(copyOutlinePen, copyRect);
			copyOutlinePen.Dispose();

			//// overlay text
			ea.TextView.OverlayText(textToOverlay, pt.Line, pt.Offset, textColor);
		}
		#endregion

		#region Preview
		private ExtractMethodArrowCollection _EMArrows = null;

		/// <summary>
		/// Arrows are built from the current _EMInfo. The mouse handlers are attached only once,
		/// guarded by _HandlingMouseEvents, so repeated previews do not stack subscriptions;
		/// HidePreviewArrows detaches them.
		/// </summary>
		private void PreviewArrows(PrepareContentPreviewEventArgs ea) {
			_EMArrows = ExtractionPreview.GetPreviewArrows(ea, _EMInfo);
			if (_EMArrows.Count > 0) {
				_EMArrows.Invalidate();
				if (!_HandlingMouseEvents) {
					_HandlingMouseEvents = true;
					EditorMouseMove += new EditorMouseEventHandler(ExtractMethodToTypePlugIn_EditorMouseMove);
					EditorSetCursor += new EditorSetCursorEventHandler(ExtractMethodToTypePlugIn_EditorSetCursor);
				}
			}
		}

		/// <summary>
		/// Underlines, shadows and arrows are painted first. Highlighted arrows are then handled
		/// from last to first: each fills and outlines its start and end ranges with blends of its
		/// color and white, then repaints itself above the fill.
		/// </summary>
		private void DrawArrows(EditorPaintEventArgs ea) {
			if (_EMArrows == null || _EMArrows.Count <= 0)
				return;
			ea.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			_EMArrows.PaintUnderlines(ea.Graphics);
			_EMArrows.PaintShadows(ea.Graphics);
			_EMArrows.PaintArrows(ea.Graphics);

			Color textColor = Color.Black;
			for (int i = _EMArrows.Count - 1; i >= 0; i--) {
				ExtractMethodArrow currentArrow = _EMArrows[i];
				RangeArrow rangeArrow = currentArrow.RangeArrow;
				if (rangeArrow.Highlight) {
					Color backColor = SolriNex.Color.Blend(rangeArrow.Color, Color.White, 22);

					Color outlineColor = SolriNex.Color.Blend(rangeArrow.Color, Color.White, 80);


					HighlightRange(ea, rangeArrow.StartRange, textColor, backColor, outlineColor);
					HighlightRange(ea, rangeArrow.EndRange, textColor, backColor, outlineColor);

					rangeArrow.Paint(ea.Graphics);
				}
			}
		}

		private void HidePreviewArrows() {
			if (_HandlingMouseEvents) {
				_HandlingMouseEvents = false;
				EditorMouseMove -= new EditorMouseEventHandler(ExtractMethodToTypePlugIn_EditorMouseMove);
				EditorSetCursor -= new EditorSetCursorEventHandler(ExtractMethodToTypePlugIn_EditorSetCursor);
			}
			if (_EMArrows != null) {
				_EMArrows.Invalidate();
				_EMArrows.Clear();
				_EMArrows = null;
			}
		}

		private CodePreviewWindow _CallingSidePreview = null;

		/// <summary>
		/// Marker commands are stripped because the preview window shows the call as plain text.
		/// </summary>
		private void PreviewCallingSide(PrepareContentPreviewEventArgs ea) {
			string expansion = EmExpansionBuilder.BuildCallingSideExpansion(_EMInfo);
			expansion = expansion.Replace(TextCommands.Marker, string.Empty);

			_CallingSidePreview = ExtractionPreview.CreateCodePreviewWindow(ea, expansion, _Selection);
		}

		private void HidePreviewCallingSide() {
			if (_CallingSidePreview != null) {
				_CallingSidePreview.HidePreview();
				_CallingSidePreview = null;
			}
		}
		#endregion

		#region Event handlers
		#region Refactoring
		/// <summary>
		/// The refactoring is offered only for the three language IDs listed here.
		/// </summary>
		private void rpExtractMethodToType_LanguageSupported(LanguageSupportedEventArgs ea) {
			ea.Handled = (ea.LanguageID == "C/C++") || (ea.LanguageID == "CSharp") ||
        (ea.LanguageID == "Basic");
		}

		/// <summary>
		/// The declaration cache is discarded after each check, so memoized lookups live only
		/// within one availability check.
		/// </summary>
		private void rpExtractMethodToType_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
			ea.Available = GetAvailability(ea);

			if (_DeclarationsCache != null) {
				_DeclarationsCache.Clear();
				_DeclarationsCache = null;
			}
		}

		private void rpExtractMethodToType_Apply(object sender, ApplyContentEventArgs ea) {
			ExtractMethodToType(ea);
		}

		/// <summary>
		/// ea.State is the TargetType handed to the target picker in ExtractMethodToType.
		/// </summary>
		private void tpExtractMethodToType_TargetSelected(object sender, TargetSelectedEventArgs ea) {
			Refactoring(_SourceTarget, _Selection, new SourcePoint(ea.Location.SourcePoint), (LanguageElement)ea.State);
		}

		/// <summary>
		/// Performs the same cleanup as the finally block of Refactoring.
		/// </summary>
		private void tpExtractMethodToType_Canceled(object sender, EventArgs e) {
			ClearFields();
			rpExtractMethodToType.Deactivate();
		}
		#endregion

		#region Preview
		private CodePreviewWindow[] _FieldsPreview = null;

		/// <summary>
		/// Picks the sole target, or the one named by the highlighted submenu item. It then forces
		/// a rebuild, since each submenu item can change the destination. If no destination is
		/// found, SetEctractMethodInfo clears the info and the preview stops here.
		/// </summary>
		private void rpExtractMethodToType_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
			_DestinationTarget = null;
			if (_TargetCollection.Count == 1) {
				_DestinationTarget = _TargetCollection[0];
			} else if (ea.SelectedSubMenuItem != null) {
				_DestinationTarget = _TargetCollection[ea.SelectedSubMenuItem.Name];
			}

			SetEctractMethodInfo(true);
			if (_EMInfo == null || _EMRefactoring == null)
				return;

			if (_DestinationTarget.NeedCreateStaticMethod)
				ea.HintText = DevExpress.Refactor.Core.UI.ExtractMethodToType.DescriptionForStatic;
			else
				ea.HintText = DevExpress.Refactor.Core.UI.ExtractMethodToType.Description;

			PreviewCallingSide(ea);
			PreviewArrows(ea);

			_EMRefactoring.ExtractionToTypePreview.InvalidateRanges(ea.TextView);
			_FieldsPreview = _EMRefactoring.ExtractionToTypePreview.GetPreviewWindows(ea.TextView);

			// The paint handler is attached once and detached in HidePreview, keeping the
			// subscribe and unsubscribe calls paired.
			if (!_HandlingForegroundPaintEvent) {
				_HandlingForegroundPaintEvent = true;
				EditorPaintForeground += new EditorPaintEventHandler(ExtractMethodToTypePlugIn_EditorPaintForeground);
			}
		}

		/// <summary>
		/// Reverses PreparePreview: closes the calling-side window, invalidates and closes the
		/// field preview windows, detaches the paint handler and removes the arrows.
		/// </summary>
		private void rpExtractMethodToType_HidePreview(object sender, HideContentPreviewEventArgs ea) {
			HidePreviewCallingSide();
			if (_EMRefactoring != null) {
				_EMRefactoring.ExtractionToTypePreview.InvalidateRanges(ea.TextView);
				if (_FieldsPreview != null)
					_EMRefactoring.ExtractionToTypePreview.ClosePreviewWindows(ref _FieldsPreview);
			}
			_FieldsPreview = null;

			if (_HandlingForegroundPaintEvent) {
				_HandlingForegroundPaintEvent = false;
				EditorPaintForeground -= new EditorPaintEventHandler(ExtractMethodToTypePlugIn_EditorPaintForeground);
			}
			HidePreviewArrows();
		}

		/// <summary>
		/// The strike-through is painted before the arrows, so the arrows appear above it.
		/// </summary>
		private void ExtractMethodToTypePlugIn_EditorPaintForeground(EditorPaintEventArgs ea) {
			if (_EMRefactoring != null)
				_EMRefactoring.ExtractionToTypePreview.PaintStrikeThrough(ea.TextView, ea.Graphics, RefactorColors.StrikeThrough);
			DrawArrows(ea);
		}
		#endregion

		#region Mouse events
		/// <summary>
		/// These flags record whether the paint and mouse handlers are currently attached.
		/// </summary>
		private bool _HandlingForegroundPaintEvent = false;
		private bool _HandlingMouseEvents = false;

		private void ExtractMethodToTypePlugIn_EditorMouseMove(EditorMouseEventArgs ea) {
			if (_EMArrows == null || _EMArrows.Count <= 0)
				return;
			Point pt = new Point(ea.X, ea.Y);
		}

		/// <summary>
		/// Cursor shape over the arrows is delegated to ExtractionPreview, using the arrows
		/// currently shown.
		/// </summary>
		private void ExtractMethodToTypePlugIn_EditorSetCursor(EditorSetCursorEventArgs ea) {
			ExtractionPreview.SetCursor(ea, _EMArrows);
		}
		#endregion
		#endregion

		/// <summary>
		/// Options are reloaded here so the next access through Options sees the new settings.
		/// </summary>
		private void ExtractMethodToTypePlugIn_OptionsChanged(OptionsChangedEventArgs ea) {
			_Options = OptExtractMethod.LoadOptions();
		}

		public ExtractMethodToTypePlugIn() {
			//
			// Required for designer support
			//
			InitializeComponent();
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if ( components!= null ) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Designer generated code

		/// <summary> 
		/// Required method for DevExpress Support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Refactor_Extractions.ExtractMethodToTypePlugIn));
			DevExpress.SolriNex.Core.InsertionPoint insertionPoint1 = new DevExpress.SolriNex.Core.InsertionPoint();
			DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow1 = new DevExpress.SolriNex.Core.ShortcutsHintRow();
			DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow2 = new DevExpress.SolriNex.Core.ShortcutsHintRow();
			DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow3 = new DevExpress.SolriNex.Core.ShortcutsHintRow();
			DevExpress.SolriNex.Core.ShortcutsHintRow shortcutsHintRow4 = new DevExpress.SolriNex.Core.ShortcutsHintRow();
			this.rpExtractMethodToType = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			this.tpExtractMethodToType = new DevExpress.SolriNex.PlugInCore.TargetPicker(this.components);
			this.keyHntExtractMethod = new DevExpress.SolriNex.Core.ShortcutsHint(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpExtractMethodToType)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.tpExtractMethodToType)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpExtractMethodToType
			// 
			this.rpExtractMethodToType.ActionHintText = "";
			this.rpExtractMethodToType.AutoActivate = true;
			this.rpExtractMethodToType.AutoUndo = false;
			this.rpExtractMethodToType.Description = "";
			this.rpExtractMethodToType.Image = ((System.Drawing.Bitmap)(resources.GetObject("rpExtractMethodToType.Image")));
			this.rpExtractMethodToType.ImageBackColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(254)), ((System.Byte)(0)));
			this.rpExtractMethodToType.NeedsSelection = false;
			this.rpExtractMethodToType.ProviderName = "Extract Method to Type";
			this.rpExtractMethodToType.Register = true;
			this.rpExtractMethodToType.SupportsAsyncMode = false;
			this.rpExtractMethodToType.LanguageSupported += new DevExpress.SolriNex.Core.LanguageSupportedEventHandler(this.rpExtractMethodToType_LanguageSupported);
			this.rpExtractMethodToType.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpExtractMethodToType_Apply);
			this.rpExtractMethodToType.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpExtractMethodToType_HidePreview);
			this.rpExtractMethodToType.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpExtractMethodToType_CheckAvailability);
			this.rpExtractMethodToType.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpExtractMethodToType_PreparePreview);
			// 
			// tpExtractMethodToType
			// 
			this.tpExtractMethodToType.BigHint = null;
			this.tpExtractMethodToType.Code = null;
			insertionPoint1.ArrowFillColor = System.Drawing.Color.Red;
			insertionPoint1.ArrowFillOpacity = ((System.Byte)(30));
			insertionPoint1.ArrowLineColor = System.Drawing.Color.Red;
			insertionPoint1.LineColor = System.Drawing.Color.Red;
			insertionPoint1.LineOpacity = ((System.Byte)(200));
			this.tpExtractMethodToType.InsertionPoint = insertionPoint1;
			this.tpExtractMethodToType.IsModalMode = false;
			this.tpExtractMethodToType.ShortcutsHint = this.keyHntExtractMethod;
			this.tpExtractMethodToType.ShowHint = true;
			this.tpExtractMethodToType.Canceled += new System.EventHandler(this.tpExtractMethodToType_Canceled);
			this.tpExtractMethodToType.TargetSelected += new DevExpress.SolriNex.PlugInCore.TargetSelectedEventHandler(this.tpExtractMethodToType_TargetSelected);
			// 
			// keyHntExtractMethod
			// 
			this.keyHntExtractMethod.AnimationSpeed = DevExpress.SolriNex.Core.AnimationSpeed.Normal;
			this.keyHntExtractMethod.Behavior = "Behavior";
			this.keyHntExtractMethod.FeatureDetail = null;
			this.keyHntExtractMethod.Key = "Key";
			shortcutsHintRow1.ActionName = "Refactor Target Move Up";
			shortcutsHintRow1.Behavior = "$Move the target picker <b>up</b>.";
			shortcutsHintRow1.Icon = DevExpress.SolriNex.Core.BehaviorIcon.Keyboard;
			shortcutsHintRow1.RowName = "";
			shortcutsHintRow1.RowStyle = DevExpress.SolriNex.Core.RowStyle.Normal;
			shortcutsHintRow2.ActionName = "Refactor Target Move Down";
			shortcutsHintRow2.Behavior = "$Move the target picker <b>down</b>.";
			shortcutsHintRow2.Icon = DevExpress.SolriNex.Core.BehaviorIcon.Keyboard;
			shortcutsHintRow2.RowName = "";
			shortcutsHintRow2.RowStyle = DevExpress.SolriNex.Core.RowStyle.Group;
			shortcutsHintRow3.ActionName = "Refactor Accept";
			shortcutsHintRow3.Behavior = "$<b>Declare the new method</b> at the target location.";
			shortcutsHintRow3.Icon = DevExpress.SolriNex.Core.BehaviorIcon.Mouse;
			shortcutsHintRow3.RowName = "";
			shortcutsHintRow3.RowStyle = DevExpress.SolriNex.Core.RowStyle.Normal;
			shortcutsHintRow4.ActionName = "Refactor Cancel";
			shortcutsHintRow4.Behavior = "$<b>Cancel</b> this refactoring.";
			shortcutsHintRow4.Icon = DevExpress.SolriNex.Core.BehaviorIcon.Alert;
			shortcutsHintRow4.RowName = "";
			shortcutsHintRow4.RowStyle = DevExpress.SolriNex.Core.RowStyle.Final;
			this.keyHntExtractMethod.Shortcuts.Add(shortcutsHintRow1);
			this.keyHntExtractMethod.Shortcuts.Add(shortcutsHintRow2);
			this.keyHntExtractMethod.Shortcuts.Add(shortcutsHintRow3);
			this.keyHntExtractMethod.Shortcuts.Add(shortcutsHintRow4);
			this.keyHntExtractMethod.Title = "$Extract Method -- Targeting";
			this.keyHntExtractMethod.UserGuidePage = null;
			// 
			// ExtractMethodToTypePlugIn
			// 
			this.OptionsChanged += new DevExpress.SolriNex.Core.OptionsChangedEventHandler(this.ExtractMethodToTypePlugIn_OptionsChanged);
			((System.ComponentModel.ISupportInitialize)(this.rpExtractMethodToType)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.tpExtractMethodToType)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion
		#endregion

		/// <summary>
		/// These three components are created in InitializeComponent and added to the components
		/// container, which Dispose disposes.
		/// </summary>
		private DevExpress.Refactor.Core.RefactoringProvider rpExtractMethodToType;
		private DevExpress.SolriNex.PlugInCore.TargetPicker tpExtractMethodToType;
		private DevExpress.SolriNex.Core.ShortcutsHint keyHntExtractMethod;
	}
	#endregion
}
