/*
 * Takes the method call, member reference or constructor call at the caret and finds its
 * declaration. It then moves the caret to the declaration's first statement and runs the debugger
 * to that point. The action and a toolbar button both lead into Execute, and the action is shown
 * only while the debugger is in break mode. Helpers can also set breakpoints marked with a tag
 * string on a member, on a property or event accessor, and on overrides. The break-mode and
 * caret-moved handlers delete all tagged breakpoints once execution stops on one of them.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Menus;
using DevExpress.SolriNex.Diagnostics;

using BreakPoints = EnvDTE.Breakpoints;
using BreakPoint  = EnvDTE.Breakpoint;

namespace CR_StepIntoMember {
	/// <summary>
	/// Which accessor of a property or event a breakpoint goes on; None means the member body
	/// itself.
	/// </summary>
	public enum Accessor { None, Getter, Setter, Adder, Remover }

	public partial class StepIntoMemberPlugIn : StandardPlugIn {
		#region Private Data
		/// <summary>
		/// Written to the Tag of every breakpoint this code adds, so LandedOnOurBreakpoint and
		/// RemoveCustomBreakpoints can tell them apart from the user's breakpoints.
		/// </summary>
		const string STR_StepIntoMember = "$StepIntoMember$";
		/// <summary>
		/// Guid and ID of the debugger command that the menu-positioning handler searches for, so
		/// it can place this action next to that command.
		/// </summary>
		const string STR_DebugStepIntoGuid = @"{5EFC7975-14BC-11CF-9B2B-00AA00573819}";
		const int INT_DebugStepIntoID = 248;

		private DevExpress.SolriNex.Core.Action actStepIntoMember;
		private BigFeedback bgAmbiguous;
		private BigFeedback bgMemberNotFound;
		private BigFeedback bgDestinationNotFound;
		private IContainer components = null; // Required by designer

		/// <summary>
		/// Checked by RemoveCustomBreakpoints, the break-mode handler and Execute's fallback;
		/// RemoveCustomBreakpoints clears it.
		/// </summary>
		bool _WeHaveCustomBreakpoints;
		/// <summary>
		/// Set on entering break mode while tagged breakpoints exist, which allows exactly one more
		/// check on the next caret move.
		/// </summary>
		bool _WaitingForCaretMove;
		bool _ShowOnToolbar;
		/// <summary>
		/// Stays null when the menus or the Visualize toolbar are absent.
		/// </summary>
		IMenuButton _VisualizeButton;
		#endregion
		public StepIntoMemberPlugIn() {
			InitializeComponent();
		}
		public override void InitializePlugIn() {
			base.InitializePlugIn();
			CreateVisualizeButton();
		}
		public override void FinalizePlugIn() {
			base.FinalizePlugIn();
		}

		// Required by designer
		private void InitializeComponent() {
			components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StepIntoMemberPlugIn));
			this.actStepIntoMember = new DevExpress.SolriNex.Core.Action(this.components);
			this.bgAmbiguous = new DevExpress.SolriNex.Core.BigFeedback(this.components);
			this.bgMemberNotFound = new DevExpress.SolriNex.Core.BigFeedback(this.components);
			this.bgDestinationNotFound = new DevExpress.SolriNex.Core.BigFeedback(this.components);
			((System.ComponentModel.ISupportInitialize)(this.actStepIntoMember)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// actStepIntoMember
			// 
			this.actStepIntoMember.ActionName = "StepIntoMember";
			this.actStepIntoMember.ButtonText = "Step Into Member";
			this.actStepIntoMember.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
			this.actStepIntoMember.Description = "Steps into the member at the caret.";
			this.actStepIntoMember.Image = ((System.Drawing.Bitmap)(resources.GetObject("actStepIntoMember.Image")));
			this.actStepIntoMember.ImageBackColor = System.Drawing.Color.FromArgb(0, 254, 0);
			this.actStepIntoMember.Position = -1;
			this.actStepIntoMember.RegisterInVS = true;
			this.actStepIntoMember.RegisterMenuButton = false;
			this.actStepIntoMember.BeforeQueryStatus += new DevExpress.SolriNex.Core.QueryStatusEventHandler(this.actStepIntoMember_BeforeQueryStatus);
			this.actStepIntoMember.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actStepIntoMember_Execute);
			this.actStepIntoMember.PositionMenuButton += new DevExpress.SolriNex.Core.PositionMenuButtonEventHandler(this.actStepIntoMember_PositionMenuButton);
			// 
			// bgAmbiguous
			// 
			this.bgAmbiguous.Text = "Ambiguous \r\nMember \r\nReference";
			// 
			// bgMemberNotFound
			// 
			this.bgMemberNotFound.Text = "Member Code \r\nNot Found";
			this.bgDestinationNotFound.Text = "Target\r\nStatement \r\nNot Found";
			this.CaretMoved += new DevExpress.SolriNex.Core.CaretMovedEventHandler(this.StepIntoMemberPlugIn_CaretMoved);
			this.DebuggerEnterBreakMode += new DevExpress.SolriNex.Core.DebuggerEnterBreakModeHandler(this.StepIntoMemberPlugIn_DebuggerEnterBreakMode);
			((System.ComponentModel.ISupportInitialize)(this.actStepIntoMember)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}

		/// <summary>
		/// True only when the reference's range equals the left side of its nearest enclosing
		/// assignment. For example, P in `P = 5` gives true, but P in `x = P` gives false.
		/// </summary>
		bool ReferenceIsAssigned(ElementReferenceExpression reference) {
			if(reference == null)
				return false;
			Assignment assign = reference.GetParent(LanguageElementType.Assignment) as Assignment;
			if(assign == null)
				return false;

			Expression left = assign.LeftSide;
			if(left == null)
				return false;
			return left.Range == reference.Range;
		}
		/// <summary>
		/// Matches the type name in `new Foo(1)`: a type reference whose direct parent is an object
		/// creation.
		/// </summary>
		bool IsConstructorCall(LanguageElement active) {
			return (active is TypeReferenceExpression) && (active.Parent is ObjectCreationExpression);
		}
		/// <summary>
		/// Null or any other kind of element makes Execute return without doing anything.
		/// </summary>
		bool IsValidActiveElement(LanguageElement active){
			if(active == null)
				return false;
			return active is ElementReferenceExpression || active is MethodCallExpression || active is MethodCall
				|| active is MethodReferenceExpression || IsConstructorCall(active);
		}

		bool IsValidMemberElement(IElement declaration) {
			return declaration != null && (declaration is IMethodElement || declaration is IPropertyElement || declaration is IEventElement);
		}
		/// <summary>
		/// Every accessor other than Setter, None included, yields the getter.
		/// </summary>
		IElement GetPropertyAccessor(IPropertyElement declaration, Accessor accessor) {
			if(declaration == null)
				return null;
			return accessor == Accessor.Setter ? declaration.SetMethod : declaration.GetMethod;
		}
		/// <summary>
		/// True when the nearest enclosing assignment uses +=, as in `Click += handler`. Any other
		/// operator, or no enclosing assignment, gives false.
		/// </summary>
		bool EventIsAdded(ElementReferenceExpression reference) {
			Assignment assign = reference.GetParent(LanguageElementType.Assignment) as Assignment;
			if(assign == null)
				return false;
			return assign.AssignmentOperator == AssignmentOperatorType.PlusEquals;
		}
		/// <summary>
		/// Every accessor other than Remover yields the add accessor.
		/// </summary>
		IElement GetEventAccessor(IEventElement declaration, Accessor accessor) {
			if(declaration == null)
				return null;
			return accessor == Accessor.Remover ? declaration.RemoveMethod : declaration.AddMethod;
		}
		void SetBreakpointForElement(IElement element) {
			SetBreakpointForElement(element, Accessor.None);
		}
		/// <summary>
		/// Adds an unconditional breakpoint with no hit count at the start of the element's first
		/// statement, in the element's file. An element without child nodes gets no breakpoint.
		/// Every breakpoint returned by Add is tagged so it can be deleted later.
		/// </summary>
		void SetBreakpointForElement(LanguageElement languageElement) {
			SourcePoint destinationPoint = GetDestinationPoint(languageElement);
			if(destinationPoint.IsEmpty)
				return;

			BreakPoints breakPoints = SolriNex.ApplicationObject.Debugger.Breakpoints;
			BreakPoints addedBreakPoints = breakPoints.Add("", 
				languageElement.FileNode.Name, 
				destinationPoint.Line, 
				destinationPoint.Offset, 
				"", 
				EnvDTE.dbgBreakpointConditionType.dbgBreakpointConditionTypeWhenTrue, 
				"", 
				"", 
				0, 
				"", 
				0, 
				EnvDTE.dbgHitCountType.dbgHitCountTypeNone
				);
			foreach(BreakPoint breakPoint in addedBreakPoints)
				breakPoint.Tag = STR_StepIntoMember;
		}
		/// <summary>
		/// Converts the element to its parse-tree form, then swaps in the matching get/set or
		/// add/remove accessor; None keeps the member itself. If the member is not the kind the
		/// accessor needs, or has no such accessor, the result is null and no breakpoint is set.
		/// </summary>
		void SetBreakpointForElement(IElement element, Accessor accessor) {
			if(element == null)
				return;

			LanguageElement languageElement = LanguageElementRestorer.ConvertToLanguageElement(element);
			switch(accessor) {
				case Accessor.Getter: 
				case Accessor.Setter: 
					languageElement = GetPropertyAccessor(languageElement as IPropertyElement, accessor) as LanguageElement; 
					break;
				case Accessor.Adder:
				case Accessor.Remover: 
					languageElement = GetEventAccessor(languageElement as IEventElement, accessor) as LanguageElement; 
					break;
			}
			if(languageElement == null)
				return;
			SetBreakpointForElement(languageElement);
		}
		/// <summary>
		/// Resolves the member's base declaration, searches the active solution for its overrides
		/// and breaks on each one, plus the base when it is virtual. Properties use the requested
		/// accessor, while other members break on their body. When no overrides are found, nothing
		/// is set, not even on the base.
		/// </summary>
		void SetBreakpointsForAllOverrides(IMemberElement member, Accessor accessor) {
			IMemberElement baseMemberDecl = GetBaseMemberDeclaration(member);
			if(baseMemberDecl == null)
				return;

			SolutionElement solution = SolriNex.Source.ActiveSolution;
			IElementCollection overridenMembers; 
			if(member is IPropertyElement) {
				OverridenPropertySearcher overridePropertySearcher = new OverridenPropertySearcher(new SourceTreeResolver(new SourceTreeResolverOptions()));
				overridenMembers = overridePropertySearcher.Search(solution, baseMemberDecl);
			}
			else{
				OverridenMethodSearcher overridenMethodSearcher = new OverridenMethodSearcher(new SourceTreeResolver(new SourceTreeResolverOptions()));
				overridenMembers = overridenMethodSearcher.Search(solution, baseMemberDecl);
			}
			if(overridenMembers == null)
				return;
			int count = overridenMembers.Count;
			if(count == 0)
				return;
			
			IPropertyElement property = member as IPropertyElement;
			if(property != null) {
				if(baseMemberDecl.IsVirtual)
					SetBreakpointForElement(baseMemberDecl, accessor);
				for(int i = 0; i < count; i++) {
					IElement overridenProperty = overridenMembers[i];
					SetBreakpointForElement(overridenProperty, accessor);
				}
			}
			else {
				if(baseMemberDecl.IsVirtual)
					SetBreakpointForElement(baseMemberDecl);
				for(int i = 0; i < count; i++) {
					IElement overridenMethod = overridenMembers[i];
					SetBreakpointForElement(overridenMethod);
				}
			}
		}
		/// <summary>
		/// Accepts only a type reached through a constructor call, or a method, property or event
		/// declaration; anything else returns null. For a constructor call, the enclosing object
		/// creation is passed on so its arguments can select the constructor.
		/// </summary>
		LanguageElement GetDeclaration(LanguageElement active){
			IElement declaration = SolriNex.Source.GetDeclaration(active);
			LanguageElement statement;
			if(declaration is ITypeElement && IsConstructorCall(active))
			{
				statement = active.Parent;
			}
			else if(IsValidMemberElement(declaration))
			{
				statement = active;
			}
			else
			{
				return null;
			}
			Expression expression = statement as Expression;
			declaration = AdjustDeclaration(declaration, expression);
			return LanguageElementRestorer.ConvertToLanguageElement(declaration);
		}

		/// <summary>
		/// For an object creation the type's constructor that the arguments pick (the first that
		/// fits), else the type; any other declaration as it is.
		/// </summary>
		IElement AdjustDeclaration(IElement declaration, Expression expression) {
			IObjectCreationExpression creation = expression as IObjectCreationExpression;
			ITypeElement type = declaration as ITypeElement;
			if(creation == null || type == null)
				return declaration;
			IElementCollection constructors = new SourceTreeResolver(new SourceTreeResolverOptions()).FindConstructors(type, creation.Arguments);
			if(constructors == null || constructors.Count == 0)
				return declaration;
			return constructors[0];
		}
		/// <summary>
		/// Scans direct children in order and returns the first statement, initialized variable or
		/// constructor initializer. This way a `: base(x)` call comes before the constructor body.
		/// </summary>
		LanguageElement GetFirstStatement(LanguageElement declaration) {
			if(declaration == null)
				return null;
			foreach(LanguageElement statement in declaration.Nodes)
				if(statement is Statement || statement is InitializedVariable || statement is ConstructorInitializer)
					return statement;
			return null;
		}
		/// <summary>
		/// Empty when there is no declaration or it has no child nodes. Otherwise the result is the
		/// start of the first qualifying statement, or of the first child node if none qualifies.
		/// </summary>
		SourcePoint GetDestinationPoint(LanguageElement declaration) {
			if(declaration == null)
				return SourcePoint.Empty;
			if(declaration.NodeCount == 0)
				return SourcePoint.Empty;
			LanguageElement firstStatement = GetFirstStatement(declaration);
			if(firstStatement == null)
				firstStatement = (LanguageElement)declaration.Nodes[0];
			return firstStatement.Range.Start;
		}
		void MoveToDeclaration(LanguageElement declaration, SourcePoint destination) {
			if(declaration == null || destination.IsEmpty)
				return;
			// A disposed or unnamed document is reopened by its file node's name. Otherwise the
			// file is activated only if it is not already the active one.
			TextDocument textDocument = (TextDocument)declaration.Document;
			if(textDocument == null || textDocument.IsDisposed || SolriNex.StrUtil.IsNullOrEmpty(textDocument.FullName)) {
				SourceFile file = declaration.FileNode;
				if(file == null || SolriNex.StrUtil.IsNullOrEmpty(file.Name))
					return;
				SolriNex.File.Activate(file.Name);
			}
			else if(SolriNex.Documents.ActiveTextDocument != textDocument)
				SolriNex.File.Activate(textDocument.FullName);
			TextView activeView = SolriNex.Documents.ActiveTextView;
			if(activeView == null)
				return;
			// The caret goes to the destination, and the whole declaration range is scrolled into
			// view.
			activeView.Caret.MoveTo(destination);
			activeView.MakeVisible(declaration.Range);
		}
		/// <summary>
		/// Removes old tagged breakpoints, resolves the declaration, puts the caret on its first
		/// statement and runs the debugger to the cursor. If either lookup fails, a big feedback
		/// message is shown instead.
		/// </summary>
		void Execute(){
			LanguageElement active = SolriNex.Source.Active;
			if(!IsValidActiveElement(active))
				return;

			RemoveCustomBreakpoints();
			LanguageElement declaration = GetDeclaration(active);
			if(declaration == null)
			{
				if(_WeHaveCustomBreakpoints)
				{
					// when the declaration cannot be found we still need to step at least once into it
					// to trigger the breakpoints we have added i.e. we just "Start" and hope for the best
					SolriNex.Command.Execute("Debug.Start");
					return;
				}
				bgMemberNotFound.Show();
				return;
			}
			SourcePoint moveTo = GetDestinationPoint(declaration);
			if(moveTo.IsEmpty)
			{
				bgDestinationNotFound.Show();
				return;
			}
			MoveToDeclaration(declaration, moveTo);
			// Runs to the caret position that MoveToDeclaration just set.
			SolriNex.Command.Execute("Debug.RunToCursor");
		}
		/// <summary>
		/// Compares only the file and line with each tagged breakpoint, not the column, so any
		/// tagged breakpoint on the caret's line counts.
		/// </summary>
		bool LandedOnOurBreakpoint() {
			TextDocument activeDocument = SolriNex.Documents.ActiveTextDocument;
			if(activeDocument == null)
				return false;
			LanguageElement fileNode = activeDocument.FileNode;
			if(fileNode == null)
				return false;
			string fileName = fileNode.Name;
			SourcePoint caretSourcePoint = SolriNex.Caret.SourcePoint;
			int caretLine = caretSourcePoint.Line;
			
			BreakPoints breakPoints = SolriNex.ApplicationObject.Debugger.Breakpoints;
			foreach(BreakPoint breakPoint in breakPoints)
				if(breakPoint.FileLine == caretLine && breakPoint.Tag == STR_StepIntoMember && breakPoint.File == fileName)
					return true;
			return false;
		}
		/// <summary>
		/// The flag is cleared before deleting, so a second call returns at once. Only tagged
		/// breakpoints are deleted.
		/// </summary>
		void RemoveCustomBreakpoints() {
			if(!_WeHaveCustomBreakpoints)
				return;
			_WeHaveCustomBreakpoints = false;
			BreakPoints breakPoints = SolriNex.ApplicationObject.Debugger.Breakpoints;
			foreach(BreakPoint breakPoint in breakPoints)
				if(breakPoint.Tag == STR_StepIntoMember)
					breakPoint.Delete();
		}

		/// <summary>
		/// Adds a button that uses the action's text and image and starts a new group, then routes
		/// its clicks to Execute.
		/// </summary>
		private void CreateVisualizeButton(){
			if(SolriNex.Menus == null)
				return;
			if(SolriNex.Menus.VisualizeToolBar == null)
				return;
			_VisualizeButton = SolriNex.Menus.VisualizeToolBar.AddButton(actStepIntoMember.ButtonText, actStepIntoMember.Image);
			if(_VisualizeButton == null)
				return;
			_VisualizeButton.BeginGroup = true;
			_VisualizeButton.Click += new MenuButtonClickEventHandler(VisualizeButton_Click);
		}
		/// <summary>
		/// A member that is not an override is its own base. For an override, the resolver's base
		/// member is returned, or the member itself when it cannot be resolved.
		/// </summary>
		public static IMemberElement GetBaseMemberDeclaration(IMemberElement member) {
			if(!member.IsOverride)
				return member;
			SourceTreeResolverOptions options = new SourceTreeResolverOptions();
			SourceTreeResolver resolver = new SourceTreeResolver(options);
			IMemberElement baseMemberDecl = resolver.GetBaseMember(member);
			if(baseMemberDecl == null)
				return member;
			return baseMemberDecl;
		}
		/// <summary>
		/// If the caret is not yet on a tagged line at this point, the flag set here lets the next
		/// caret move check once more.
		/// </summary>
		private void StepIntoMemberPlugIn_DebuggerEnterBreakMode(DebuggerEnterBreakModeEventArgs ea) {
			_WaitingForCaretMove = _WeHaveCustomBreakpoints;
			if(_WeHaveCustomBreakpoints && LandedOnOurBreakpoint())
				RemoveCustomBreakpoints();
		}
		/// <summary>
		/// Checks only once per break; the flag is cleared whether or not a tagged breakpoint was
		/// hit.
		/// </summary>
		private void StepIntoMemberPlugIn_CaretMoved(CaretMovedEventArgs ea) {
			if(!_WaitingForCaretMove)
				return;
			if(LandedOnOurBreakpoint())
				RemoveCustomBreakpoints();
			_WaitingForCaretMove = false;
		}
		private void actStepIntoMember_PositionMenuButton(PositionMenuButtonEventArgs ea) {
			foreach(IMenuControl vsButton in ea.Container) {
				EnvDTE.Command vsCommand = vsButton.Command;
				if(vsCommand == null)
					continue;
				// Places the button just after the matching command and falls back to that
				// command's own index if the move fails. Only the first match is used.
				if(vsCommand.Guid == STR_DebugStepIntoGuid && vsCommand.ID == INT_DebugStepIntoID){
					try{
						int newIndex = vsButton.Index + 1;
						ea.Button.MoveTo(newIndex);
					}catch{
						ea.Button.MoveTo(vsButton.Index);
					}
					return;
				}
			}
		}
		/// <summary>
		/// The action is visible and enabled only in break mode; otherwise it is hidden and
		/// disabled.
		/// </summary>
		private void actStepIntoMember_BeforeQueryStatus(QueryStatusEventArgs ea) {
			if(SolriNex.Debugger.InBreakMode) {
				ea.Action.Invisible = false;
				ea.Action.Enabled = true;
			}
			else {
				ea.Action.Invisible = true;
				ea.Action.Enabled = false;
			}
		}
		/// <summary>
		/// The action and the toolbar button share the same Execute path.
		/// </summary>
		private void actStepIntoMember_Execute(ExecuteEventArgs ea) {
			Execute();
		}
		private void VisualizeButton_Click(object sender, MenuButtonClickEventArgs e){
			Execute();
		}
	}
}
