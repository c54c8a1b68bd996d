/*
 * Offers a refactoring that narrows a member's or type's access modifier to the lowest level its
 * references still allow. Availability checks run only after the solution-parsed event and stop
 * before the solution closes. The availability check filters the element at the caret, works out
 * the new visibility from all its references, and stores it in _NewVisibility. Preview and Apply
 * both read that stored value, so they depend on an earlier successful check. The preview strikes
 * through the current modifier and shows the new keyword beside it, and hiding the preview undoes
 * both.
 */
namespace Refactor_Visibilities
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using DevExpress.SolriNex.Core;
	using DevExpress.SolriNex.PlugInCore;
	using DevExpress.SolriNex.StructuralParser;
	using DevExpress.Refactor.Core;
	using DevExpress.Refactor.Core.UI;
	using DevExpress.SolriNex.UserControls;
	using DevExpress.SolriNex.Interop.OLE;
	using DevExpress.SolriNex.Interop.OLE.Helpers;

	[Description("$ Refactor member to have lowest possible visibility.")]
	public class ReduceVisibilityPlugIn : StandardPlugIn
	{
		/// <summary>
		/// Created in InitializeComponent, where its availability, preview, hide-preview and apply
		/// events are bound to this class's handlers.
		/// </summary>
		private RefactoringProvider rpReduceVisibility;
		private IContainer components = null;

		/// <summary>
		/// Records whether the foreground paint handler is attached, so it is added at most once
		/// and removed only if it was added.
		/// </summary>
		private bool				_HandlingEditorForegroundPaint;

		/// <summary>
		/// Written only by GetAvailability when it returns Available; PreparePreview and Apply read
		/// it.
		/// </summary>
		private MemberVisibility	_NewVisibility;
		private CodePreviewWindow   _CodePreviewWindow;
		/// <summary>
		/// Current modifier's source range, set in PreparePreview and used for the strikethrough
		/// and for the repaint area.
		/// </summary>
		private SourceRange		_VisibilityRange;

		/// <summary>
		/// Set when a solution-parsed event arrives and cleared before the solution closes; while
		/// false, GetAvailability returns None at once.
		/// </summary>
		private bool _CanStartRefactoring;

		public ReduceVisibilityPlugIn()
		{
			InitializeComponent();
			// Must run after InitializeComponent, because the provider it updates is created
			// there; it replaces the designer's display name, description and hint text.
			LoadUserInterfaceText();
		}

		public void LoadUserInterfaceText()
		{
			rpReduceVisibility.DisplayName = ReduceVisibility.Name;
			rpReduceVisibility.Description = ReduceVisibility.Description;
			rpReduceVisibility.ActionHintText = ReduceVisibility.Name;	
		}
		
		public override void InitializePlugIn()
		{
			base.InitializePlugIn();

			// Paired with the removal in FinalizePlugIn, so the handler does not outlive the
			// plug-in.
			EventNexus.SolutionParsed+=new EventHandler(EventNexus_SolutionParsed);
		}
		public override void FinalizePlugIn()
		{
			EventNexus.SolutionParsed-=new EventHandler(EventNexus_SolutionParsed);
			base.FinalizePlugIn();
		}
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.rpReduceVisibility = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpReduceVisibility)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpReduceVisibility
			// 
			this.rpReduceVisibility.ActionHintText = "$Reduce Visibility";
			this.rpReduceVisibility.AutoActivate = true;
			this.rpReduceVisibility.AutoUndo = false;
			this.rpReduceVisibility.Description = "$Reduces the visibility of a method or property to match the highest calling visi" +
				"bility.";
			this.rpReduceVisibility.ProviderName = "Reduce Visibility";
			this.rpReduceVisibility.Register = true;
			this.rpReduceVisibility.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpReduceVisibility_CheckAvailability);
			this.rpReduceVisibility.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpReduceVisibility_PreparePreview);
			this.rpReduceVisibility.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpReduceVisibility_HidePreview);
			this.rpReduceVisibility.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpReduceVisibility_Apply);
			this.BeforeClosingSolution += new DevExpress.SolriNex.Core.DefaultHandler(this.ReduceVisibilityPlugIn_BeforeClosingSolution);
			((System.ComponentModel.ISupportInitialize)(this.rpReduceVisibility)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}

		#region Internal Methods
		private bool IsFixedVisibilityElement(AccessSpecifiedElement active)
		{
			if (active == null)
				return false;
			// An element counts as fixed when flagged so, or when it has no list of valid
			// visibilities to choose from.
			return (active.VisibilityIsFixed || (active.ValidVisibilities == null) || (active.ValidVisibilities.Length == 0));
		}

		/// <summary>
		/// Rejects abstract, virtual and override members, operators, constructors and indexed
		/// properties; anything else that is not null, including type declarations, passes.
		/// </summary>
		private bool IsValidMember(AccessSpecifiedElement active)
		{
			if (active == null)
				return false;

			// CanBePublic
			if (active.IsAbstract)
				return false;
			if (active.IsVirtual)
				return false;
			if (active.IsOverride)
				return false;

			// CanHaveAnyVisibility
			if (active is Method)
			{
				Method methodDecl = active as Method;
				if (methodDecl.IsClassOperator)
					return false;
				if (methodDecl.IsConstructor)
					return false;
			}
			else if (active is Property)
			{
				Property propertyDecl = active as Property;
				if (propertyDecl.IsIndexed)
					return false;
			}
			return true;
		}


		private bool IsValidSelection(AccessSpecifiedElement active, TextViewSelection selection, SourcePoint caretPos)
		{
			if (active == null)
				return false;
			if (selection == null)
				return false;
			SourceRange visibilityRange = active.VisibilityRange;
			// No written modifier: the caret must sit exactly at the element's start, with no
			// selection.
			if (visibilityRange.IsEmpty)
			{
				if (selection.Exists)
					return false;
				if (caretPos != active.Range.Start)
					return false;
			}
			else
			{
				// With a written modifier, any selection must cover exactly that modifier, and the
				// caret must lie inside it.
				if (selection.Exists && selection.LogicalRange != visibilityRange)
					return false;
				// All CPP member declarations are just definitions except constructors.
				// NOTE: Ideally definitions would be just prototypes and would include an 'IsPrototype' property to help identify this.
				// NOTE: C++ keywords (protected, private, public, etc.) are not considered a part of member declarations.
				//       For this reason we would need to have a different 'range' for the member element that includes
				//       the modifiers in order to check whether the active text point is within an element or not.
				//       Allowing to check against just modifiers' part of element is incomplete since the class declaration is a different element.
				if (SolriNex.Language.IsCPlusPlus && active.Range.Start == caretPos)
					return true;
				if (!visibilityRange.Contains(caretPos))
					return false;
			}
			return true;
		}

		RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea)
		{
			// Checks run in order and any failure returns None. Example: a public method
			// referenced only from its own class gets Private, which is below Public and, if
			// listed in ValidVisibilities, makes the refactoring Available.
			if (!_CanStartRefactoring)
				return RefactoringAvailability.None;

			AccessSpecifiedElement activeElement = GetActiveElement(ea.Element);
			if (activeElement == null)
				return RefactoringAvailability.None;

			if (!IsValidSelection(activeElement, ea.TextView.Selection, ea.Caret))
				return RefactoringAvailability.None;

			if (IsFixedVisibilityElement(activeElement))
				return RefactoringAvailability.None;

			if (!IsValidMember(activeElement))
				return RefactoringAvailability.None;

			MemberVisibility currVis = activeElement.Visibility;
			if (currVis == MemberVisibility.Private)
				return RefactoringAvailability.None;
			if ((activeElement is Method) && ((Method)activeElement).HasCharacteristics(MethodCharacteristics.Override))
				return RefactoringAvailability.None;

			MemberVisibility newVisibility = GetHighestCallingVisibility(activeElement);

			// Treats a lower enum value as narrower access, so a result equal to or wider than the
			// current visibility offers nothing.
			if (newVisibility == MemberVisibility.Illegal || newVisibility >= currVis)
				return RefactoringAvailability.None;

			bool validVis = false;
			foreach (MemberVisibility vis in activeElement.ValidVisibilities)
				if (vis == newVisibility)
					validVis = true;

			if (!validVis)
				return RefactoringAvailability.None;

			// Stored only on success, so a failed check leaves the previous value in place.
			_NewVisibility = newVisibility;

			return RefactoringAvailability.Available;
		}


		/// <summary>
		/// Members and type declarations are returned as they are; a type reference yields its
		/// parent if that parent carries access modifiers; anything else gives null.
		/// </summary>
		AccessSpecifiedElement GetActiveElement(LanguageElement element)
		{
			if (element == null)
				return null;

			if (element is Member || element is TypeDeclaration)
				return element as AccessSpecifiedElement;

			if (element is TypeReferenceExpression)
				return element.Parent as AccessSpecifiedElement;

			return null;
		}


		SourceRange GetActiveElementVisibilityRange(LanguageElement active)
		{
			if (active == null)
				return SourceRange.Empty;

			if (active is Member)
				return ((Member)active).VisibilityRange;

			if (active is TypeDeclaration)
				return ((TypeDeclaration)active).VisibilityRange;

			return SourceRange.Empty;
		}


		private MemberVisibility GetHighestCallingVisibility(AccessSpecifiedElement active)
		{
			if (active == null)
				return MemberVisibility.Illegal;

			IElementCollection references = active.FindAllReferences();
			// With no references, nothing outside the declaring type needs access, so Private is
			// allowed.
			if ((references == null) || (references.Count == 0))
				return MemberVisibility.Private;

			// Each flag starts true and any reference can only clear it; the narrowest level whose
			// flag survives is returned.
			bool tmpInFromSameClass = true;
			bool tmpInFromSameClassOrSubClass = true;
			bool tmpInFromSameProject = true;
			bool tmpInFromSameClassOrSubClassAndProject = true;

			ITypeElement activeParent = active.GetParentClassInterfaceStructOrModule() as ITypeElement;
			IProjectElement activeProject = active.Project;

			if ((activeParent == null) || (activeProject == null))
				return MemberVisibility.Illegal;

			foreach (IElement reference in references)
			{
				ITypeElement parentType = reference.ParentType;
				// A reference that lies outside every type makes the result Illegal, which
				// GetAvailability rejects.
				if (parentType == null && activeParent != null)
					return MemberVisibility.Illegal;

				if (parentType != null && parentType.FullName != activeParent.FullName)
					tmpInFromSameClass = false;
				if (parentType != null && !parentType.Is(activeParent.FullName))
					tmpInFromSameClassOrSubClass = false;
				if (parentType != null && !parentType.DescendsFrom(activeParent.FullName))
					tmpInFromSameClassOrSubClassAndProject = false;
				if (reference.Project != null && activeProject != null && reference.Project.FullName != activeProject.FullName)
					tmpInFromSameProject = false;
			}

			// Nested type declarations are never narrowed to Private or Protected.
			bool referenceInNestedTypeDecl = active is ITypeElement && ((ITypeElement)active).IsNestedType;
			bool activeParentIsSealed = activeParent.IsSealed;

			// Tested from narrowest to widest. Example: references from an unrelated class in the
			// same project clear the first two flags but keep the project flag, giving Internal. A
			// sealed parent skips both Protected levels.
			if (tmpInFromSameClass && !referenceInNestedTypeDecl)
				return MemberVisibility.Private;
			if (tmpInFromSameClassOrSubClass && !referenceInNestedTypeDecl && !activeParentIsSealed)
				return MemberVisibility.Protected;
			if (tmpInFromSameProject)
				return MemberVisibility.Internal;
			if (tmpInFromSameClassOrSubClassAndProject && !activeParentIsSealed)
				return MemberVisibility.ProtectedOrInternal;
			else
				return MemberVisibility.Public;
		}

		private void rpReduceVisibility_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
		{
			ea.Availability = GetAvailability(ea);
		}

		private void rpReduceVisibility_Apply(object sender, ApplyRefactoringEventArgs ea)
		{
			// Groups the change into one undo step; the finally block commits it even if the
			// change throws.
			ParentUndoUnit parentUnit = SolriNex.UndoStack.OpenParentUnit(rpReduceVisibility.DisplayName);
			try
			{
				AccessSpecifiedElement element = GetActiveElement(ea.Element);
				// Languages with visibility sections move the element to the matching section;
				// other languages rewrite its modifier.
				if (SolriNex.Language.SupportsVisibilitySections)
					SolriNex.Language.ChangeElementSectionVisibility(element, _NewVisibility);
				else
					SolriNex.Source.ChangeVisibility(element, _NewVisibility);
			}
			finally
			{
				SolriNex.UndoStack.CommitParentUnit(parentUnit);
			}
		}

		void EventNexus_SolutionParsed(object sender, EventArgs e)
		{
			_CanStartRefactoring = true;
		}

		void ReduceVisibilityPlugIn_BeforeClosingSolution()
		{
			_CanStartRefactoring = false;
		}
		private void rpReduceVisibility_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs	ea)
		{
			AccessSpecifiedElement activeElement			= GetActiveElement(ea.Element);
			MemberVisibility		tmpNewVisibility		= _NewVisibility;
			
			// Used both by the paint handler and by InvalidatePreviews.
			this._VisibilityRange = activeElement.VisibilityRange;
			
			// Prevents a second subscription if a preview is prepared again before the previous
			// one is hidden.
			if (!_HandlingEditorForegroundPaint)
			{
				_HandlingEditorForegroundPaint = true;
				EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
			}
			// Forces a repaint of the modifier area so the strikethrough appears.
			InvalidatePreviews(ea);

			string visibility;
			DevExpress.SolriNex.Core.SolriNex.Language.GetVisibility(tmpNewVisibility, out visibility);

			// The preview is anchored at the start of the current modifier and shows the new
			// keyword's text.
			_CodePreviewWindow = new CodePreviewWindow(ea.TextView, this._VisibilityRange.Start);
			_CodePreviewWindow.AddCode(visibility);
			
			// Note: If error occurs here when using C#, add the setting
			// 
			// Platform:  	'x86'
			//
			// in your plugin build configuration
			// (This occurs when the plugin is compiled for 'Any CPU').
			_CodePreviewWindow.ShowPreview();
		}

		private void rpReduceVisibility_HidePreview(object sender, HideRefactoringPreviewEventArgs ea)
		{
			if (_CodePreviewWindow != null)
			{
				_CodePreviewWindow.HidePreview();
				_CodePreviewWindow = null;
			}

			// Detach the painter first, so the repaint triggered below draws the text without the
			// strikethrough.
			if (_HandlingEditorForegroundPaint)
			{
				_HandlingEditorForegroundPaint = false;
				EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
			}
			InvalidatePreviews(ea);
		}

		private void InvalidatePreviews(RefactoringPreviewEventArgs ea)
		{
			// Rectangle.Inflate grows each side by the given amounts: with a 7-pixel space width,
			// the area grows by 14 pixels left and right and by one line height above and below.
			int spaceWidth   = ea.TextView.SpaceWidth * 2;
			int lineHeight   = ea.TextView.LineHeight;

			Rectangle tmpInvalidateRectangle = ea.TextView.GetRectangleFromRange(_VisibilityRange);
			tmpInvalidateRectangle.Inflate(spaceWidth, lineHeight );
			ea.TextView.Invalidate(tmpInvalidateRectangle);
		}
		private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea)
		{
			// A new painter is made and disposed on each paint; it draws over whatever
			// _VisibilityRange holds at that moment.
			using (StrikeThrough painter = new StrikeThrough())
			{
				painter.TextView		= ea.TextView;
				painter.FillColor		= RefactorColors.StrikeThrough;
				painter.Range			= _VisibilityRange;
				painter.Paint(ea.Graphics);
			}
		}
		#endregion Internal Methods
	}
}
