/*
 * Adds a new parameter to a method at the caret as an interactive refactoring, then updates a
 * matching prototype or implementation and the found call sites. The provider's Apply handler
 * pushes a marker undo unit, records where the parameter goes in _ParamIndex and
 * _ParameterLocation, and inserts a text expansion with a type field and a name field; EventNexus
 * handlers capture what the user types into them. When all fields are committed, the inserted text
 * is read back, the undo stack is rolled back to the marker, and the text is re-applied together
 * with prototype and call-site edits in one multi-file compound action. Undo, buffer removal or
 * edits outside the fields cancel the session.
 */
#region USING directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Collections;
using System.Drawing.Text;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Core.Replacement;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Interop.OLE.Helpers;
using DevExpress.SolriNex.UserControls;
using DevExpress.SolriNex.StructuralParser.CodeAnalysis;
using DevExpress.ZenmeRix.Undo;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.ZenmeRix.Constants;

using DevExpress.Refactor.Core;
using DevExpress.Refactor.Core.Utils;
using DevExpress.Refactor.Diagnostics;
using IUndoManager = DevExpress.ZenmeRix.Undo.IUndoManager;
using IUndoRedoAction = DevExpress.ZenmeRix.Undo.IUndoRedoAction;
#endregion

namespace Refactor_Parameters
{
    /// <summary>
	/// Add Parameter Refactoring
	/// </summary>
	public partial class AddParameterPlugIn : StandardPlugIn
	{
		#region Constants
		/// <summary>
		/// Base text handed to the "FormatParamName" string entry in GetParameterName;
		/// NameCollision then makes the result unique inside the method.
		/// </summary>
		private const string STR_ParameterName = "Name";
		private const string STR_ParameterType = "object";

		/// <summary>
		/// These descriptions also serve as field identities: IsTypeField and IsNameField compare a
		/// TextField's Description with these exact strings, so changing the wording changes how
		/// every handler tells the two fields apart.
		/// </summary>
		private const string STR_Step1Message = "Step 1 -- specify the object type";
		private const string STR_Step2Message = "Step 2 -- specify the parameter name";

		private const string STR_IntroduceParameter = "$IntroduceParameter$";
		#endregion

		#region Component Designer Variables
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Refactoring provider whose CheckAvailability, PreparePreview, HidePreview and Apply
		/// events drive the session; several EventNexus handlers act only while
		/// SolriNex.Refactoring.Active is this provider.
		/// </summary>
		private DevExpress.Refactor.Core.RefactoringProvider rpIntroduceParameter;
		#endregion

		#region Variables

		#region Temp Vars
		/// <summary>
		/// Cached document, filled lazily by the TextDocument property and reset by ClearVariables
		/// so each session picks up whichever document is active when it starts.
		/// </summary>
		private TextDocument _TextDocument;
		private SourceTreeResolver _Resolver;
		/// <summary>
		/// Clone of the target method taken by SaveMethod before any text is inserted.
		/// GetParameterDeleteRange uses its Range.Start to find the method again after re-parsing,
		/// and InjectMethod later collapses its ranges, so that lookup must come first.
		/// </summary>
		private Method _InitialMethod;
		/// <summary>
		/// Clone of the method's prototype when one is found for a name-qualified implementation,
		/// otherwise a second clone of the method itself; ReplaceReferences searches for the
		/// references of this one.
		/// </summary>
		private Method _InitialPrototype;

		/// <summary>
		/// Start means the expansion is written before an existing parameter, End after one;
		/// GetParameterExpansion uses it to put the ", " separator on the correct side.
		/// </summary>
		private ParameterLocation _ParameterLocation;
		private string _ParamType;
		private string _ParamName;
		/// <summary>
		/// Makes the type-based name suggestion in EventNexus_TextFieldActivated happen once per
		/// session; IntroduceParameter resets it.
		/// </summary>
		private bool _ParamNameWasSet;
		/// <summary>
		/// Zero-based index the new parameter will have. GetParameterPoint sets it to 0 and
		/// GetLeftParameterPoint adjusts it; ClearVariables sets -1. Declarations and call sites
		/// use it to place their inserted text.
		/// </summary>
		private int _ParamIndex;

		/// <summary>
		/// True while EventNexus_EditorPaintForeground is attached, so repeated previews attach the
		/// paint handler once and HidePreview detaches it once.
		/// </summary>
		private bool _HandlingEditorForegroundPaint;
		private CodePreviewWindow _PreviewWindow;

		private BigFeedback bfCancelled;
		/// <summary>
		/// Preview position computed by GetParameterPoint; after the name field is committed it
		/// becomes the field's end, where MakeReferenceReplacement drops a bookmark.
		/// </summary>
		private SourcePoint _ParamPoint;
		#endregion

		#region Refactoring state tracking
		/// <summary>
		/// Re-entrancy guard held during RollbackUndoStackToMarkerUnit, so the buffer changes the
		/// rollback itself causes are not treated as user edits in EventNexus_TextBufferChanging.
		/// </summary>
		private bool _RollingBackUndoStack;
		private bool _WatchingForTextChanges;
		/// <summary>
		/// Buffer that was active when watching began; changes to any other buffer are ignored.
		/// </summary>
		private ITextBuffer _WatchedTextBuffer;
		/// <summary>
		/// Document from the Apply event; the marker undo unit is pushed onto it and the undo
		/// handler rolls it back.
		/// </summary>
		private TextDocument _AppliedTextDocument;
		#endregion

		/// <summary>
		/// Last type the user committed, with CR and LF removed. ClearVariables leaves it alone, so
		/// it carries into the next session as the default type in both the expansion and the
		/// preview; a document language change clears it.
		/// </summary>
		private string _SpecifiedType;
		/// <summary>
		/// Loaded on the first read of the Options property.
		/// </summary>
		private AddParameterOptions _Options;
		#endregion

		#region Constructor
		public AddParameterPlugIn()
		{
			// Must run before LoadUserInterfaceText, which writes to the provider and feedback
			// objects created here.
			InitializeComponent();

			LoadUserInterfaceText();
		}
		#endregion

		#region LoadUserInterfaceText
		/// <summary>
		/// Overwrites the "$"-prefixed placeholder texts assigned in InitializeComponent with
		/// strings from the UI resources.
		/// </summary>
		public void LoadUserInterfaceText()
		{
			rpIntroduceParameter.DisplayName = DevExpress.Refactor.Core.UI.AddParameter.Name;
			rpIntroduceParameter.Description = DevExpress.Refactor.Core.UI.AddParameter.Description;
			rpIntroduceParameter.ActionHintText = DevExpress.Refactor.Core.UI.AddParameter.ActionHintText;

			bfCancelled.Text = DevExpress.Refactor.Core.UI.AddParameter.CancelText;
		}
		#endregion

