/*
 * Wraps one method in a MethodChanger so that its parameters, including the return parameter, can
 * be reordered in the editor, previewed as temporary edits and then committed. FromCaret or
 * FromMethod builds the MethodChanger and a detached, emptied copy of the starting method or its
 * prototype. Callers move the active parameter, call ChangeActiveMethodCode to show temporary
 * changes, and query hint points, overlays and animation descriptions. ApplyChanges then rewrites
 * a matching prototype or the first implementation before the MethodChanger commits the method
 * itself, and it records the new name link list. Most members return a default or do nothing once
 * ClearFields has set _MethodChanger to null.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Drawing;

using DevExpress.Refactor;
using DevExpress.Refactor.Core;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Extensions;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Diagnostics.General;
using Refactor_ReorderAttributes;

namespace Refactor_ReorderParams
	{
	public partial class ParamReorderRefactoring
		{
		/// <summary>
		/// Passed to ParamDeclaration.GetBasicDefaultReturnParamText to build the overlay text that
		/// PaintEmptyObjectType draws and RedrawEmptyReturnType clears.
		/// </summary>
		private const String STR_ObjectTypeText = "object";

		/// <summary>
		/// Copy of the method taken at creation and stripped of child nodes by
		/// PrepareInitialMethod; ClearFields sets it to null.
		/// </summary>
		private Method _InitialMethod = null;

		/// <summary>
		/// Source of all declaration and editor state used here; null after ClearFields, which
		/// turns most members into no-ops or default returns.
		/// </summary>
		private MethodChanger _MethodChanger = null;

		/// <summary>
		/// Set by SaveMethodNameLinkList after every ApplyChanges attempt; null when the
		/// declaration is not linked.
		/// </summary>
		private ILinkedIdentifierList _NewNameLinkList = null;

		/// <summary>
		/// Reset to zero by Initialize and incremented only after MethodChanger.ApplyChanges
		/// returns without throwing.
		/// </summary>
		private int _ApplyChangesCount = 0;

		#region Contructors

		private ParamReorderRefactoring()
			{
			Initialize();
			}

		private ParamReorderRefactoring(Method method)
			{
			Initialize(method);
			}

		#region Creators

		/// <summary>
		/// Returns null when there is no active method, so callers must check the result;
		/// Initialize queries the active method a second time.
		/// </summary>
		public static ParamReorderRefactoring FromCaret()
			{
			if (RefactorUtils.GetActiveMethod() == null)
				return null;

			return new ParamReorderRefactoring();
			}

		/// <summary>
		/// A null method yields null instead of a half-built refactoring.
		/// </summary>
		public static ParamReorderRefactoring FromMethod(Method method)
			{
			if (method == null)
				return null;

			return new ParamReorderRefactoring(method);
			}

		#endregion

		#region Initializing

		private void Initialize()
			{
			Initialize(RefactorUtils.GetActiveMethod());
			}

		private void Initialize(Method method)
			{
			// The MethodChanger works on the original method; the clone made next is kept
			// separately as InitialMethod.
			_MethodChanger = new MethodChanger(method);
			_ApplyChangesCount = 0;
			_InitialMethod = PrepareInitialMethod(method);
			}

		/// <summary>
		/// Deep-clones the method's attributes onto a clone whose parent is the method's file node.
		/// A qualified, non-interface method with a prototype is instead represented by a clone of
		/// that prototype, parented to the prototype's file node. In every case the clone then
		/// loses its child nodes.
		/// </summary>
		private Method PrepareInitialMethod(Method method)
			{
			Method cloneMethod = method.Clone() as Method;
			cloneMethod.SetParent(method.FileNode);

			if (method.Attributes != null)
				{
				NodeList attributeCopies = method.Attributes.DeepClone();
				for (int i = 0; i < attributeCopies.Count; i++)
					{
					DevExpress.SolriNex.StructuralParser.Attribute attribute = attributeCopies[i] as DevExpress.SolriNex.StructuralParser.Attribute;
					if (attribute != null)
						{
						cloneMethod.Attributes.Add(attribute);
						attribute.SetParent(cloneMethod);
						}
					}			
				}

			if (method.NameQualifier != null && method.ElementType != LanguageElementType.Interface)
				{
				Method methodPrototype = RefactorUtils.GetMethodPrototype(method);
				if (methodPrototype != null)
					{
					cloneMethod = methodPrototype.Clone() as Method;
					cloneMethod.SetParent(methodPrototype.FileNode);				
					}
				}			

			// Leaves only declaration-level data and points the range and name range at a nominal
			// 1,1 range, so the copy no longer refers to live editor text.
			cloneMethod.RemoveAllNodes();
			cloneMethod.SetRange(new SourceRange(1, 1));
			cloneMethod.NameRange = new SourceRange(1, 1);

			return cloneMethod;
			}

		#endregion

		private void SaveMethodNameLinkList()
			{
			// Cleared first so that a list from an earlier apply is not reported when the
			// declaration is no longer linked.
			_NewNameLinkList = null;
			if (_MethodChanger == null || !_MethodChanger.MethodDeclaration.IsLink ||
				_MethodChanger.MethodDeclaration.NameLinkList == null)
				return;

			_NewNameLinkList = _MethodChanger.CodeEditor.GetNewLinkList(_MethodChanger.MethodDeclaration.NameLinkList);			
			}

		#region Implementations

		#region Finders

		/// <summary>
		/// Converts implementation elements to language elements and keeps only the Method
		/// instances; returns null for null or empty input or an empty conversion, and an empty
		/// array when nothing converted is a Method.
		/// </summary>
		private Method[] GetMethods(IElementCollection implementations)
			{
			if (implementations == null || implementations.Count == 0)
				return null;

			LanguageElementCollection restoredImplementations = 
				LanguageElementRestorer.ConvertToLanguageElements (implementations);

			if (restoredImplementations == null || restoredImplementations.Count == 0)
				return null;

			LanguageElementCollection methods = new LanguageElementCollection();
			int impCount = restoredImplementations.Count;
			for (int i = 0; i < impCount; i++)
				{
				Method method = restoredImplementations[i] as Method;
				if (method != null)
					methods.Add(method);
				}			

			return methods.ToArray(typeof(Method)) as Method[];
			}

		#endregion

		#region Replacements

		/// <summary>
		/// Reads the new signature once from the active declaration, then applies it to each
		/// implementation through its own MethodChanger. The two results are index-aligned with
		/// methods: entry i is that method's new text, and xmlPresence[i] records whether it had an
		/// XML comment range.
		/// </summary>
		private StringCollection GetImplementationReplacements(Method[] methods, out bool[] xmlPresence)
			{
			xmlPresence = null;
			if (methods == null || methods.Length == 0)
				return null;

			string newMethodName;
			int    newReturnParamNumber;
			ArrayList newParamsOrder;
			GetNewMethodSignature(out newMethodName, out newReturnParamNumber, out newParamsOrder);
			
			StringCollection implementationsExpansions = new StringCollection();
			ArrayList xmlPresenceList = new ArrayList();
			int count = methods.Length;			
			for (int i = 0; i < count; i++)
				{
				MethodChanger methodChanger = new MethodChanger(methods[i]);
				methodChanger.ChangeSignature(newMethodName, newReturnParamNumber, newParamsOrder);

				string expansion = methodChanger.Expansion;
				xmlPresenceList.Add(methodChanger.XmlCommentRange != null);
				implementationsExpansions.Add(expansion);
				}

			xmlPresence = xmlPresenceList.ToArray(typeof(Boolean)) as bool[];
			return implementationsExpansions;
			}

		#endregion

		#region Change physical code

		private void ChangePrototypeIfNeeded()
			{
			// Only a qualified method that is not an interface element has a separate prototype to
			// rewrite.
			Method activeMethod = GetActiveMethod();			
			if (activeMethod == null || activeMethod.NameQualifier == null ||
				activeMethod.ElementType == LanguageElementType.Interface || _MethodChanger == null)
				return;

			CodeEditor codeEd = _MethodChanger.CodeEditor;
			// Code range bindings stay active while the prototype text is replaced and are removed
			// in the finally block even if replacement throws.
			codeEd.MakeCodeRangeBindings();
			try
				{
				IMethodPrototypeElement methodPrototypeIElement =
					ParserServices.SourceTreeResolver.FindPrototype(activeMethod);
				MethodPrototype methodPrototype = null;
				// Conserving Xml comments
				if (methodPrototypeIElement != null)
					methodPrototype = LanguageElementRestorer.ConvertToLanguageElement(methodPrototypeIElement) as MethodPrototype;
	
				MethodPrototype modifiedPrototype = _MethodChanger.MethodDeclaration.CreateMethodPrototype (methodPrototype);
				string prototypeCode = SolriNex.Language.GenerateElement(modifiedPrototype);
				SolriNex.Source.ReplacePrototype(activeMethod, prototypeCode);
				}
			finally
				{
				codeEd.RemoveCodeRangeBindings();				
				}
			}

		private void ChangeImplementationsIfNeeded()
			{					
			// Implementations are rewritten only when the active element is a prototype.
			MethodPrototype methodPrototype = GetActiveMethod() as MethodPrototype;
			if (methodPrototype == null || _MethodChanger == null)
				return;
			
			IElementCollection implementations = RefactorUtils.GetMethodImplementations(methodPrototype);
			Method[] methods = GetMethods(implementations);
			bool[] xmlPresence;
			StringCollection replacements = this.GetImplementationReplacements(methods, out xmlPresence);
			if (methods == null || methods.Length == 0 || replacements == null || replacements.Count == 0)
				return;
			
			_MethodChanger.CodeEditor.MakeCodeRangeBindings();
			try
				{
				// Only the first implementation and its first expansion are written to the file.
				Method firstImplementation = methods[0];				
				string firstExpansion = replacements[0];
	
				SourceRange implementationRange = firstImplementation.Range;
				// With an XML comment present, the cut range is widened to include the comment
				// block, so the replacement covers the comment as well as the method.
				if (xmlPresence[0])
					implementationRange = firstImplementation.GetFullBlockCutRange(BlockElements.XMLComment);

				// An empty range leaves the file untouched; the finally block still removes the
				// bindings.
				if (implementationRange.IsEmpty)
					return;
				
				SolriNex.File.ChangeFile(
					firstImplementation.FileNode.Name,
					new SourceRange[] { implementationRange },
					firstExpansion);
				}
			finally
				{
				_MethodChanger.CodeEditor.RemoveCodeRangeBindings();
				}
			}

		#endregion

		#endregion

		#region Changers

		// This method calculates right point of the preview
		// that doesn't hide inserted elements
		public Point GetCodeRangeHintPoint()
			{
			if (_MethodChanger == null || _MethodChanger.MethodCode == null)
				return Point.Empty;
			
			SourceRange pasteRange = _MethodChanger.MethodCode.CodeRange.PasteRange;
			TextView textView = _MethodChanger.CodeEditor.TextView;

			int            line               = pasteRange.Start.Line;
			int			   charOnEOL          = textView.LengthOfLine(line);

			if (pasteRange.Height > 2) // More then two lines
				{
				charOnEOL = textView.LengthOfLine(line) + 1;
				for (int i = pasteRange.Start.Line + 1; i <= pasteRange.End.Line; i++)
					{
					int length = textView.LengthOfLine(i) + 1;
					if (length > charOnEOL)
						charOnEOL = length;
					}
				}			

			// Determines right location on the editor where to place preview
			Point outPoint;
			bool result = textView.GetPoint(line, charOnEOL, out outPoint);
			if (result == false)
				return Point.Empty;

			// Shifts the preview by 5 on each axis away from the text end point.
			outPoint.Offset(5, 5);
			return outPoint;
			}

		// Paint "Object" return type for methods that doesn't have one
		public void PaintEmptyObjectType(EditorPaintEventArgs ea)
			{
			// Only declarations without a return type get the overlay, drawn in the keyword
			// foreground color at the start of the return parameter range.
			if (_MethodChanger == null || !(_MethodChanger.MethodDeclaration.HasEmptyReturnType))
				return;

			SourceRange returnParamenterRange = _MethodChanger.MethodDeclaration.GetReturnParamenterRange();
			if (returnParamenterRange.Start.IsEmpty)
				return;

			Color  textColor = SolriNex.VSSettings.Keyword.ForegroundColor;
			string textValue = ParamDeclaration.GetBasicDefaultReturnParamText(STR_ObjectTypeText);
			SourcePoint paintTypeTextPoint = returnParamenterRange.Start;
			
			ea.OverlayText(textValue, paintTypeTextPoint.Line, paintTypeTextPoint.Offset, textColor);
			}

		// Clear(invalidate) "Object" return type
		public void RedrawEmptyReturnType()
			{
			if (_MethodChanger == null || !(_MethodChanger.MethodDeclaration.HasEmptyReturnType))
				return;

			SourceRange returnParamenterRange = _MethodChanger.MethodDeclaration.GetReturnParamenterRange();						
			TextView textView = _MethodChanger.CodeEditor.TextView;
								
			string textValue = ParamDeclaration.GetBasicDefaultReturnParamText(STR_ObjectTypeText);
			if (returnParamenterRange.Start.IsEmpty || textView == null || textValue == null)
				return;

			// Covers exactly the overlay text's length on the return parameter's line, matching
			// the area PaintEmptyObjectType draws.
			SourceRange paintObjectTypeRange = new SourceRange(
				returnParamenterRange.Start.Line,
				returnParamenterRange.Start.Offset,
				returnParamenterRange.Start.Line,
				returnParamenterRange.Start.Offset + textValue.Length);

			// An invalidation failure is logged and does not propagate to the caller.
			try
				{
				textView.Invalidate(paintObjectTypeRange);
				}
			catch (Exception ex)
				{
				Log.SendException("Excaption during clearing object return type", ex);
				}
			}

		#region Change parameters

		public void ChangeActiveMoveableParameter(MoveDirection direction)
			{
			if (_MethodChanger == null)
				return;

			_MethodChanger.MethodDeclaration.ChangeActiveMovableParam(direction);
			}

		public void MakeActiveParameterVisible()
			{
			if (_MethodChanger == null || _MethodChanger.CodeEditor == null)
				return;

			TextView textView = _MethodChanger.CodeEditor.TextView;
			if (textView == null)
				return;

			SourceRange activeParameterRange = ActiveParameterRange;
			
			if (!activeParameterRange.IsEmpty)
				{
				// Any failure to scroll the span into view is ignored, so moving parameters
				// continues.
				try
					{
					textView.EnsureSpanIsVisible(activeParameterRange);
					}
				catch
					{					
					}
				}
			}

		public void MoveActiveParameter(MoveDirection direction)
			{
			// Moves by a single position.
			this.MoveActiveParameter(direction, 1);
			}

		public void MoveActiveParameter(MoveDirection direction, int positionsCount)
			{
			if (_MethodChanger == null)
				return;

			_MethodChanger.MoveActiveParameter(direction, positionsCount);
			}

		#endregion

		public void ChangeActiveMethodCode()
			{
			if (_MethodChanger == null)
				return;

			_MethodChanger.ApplyTemporaryChanges();
			}

		public void ApplyChanges(bool leaveChanges)
			{
			if (_MethodChanger == null)
				return;

			// Reparsing first makes the prototype and implementation lookups below see the current
			// text.
			SolriNex.Source.ParseIfTextChanged();			
			
			// The prototype is changed, then implementations, then the active method, with
			// reformatting forbidden throughout. The finally block always saves the link list and
			// restores reformatting, but the count rises only when every step succeeds.
			Persistence.ForbidReformatting();
			try
				{		
				this.ChangePrototypeIfNeeded();
				this.ChangeImplementationsIfNeeded();

				_MethodChanger.ApplyChanges();
				_ApplyChangesCount++;
				}
			finally
				{
				SaveMethodNameLinkList();				
				Persistence.RestoreReformatting();
				}
			}

		/// <summary>
		/// After this, InitialMethod is null and most members return defaults.
		/// </summary>
		public void ClearFields()
			{
			_InitialMethod = null;

			if (_MethodChanger == null)
				return;

			_MethodChanger.ClearFields();
			_MethodChanger = null;
			}

		public void GetReplacementDescriptions(MoveDirection direction,
												out AnimationDescription srcDescription,
												out AnimationDescription destDescription,
												out AnimationDescription srcCommaDescription,
												out AnimationDescription destCommaDescription)
			{
			// All four outputs start as null so callers get defined values even when there is no
			// MethodChanger.
			srcDescription         = null;
			destDescription        = null;
			srcCommaDescription    = null;
			destCommaDescription   = null;

			if (_MethodChanger == null)
				return;

			MethodDeclaration methodDeclaration = _MethodChanger.MethodDeclaration;
			// for return param there is special treatment
			srcDescription = methodDeclaration.GetSourceAnimationDescription(direction);
			// A non-null source description means a regular parameter, and the other three
			// descriptions are fetched for the same direction.
			if (srcDescription != null)
				{
				destDescription = methodDeclaration.GetDestinationAnimationDescription(direction);
				srcCommaDescription = methodDeclaration.GetSourceCommaAnimationDescription(direction);
				destCommaDescription = methodDeclaration.GetDestinationCommaAnimationDescription(direction);
				return;
				}

			// return param
			destDescription = null;
			srcCommaDescription = null;
			destCommaDescription = null;
			}

		public void GetNewMethodSignature(out string   newMethodName,
										  out int      newReturnParamNumber,
										  out ArrayList newParamsOrder)
			{
			// With no MethodChanger the caller gets an empty name, -2 and a null order;
			// GetImplementationReplacements passes these values unchanged to each implementation.
			newMethodName        = String.Empty;
			newReturnParamNumber = -2;
			newParamsOrder       = null;

			if (_MethodChanger == null)
				return;

			newMethodName = _MethodChanger.MethodDeclaration.Name;
			_MethodChanger.MethodDeclaration.GetParamsOrder(out newParamsOrder, out newReturnParamNumber);
			}

		public string GetInitialReturnParamName()
			{
			if (_MethodChanger == null)
				return String.Empty;

			return _MethodChanger.MethodDeclaration.GetInitialReturnParamName();			
			}

		#region Restores changes

		public void RestoreInitialMethodLinks()
			{
			if (_MethodChanger == null)
				return;

			_MethodChanger.CodeEditor.RestoreInitialLinks();			
			}

		public void RestoreInitialMethodExpansion()
			{
			if (_MethodChanger == null)
				return;

			_MethodChanger.CodeEditor.RestoreState();			
			}

		#endregion

		#endregion

		#region Boolean properties

		internal int ApplyChangesCount
			{
			get { return _ApplyChangesCount; }
			set { _ApplyChangesCount = value; }
			}

		/// <summary>
		/// True only when the declaration has at least one parameter declaration.
		/// </summary>
		public bool RunAbility 
			{
			get 
				{
				if (_MethodChanger == null)
					return false;

				return (_MethodChanger.MethodDeclaration != null &&
						_MethodChanger.MethodDeclaration.ParamDeclarations != null &&						
						_MethodChanger.MethodDeclaration.ParamDeclarations.Count > 0);
				}
			}

		/// <summary>
		/// Link list captured after the latest ApplyChanges; null until then or when the
		/// declaration is unlinked.
		/// </summary>
		public ILinkedIdentifierList NewNameLinkList
			{
			get { return _NewNameLinkList; }
			}
		#endregion

		#region Fields

		public TextDocument Document
			{
			get
				{
				if (_MethodChanger == null)
					return null;
				
				return _MethodChanger.CodeEditor.TextDocument;
				}
			}
			
		public TextView TextView
			{
			get
				{
				if (_MethodChanger == null)
					return null;

				return _MethodChanger.CodeEditor.TextView;
				}
			}

		public Method InitialMethod
			{
			get { return _InitialMethod; }
			}

		/// <summary>
		/// False when there is no MethodChanger, so a cleared instance never reports the code as
		/// unchanged.
		/// </summary>
		public bool CodeIsEqualToInitial
			{
			get
				{
				if (_MethodChanger == null)
					return false;

				return _MethodChanger.CodeIsEqualToInitial;
				}
			}

		/// <summary>
		/// Requires a declaration and its own judgement that call sites must change; false when
		/// either is missing.
		/// </summary>
		public bool NeedChangeMethodCalls 
			{
			get
				{
				if (_MethodChanger == null)
					return false;
			
				return (_MethodChanger.MethodDeclaration != null &&
						_MethodChanger.MethodDeclaration.GetChangeMethodCallsNecessity());
				}
			}

		public SourceRange ActiveParameterRange
			{
			get 
				{
				if (_MethodChanger == null)
					return SourceRange.Empty;

				return _MethodChanger.ActiveParamenterRange;
				}
			}
			
		public SelectorPosition ActiveParameterPosition
			{
			get
				{
				// Before is returned as the default position when there is no MethodChanger.
				if (_MethodChanger == null)
					return SelectorPosition.Before;
					
				return _MethodChanger.ActiveParameterPosition;
				}
			}

		public SourceRange InitialCodeRange
			{
			get
				{
				if (_MethodChanger == null || _MethodChanger.MethodCode == null)
					return SourceRange.Empty;
					
				// The saved text range of the method code, or Empty when there is no method code.
				return _MethodChanger.MethodCode.CodeRange.SaveTextRange;			
				}
			}

		#endregion
		#endregion
		}
	}