		#region InitializePlugin
		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
		}
		#endregion
		#region FinalizePlugin
		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}
		#endregion

		#region InitializeComponent
		/// <summary>
		/// AutoActivate and AutoUndo are switched off. The plug-in calls Activate and Deactivate
		/// itself and manages undo through its own marker unit and compound actions.
		/// </summary>
		private void InitializeComponent()
		{
			//
			// Required by the Component Designer.
			//
			this.components = new System.ComponentModel.Container();
			this.rpIntroduceParameter = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			this.bfCancelled = new DevExpress.SolriNex.Core.BigFeedback(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpIntroduceParameter)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpIntroduceParameter
			// 
			this.rpIntroduceParameter.ActionHintText = "$Introduce Parameter";
			this.rpIntroduceParameter.AutoActivate = false;
			this.rpIntroduceParameter.AutoUndo = false;
			this.rpIntroduceParameter.Description = "$Introduces a new parameter at the caret.";
			this.rpIntroduceParameter.ProviderName = "Add Parameter";
			this.rpIntroduceParameter.Register = true;
			this.rpIntroduceParameter.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpIntroduceParameter_CheckAvailability);
			this.rpIntroduceParameter.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpIntroduceParameter_PreparePreview);
			this.rpIntroduceParameter.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpIntroduceParameter_HidePreview);
			this.rpIntroduceParameter.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpIntroduceParameter_Apply);
			// 
			// bfCancelled
			// 
			this.bfCancelled.Text = "$Introduce Parameter Cancelled";
			// 
			// AddParameterPlugIn
			// 
			this.DocumentClosing += new DevExpress.SolriNex.Core.DocumentEventHandler(this.AddParameterPlugIn_DocumentClosing);
			this.DocumentLanguageChanged += new DevExpress.SolriNex.Core.DocumentLanguageChangedHandler(this.AddParameterPlugIn_DocumentLanguageChanged);
			this.CommandExecuting += new DevExpress.SolriNex.Core.CommandExecutingEventHandler(this.AddParameterPlugIn_CommandExecuting);
			((System.ComponentModel.ISupportInitialize)(this.rpIntroduceParameter)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion

		#region SubscribeEvents / UnsubscribeEvents
		/// <summary>
		/// Hooks the field, auto-declare, template and undo events for a single field-editing
		/// session. IntroduceParameter calls it; StopRefactoring and
		/// EventNexus_AllTextFieldsCommitted undo it. A second call without an unsubscribe in
		/// between would attach every handler twice.
		/// </summary>
		private void SubscribeEvents()
		{
			EventNexus.TextFieldCommitted += new TextFieldEventHandler(EventNexus_TextFieldCommitted);
			EventNexus.TextFieldDeactivated += new TextFieldEventHandler(EventNexus_TextFieldDeactivated);
			EventNexus.TextFieldActivated += new TextFieldEventHandler(EventNexus_TextFieldActivated);
			EventNexus.AllTextFieldsCommitted += new SimpleEventHandler(EventNexus_AllTextFieldsCommitted);
			EventNexus.BeforeAutoDeclare += new BeforeAutoDeclareEventHandler(EventNexus_BeforeAutoDeclare);
			EventNexus.GetAutoDeclareInfo += new GetAutoDeclareInfoEventHandler(EventNexus_GetAutoDeclareInfo);
			EventNexus.ProcessTemplateExpansion += new ProcessTemplateExpansionEventHandler(EventNexus_ProcessTemplateExpansion);
			EventNexus.UndoActionExecuting += new UndoRedoActionExecutingEventHandler(EventNexus_UndoActionExecuting);
			EventNexus.TextFieldDeleted += new TextFieldEventHandler(EventNexus_TextFieldDeleted);
		}
		/// <summary>
		/// Removal with a freshly created delegate works because delegate equality compares the
		/// target object and the method.
		/// </summary>
		private void UnsubscribeEvents()
		{
			EventNexus.TextFieldCommitted -= new TextFieldEventHandler(EventNexus_TextFieldCommitted);
			EventNexus.TextFieldDeactivated -= new TextFieldEventHandler(EventNexus_TextFieldDeactivated);
			EventNexus.TextFieldActivated -= new TextFieldEventHandler(EventNexus_TextFieldActivated);
			EventNexus.AllTextFieldsCommitted -= new SimpleEventHandler(EventNexus_AllTextFieldsCommitted);
			EventNexus.BeforeAutoDeclare -= new BeforeAutoDeclareEventHandler(EventNexus_BeforeAutoDeclare);
			EventNexus.GetAutoDeclareInfo -= new GetAutoDeclareInfoEventHandler(EventNexus_GetAutoDeclareInfo);
			EventNexus.ProcessTemplateExpansion -= new ProcessTemplateExpansionEventHandler(EventNexus_ProcessTemplateExpansion);
			EventNexus.UndoActionExecuting -= new UndoRedoActionExecutingEventHandler(EventNexus_UndoActionExecuting);
			EventNexus.TextFieldDeleted -= new TextFieldEventHandler(EventNexus_TextFieldDeleted);
		}
		#endregion

		#region GetElementPosition
		/// <summary>
		/// Chooses how a new item joins a comma list of elementsCount items. For example, count 0
		/// gives Single (no comma); count 2 with index 2 gives Right (", x" after the last item);
		/// count 2 with index 1 gives Left ("x, " before the item at index 1).
		/// </summary>
		private ElementPosition GetElementPosition(int elementsCount, int index)
		{
			if (elementsCount == 0)
				return ElementPosition.Single;
			if (index >= elementsCount)
				return ElementPosition.Right;

			return ElementPosition.Left;
		}
		#endregion
		#region GenerateInitializer
		/// <summary>
		/// Wraps name and value in an AttributeVariableInitializer, the same node type
		/// ArgumentIsNamed recognises, so the text printed by the language generator is a named
		/// argument in that language's syntax.
		/// </summary>
		private string GenerateInitializer(string name, string defaultValue)
		{
			Token tokenAssign = new Token(0, 0, 0, 0, 0, ":=");
			Expression node1 = new ElementReferenceExpression(name);
			Expression node2 = new SnippetExpression(defaultValue);
			AttributeVariableInitializer namedInitializer = new AttributeVariableInitializer(node1, 
				tokenAssign, node2);
			string strGenerated = SolriNex.Language.GenerateElement(namedInitializer);

			return strGenerated;
		}
		#endregion
		#region GetNewElementExpansion
		/// <summary>
		/// Positional form: no reference to inspect for parentheses and no argument name.
		/// </summary>
		private string GetNewElementExpansion(string defaultValue, bool useLinksTag, ElementPosition pos)
		{
			return GetNewElementExpansion(null, defaultValue, useLinksTag, pos, string.Empty, false);
		}
		/// <summary>
		/// Builds the text pasted into a parameter or argument list. For defaultValue "null": Left
		/// gives "null, ", Right gives ", null", and Single gives "(null)" for a bare
		/// ElementReferenceExpression or plain "null" when parentheses already exist.
		/// </summary>
		private string GetNewElementExpansion(LanguageElement reference, string defaultValue, 
			bool useLinksTag, ElementPosition pos, string name, bool isNamed)
		{
			if (defaultValue == null)
				defaultValue = string.Empty;
			// SetupReplacements turns this on; MakeReferenceReplacement later reads the tagged
			// ranges with GetRangesFromData and links them in SetupLinks.
			if (useLinksTag)
				defaultValue = SolriNex.StrUtil.AddLinkTagsToText(defaultValue);
			// Only when the call already uses named arguments at this position (see
			// GetArgumentPosition); an empty name leaves the value positional.
			if (isNamed && !SolriNex.StrUtil.IsNullOrEmpty(name))
				defaultValue = GenerateInitializer(name, defaultValue);
			if (pos == ElementPosition.Single)
			{
				// params may require parentheses
				IHasParens parensElement = reference as IHasParens;
				// A reference with no parentheses in the source, such as a method group or an
				// element whose ParensRange is a point, needs them added around the sole argument.
				if ((reference is ElementReferenceExpression) || (parensElement != null && parensElement.ParensRange.IsPoint))
					return "(" + defaultValue + ")";
				else
					return defaultValue;
			}
			if (pos == ElementPosition.Left)
				return string.Format("{0}{1} ", defaultValue, ",");
			else
				return string.Format("{0} {1}", ",", defaultValue); // Right

		}
		#endregion

		#region PrepareMethodForInject
		/// <summary>
		/// Mutates the clone passed in: it loses its child nodes and its range and name range
		/// collapse to (1,1), so after injection it no longer records where the method sat in the
		/// file.
		/// </summary>
		private void PrepareMethodForInject(Method method)
		{
			method.RemoveAllNodes();
			method.SetRange(new SourceRange(1, 1));
			method.NameRange = new SourceRange(1, 1);
		}
		#endregion
		#region GetInjectPoint
		/// <summary>
		/// The fake element goes at the start of the name of the method containing the point,
		/// otherwise at the start of the node there; if there is no node, or the node is the file
		/// itself, the point is used unchanged.
		/// </summary>
		private SourcePoint GetInjectPoint(LanguageElement scope, SourcePoint point)
		{
			SourcePoint result = point;

			/// "Fake" elements should be injected either before method's body (implementation)
			/// or before caret, if proptotype or namespace section is processed

			LanguageElement node = scope.GetNodeAt(point);
			if (node == null)
				return result;

			if (node is ISourceFile)
				return result;


			Method method = GetActiveMethod(node);
			if (method != null)
				return method.NameRange.Start;

			return node.Range.Start;
		}
		#endregion
		#region InjectMethod
		/// <summary>
		/// Reads the clone's original name start before PrepareMethodForInject collapses it;
		/// swapping these two steps would compute the inject point from (1,1). A false return makes
		/// both callers skip their work.
		/// </summary>
		private bool InjectMethod(Method injectedMethod)
		{
			if (injectedMethod == null || injectedMethod.FileNode == null)
				return false;

			LanguageElement fileNode = injectedMethod.FileNode;

			string fileName = fileNode.Name;
			// The clone's own file node is the scope, so the point is looked up in that file's
			// current tree.
			SourcePoint injectPoint = GetInjectPoint(fileNode, injectedMethod.NameRange.Start);

			if (injectPoint.IsEmpty || SolriNex.StrUtil.IsNullOrEmpty(fileName))
				return false;

			PrepareMethodForInject(injectedMethod);

			return SolriNex.Refactoring.InjectFakeElement(fileName, injectPoint, injectedMethod);
		}
		#endregion
		#region RemoveMethod
		/// <summary>
		/// Counterpart of InjectMethod, called from finally blocks so the fake element is removed
		/// even when the edit in between throws.
		/// </summary>
		private void RemoveMethod(Method method)
		{
			if (method == null || method.FileNode == null)
				return;

			string fileName = method.FileNode.Name;
			if (SolriNex.StrUtil.IsNullOrEmpty(fileName))
				return;
			
			SolriNex.Refactoring.ClearFromFakeElement(fileName);
		}
		#endregion
	
		#region GetActiveMethod / GetActiveMethodOrPrototype / GetArguments
		/// <summary>
		/// The method (or method prototype) that is the element or holds it.
		/// </summary>
		private Method GetActiveMethod(LanguageElement element)
		{
			if (element == null)
				return null;
			if (element is Method)
				return (Method)element;
			return element.GetParentMethod();
		}
		/// <summary>
		/// The method or prototype of the active document at the point.
		/// </summary>
		private Method GetActiveMethodOrPrototype(SourcePoint point)
		{
			// Uses the cached TextDocument property, so after re-parsing the method is looked up
			// in the session's document even if another document became active.
			LanguageElement fileNode = TextDocument == null ? null : TextDocument.FileNode;
			if (fileNode == null)
				return null;
			return GetActiveMethod(fileNode.GetNodeAt(point));
		}
		/// <summary>
		/// Null when the reference has no argument list, which callers treat as zero arguments.
		/// </summary>
		private ExpressionCollection GetArguments(LanguageElement reference)
		{
			IHasArguments hasArguments = reference as IHasArguments;
			if (hasArguments == null)
				return null;
			return hasArguments.Arguments;
		}
		#endregion
		#region FindImplementation
		/// <summary>
		/// Searches only the active project and takes the first match; null when there is no
		/// project, no prototype or no result.
		/// </summary>
		private Method FindImplementation(MethodPrototype prototype)
		{
			LanguageElement activeProject = SolriNex.Source.ActiveProject;
			if (activeProject == null || prototype == null)
				return null;

		    var resolver = new SourceTreeResolver();
		    var searcher = new MethodImplementationSearcher(resolver);
		    IElementCollection prototypes = searcher.Search(activeProject, prototype);
		    if (prototypes == null || prototypes.Count == 0)
		        return null;

		    IElement element = prototypes[0];
		    return LanguageElementRestorer.ConvertToLanguageElement(element) as Method;
		}
		#endregion
		#region FindPrototype
		/// <summary>
		/// The resolver result is converted back to a LanguageElement; null when no prototype
		/// exists or the result is not a MethodPrototype.
		/// </summary>
		private MethodPrototype FindPrototype(Method method)
		{
			var resolver = new SourceTreeResolver();
			IElement element = resolver.FindPrototype(method);
			if (element == null)
				return null;
			return LanguageElementRestorer.ConvertToLanguageElement(element) as MethodPrototype;
		}
		#endregion

		#region IsValidSelection
		/// <summary>
		/// The caret must sit in the method's name or parameter parentheses with nothing selected.
		/// With "()" spanning offsets 10 to 12 on a line, a caret at 11 passes and a caret at 12,
		/// the parens range end, fails.
		/// </summary>
		private bool IsValidSelection(Method method, TextViewSelection selection, SourcePoint caretPos)
		{
			if (method == null || selection == null)
				return false;
			
			if (selection.Exists)
				return false;

			SourceRange nameRange = method.NameRange;
			SourceRange parensRange = method.ParensRange;

			bool selectionIsValid = nameRange.Contains(caretPos) || parensRange.Contains(caretPos);
			
			// If caretPos is at the end of argument list, then caretPos.OffsetPoint(0, -1) won't contain caretPos. 
			// It happens if there are no more arguments in "()". That's why next string is added.
			selectionIsValid = selectionIsValid && (caretPos != parensRange.End);			
			
			return selectionIsValid;
		}
		#endregion
		#region ValidMethodAttributes
		/// <summary>
		/// Rejects kinds of methods this refactoring does not change: explicit interface members,
		/// operators, extern, virtual, override and abstract methods, destructors, finalizers and
		/// static constructors. Instance constructors pass.
		/// </summary>
		private bool ValidMethodAttributes(Method method)
		{
			if (method == null)
				return false;

			if (method.IsExplicitInterfaceMember)
				return false;
			if (method.IsClassOperator)
				return false;
			if (method.IsExtern)
				return false;
			if (method.IsVirtual)
				return false;
			if (method.IsOverride)
				return false;
			if (method.IsAbstract)
				return false;
			if (method.IsDestructor)
				return false;
			if (method.IsFinalizer)
				return false;
			if (method.IsConstructor && method.IsStatic)
				return false;

			return true;
		}
		#endregion
		#region IsOptionalOrArray
		/// <summary>
		/// A parameter counts as optional when its DefaultValue text is non-empty.
		/// </summary>
		private bool IsOptionalOrArray(Param param)
		{
			if (param == null)
				return false;
			
			return 
				!SolriNex.StrUtil.IsNullOrEmpty(param.DefaultValue)
				|| param.IsParamArray;
		}
		#endregion
		#region GetLastOptionalOrArrayParameter
		/// <summary>
		/// Scans left to right and returns the first optional or params-array parameter, which
		/// marks the earliest point where one of these parameters begins.
		/// </summary>
		private Param GetLastOptionalOrArrayParameter(Method method)
		{
			if (method == null || method.ParameterCount == 0)
				return null;
			
			int paramCount = method.ParameterCount;
			for (int i = 0; i < paramCount; i++) 
			{
				Param param = method.Parameters[i] as Param;
				if (param != null && IsOptionalOrArray(param))
					return param;
			}

			return null;
		}
		#endregion
		#region CanAddParameterAtPoint
		/// <summary>
		/// Example: in F(int a, int b = 0) with b starting at offset 14, a caret at offset 14 is
		/// accepted (the new parameter goes before b), while a caret inside or after b is rejected.
		/// </summary>
		private bool CanAddParameterAtPoint(Method method, SourcePoint point)
		{
			// As far as both optional and array parameters should be the last one in arguments list,
			// we can't insert new parameter if caret is after first optional or array parameter 
			// already inserted
			
			if (method == null || point.IsEmpty) 
				return false;

			Param param = GetLastOptionalOrArrayParameter(method);
			if (param == null)
				return true;

			return point <= param.Range.Start;
		}
		#endregion
		#region IsValidMethod
		/// <summary>
		/// Interface members and methods with Partial, Implicit or Explicit characteristics are
		/// excluded.
		/// </summary>
		private bool IsValidMethod(Method method)
		{
			if (method == null)
				return false;

			if (method.Parent is Interface)
				return false;
		
			if (method.HasCharacteristics(MethodCharacteristics.Partial | MethodCharacteristics.Implicit | MethodCharacteristics.Explicit))
				return false;

			return true;
		}
		#endregion

		#region GetAvailability
		/// <summary>
		/// Each check returns None on failure, so the refactoring is offered only when the debugger
		/// allows edits, the caret is in a suitable method, and the insert point comes before any
		/// optional or params parameter.
		/// </summary>
		private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea)
		{
			if (ea == null)
				return RefactoringAvailability.None;
			
			if (!SolriNex.Editor.AllowEditsWhileDebugging)
				return RefactoringAvailability.None;
			
			Method method = GetActiveMethod(ea.Element);
			if (method == null)
				return RefactoringAvailability.None;
			
			if (!IsValidSelection(method, ea.TextView.Selection, ea.Caret))
				return RefactoringAvailability.None;

			if (!ValidMethodAttributes(method))
				return RefactoringAvailability.None;

			if (!IsValidMethod(method))
				return RefactoringAvailability.None;

			if (!CanAddParameterAtPoint(method, ea.Caret))
				return RefactoringAvailability.None;
			
			return RefactoringAvailability.Available;
		}
		#endregion

		#region ClearAllFields
		/// <summary>
		/// Does nothing when the document has no fields, for instance after an earlier cancel has
		/// already cleared them.
		/// </summary>
		private void ClearAllFields()
		{
			if (TextDocument == null || TextDocument.TextFieldCount == 0)
				return;
						
			TextView activeView = TextDocument.ActiveView;
			TextView inactiveView = TextDocument.InactiveView;

			// We have to invalidate all fields manually before clearing the collection (we'll need 
			// for the collection members on the next refresh)
			for (int i = 0; i < TextDocument.TextFields.Count; i++) 
			{
				TextField textField = TextDocument.TextFields[i];
				textField.Invalidate(activeView, ReorderSelectorSign.GradientBorder);
				if (inactiveView != null)
					textField.Invalidate(inactiveView, ReorderSelectorSign.GradientBorder);
			}

			TextDocument.TextFields.Clear();
		}
		#endregion
		#region GetFieldText
		/// <summary>
		/// Reads through the cached TextDocument rather than the field's own document.
		/// </summary>
		private string GetFieldText(TextField textField)
		{
			if (textField == null)
				return string.Empty;

			SourceRange range = textField.Range;
			return TextDocument.GetText(range);
		}
		#endregion
		#region GetLeftParameter
		/// <summary>
		/// Returns the parameter the new one is placed against. If the caret lies inside a
		/// parameter, that one is returned, unless it is an extension-method receiver, in which
		/// case the next parameter is returned, or null if the receiver is last. Otherwise it
		/// returns the parameter after the one preceding the caret.
		/// </summary>
		private Param GetLeftParameter(LanguageElementCollection parameters, SourcePoint caretPos)
		{
			if (parameters == null)
				return null;
			
			// if cursor is in the middle of parameter then store it and 
			// return parameter which is located on the left
			for (int i = 0; i < parameters.Count; i++)
			{
				Param param = (Param)parameters[i];
				if (param.Range.Contains(caretPos)) 
				{
					if (param is ExtensionMethodParam)
					{
						if (i >= parameters.Count - 1)
							return null;
						else
							return (Param)parameters[i + 1];
					}
					else
						return param;
				}
			}
			// otherwise return parameter which is on the left from caret position
			Param leftParam = SolriNex.Source.GetNodeBefore(caretPos) as Param;
			if (leftParam != null)
				return leftParam.NextSibling as Param;
			else 
				return null;
		}
		#endregion
		#region GetLeftParameterPoint
		/// <summary>
		/// Besides returning the insert point, this sets _ParamIndex and _ParameterLocation.
		/// Example: in F(int a, int b) with the caret at the end of a, the index becomes 1 and the
		/// location End, so ", type name" is written after a; with the caret at the start of b, the
		/// index is 1 and the location Start, so "type name, " goes before b.
		/// </summary>
		private SourcePoint GetLeftParameterPoint(LanguageElementCollection parameters, 
			SourcePoint parensStart, SourcePoint caretPos)
		{
			if (parameters == null || parameters.Count == 0)
				return parensStart;

			Param leftParam = GetLeftParameter(parameters, caretPos);
			if (leftParam == null)
			{
				// if leftParam is extension method param - paste after it
				if (parameters[0] is ExtensionMethodParam)
				{
					// Relies on GetParameterPoint having set _ParamIndex to 0: the parameter goes
					// right after the receiver at index 1.
					_ParamIndex++;
					_ParameterLocation = ParameterLocation.End;
					return ((Param)parameters[0]).Range.End;
				}
				// parensStart is the point just after "(" that GetParameterPoint passes in.
				_ParameterLocation = ParameterLocation.Start;
				return parensStart;
			}

			_ParamIndex = parameters.IndexOf(leftParam);

			if (leftParam.Range.End == caretPos)
			{
				_ParamIndex++;
				_ParameterLocation = ParameterLocation.End;
				return leftParam.Range.End;
			}
			else
			{
				_ParameterLocation = ParameterLocation.Start;
				return leftParam.Range.Start;
			}
		}
		#endregion

		#region GetParameterExpansion
		/// <summary>
		/// The expansion is built from text commands: a type field described by STR_Step1Message, a
		/// name field described by STR_Step2Message, plus block anchor and caret markers. For
		/// languages without types, an implicitly typed parameter holding only the name field is
		/// used. _ParameterLocation must already be set by GetParameterPoint.
		/// </summary>
		private string GetParameterExpansion(Method method)
		{
			if (method == null)
				return string.Empty;

			// Counted before insertion, so a method with no parameters gets no comma. In that case
			// GetParameterPoint leaves _ParameterLocation untouched, which is harmless because the
			// separator is empty.
			bool separator = method.Parameters.Count > 0;
			string valueStr = TextCommands.Field(GetParameterName(method), STR_Step2Message);
			string type = TextCommands.BlockAnchor + TextCommands.FieldStart(STR_Step1Message) + GetParameterType(method) + TextCommands.FieldEnd() + TextCommands.Caret;
			Param param = new Param(type, valueStr);
			if (!SolriNex.Language.SupportsTypes())
			{
				valueStr = TextCommands.Caret + TextCommands.Field(GetParameterName(method), STR_Step2Message) + TextCommands.BlockAnchor;
				param = new LambdaImplicitlyTypedParam(valueStr);
			}

			string paramString = SolriNex.Language.GenerateElement(param);
			paramString = SolriNex.StrUtil.RemoveLastLineTerminator(paramString);

			string separatorStr = string.Empty;
			if (separator)
				separatorStr = ", ";
			switch (_ParameterLocation)
			{
				case ParameterLocation.Start :
					return string.Format("{0}{1}", paramString, separatorStr);
					
				case ParameterLocation.End :
					return string.Format("{0}{1}", separatorStr, paramString);

				default :
					return string.Format("{0}{1}", paramString, separatorStr);
			}
		}
		#endregion
		#region GetParameterName

		/// <summary>
		/// "FormatParamName" applied to "Name" gives the base name, and NameCollision makes it
		/// unique inside the method so it does not clash with existing names.
		/// </summary>
		private string GetParameterName(Method method)
		{
			if (method == null)
				return string.Empty;

			string formatName = SolriNex.Strings.Get("FormatParamName", STR_ParameterName);
			return NameCollision.GetUniqueNameInsideScope(method, formatName);
			
		
		}
		#endregion
		#region GetParameterPoint
		/// <summary>
		/// Resets _ParamIndex to 0 before GetLeftParameterPoint adjusts it. The base point is one
		/// column past "(", so parentheses starting at (4,9) give (4,10).
		/// </summary>
		private SourcePoint GetParameterPoint(Method method, SourcePoint caretPos)
		{
			if (method == null)
				return SourcePoint.Empty;

			_ParamIndex = 0;
		
			SourcePoint parensStart = method.ParensRange.Start;
			SourcePoint parameterPoint = new SourcePoint(parensStart.Line, parensStart.Offset + 1);
			LanguageElementCollection parameters = method.Parameters;
			if (parameters == null || parameters.Count == 0)
				return parameterPoint;
			
			return GetLeftParameterPoint(parameters, parameterPoint, caretPos);
		}
		#endregion
		#region GetParameterType
		/// <summary>
		/// A previously committed type wins; otherwise the language's object type is simplified
		/// against the method's file and printed with its trailing line terminator removed.
		/// </summary>
		private string GetParameterType(Method method)
		{
			if (method == null)
				return string.Empty;

			if (!SolriNex.StrUtil.IsNullOrEmpty(_SpecifiedType))
				return _SpecifiedType;

			TypeReferenceExpression typeRef = SolriNex.Language.GetObjectTypeReferenceExpression();
			typeRef = SourceModelUtils.SimplifyTypeReference(method.FileNode, typeRef);
			
			string str = SolriNex.Language.GenerateElement(typeRef);
			return SolriNex.StrUtil.RemoveLastLineTerminator(str);
		}
		#endregion

		#region GetParameterDeleteRange
		/// <summary>
		/// Called after the fields are committed: it re-parses, finds the method again at the saved
		/// start, and returns the new parameter's text range together with one neighbouring comma.
		/// Example: F(int a, object Name) with _ParamIndex 1 gives the range from the end of a to
		/// the end of Name, covering ", object Name".
		/// </summary>
		private SourceRange GetParameterDeleteRange()
		{
			SolriNex.Source.ParseIfTextChanged();

			Method method = GetActiveMethodOrPrototype(_InitialMethod.Range.Start);
			if (method == null)
				return SourceRange.Empty;

			SourcePoint start = method.ParamOpenRange.End;
			SourcePoint end = method.ParamCloseRange.Start;

			int paramCount = method.Parameters.Count;
			if (paramCount > 0)
			{
				// if there is only one parameter
				if (paramCount == 1)
					end = method.Parameters[0].Range.End;

				// Otherwise
				else
				{
					// we need the next or prev comma
					bool nextCommaNeeded = false;
					bool prevCommaNeeded = false;

					if (_ParamIndex < paramCount - 1)
						nextCommaNeeded = true;
					else
						prevCommaNeeded = true;

					// If the added param was not last one in the parameters list it has been added 
					// before the following param.


					// Since extension params might be a list	
					if (nextCommaNeeded) 	
					{
						
						// For a parameter that was not last, the range starts at the parameter
						// itself and ends where its following neighbour begins, which takes in the
						// ", " after it.
						start = method.Parameters[_ParamIndex].Range.Start;
						LanguageElement currNode = method.Parameters[_ParamIndex + 1];
						// Walks back from the following parameter while the previous sibling is
						// not a Param, so the range ends at the first node that comes after a
						// Param.
						while (currNode != null && !(currNode.PreviousSibling is Param))
							currNode = currNode.PreviousSibling;
						if (currNode != null)
							end = currNode.Range.Start;
					}
					// If the added param was the last one in the parameters list it has been added after 
					// the previous param. 
					else if (prevCommaNeeded) 	
					{
						// For the last parameter, the range runs from the end of the previous
						// parameter, which takes in the ", " before it.
						start = method.Parameters[_ParamIndex - 1].Range.End;
						end = method.Parameters[_ParamIndex].Range.End;
					}
				}
			}

			return new SourceRange(start, end);
		}
		#endregion
		#region GetMethodDocComment
		/// <summary>
		/// Returns a clone so that adding a node does not touch the parsed tree;
		/// ReplaceXmlDocComment reads the clone's Range to find the text to overwrite.
		/// </summary>
		private XmlDocComment GetMethodDocComment(Method method)
		{
			if (method == null)
				return null;
		
			if (method.DocComment == null)
				return null;

			return (XmlDocComment)method.DocComment.Clone();
		}
		#endregion
		#region GetNewXmlElement
		/// <summary>
		/// An empty param element named after the committed parameter name, with no descriptive
		/// text.
		/// </summary>
		private XmlElement GetNewXmlElement()
		{
			XmlElement newElement = new XmlElement("param");
			XmlAttribute newNameAttr = new XmlAttribute("name");
			newNameAttr.Value = _ParamName;
			newElement.AddDetailNode(newNameAttr);

			return newElement;
		}
		#endregion
		#region GetNewXmlDocComment
		/// <summary>
		/// Mutates methodDocComment in place. The new element goes before the first existing param
		/// tag, regardless of the parameter's position in the list; if there are no param tags it
		/// is appended at the end.
		/// </summary>
		private void GetNewXmlDocComment(XmlDocComment methodDocComment, XmlElement element)
		{
			bool elementInserted = false; 
			for (int i = 0; i < methodDocComment.NodeCount; i++)
			{
				XmlElement docNode = methodDocComment.Nodes[i] as XmlElement;
				if (docNode != null && docNode.Name == "param")
				{
					elementInserted = true;
					methodDocComment.InsertNode(i, element);
					break;
				}
			}

			if (!elementInserted)
				methodDocComment.AddNode(element);
		}
		#endregion
		#region GetXmlCommentCode
		private string GetXmlCommentCode(XmlDocComment methodDocComment)
		{
			string docCommentStr = SolriNex.Language.GenerateElement(methodDocComment);
			return SolriNex.StrUtil.RemoveLastLineTerminator(docCommentStr);
		}
		#endregion
		#region ReplaceXmlDocComment
		/// <summary>
		/// Deletes the old comment text, inserts the regenerated text at the same start, and
		/// formats just the inserted range.
		/// </summary>
		private void ReplaceXmlDocComment(XmlDocComment methodDocComment, string commentCode)
		{
			SourceRange docCommentRange = methodDocComment.Range.Clone();
			TextDocument.DeleteText(docCommentRange);
			docCommentRange = TextDocument.InsertText(docCommentRange.Start, commentCode);
			TextDocument.Format(docCommentRange);
		}
		#endregion
		#region InsertXmlDocComment
		/// <summary>
		/// Only methods that already have a doc comment receive a param tag, and only when a name
		/// was captured from the name field.
		/// </summary>
		private void InsertXmlDocComment(Method method)
		{
			if(method == null || SolriNex.StrUtil.IsNullOrEmpty(_ParamName))
				return;
			
			XmlDocComment methodDocComment = GetMethodDocComment(method);
			if (methodDocComment == null)
				return;

			XmlElement element = GetNewXmlElement();
			GetNewXmlDocComment(methodDocComment, element);
			string commentStr = GetXmlCommentCode(methodDocComment);
			ReplaceXmlDocComment(methodDocComment, commentStr);
		}
		#endregion

		#region IntroduceParameter
		/// <summary>
		/// Starts the field-editing session: events are subscribed before the expansion is
		/// inserted, so field activation during insertion is already observed.
		/// </summary>
		private void IntroduceParameter(TextDocument document, Method method, SourcePoint newParameterPoint)
		{
			if (document == null || method == null)
				return;

			_ParamNameWasSet = false;
			SubscribeEvents();

			string expansionStr = GetParameterExpansion(method);
			SolriNex.Caret.MoveTo(newParameterPoint);
			SolriNex.TextExpansions.Insert(document, newParameterPoint, expansionStr, false, false);
		}
		#endregion


		/// <summary>
		/// Returns the start of the parameter at paramIndex, or, when the index is past the end,
		/// the point just before ")". For example, in G(int a) an index of 1 gives the position of
		/// ")".
		/// </summary>
		private SourcePoint GetParameterLocation(Method method, int paramIndex)
		{
			if (method.ParameterCount > 0 
				&& paramIndex >= 0 && paramIndex <= method.ParameterCount - 1) 
			{
				LanguageElement param = method.Parameters[paramIndex];
				return param.Range.Start;
			}

			IHasParens hasParens = method;
			if (hasParens == null)
				return SourcePoint.Empty;
			
			SourcePoint calls = hasParens.ParensRange.End;
			return calls.OffsetPoint(0, -1);
		}

		/// <summary>
		/// The new parameter needs a default value when any parameter before its position already
		/// has one. Example: (int a, int b = 1) with index 2 and Right: b has a default, so the
		/// result is true. Index 0 always gives false.
		/// </summary>
		private bool ShouldBeDefaultParameter(LanguageElementCollection parameters, int paramIndex, ElementPosition paramPos)
		{
			if (parameters == null || parameters.Count == 0)
				return false;
			if (paramIndex <= 0)
				return false;

			for (int i = 0; i < parameters.Count; i++) 
			{
				if (i < paramIndex || (i == paramIndex && paramPos == ElementPosition.Right)) 
				{
					Param param = parameters[i] as Param;
					if (param != null && !SolriNex.StrUtil.IsNullOrEmpty(param.DefaultValue))
						return true;
				} 
				else 
				{
					break;
				}
			}
			
			return false;
		}

		/// <summary>
		/// Writes the parameter into a second declaration (prototype or implementation) as a direct
		/// file change, using the committed type and name and the same _ParamIndex. For example,
		/// with "void F(int a)" and index 1, ", object Name" is pasted just before ")".
		/// </summary>
		private void IntroduceParameter(Method method)
		{
			Param param = new Param(_ParamType, _ParamName);
			param.MemberTypeReference = new TypeReferenceExpression(_ParamType);
			ElementPosition paramPos = GetElementPosition(method.ParameterCount, _ParamIndex);
			ITypeParameter typeParameter;
			if (ShouldBeDefaultParameter(method.Parameters, _ParamIndex, paramPos))
				param.DefaultValue = GetDefaultValue(method, out typeParameter);

			string newParameter = SolriNex.Language.GenerateElement(param);
			newParameter = GetNewElementExpansion(newParameter, false, paramPos);

			SourcePoint pointToPaste = GetParameterLocation(method, _ParamIndex);
			if (pointToPaste.IsEmpty)
				return;
			SourceRange rangeUpdatePoint = new SourceRange(pointToPaste, pointToPaste);

			FileChangeCollection fileChangeCollection = new FileChangeCollection();
			fileChangeCollection.Add(new FileChange(
				method.FileNode.Name, rangeUpdatePoint, newParameter));

			SolriNex.File.ChangeFile(method.FileNode.Name, fileChangeCollection);
		}

		/// <summary>
		/// Applies only when the session started on an implementation; the prototype is looked up
		/// from the saved clone.
		/// </summary>
		private void ChangePrototype()
		{
			if (_InitialMethod == null || _InitialMethod.ElementType == LanguageElementType.MethodPrototype)
				return;

			MethodPrototype prototype = FindPrototype(_InitialMethod);
			if (prototype == null)
				return;

			IntroduceParameter(prototype);
		}

		/// <summary>
		/// The reverse case: the session started on a prototype, and the first implementation found
		/// in the active project receives the parameter.
		/// </summary>
		private void ChangeImplementation()
		{
			if (_InitialMethod == null || _InitialMethod.ElementType == LanguageElementType.Method)
				return;

			Method implementation = FindImplementation(_InitialMethod as MethodPrototype);
			if (implementation != null)
				IntroduceParameter(implementation);
		}

		#region ChangePrototypeOrImplementation
		/// <summary>
		/// The saved clone still holds the signature from before the parameter was added, and it is
		/// injected as a fake element so the prototype or implementation search can work from it.
		/// </summary>
		private void ChangePrototypeOrImplementation()
		{
			if (_InitialMethod == null)
				return;

			// Re-parses so the tree reflects the parameter text that was just re-applied.
			SolriNex.Source.ParseIfTextChanged();
			
			if (!InjectMethod(_InitialMethod))
				return;
			
			try
			{
				if (_InitialMethod.ElementType == LanguageElementType.Method)
			{
				ChangePrototype();
			}
			else
			{
				ChangeImplementation();
			}
		}
			finally
			{
				RemoveMethod(_InitialMethod);
			}
		}
		#endregion
		#region SaveMethod
		/// <summary>
		/// Clones are taken before the expansion changes the text; both are re-parented to the
		/// method's file because InjectMethod and RemoveMethod reach the file through FileNode.
		/// </summary>
		private void SaveMethod(Method method)
		{
			_InitialMethod = (Method)method.Clone();
			_InitialMethod.SetParent(method.FileNode);

			_InitialPrototype = (Method)method.Clone();
			_InitialPrototype.SetParent(method.FileNode);

			// For an unqualified method, or when the method is itself a prototype,
			// _InitialPrototype stays a clone of the method.
			if (method.NameQualifier == null || method.ElementType == LanguageElementType.MethodPrototype)
				return;

			MethodPrototype prototype = FindPrototype(method);
			if (prototype != null)
			{
				_InitialPrototype = prototype.Clone() as Method;
				_InitialPrototype.SetParent(prototype.FileNode);
			}
		}
		#endregion


		#region GetMethodReferencesScope
		/// <summary>
		/// Private members are searched only within their containing type; every other visibility
		/// is searched across the whole solution.
		/// </summary>
		private LanguageElement GetMethodReferencesScope(Member member)
		{
			if (member == null)
				return null;
			
			if (member.Visibility == MemberVisibility.Private)
				// Private
				return member.GetParentClassInterfaceStructOrModule();
			else
				// Any other visibility
				return member.Solution;
		}
		#endregion
		#region FindReferences
		/// <summary>
		/// Null when the member is null or no scope is found; SetupReplacements treats that the
		/// same as finding no references.
		/// </summary>
		private LanguageElementCollection FindReferences(Method method)
		{
			if (method == null)
				return null;
			
			LanguageElement referenceScope = GetMethodReferencesScope(method);
			if (referenceScope == null)
				return null;

			var searcher = new ReferenceSearcher();
			return searcher.FindReferences(referenceScope, method);
		}
		#endregion

		#region GetArgumentLocation
		/// <summary>
		/// Returns where an argument at argIndex should be pasted. Example: for Test(1, 2), index 1
		/// gives the start of "2" and index 2 gives the point just before ")". For a reference
		/// without parentheses that has arguments, it gives the end of the last argument.
		/// </summary>
		private SourcePoint GetArgumentLocation(LanguageElement reference, int argIndex)
		{
			ExpressionCollection args = GetArguments(reference);
			int argumentsCount = args != null ? args.Count : 0;
			
			if (args != null && argumentsCount > 0 && argIndex >= 0 && argIndex <= argumentsCount - 1)
			{
				LanguageElement arg = args[argIndex];
				return arg.Range.Start;
			}

			IHasParens hasParens = reference as IHasParens;
			
			// if "reference" has parameters but been declared without parentheses, e.g. 'arr.Sort'
			if (hasParens == null)			
			{
				if (argumentsCount > 0)
				{
					Expression arg = args[argumentsCount - 1];
					if (arg != null)
						return arg.Range.End;
				}	
				else if (reference is ElementReferenceExpression)
					return reference.NameRange.End;
				return SourcePoint.Empty;
			}
			
			// if "has no arguments" and not declared without parentheses, e.g. 'Test()'
			if (hasParens.ParensRange.IsPoint) 
				return hasParens.ParensRange.Start;

			// if "has arguments" and declared with parentheses

			SourcePoint point = hasParens.ParensRange.End;
			if (point.IsEmpty)
				return SourcePoint.Empty;
			return point.OffsetPoint(0, -1);
		}
		#endregion

		#region GetDefaultValue
		/// <summary>
		/// The type parameter is resolved in the method's scope; it is non-null only when
		/// _ParamType names a generic type parameter, and callers then try to infer a concrete type
		/// for each call.
		/// </summary>
		private string GetDefaultValue(Method method, out ITypeParameter typeParameter)
		{
			typeParameter = Resolver.ResolveFirst(method, _ParamType) as ITypeParameter;
			return DefaultValueGenerator.GenerateDefaultValueForType(method, _ParamType);
		}
		#endregion


		#region ArgumentIsNamed
		/// <summary>
		/// A direction wrapper is removed first, so a wrapped named argument still counts as named.
		/// </summary>
		private bool ArgumentIsNamed(Expression arg)
		{
			if (arg == null)
				return false;

			if (arg is ArgumentDirectionExpression)
				arg = ((ArgumentDirectionExpression)arg).Expression;

			return arg is AttributeVariableInitializer;
		}
		#endregion
		#region GetFirstNamedArgumentNumber
		/// <summary>
		/// Returns -1 when no argument is named.
		/// </summary>
		private int GetFirstNamedArgumentNumber(ExpressionCollection arguments)
		{
			if (arguments == null || arguments.Count == 0)
				return - 1;

			int argCount = arguments.Count;
			for (int i = 0; i < argCount; i++) 
			{
				if (ArgumentIsNamed(arguments[i]))
					return i;
			}
        
			return -1;
		}
		#endregion
		#region GetArgumentPosition
		/// <summary>
		/// Keeps new arguments ahead of named ones. Example: arguments (1, 2, x: 3) put the first
		/// named argument at index 2. A paramIndex of 1 or 2 stays positional. A paramIndex of 3
		/// returns 2 with isNamed set, so a named argument is inserted before "x: 3". An index
		/// larger than the argument count is clamped to that count.
		/// </summary>
		private int GetArgumentPosition(ExpressionCollection arguments, int paramIndex, out bool isNamed)
		{
			isNamed = false;
			if (arguments == null || arguments.Count == 0)
				return 0;

			int argCount = arguments.Count;
			if (paramIndex > argCount)
				paramIndex = argCount;

			int firstNamedIndex = GetFirstNamedArgumentNumber(arguments);
			if (firstNamedIndex < 0 || paramIndex <= firstNamedIndex)
				return paramIndex;

			isNamed = true;
			return firstNamedIndex;
		}
		#endregion
		#region GetTypeParameterType
		/// <summary>
		/// Finds the concrete type a call uses for the generic typeParameter. If the method returns
		/// that type parameter, the return type of the declaration the reference resolves to is
		/// used. Otherwise the first parameter typed with it gives the declaration's parameter type
		/// at the same index. The result is null when nothing matches or the declaration has fewer
		/// parameters.
		/// </summary>
		private ITypeReferenceExpression GetTypeParameterType(Method method, LanguageElement reference, ITypeParameter typeParameter)
		{
			if (method == null || reference == null || typeParameter == null) 
				return null;

			IMethodElement refMethod = SolriNex.Source.GetDeclaration(reference) as IMethodElement;
			if (refMethod == null)
				return null;

			if (method.MethodType == MethodTypeEnum.Function)
			{
				ITypeParameter refTypeParameter = Resolver.FindFirstDeclaration(method.MemberTypeReference) as ITypeParameter;
				if (LiteModelUtils.DeclarationsMatch(Resolver, refTypeParameter, typeParameter)) 
					return refMethod.Type;
			}

			if (method.ParameterCount == 0)
				return null;
			
			int paramCount = method.ParameterCount;
			for (int i = 0; i < paramCount; i++) 
			{
				if (i >= refMethod.Parameters.Count)
					return null;

				Param param = method.Parameters[i] as Param;
				ITypeParameter currTypeParameter = Resolver.FindFirstDeclaration(param.MemberTypeReference) as ITypeParameter;
				if (LiteModelUtils.DeclarationsMatch(Resolver, currTypeParameter, typeParameter)) 
				{
					IParameterElement refParam = refMethod.Parameters[i];
					return refParam.Type;
				}
			}

			return null;
		}
		#endregion
		#region GetDefaultValueViaInferring
		/// <summary>
		/// Built-in types are reduced to the language's simple name and other types lose their
		/// namespace before a default value is generated. The result is empty when no type can be
		/// inferred.
		/// </summary>
		private string GetDefaultValueViaInferring(Method method, LanguageElement reference, ITypeParameter typeParameter)
		{
			ITypeReferenceExpression typeRef = GetTypeParameterType(method, reference, typeParameter);
			if (typeRef == null)
				return string.Empty;

			string typeRefName = typeRef.FullSignature;
			if (SolriNex.Language.IsBuiltInType(typeRefName))
				typeRefName = SolriNex.Language.GetSimpleTypeName(typeRefName);
			else
				typeRefName = SolriNex.Source.StripNamespace(typeRefName);

			return DefaultValueGenerator.GenerateDefaultValueForType(reference, typeRefName);
		}
		#endregion
		#region SetupReplacements
		/// <summary>
		/// Creates one FileChange per reference that inserts the default value as an argument at
		/// the position computed from _ParamIndex. The value is computed once, and for generic
		/// parameters each call may override it. An inferred value stays in defaultValue for later
		/// references whose own inference returns nothing.
		/// </summary>
		private FileChangeCollection SetupReplacements(Method method, out bool replacementsAreDifferent)
		{
			replacementsAreDifferent = false;
			LanguageElementCollection elements = FindReferences(method);
			if (elements == null || elements.Count == 0)
				return null;

			FileChangeCollection replacements = new FileChangeCollection();

			ITypeParameter typeParameter;
			string defaultValue = GetDefaultValue(method, out typeParameter);
			// When the parameter type is generic, the values may differ from call to call, so
			// SetupLinks must not synchronise delimiters.
			replacementsAreDifferent = typeParameter != null;

			for (int i = 0; i < elements.Count; i++)
			{
				LanguageElement reference = elements[i];
				ExpressionCollection arguments = GetArguments(reference);
				int argumentsCount = arguments != null ? arguments.Count : 0;

				bool isNamed;
				int argIndex = GetArgumentPosition(arguments, _ParamIndex, out isNamed);

				SourceFile file = SourceModelUtils.GetSourceFileProxy(reference);
				SourcePoint pointToPaste = GetArgumentLocation(reference, argIndex);
				// References with no usable paste point get no change.
				if (pointToPaste.IsEmpty)
					continue;
				
				ElementPosition paramPos = GetElementPosition(argumentsCount, argIndex);
				if (typeParameter != null)
				{
					string value = GetDefaultValueViaInferring(method, reference, typeParameter);
					if (!SolriNex.StrUtil.IsNullOrEmpty(value))
						defaultValue = value;
				}
				string newParameter = GetNewElementExpansion(reference, defaultValue, true, paramPos, 
					_ParamName, isNamed);
				replacements.Add(new FileChange(file.Name, new SourceRange(pointToPaste, pointToPaste), newParameter));
			}
			
			return replacements;
		}
		#endregion
		#region GetNearestFileRanges
		/// <summary>
		/// Prefers the range group belonging to the active file. Otherwise it falls back to the
		/// first group in Hashtable enumeration order, which the Hashtable type does not define.
		/// </summary>
		private FileSourceRangeCollection GetNearestFileRanges(FileSourceRangeCollection ranges)
		{
			TextDocument doc = SolriNex.Documents.ActiveTextDocument;
			if (doc == null || doc.FileNode == null)
				return ranges;
			string currentFile = doc.FileNode.Name;
			
			Hashtable hashtable = ranges.GroupByFile();
			FileSourceRangeCollection firstFileRanges = null;
			foreach (DictionaryEntry entry in hashtable)
			{
				SourceFile file = entry.Key as SourceFile;
				if (firstFileRanges == null)
					firstFileRanges = entry.Value as FileSourceRangeCollection;
				if (file == null || file.Name != currentFile)
					continue;

				return entry.Value as FileSourceRangeCollection;
			}
			return firstFileRanges;
		}
		#endregion
		#region GetTopRange
		/// <summary>
		/// Returns the range with the earliest start, or null for an empty collection.
		/// </summary>
		private FileSourceRange GetTopRange(FileSourceRangeCollection ranges)
		{
			if (ranges == null || ranges.Count == 0)
				return null;
			
			FileSourceRange topRange = ranges[0];
			for (int i = 1; i < ranges.Count; i++) 
			{
				if (ranges[i].Range.Start < topRange.Range.Start)
					topRange = ranges[i];
			}
			
			return topRange;
		}
		#endregion
		#region SelectFirstReplacement
		/// <summary>
		/// Activates the file if needed, moves the caret to the range, and scrolls it into view
		/// only when the line ten below the range end is not visible; then it selects the range so
		/// the first inserted value can be edited.
		/// </summary>
		private void SelectFirstReplacement(FileSourceRangeCollection ranges)
		{
			if (ranges == null || ranges.Count == 0)
				return;

			FileSourceRangeCollection changedFile = GetNearestFileRanges(ranges);
			if (changedFile == null)
				return;

			FileSourceRange topRange = GetTopRange(changedFile);
			if (topRange == null || topRange.Range.IsEmpty)
				return;

			if (SolriNex.Documents.ActiveFileName != topRange.File.Name)
				SolriNex.File.Activate(topRange.File.Name);

			SourceRange range = topRange.Range;
			int linesDown = 10;
			TextView textView = SolriNex.Documents.ActiveTextView;
			if (textView == null) 
				return;

			textView.Caret.MoveTo(topRange.Range.Start);
			if (!textView.Lines.InView(range.End.Line + linesDown))
				textView.MakeVisible(range);
			textView.Selection.Set(range);
		}
		#endregion

		#region SetupLinks
		/// <summary>
		/// Links all inserted argument values so editing one edits the rest.
		/// IdentifierAndDelimiters is used only when every value is identical.
		/// </summary>
		private void SetupLinks(FileSourceRangeCollection linkRanges, bool replacementsAreDifferent)
		{
			if (linkRanges == null || linkRanges.Count == 0)
				return;
			
   		    IMultiDocumentLinkedIdentifierContainter links = SolriNex.LinkedIdentifiers.NewMultiDocumentContainer();
			if (replacementsAreDifferent)
				links.AddRange(linkRanges, LinkType.IdentifierOrigin, Propagation.IdentifierOnly);
			else
				// All replacements are identical, sync them as well.
				links.AddRange(linkRanges, LinkType.IdentifierOrigin, Propagation.IdentifierAndDelimiters);

			SolriNex.LinkedIdentifiers.Invalidate(_TextDocument);
			SelectFirstReplacement(linkRanges);
		}
		#endregion
		#region MakeReferenceReplacement
		/// <summary>
		/// The active method is taken before any edits so its doc comment can be updated
		/// afterwards; when there are no references to change, only the doc comment is updated.
		/// </summary>
		private void MakeReferenceReplacement(Method method)
		{
			if (method == null)
				return;
			
			Method activeMethod = GetActiveMethod(SolriNex.Source.Active);
			bool replacementsAreDifferent;
			FileChangeCollection replacements = SetupReplacements(method, out replacementsAreDifferent);
			if (replacements == null || replacements.Count == 0)
			{
				InsertXmlDocComment(activeMethod);
				return;
			}

			// Drops a bookmark at the end of the name field before the call sites are edited.
			if (!_ParamPoint.IsEmpty)
				SolriNex.Markers.Drop(TextDocument, _ParamPoint, MarkerStyle.Bookmark, 0, false, true);

			try
			{
				FileSourceRangeCollection ranges = SolriNex.File.ApplyChanges(replacements, false);
				FileSourceRangeCollection linkRanges = ranges.GetRangesFromData();
			
				SetupLinks(linkRanges, replacementsAreDifferent);
			
				InsertXmlDocComment(activeMethod);
			}
			finally
			{
				replacements = null;
			}
		}

		/// <summary>
		/// Same inject, change, remove pattern as ChangePrototypeOrImplementation, but it searches
		/// for references of the saved prototype clone.
		/// </summary>
		private void ReplaceReferences()
		{
			if (_InitialPrototype == null)
				return;

			SolriNex.Source.ParseIfTextChanged();

			if (!InjectMethod(_InitialPrototype))
				return;

			try
			{
			MakeReferenceReplacement(_InitialPrototype);
		}
			finally
			{
				RemoveMethod(_InitialPrototype);
			}
		}
		#endregion
		#region IsNameField
		private bool IsNameField(TextField field)
		{
			if (field == null)
				return false;

			return field.Description == STR_Step2Message;
		}
		#endregion
		#region IsTypeField
		private bool IsTypeField(TextField field)
		{
			if (field == null)
				return false;

			return field.Description == STR_Step1Message;
		}
		#endregion
		#region InitializeParamType
		/// <summary>
		/// _ParamType keeps the raw field text, while _SpecifiedType is stored without line breaks,
		/// so "List&lt;int&gt;\r\n" becomes "List&lt;int&gt;" for the next default.
		/// </summary>
		private void InitializeParamType(TextField textField)
		{
			if (textField == null)
				return;

			_ParamType = GetFieldText(textField);
			_SpecifiedType = _ParamType;
			if (!SolriNex.StrUtil.IsNullOrEmpty(_SpecifiedType)) 
			{
				_SpecifiedType = _SpecifiedType.Replace("\r", string.Empty);
				_SpecifiedType = _SpecifiedType.Replace("\n", string.Empty);
			}
		}
		#endregion
		#region InitializeParamName
		/// <summary>
		/// The field's end is recorded as _ParamPoint, where MakeReferenceReplacement later drops
		/// its bookmark.
		/// </summary>
		private void InitializeParamName(TextField textField)
		{
			if (textField == null)
				return;

			_ParamPoint = textField.End;
			_ParamName = GetFieldText(textField);
		}
		#endregion
		#region GetDataFromField
		/// <summary>
		/// Fields other than the two parameter fields are ignored.
		/// </summary>
		private void GetDataFromField(TextField field)
		{
			if (IsNameField(field))
				InitializeParamName(field);
			else if (IsTypeField(field))
				InitializeParamType(field);
		}
		#endregion

		#region ActivateRefactoring
		private void ActivateRefactoring()
		{
			rpIntroduceParameter.Activate();
		}
		#endregion
		#region DeactivateRefactoring
		private void DeactivateRefactoring()
		{
			rpIntroduceParameter.Deactivate();
		}
		#endregion

		#region CancelRefactoring
		/// <summary>
		/// Order matters: the watcher is detached first, then the fields are cleared, then state is
		/// reset, the provider deactivated and the session events removed; the cancel feedback
		/// appears only on request.
		/// </summary>
		private void CancelRefactoring(bool displayFeedback)
		{
			StopWatchingForTextChanges();
			ClearAllFields();
			StopRefactoring();
			if (displayFeedback)
			bfCancelled.Show();
		}
		#endregion
		#region StopRefactoring
		/// <summary>
		/// Shared tail of cancel; EventNexus_AllTextFieldsCommitted does the equivalent steps
		/// itself, in a different order.
		/// </summary>
		private void StopRefactoring()
		{
			ClearVariables();
			DeactivateRefactoring();
			UnsubscribeEvents();
		}
		#endregion
		#region ApplyRefactoring
		/// <summary>
		/// GetParameterPoint must run before IntroduceParameter, because it sets _ParamIndex and
		/// _ParameterLocation, which GetParameterExpansion reads. Failures are logged and leave the
		/// session active without an expansion.
		/// </summary>
		private void ApplyRefactoring(TextDocument document, Method method, SourcePoint caretPos)
		{
			if (document == null)
			{
				Log.SendErrorWithStackTrace("Active document is null.");
				return;
			}

			if (method == null)
			{
				Log.SendErrorWithStackTrace("Active method is null.");
				return;
			}

			SourcePoint parameterPoint = GetParameterPoint(method, caretPos);
			if (parameterPoint.IsEmpty)
			{
				Log.SendErrorWithStackTrace("Can't get a point for the new parameter.");
				return;
			}
			
			SaveMethod(method);
			IntroduceParameter(document, method, parameterPoint);
		}
		#endregion

		#region ClearVariables
		/// <summary>
		/// Leaves _SpecifiedType, _ParamPoint and _ParameterLocation unchanged; _ParamIndex becomes
		/// -1.
		/// </summary>
		private void ClearVariables()
		{
			_InitialMethod = null;
			_InitialPrototype = null;

			_TextDocument = null;
			_AppliedTextDocument = null;

			_ParamIndex = -1;
			_ParamName = string.Empty;
			_ParamType = string.Empty;
		}
		#endregion

		#region Undo
		/// <summary>
		/// Marks where this session's edits start in the undo stack; RollbackUndoStackToMarkerUnit
		/// undoes back to this point.
		/// </summary>
		private void AddMarkerUnitToUndoStack(TextDocument document)
		{
			SolriNex.UndoStack.Add(document, new StartAddParameterUndoUnit());			
		}

		/// <summary>
		/// Saves the active view's selection, undoes back to the first action in GetUndoActions
		/// order whose unit is the marker, then restores the selection even if the undo throws. The
		/// flag keeps nested calls and EventNexus_TextBufferChanging out while this runs.
		/// </summary>
		private void RollbackUndoStackToMarkerUnit(ITextBuffer buffer)
		{
			if (_RollingBackUndoStack)
				return;
			if (buffer == null)
				return;

			_RollingBackUndoStack = true;
			try
			{
				ISavedSelection activeSelection = null;
				try
				{
					TextView activeView = SolriNex.TextViews.Active;
					if (activeView != null)
						activeSelection = activeView.Selection.Save();
					IUndoManager undoManager = buffer.UndoManager;
					IUndoRedoAction markerUndoAction = null;
					IUndoRedoAction[] undoStack = undoManager.GetUndoActions();
					foreach (IUndoRedoAction undoAction in undoStack)
					{
						if (undoAction.UndoUnit is StartAddParameterUndoUnit)
						{
							markerUndoAction = undoAction;
							break;
						}
					}
					undoManager.Undo(markerUndoAction);
				}
				finally
				{
					if (activeSelection != null)
						activeSelection.Restore();
				}
			}
			finally
			{
				_RollingBackUndoStack = false;
			}
		}
		
		/// <summary>
		/// Started once the caret leaves both fields; from then on any edit to the recorded buffer
		/// ends the session.
		/// </summary>
		private void StartWatchingForTextChanges()
		{
			if (_WatchingForTextChanges)
				return;

			EventNexus.TextBufferChanging += new TextBufferChangingEventHandler(EventNexus_TextBufferChanging);
			EventNexus.TextBufferRemoved += new TextBufferRemovedEventHandler(EventNexus_TextBufferRemoved);
			EventNexus.CaretMoved += new CaretMovedEventHandler(EventNexus_CaretMoved);
			_WatchedTextBuffer = SolriNex.TextBuffers.Active;
			_WatchingForTextChanges = true;
		}

		/// <summary>
		/// Safe to call repeatedly; the flag makes the second call a no-op.
		/// </summary>
		private void StopWatchingForTextChanges()
		{
			if (!_WatchingForTextChanges)
				return;
			EventNexus.CaretMoved -= new CaretMovedEventHandler(EventNexus_CaretMoved);
			EventNexus.TextBufferRemoved -= new TextBufferRemovedEventHandler(EventNexus_TextBufferRemoved);
			EventNexus.TextBufferChanging -= new TextBufferChangingEventHandler(EventNexus_TextBufferChanging);
			_WatchedTextBuffer = null;
			_WatchingForTextChanges = false;
		}
		#endregion

		#region Public Properties

		#region TextDocument property
		/// <summary>
		/// Lazily caches the active document for the rest of the session; ClearVariables drops the
		/// cache.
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
		#endregion

		#region Resolver property
		/// <summary>
		/// Created once per plug-in instance and reused across sessions.
		/// </summary>
		private SourceTreeResolver Resolver
		{
			get
			{
				if (_Resolver == null)
					_Resolver = new SourceTreeResolver(new SourceTreeResolverOptions());

				return _Resolver;
			}
		}
		#endregion
		
		#region Options property
		private void LoadOptions()
		{
			// Options are read from the "Editor\\Refactoring" storage path under "Add Parameter".
			_Options = AddParameterOptions.LoadFrom(new DecoupledStorage("Editor\\Refactoring", "Add Parameter"));
		}

		private AddParameterOptions Options
		{
			get
			{
				if (_Options == null)
					LoadOptions();
				return _Options;
			}
		}
		#endregion

		#endregion

		#region Refactoring Provider Handlers

		#region CheckAvailability
		private void rpIntroduceParameter_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
		{
			ea.Availability = GetAvailability(ea);
		}		
		#endregion
		#region Apply
		/// <summary>
		/// Clears leftovers from any earlier session, activates the provider, and pushes the marker
		/// before opening the compound action, so a rollback to the marker removes everything this
		/// session inserts. On an exception the provider is deactivated and the action aborted
		/// before the exception is rethrown.
		/// </summary>
		private void rpIntroduceParameter_Apply(object sender, ApplyRefactoringEventArgs ea)
		{
			ClearVariables();

			ActivateRefactoring();
			_AppliedTextDocument = ea.TextDocument;
			
			AddMarkerUnitToUndoStack(_AppliedTextDocument);

			ICompoundAction compoundAction = _AppliedTextDocument.NewCompoundAction(rpIntroduceParameter.DisplayName, true);
			try
			{
				ApplyRefactoring(_AppliedTextDocument, GetActiveMethod(ea.Element), ea.Caret);
			}
			catch
			{
				DeactivateRefactoring();
				compoundAction.Abort();
				throw;
			}
			finally
			{
				compoundAction.Close();
			}
		}
		#endregion
		#endregion
		#region Event Nexus Handlers
		/// <summary>
		/// The user's own undo is cancelled and replaced by a rollback to the marker, which ends
		/// the session with the cancel feedback.
		/// </summary>
		private void EventNexus_UndoActionExecuting(UndoRedoActionExecutingEventArgs ea)
		{
			ea.Cancel = true;
			RollbackUndoStackToMarkerUnit(_AppliedTextDocument);
			CancelRefactoring(true);
		}
		/// <summary>
		/// A user edit in the watched buffer is cancelled here and replayed after the rollback.
		/// BeginInvoke queues that work to run after this notification returns rather than changing
		/// the buffer inside its own changing event.
		/// </summary>
		private void EventNexus_TextBufferChanging(TextBufferChangingEventArgs ea)
		{
			if (_RollingBackUndoStack)
				return;

			if (ea.TextBuffer != _WatchedTextBuffer)
				return;

			TextView activeView = SolriNex.TextViews.Active;
			if (activeView == null)
				return;

			ea.Cancel = true;
			activeView.BeginInvoke(new TextBufferChangingEventHandler(CancelAndInsertTextChange), ea);
			return;
		}

		/// <summary>
		/// After rolling back and cancelling, the original deletion and insertion are re-applied,
		/// so the keystroke that ended the session is kept as an ordinary edit.
		/// </summary>
		void CancelAndInsertTextChange(TextBufferChangingEventArgs ea)
		{
			RollbackUndoStackToMarkerUnit(_WatchedTextBuffer);
			CancelRefactoring(true);
			ea.TextBuffer.SetText(ea.DeletionRange, ea.NewText);
		}


		/// <summary>
		/// Removing a buffer ends the session silently.
		/// </summary>
		private void EventNexus_TextBufferRemoved(TextBufferRemovedEventArgs ea)
		{
			CancelRefactoring(false);
		}
		/// <summary>
		/// Returning the caret into either parameter field stops the watcher, so typing there
		/// counts as field editing and does not cancel.
		/// </summary>
		private void EventNexus_CaretMoved(CaretMovedEventArgs ea)
		{
			DevExpress.SolriNex.Core.CaretPosition newPosition = ea.NewPosition;
			if (newPosition == null)
				return;
			TextDocument document = newPosition.TextDocument;
			if (document == null)
				return;
			TextField textField = document.TextFields.GetFieldAt(newPosition.SourcePoint);
			if (textField == null)
				return;
			if (IsNameField(textField) ||  IsTypeField(textField))
				StopWatchingForTextChanges();
		}

		#region EventNexus_TextField* / TextField{
		/// <summary>
		/// Committing a field records its text without changing any state of the session.
		/// </summary>
		private void EventNexus_TextFieldCommitted(TextFieldEventArgs ea)
		{
			GetDataFromField(ea.TextField);
		}
		
		/// <summary>
		/// If the caret moved into the other parameter field, that field's text is selected; if it
		/// left both fields, the change watcher starts.
		/// </summary>
		private void EventNexus_TextFieldDeactivated(TextFieldEventArgs ea)
		{
			GetDataFromField(ea.TextField);

			TextView activeView = SolriNex.Documents.ActiveTextView;
			TextField textField = TextDocument.TextFields.GetFieldAt(activeView.Caret.SourcePoint);
			if (IsNameField(textField) || IsTypeField(textField))
				activeView.Selection.Set(textField.Range);
			else
				StartWatchingForTextChanges();
		}
		/// <summary>
		/// Deleting either parameter field makes the session impossible to finish, so it is
		/// cancelled without feedback.
		/// </summary>
		private void EventNexus_TextFieldDeleted(TextFieldEventArgs ea)
		{
			TextField textField = ea.TextField;
			if (textField == null)
				return;
			
			if (IsNameField(textField) || IsTypeField(textField))
					CancelRefactoring(false);
		}

		#endregion
		/// <summary>
		/// Finishes the session: the parameter text is read from the re-parsed method, the
		/// expansion is rolled back to the marker, and the same text is re-inserted inside a
		/// multi-file compound action together with the prototype or implementation change and the
		/// call-site changes.
		/// </summary>
		private void EventNexus_AllTextFieldsCommitted(EventArgs ea)
		{
			DeactivateRefactoring();
			UnsubscribeEvents();
			StopWatchingForTextChanges();

			ITextBuffer textBuffer = SolriNex.TextBuffers.Active;
			if (textBuffer == null)
				return;
            
			string paramText = string.Empty;
			// Must run before ChangePrototypeOrImplementation, because InjectMethod collapses
			// _InitialMethod's range, which this method uses to find the method.
			SourceRange parmameterDeleteRange = GetParameterDeleteRange();
			if (!parmameterDeleteRange.IsEmpty)
			{
				paramText = textBuffer.GetText(parmameterDeleteRange);
				// Rollback happens only when a range was found; otherwise the expansion text stays
				// as typed.
				RollbackUndoStackToMarkerUnit(textBuffer);
			}

			ICompoundAction compoundAction = SolriNex.TextBuffers.NewMultiFileCompoundAction(rpIntroduceParameter.DisplayName, true);
			try
			{
				SolriNex.UndoStack.Add(new FileActivateUndoUnit(textBuffer.FullName));
				if (!parmameterDeleteRange.IsEmpty)
					textBuffer.SetText(parmameterDeleteRange.Start, parmameterDeleteRange.Start, paramText);
				ChangePrototypeOrImplementation();
				ReplaceReferences();
			}
			finally
			{
				compoundAction.Close();
				// Runs even if a change throws, so the next session starts from cleared state.
				ClearVariables();
			}
		}

		private void EventNexus_BeforeTemplateExpand(BeforeTemplateExpandEventArgs ea)
		{
		}
		/// <summary>
		/// While this provider is active, all template expansions are cancelled. Only when the last
		/// active field is the type field is the expansion re-enabled, the field text replaced with
		/// the "Get" string entry, and the field accepted.
		/// </summary>
		private void EventNexus_ProcessTemplateExpansion(ProcessTemplateExpansionEventArgs ea)
		{
			if (rpIntroduceParameter == null || SolriNex.Refactoring.Active != rpIntroduceParameter)
				return;

			ea.CancelExpansion = true;
			ea.Handled = true;

			string strNewName = SolriNex.Strings.Get("Get", "Type");
			if (SolriNex.StrUtil.IsNullOrEmpty(strNewName))
				return;

			TextField textField = TextDocument.LastActiveField;
			if (textField == null)
				return;

			if (!IsTypeField(textField))
				return;

			ea.CancelExpansion = false;
			TextDocument.SetText(textField.Range, strNewName);
			SolriNex.Command.Execute("FieldAccept");
		}
		/// <summary>
		/// Supplies the type for auto-declaration: the type field's current text, or, in the name
		/// field, the type already committed; UseArgs is set only for a non-empty type.
		/// </summary>
		private void EventNexus_GetAutoDeclareInfo(AutoDeclareInfoEventArgs ea)
		{
			if (rpIntroduceParameter == null || SolriNex.Refactoring.Active != rpIntroduceParameter) 
				return;
			
			TextField textField = TextDocument.LastActiveField;
			if (textField == null)
				return;

			if (IsTypeField(textField))
			{
				string typeStr = TextDocument.GetText(textField.Range);
				ea.Type = typeStr;
				ea.UseArgs = !SolriNex.StrUtil.IsNullOrEmpty(typeStr);
			}

			if (IsNameField(textField))
			{
				ea.Type = _ParamType;
				ea.UseArgs = !SolriNex.StrUtil.IsNullOrEmpty(_ParamType);
			}
		}
		/// <summary>
		/// Replaces the default auto-declare behaviour. From the type field it accepts the field
		/// and, if focus lands in the name field, fills in and selects the suggested name; from the
		/// name field it fills that field directly.
		/// </summary>
		private void EventNexus_BeforeAutoDeclare(BeforeAutoDeclareEventArgs ea)
		{
			if (rpIntroduceParameter == null || SolriNex.Refactoring.Active != rpIntroduceParameter) 
				return;

			ea.Cancel = true;

			TextField textField = TextDocument.LastActiveField;
			if (null == textField)
				return;

			if (IsTypeField(textField))
			{
				SolriNex.Command.Execute("FieldAccept");
				textField = TextDocument.LastActiveField;
				if (!IsNameField(textField))
					return;
				SourceRange range = TextDocument.SetText(textField.Range, ea.SuggestedName);
				TextDocument.SelectText(range);
			}
			else if (IsNameField(textField))
			{
				SourceRange range = TextDocument.SetText(textField.Range, ea.SuggestedName);
				TextDocument.SelectText(range);
			}
		}
		#endregion

		#region EventNexus_PrepareRefactoringPreview & EventNexus_HideRefactoringPreview

		/// <summary>
		/// Any earlier preview window is hidden before a new one is placed at _ParamPoint.
		/// </summary>
		private void CreateCodePreviewWindow(PrepareRefactoringPreviewEventArgs ea, string paramCode)
		{
			if (_PreviewWindow != null)
				_PreviewWindow.HidePreview();
			_PreviewWindow = new CodePreviewWindow(ea.TextView, _ParamPoint);
			_PreviewWindow.AddCode(paramCode);
			_PreviewWindow.ShowPreview();
		}

		/// <summary>
		/// GetParameterPoint also overwrites _ParamIndex and _ParameterLocation here; that is
		/// harmless because ApplyRefactoring computes them again. The paint handler is attached at
		/// most once while previews are shown.
		/// </summary>
		private void rpIntroduceParameter_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea)
		{
			Method method = GetActiveMethod(ea.Element);
			if (method == null)
				return;

			_ParamPoint = GetParameterPoint(method, ea.Caret);

			Param param = new Param(GetParameterType(method), GetParameterName(method));
			string paramCode = SolriNex.Language.GenerateElement(param);
			paramCode = SolriNex.StrUtil.RemoveLastLineTerminator(paramCode);
				
			if (!_HandlingEditorForegroundPaint)
			{
				_HandlingEditorForegroundPaint = true;
				EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
			}
			InvalidatePreviews(ea);
			CreateCodePreviewWindow(ea, paramCode);
		}

		/// <summary>
		/// Also invalidates the marker area so the painted insert symbol disappears.
		/// </summary>
		private void rpIntroduceParameter_HidePreview(object sender, HideRefactoringPreviewEventArgs ea)
		{
			if (_PreviewWindow != null)
			{
				_PreviewWindow.HidePreview();
				_PreviewWindow = null;
			}
			
			if (_HandlingEditorForegroundPaint)
			{
				_HandlingEditorForegroundPaint = false;
				EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
			}
			InvalidatePreviews(ea);
		}
		
		/// <summary>
		/// Repaints the area around _ParamPoint, enlarged on every side by two space widths
		/// horizontally and one line height vertically. With a space width of 7 and a line height
		/// of 16, the rectangle grows by 28 pixels in width and 32 in height.
		/// </summary>
		private void InvalidatePreviews(RefactoringPreviewEventArgs ea)
		{
			int horizontalInflate = ea.TextView.SpaceWidth * 2;
			int verticalInflate = ea.TextView.LineHeight;

			Rectangle bounds = ea.TextView.GetRectangleFromRange(new SourceRange(_ParamPoint, _ParamPoint));
			bounds.Inflate(horizontalInflate, verticalInflate);
			ea.TextView.Invalidate(bounds);
		}

		/// <summary>
		/// Draws the insert marker at _ParamPoint on every foreground paint; the painter is
		/// disposed after each use.
		/// </summary>
		private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea)
		{
			using (InsertSymbol symbolPainter = new InsertSymbol())
			{
				symbolPainter.TextView = ea.TextView;
				symbolPainter.FillColor = RefactorColors.InsertSymbol;
				symbolPainter.Point = _ParamPoint;
				symbolPainter.Paint(ea.Graphics);
			}
		}
		#endregion

		/// <summary>
		/// Closing a document cancels only a session owned by this provider.
		/// </summary>
		private void AddParameterPlugIn_DocumentClosing(DocumentEventArgs ea)
		{
			if (SolriNex.Refactoring.Active == rpIntroduceParameter)
				CancelRefactoring(false);
		}

		/// <summary>
		/// The remembered type is specific to the language it was typed in, so a language change
		/// clears it and the next expansion falls back to the language's object type.
		/// </summary>
		private void AddParameterPlugIn_DocumentLanguageChanged(DocumentLanguageChangedEventArgs ea)
		{
			_SpecifiedType = null;
		}

		private void AddParameterPlugIn_CommandExecuting(CommandExecutingEventArgs ea)
		{
		}

		/// <summary>
		/// On the first activation of the name field in a session, when a non-built-in type is
		/// already known, the field is filled with a name built from the "FormatLocalName" entry
		/// and that type, made unique inside the active member.
		/// </summary>
		private void EventNexus_TextFieldActivated(TextFieldEventArgs ea)
		{
			TextField textField = ea.TextField;
			if (textField == null)
				return;
			if (_ParamNameWasSet)
				return;
			if (IsNameField(textField) && !SolriNex.StrUtil.IsNullOrEmpty(_ParamType) && !SolriNex.Language.IsBuiltInType(_ParamType)) 
			{
				_ParamNameWasSet = true;
				string paramName = SolriNex.Strings.Get("FormatLocalName", _ParamType);
				LanguageElement member = SolriNex.Source.ActiveMember;
				paramName = NameCollision.GetUniqueNameInsideScope(member, paramName);
				TextDocument.SetText(textField.Range, paramName);
			}
		}
	}
    }
