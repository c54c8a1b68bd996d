/*
 * Captures one call site (a method call, method call expression, object creation or constructor
 * initializer) for a refactoring that rewrites calls, along with everything needed to rebuild its
 * text. The constructor picks a paste range around the call and copies that text into a
 * SmartTextBuffer. It then places TextReferences in that buffer for the call, the full qualified
 * call, the arguments and the surrounding expression, and records flags for the syntactic context:
 * assignment, variable declaration, declaration list or single-line if. A range with a parent
 * takes the parent's paste range, text buffer and string collections, so nested calls edit one
 * shared buffer. The public transformations first recurse into the child ranges in
 * _MethodCallRanges and then run a transformer on this range. DefineSignaturePastePoints later
 * finds where new variable declarations and base expressions are inserted.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Forms;
using DevExpress.SolriNex.Diagnostics.General;
using DevExpress.SolriNex.Interop;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.StructuralParser.CodeAnalysis;
using DevExpress.SolriNex.Core;
using DevExpress.ZenmeRix.Localization;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.MethodCallReplacement;
using DevExpress.Refactor.Core.Utils;

namespace DevExpress.Refactor.MethodCallReplacement {
	using SolriNex = DevExpress.SolriNex.Core.SolriNex;
	public class MethodCallRange {
		/// <summary>
		/// Text written over each common call by MarkCommonMethodCalls.
		/// CombineWithCurrentExpressions finds it with IndexOf and replaces it with the new
		/// variable name, so this exact text must not otherwise occur in an expression being
		/// combined.
		/// </summary>
		private static string STR_MethodCallLabel = "«MethodCallLabel»";

		private SourceFile			_SourceFile = null;
		private TextDocument		_Document = null;
		private string				_LanguageID = null;

		/// <summary>
		/// Holds only the text of the paste range, not the whole file, so every reference into it
		/// is built from a range converted with ExtractFromDocument(_PasteRange.Start).
		/// </summary>
		private SmartTextBuffer		_TextBuffer = null;//editable text

		/// <summary>
		/// Edit points in the open document that follow the paste range as the document changes.
		/// They stay null when there is no TextDocument or the range is empty, and UpdatePasteRange
		/// rebuilds _PasteRange from them.
		/// </summary>
		private EditPoint			_StartPos = null;
		private EditPoint			_EndPos = null;

		private SourceRange			_PasteRange;

		private ArrayList			_Arguments = null;

		private MethodCallCollection _ParentCollection = null;
		private MethodCallRange		_ParentMethodCallRange = null;
		/// <summary>
		/// Child ranges. The three transformation methods recurse into each child before changing
		/// this range.
		/// </summary>
		private ArrayList			_MethodCallRanges = new ArrayList();//childs

		private TextReference		_CallReference = null;
		private TextReference		_TotalCallReference = null;
		private TextReference		_ArgumentsReference = null;
		private TextReference		_ExpressionReference = null;

		private string				_Name;
		private LanguageElementType	_ElementType = LanguageElementType.Unknown;
		private string				_SourceName;
		private InitializerTarget   _InitializerTarget = InitializerTarget.None;

		private CommentCollection	_AttachedComments = null;

		private LanguageElementType	_QualifierType = LanguageElementType.Unknown;

		/// <summary>
		/// Generated code of the declarators before and after this one in a multi-variable
		/// declaration. Set only on top-level ranges; children read them through the parent's
		/// properties.
		/// </summary>
		private string[]			_PrevDeclarationsInList = null;
		private string[]			_NextDeclaratonsInList = null;

		private bool				_StartsInNewMethod = false;
		private bool				_IsObjectCreationExpression = false;
		private bool				_IsConstructorInitializer = false;
		private bool				_IsExpression = false;
		private bool				_InDetailNodesStatement = false;
		private bool				_InAssignment = false;
		private bool				_InVariableDeclaration = false;
		private bool				_InVariableDeclarationList = false;
		private bool				_InSingleLineIfStatement = false;
		private bool				_IsExtensionMethod = false;

		/// <summary>
		/// Position of the enclosing variable in its declaration list. It is the index into
		/// _CurrentExpressions used by CombineWithCurrentExpressions.
		/// </summary>
		private int					_IndexInDeclarationList;

		private string				_VariableName;
		private string				_VariableType;
		private TypeReferenceExpression _VariableTypeReference = null;
		private string				_NewVariableName;

		private string				_NewMethodName = null;
		private string				_MemberType = null;
		private TypeReferenceExpression _MemberTypeReference = null;
		private Expression			_DefaultReturnExpression = null;

		private TypeReferenceExpressionCollection _TypeArguments = null;

		private ILinkedIdentifierList _NameLinkList = null;

		private bool				_ParseBeforeGettingOfPastePoints = false;

		/// <summary>
		/// These three collections are the parent's own instances on a child range, so anything a
		/// child adds is visible to the whole tree.
		/// </summary>
		private StringCollection	_NewVariables = null;
		private StringCollection	_BaseExpressions = null;
		private StringCollection	_CurrentExpressions = null;

		/// <summary>
		/// Stay at their default until DefineSignaturePastePoints runs.
		/// </summary>
		private SourcePoint			_NewVariablesPoint;
		private SourcePoint			_BaseExpressionsPoint;

		bool						_HasNativeCompileOptions = false;

		public MethodCallRange(MethodCallCollection collection, 
					MethodCallRange parentMethodCallRange, 
					LanguageElement element) {
			_ParentCollection = collection;
			// Must be assigned before GetPasteRange and GetTextBuffer, which return the parent's
			// range and buffer when a parent exists.
			_ParentMethodCallRange = parentMethodCallRange;
			_Document = element.Document as TextDocument;
			_SourceFile = SourceModelUtils.GetSourceFileProxy(element);
			// The paste range is computed before the buffer because GetTextBuffer copies exactly
			// the text inside _PasteRange.
			_PasteRange = GetPasteRange(element);
			_TextBuffer = GetTextBuffer();
			
			_LanguageID = SolriNex.Language.GetLanguageID(element);
			// Falls back to the active language when the element reports no language ID.
			if (SolriNex.StrUtil.IsNullOrEmpty(_LanguageID))
				_LanguageID = SolriNex.Language.Active;
			
			_Name = element.Name;
			_ElementType = element.ElementType;
			
			//! analyse expression
			_StartsInNewMethod = false;

			_ParseBeforeGettingOfPastePoints = false;

			_NewVariableName = string.Empty;

			_NewMethodName = _Name;

			_IsObjectCreationExpression = element is ObjectCreationExpression;
			_IsConstructorInitializer = element is ConstructorInitializer;
            // Base is the default for every element, and only a ConstructorInitializer replaces it
            // with its own Target.
            _InitializerTarget = InitializerTarget.Base;
            if (_IsConstructorInitializer)
                _InitializerTarget = ((ConstructorInitializer)element).Target;
			_IsExtensionMethod = collection.IsExtensionMethod;
			_HasNativeCompileOptions = element.Project != null && element.Project.HasNativeCompileOptions;

			// Order matters: CreatePastePoints needs _Document and _PasteRange, and each
			// reference-creating step below needs _TextBuffer and _PasteRange.
			// DefineVariableParameters also needs _ExpressionReference to be free to overwrite
			// what DefineAssignmentParameters set.
			CreatePastePoints(_PasteRange);						//create paste points
			DefineArguments(element);							//define arguments
			DefineMemberType(element);							//define type of MethodCall
			DefineTypeArguments(element);						//define type arguments
			DefineExpressionFlag(element);						//define flag of expression
			DefineAssignmentParameters(element);
			DefineVariableParameters(element);
			DefineSingleLineIfStatementFlag(element);
			//
			DefineCallReference(element);
			DefineTotalCallReference(element);
			DefineArgumentsReference(element);
			DefineQualifierParameters(element);
			DefineAttachedComments(element as CodeElement);
			// On a child these three calls attach the parent's collections instead of creating new
			// ones.
			DefineNewVariablesCollection();
			DefineBaseExpressionsCollection();
			DefineCurrentExpressionsCollection();
			DefineNameLinkList(element);
		}

		/// <summary>
		/// Used when no TextDocument is open: reads the whole file from disk and slices out the
		/// range. Returns an empty string when the file object is null or the file does not exist.
		/// </summary>
		private string GetText(SourceFile file, SourceRange range) {
			if (file == null) return string.Empty;
			string fileName = file.Name;
			
			if (!File.Exists(fileName)) return string.Empty;

			string text = string.Empty;
			using (StreamReader streamReader = new StreamReader(fileName)) {
				string documentText = streamReader.ReadToEnd();
				text = SolriNex.StrUtil.GetText(documentText, range);
			}
			return text;
		}

		/// <summary>
		/// Prefers the open document so that unsaved edits are included, and falls back to the file
		/// on disk.
		/// </summary>
		private string GetText(SourceRange range) {
			if (_Document != null) return _Document.GetText(range);
			return GetText(_SourceFile, range);
		}

		/// <summary>
		/// Creates a resolver for the active language that caches elements loaded from referenced
		/// assemblies.
		/// </summary>
		public static SourceTreeResolver GetResolver() {
			SourceTreeResolverOptions options = new SourceTreeResolverOptions();
			options.CacheElementsFromAssemblies = true;
			return new SourceTreeResolver(options, SolriNex.Language);
		}

		//attributes, deatils, parameters ... PasteRange is computed for single element (CurrentElement)
		private SourceRange GetPasteRange(LanguageElement element) {
			if (element == null) return SourceRange.Empty;
			
			if (_ParentMethodCallRange != null)
				return _ParentMethodCallRange.PasteRange;
			
			SourceRange result = new SourceRange(element.Range.Start, element.Range.End);
			
			if (element is MethodCall || element.Parent == null) 
				return result;

			//(string.Empty |=| MethodCall); ->  Variable.IsInDeclarationList is true!!!!!
			Variable variable = element.GetParent(LanguageElementType.Variable) as Variable;
			if (variable != null && variable.IsInDeclarationList) 
				return result;

			if (element.Parent != null) {
				if (element.Parent is Assignment &&	((Assignment)element.Parent).Expression == element) 
					return new SourceRange(element.Parent.Range.Start, element.Parent.Range.End);
				if (element.Parent is InitializedVariable && 
					((InitializedVariable)element.Parent).Expression == element) 
					return new SourceRange(element.Parent.Range.Start, element.Parent.Range.End);
			}

			return new SourceRange(element.Range.Start, element.Range.End);
		}

		/// <summary>
		/// A child shares its parent's buffer, so all nested references live in one text. A
		/// top-level range with an empty paste range gets no buffer.
		/// </summary>
		private SmartTextBuffer GetTextBuffer() {
			//use only for SmartTextBufferModifier
			if (_ParentMethodCallRange != null)
				return _ParentMethodCallRange.TextBuffer;
			
			if (_PasteRange == SourceRange.Empty) return null;
			string text = GetText(_PasteRange);
			return new SmartTextBuffer(text);
		}

		/// <summary>
		/// Returns the object type for `new T(...)`, and the qualifier of the method reference for
		/// calls (the `obj` in `obj.Foo()`). For an element reference it returns that element's
		/// qualifier; for anything else, or a call without a method reference qualifier, it returns
		/// null.
		/// </summary>
		private Expression GetQualifier(LanguageElement element) {
			if (element is ObjectCreationExpression)
				return ((ObjectCreationExpression)element).ObjectType;
			else if (element is MethodCall || element is MethodCallExpression) {
				MethodReferenceExpression methodRef = null;
				if (element is MethodCall)
					methodRef = ((MethodCall)element).Qualifier as MethodReferenceExpression;
				if (element is MethodCallExpression)
					methodRef = ((MethodCallExpression)element).Qualifier as MethodReferenceExpression;
                if (methodRef != null) return methodRef.Qualifier;
            }
            else if (element is ElementReferenceExpression)
                return ((ElementReferenceExpression)element).Qualifier;
			return null;
		}

		private void DefineQualifierParameters(LanguageElement element) {
			// Defaults to the element's own type. It is replaced by the qualifier's type, and
			// _SourceName is set to the qualifier's text, only when a qualifier exists.
			_QualifierType = element.ElementType;

			Expression qualifier = GetQualifier(element);
			if (qualifier == null) return;

			SourceRange sourceRange = qualifier.Range.ExtractFromDocument(_PasteRange.Start);
			_SourceName = _TextBuffer.GetText(sourceRange);
	
			_QualifierType = ((LanguageElement)qualifier).ElementType;
		}

		/// <summary>
		/// Covers the call without its leading qualifier chain. For `obj.Foo(a, b)` the qualifier
		/// is the method reference, whose name range starts at `Foo`, so the reference covers
		/// `Foo(a, b)`. For `new T(x)` it starts at `T`, and a constructor initializer is taken
		/// whole. Other element kinds leave the range empty and no reference is made.
		/// </summary>
		private void DefineCallReference(LanguageElement element) {
			_CallReference = null;
			if (_PasteRange.IsEmpty) return; 
			
			SourceRange callRange = SourceRange.Empty;
			if (element is ObjectCreationExpression) {
				ObjectCreationExpression objCreationExpr = element as ObjectCreationExpression;
				callRange = new SourceRange(objCreationExpr.ObjectType.Range.Start, objCreationExpr.Range.End);
			}
            else if (element is ConstructorInitializer) {
				ConstructorInitializer constructorInitializer = element as ConstructorInitializer;
				callRange = new SourceRange(constructorInitializer.Range.Start, constructorInitializer.Range.End);
			}
			else if (element is MethodCall || element is MethodCallExpression) {
				IHasQualifier hasQualifier = element as IHasQualifier;
				Expression qualifier = hasQualifier.Qualifier;
                callRange = new SourceRange(qualifier.NameRange.Start, element.Range.End);
            }
			if (!callRange.IsEmpty) {
				SourceRange sourceRange = callRange.ExtractFromDocument(_PasteRange.Start);
				_CallReference = _TextBuffer.CreateReference(sourceRange);
			}
		}

		/// <summary>
		/// Unlike the call reference, this one includes the qualifier chain. For method calls it
		/// starts at the element QualifiedExpressionHelper.GetStartElement returns, so `a.b.Foo()`
		/// is covered from `a`. If no start element is found, or either point is empty, the
		/// reference stays null.
		/// </summary>
		private void DefineTotalCallReference(LanguageElement element) {
			_TotalCallReference = null;
			if (element == null) return;

			SourcePoint start = SourcePoint.Empty;
			SourcePoint end = SourcePoint.Empty;
			
			if (element is ObjectCreationExpression) {
				ObjectCreationExpression objCreationExpr = element as ObjectCreationExpression;
				start = objCreationExpr.ObjectType.Range.Start;
				end = element.Range.End;
			}
            else if (element is ConstructorInitializer) {
				ConstructorInitializer constructorInitializer = element as ConstructorInitializer;
				start = constructorInitializer.Range.Start;
				end = constructorInitializer.Range.End;
			}
			else if (element is MethodCall || element is MethodCallExpression) {
				LanguageElement startIdentifier = QualifiedExpressionHelper.GetStartElement(element);
				if (startIdentifier == null) return;
				start = startIdentifier.Range.Start;
				end = element.Range.End;
			}

			if (start.IsEmpty || end.IsEmpty) return;
			SourceRange range = new SourceRange(start, end);
			range = range.ExtractFromDocument(_PasteRange.Start);
			_TotalCallReference = _TextBuffer.CreateReference(range);
		}

		/// <summary>
		/// Spans from the start of the first argument to the end of the last, excluding the
		/// parentheses. For `Foo(a, b + 1)` it covers `a, b + 1`. No reference is made when there
		/// are no arguments.
		/// </summary>
		private void DefineArgumentsReference(LanguageElement element) {
			_ArgumentsReference = null;
			if (element == null || _PasteRange.Start.IsEmpty) return; 
			
			ExpressionCollection arguments = GetArguments(element);
			if (arguments == null || arguments.Count == 0) return;
			
			Expression firstArgument = arguments[0];
			Expression lastArgument = arguments[arguments.Count-1];
			
			SourceRange argumentsRange = new SourceRange(
				((LanguageElement)firstArgument).Range.Start, 
				((LanguageElement)lastArgument).Range.End);
			SourcePoint start = _PasteRange.Start;
			argumentsRange = argumentsRange.ExtractFromDocument(start);
			_ArgumentsReference = _TextBuffer.CreateReference(argumentsRange);
		}

		/// <summary>
		/// Returns an empty collection for a null element but null for an unsupported element kind.
		/// Callers treat both as having no arguments.
		/// </summary>
		private ExpressionCollection GetArguments(LanguageElement element) {
			ExpressionCollection arguments = new ExpressionCollection();
			if (element == null) return arguments;
			
			if (element is MethodCall) 
				return ((MethodCall)element).Arguments;
			if (element is MethodCallExpression)
				return ((MethodCallExpression)element).Arguments;
			if (element is ObjectCreationExpression)
				return ((ObjectCreationExpression)element).Arguments;
            if (element is ConstructorInitializer)
				return ((ConstructorInitializer)element).Arguments;
			
			return null;
		}
		
		/// <summary>
		/// Creates one ArgumentRange per argument in source order, so an index into _Arguments is
		/// the argument's position in the call.
		/// </summary>
		private void DefineArguments(ExpressionCollection arguments) {
			_Arguments = new ArrayList();
			if (arguments == null) return;
			
			for (int index = 0; index < arguments.Count; index++) {
				Expression argument = arguments[index];
				ArgumentRange item = new ArgumentRange(this, argument);
				_Arguments.Add(item);
			}
		}

		private void DefineArguments(LanguageElement element) {
			ExpressionCollection arguments = GetArguments(element);
			DefineArguments(arguments);
		}

		/// <summary>
		/// Builds the default value from the most specific type information available: a type
		/// reference, then a resolved type element, and finally the type name resolved at the
		/// element's position using the usings in effect there.
		/// </summary>
		private Expression GetDefaultReturnExpression(
					LanguageElement start, 
					string typeName, IElement element) {
			if (element is TypeReferenceExpression)
				return DefaultValueGenerator.GetDefaultInitializerForType(element as TypeReferenceExpression);
			if (element is ITypeElement)
				return DefaultValueGenerator.GetDefaultInitializerForType(element as ITypeElement);
			return DefaultValueGenerator.GetDefaultInitializerForType(start, typeName, 
				InitialzeOptions.UsingsAtTextPoint);
		}

		/// <summary>
		/// When the collection already knows a non-generic member type, every call in it shares
		/// that type, type reference and default value. Otherwise the type is inferred for this
		/// call. The default value is computed from the full name before it is shortened.
		/// </summary>
		private void DefineMemberType(LanguageElement element) {
			//get from parent
			if (_ParentCollection != null && 
						!_ParentCollection.HasGenericType && 
						!SolriNex.StrUtil.IsNullOrEmpty(_ParentCollection.MemberType)) {
				_MemberType = _ParentCollection.MemberType;
				_MemberTypeReference = _ParentCollection.MemberTypeReference;
				_DefaultReturnExpression = _ParentCollection.DefaultValueExpression;
				return;
			}

			//type of expression
			_MemberType = SolriNex.Refactoring.GetElementTypeName(element);
			IElement elementType = SolriNex.Refactoring.GetElementType(element);
			_DefaultReturnExpression = GetDefaultReturnExpression(element, _MemberType, elementType);
			
			// A built-in type name goes through GetSimpleTypeName, and any other name has its
			// namespace stripped, so N.Widget becomes Widget.
			if (SolriNex.Language.IsBuiltInType(_MemberType)) 
				_MemberType = SolriNex.Language.GetSimpleTypeName(_MemberType);
			else 
				_MemberType = SolriNex.Source.StripNamespace(_MemberType);
		}

		//TypeArguments

		private TypeReferenceExpressionCollection GetTypeArguments(LanguageElement element) {
			if (element == null) return null;
			
			if (element is ObjectCreationExpression) {
				TypeReferenceExpression expr = ((ObjectCreationExpression)element).ObjectType;
				if (expr != null) 
					return ((ReferenceExpressionBase)expr).TypeArguments;
				return null;
			}

			MethodReferenceExpression methodRef = 
				element.FindChildByElementType(LanguageElementType.MethodReferenceExpression) as MethodReferenceExpression;
			if (methodRef == null) return null;
			
			return ((ReferenceExpressionBase)methodRef).TypeArguments;
		}

		private void DefineTypeArguments(LanguageElement element) {
			_TypeArguments = null;
			if (element == null) return;
			
			TypeReferenceExpressionCollection typeArguments = GetTypeArguments(element);
			if (typeArguments == null || typeArguments.Count == 0) return;
			
			// Stored as a deep clone so that later changes to the parsed tree do not alter the
			// recorded type arguments.
			_TypeArguments = typeArguments.DeepClone();
		}

		/// <summary>
		/// An element reference that stands as a statement on its own is not counted as an
		/// expression, and _IsExpression stays false.
		/// </summary>
		private void DefineExpressionFlag(LanguageElement element) {
			if (element == null || 
				element is ElementReferenceExpression &&
				((ElementReferenceExpression)element).IsStatement) return;

			_IsExpression = element is Expression;
		}

		/// <summary>
		/// The detail-node flag is set even when the element is not the right-hand side. Only when
		/// the element is the assigned expression are the variable name taken from the left side
		/// and a reference made over the right side.
		/// </summary>
		private void DefineAssignmentParameters(LanguageElement element) {
			if (element.Parent == null || !(element.Parent is Assignment)) return;
			Assignment assignment = (Assignment)element.Parent;
			if (assignment.IsDetailNode) _InDetailNodesStatement = true;

			_InAssignment = assignment.Expression == element;
			if (_InAssignment) {
				_VariableName = assignment.LeftSide.Name;

				SourceRange expressionSource = ((LanguageElement)assignment.Expression).Range.ExtractFromDocument(_PasteRange.Start);
				_ExpressionReference = _TextBuffer.CreateReference(expressionSource);
			}
		}

		/// <summary>
		/// Top-level ranges only. The nearest Variable ancestor must be an InitializedVariable.
		/// _InVariableDeclaration is true only when the element is the initializer itself, but a
		/// call nested deeper in the initializer still records the variable and references the
		/// whole initializer.
		/// </summary>
		private void DefineVariableParameters(LanguageElement element) {
			if (_ParentMethodCallRange != null) return;

			InitializedVariable variable = element.GetParent(LanguageElementType.Variable) as InitializedVariable;
			if (variable == null) return;
			
			if (variable.IsDetailNode) _InDetailNodesStatement = true;
			
			_InVariableDeclaration = variable.Expression == element;
			_InVariableDeclarationList = variable.IsInDeclarationList;
			
			_VariableName = variable.Name;
			_VariableType = variable.MemberType;
			if (variable.MemberTypeReference != null) 
				_VariableTypeReference = variable.MemberTypeReference.Clone() as TypeReferenceExpression;

			SourceRange expressionSource = ((LanguageElement)variable.Expression).Range.ExtractFromDocument(_PasteRange.Start);
			_ExpressionReference = _TextBuffer.CreateReference(expressionSource);
			
			// Example: in `int a = 1, b = Foo(), c = 2;` with b current, the previous list is [a]
			// and the next list is [c]. GetDeclarations(a, b, true, false) adds a and stops
			// because a.NextVariable is b. If b were first, GetDeclarations(b, b, true, false)
			// would return nothing.
			if (_InVariableDeclarationList) {
				LanguageElementCollection prevDeclarations = GetDeclarations(variable.FirstVariable, variable, true, false);
				LanguageElementCollection nextDeclarations = GetDeclarations(variable, variable.LastVariable, false, true);
				_PrevDeclarationsInList = GenerateElements(prevDeclarations);
				_NextDeclaratonsInList = GenerateElements(nextDeclarations);

				ArrayList declarations = variable.GetDeclarationList();
				if (declarations != null)
					_IndexInDeclarationList = declarations.IndexOf(variable);
			}
		}

		/// <summary>
		/// Turns each element into code text with the language generator. Null or empty input
		/// yields an empty array, never null.
		/// </summary>
		private string[] GenerateElements(LanguageElementCollection elements) {
			if (elements == null || elements.Count == 0) 
				return new string[0];
			ArrayList generatedElements = new ArrayList();
			for (int index = 0; index < elements.Count; index++) {
				generatedElements.Add(SolriNex.Language.GenerateElement(elements[index]));
			}
			return (string[])generatedElements.ToArray(typeof(string));
		}

		/// <summary>
		/// A child copies the parent's flag. A top-level range sets it only when its nearest If
		/// ancestor is one-line and If.HasInDetails(element) is false.
		/// </summary>
		private void DefineSingleLineIfStatementFlag(LanguageElement element) {
			if (_ParentMethodCallRange != null) {
				_InSingleLineIfStatement = _ParentMethodCallRange._InSingleLineIfStatement;
				return;
			}
			_InSingleLineIfStatement = false;
			if (element == null) return;
			
			If If = element.GetParent(LanguageElementType.If) as If;
			if (If == null || If.HasInDetails(element)) return;
						
			if (If.IsOneLine)
				_InSingleLineIfStatement = true;
		}

		/// <summary>
		/// Edits the given collection in place, dropping comments that lie outside the paste range.
		/// It walks backward so that RemoveAt does not shift entries not yet checked.
		/// </summary>
		private void FilterComments(CommentCollection comments) {
			if (comments == null || comments.Count == 0) return;
			SourceRange pasteRange = _PasteRange;
			if (pasteRange.IsEmpty) return;
			for (int i = comments.Count-1;  i>=0; i--) {
				if (!pasteRange.Contains(comments[i].Range)) 
					comments.RemoveAt(i);
			}
		}

		/// <summary>
		/// Top-level ranges only. The filtered comments are deep-cloned and then sorted with
		/// LanguageElementComparer(false), so the stored copy is independent of the element.
		/// </summary>
		private void DefineAttachedComments(CodeElement element) {
			_AttachedComments = null;
			if (element == null || _ParentMethodCallRange != null) return;

			CommentCollection comments = element.Comments;
			if (comments == null || comments.Count == 0) return;
			FilterComments(comments);
			_AttachedComments = comments.DeepClone();
			_AttachedComments.Sort(new LanguageElementComparer(false));
		}

		private void DefineNewVariablesCollection() {
			if (_ParentMethodCallRange != null) {
				_NewVariables = _ParentMethodCallRange.NewVariables;
				return;
			}
			_NewVariables = new StringCollection();
		}

		private void DefineCurrentExpressionsCollection() {
			if (_ParentMethodCallRange != null) {
				_CurrentExpressions = _ParentMethodCallRange.CurrentExpressions;
				return;
			}
			_CurrentExpressions = new StringCollection();
		}

		private void DefineBaseExpressionsCollection() {
			if (_ParentMethodCallRange != null) {
				_BaseExpressions = _ParentMethodCallRange.BaseExpressions;
				return;
			} 
			_BaseExpressions = new StringCollection();
		}

		/// <summary>
		/// Keeps the linked identifier list of the first linked identifier whose range lies inside
		/// the element's name range. It stays null without an open document, without a name range,
		/// or when there is no match.
		/// </summary>
		private void DefineNameLinkList(LanguageElement element) {
			_NameLinkList = null;
			if (_Document == null || element == null || element.NameRange.IsEmpty) return;
			ILinkedIdentifier[] elements = SolriNex.LinkedIdentifiers.Find(_Document, element.NameRange);
			for (int index = 0; index < elements.Length; index++) {
				if (element.NameRange.Contains(elements[index].Range)) {
					_NameLinkList = elements[index].List;
					return;
				}
			}
		}

		/// <summary>
		/// Rebuilds the range from the live edit points so that it follows edits made to the
		/// document. If either point is missing, the range becomes empty.
		/// </summary>
		private void UpdatePasteRange() {
			if (_StartPos == null || _EndPos == null) {
				_PasteRange = SourceRange.Empty;
				return;
			}
			_PasteRange = new SourceRange(
							_StartPos.Line, 
							_StartPos.Offset,
							_EndPos.Line, 
							_EndPos.Offset);
		}

		private void CreatePastePoints() {
			CreatePastePoints(_PasteRange);
		}

		/// <summary>
		/// Does nothing without an open document, and clears both points for an empty range.
		/// </summary>
		private void CreatePastePoints(SourceRange range) {
			if (_Document == null) return;
			if (range != SourceRange.Empty) {
				_StartPos = SolriNex.EditPoints.New(_Document, range.Start);
				_EndPos = SolriNex.EditPoints.New(_Document, range.End);
			}
			else {
				_StartPos = null;
				_EndPos = null;
			}
		}

		/// <summary>
		/// Moves existing points to the new range. If either point is missing, both are created
		/// from _PasteRange instead, which the PasteRange setter assigns just before calling this.
		/// </summary>
		private void UpdatePastePoints(SourceRange range) {
			if (range != SourceRange.Empty) {
				if (_StartPos == null || _EndPos == null) {
					CreatePastePoints();
					return;
				}
				_StartPos.Move(range.Start);
				_EndPos.Move(range.End);
			} else {
				_StartPos = null;
				_EndPos = null;
			}
		}

		/// <summary>
		/// Creates a fresh reference in this range's buffer for each given range's call reference
		/// range. Ranges without a call reference are skipped, so the result can be shorter than
		/// the input.
		/// </summary>
		private ArrayList CreateReferencesForCalls(ArrayList callRanges) {
			ArrayList references = new ArrayList();
			for (int index = 0; index < callRanges.Count; index++) {
				MethodCallRange methodCallRange = callRanges[index] as MethodCallRange;
				if (methodCallRange != null && methodCallRange._CallReference != null) {
					SourceRange sourceRange = methodCallRange._CallReference.Range;
					TextReference textReference = _TextBuffer.CreateReference(sourceRange);
					references.Add(textReference);
				}
			}
			return references;
		}

		/// <summary>
		/// Overwrites each referenced call with the marker text. A failed write is logged and the
		/// loop goes on, and the finally block removes the reference from the buffer whether or not
		/// the write succeeded.
		/// </summary>
		private void ReplaceReferencesWithMarkers(ArrayList callReferences) {
			for (int index = 0; index < callReferences.Count; index++) {
				TextReference result = callReferences[index] as TextReference;
				if (result != null) {
					try {
						try {
							result.Text = STR_MethodCallLabel;
						}
						catch {
							Log.SendError(string.Format("MethodCallRange : can not mark common method call SourceRange : {0}", result.Range));
						}
					}
					finally {
						_TextBuffer.RemoveReference(result);
					}
				}
			}
		}
		
		/// <summary>
		/// Merges another range's expression list into this one at one declaration-list index. Both
		/// lists must have the same count. If the index differs from the last processed one, the
		/// other expression is copied over. Otherwise the marker in the current expression is
		/// replaced by the new variable name, so `x = M + 1` with M the marker and variable tmp
		/// becomes `x = tmp + 1`. Then the first line of the other expression is inserted at the
		/// start index StrUtil.GetLineStartIndex gives for the current text's line count.
		/// </summary>
		private void CombineWithCurrentExpressions(StringCollection expressions, int lastProcessedIndex, int index, string newVariableName) {
			if (expressions == null || expressions.Count == 0 ||
				index < 0 || index > (expressions.Count-1))
				return;
			if (expressions.Count != _CurrentExpressions.Count) return;
			if (lastProcessedIndex != index) {
				_CurrentExpressions[index] = expressions[index];
				return;
			}
			if (newVariableName == null) newVariableName = string.Empty;
			
			string expression = expressions[index];
			if (expression == string.Empty) return;
			string currentExpression = _CurrentExpressions[index];
			if (currentExpression == string.Empty) return;

			int markerPos = currentExpression.IndexOf(STR_MethodCallLabel);
			if (markerPos < 0) return;
			
			currentExpression = currentExpression.Remove(markerPos, STR_MethodCallLabel.Length);
			currentExpression = currentExpression.Insert(markerPos, newVariableName);
			int linesCount = SolriNex.StrUtil.CountLines(currentExpression);
			int startIndex = SolriNex.StrUtil.GetLineStartIndex(currentExpression, linesCount);
			string lineText = SolriNex.StrUtil.GetLineText(expression, 1);
			currentExpression = currentExpression.Insert(startIndex, lineText);
			_CurrentExpressions[index] = currentExpression;
		}

		/// <summary>
		/// Builds the signature change for this range only. The recursion over children happens in
		/// DefineSignatureReplacements.
		/// </summary>
		private void CreateSignatureChanges(MethodCallReplacementInfo info, bool makeVariableTags) {
			if (info == null) return;
			SignatureChanger changer = new SignatureChanger(this, info);
			changer.CreateSignatureChanges(makeVariableTags);
		}

		/// <summary>
		/// Clones the variables linked by NextVariable from start to end. includeStart and
		/// includeEnd decide whether the endpoints themselves are added, and the walk stops early
		/// when the chain ends before reaching endVariable.
		/// </summary>
		private LanguageElementCollection GetDeclarations(Variable startVariable, Variable endVariable, bool includeStart, bool includeEnd) {
			LanguageElementCollection declarations = new LanguageElementCollection();
			if (startVariable == null || endVariable == null) return declarations;

			if (startVariable == endVariable &&
				!(includeStart && includeEnd)) return declarations;
			
			if (includeStart) declarations.Add(startVariable.Clone());
			Variable variable = startVariable;
			while (variable != endVariable) {
				if (variable.NextVariable == null || variable.NextVariable == endVariable) 
					break;
				variable = variable.NextVariable;
				declarations.Add(variable.Clone());
			}
			if (includeEnd) declarations.Add(endVariable.Clone());
			return declarations;
		}

		/// <summary>
		/// Finds the innermost element at the paste range start. For an ASP source file it searches
		/// the embedded code when there is any.
		/// </summary>
		private LanguageElement GetCurrentElement() {
			LanguageElement element = _SourceFile;
			if (element == null) return null;

			if (element is IAspSourceFile) {
				IAspSourceFile aspFile = (IAspSourceFile)element;
				if (aspFile.Code != null) element = aspFile.Code;
			}
			SourcePoint startPos = this.PasteRange.Start;
			return element.GetChildAt(startPos);
		}
		
		private SourcePoint GetVariablesPastePoint() {
			LanguageElement element = GetCurrentElement();
			if (element == null) return SourcePoint.Empty;
			return DeclarationHelper.GetNewDeclarationPoint(element);
		}
		
		//":" shows that it's not statement
		private SourcePoint GetBaseExpressionsPastePoint() {
			LanguageElement element = GetCurrentElement();
			if (element == null) return SourcePoint.Empty;
			return DeclarationHelper.GetPointBeforeParentStatement(element);
		}

		/// <summary>
		/// Arguments before the first named one are positional. Returns the index of the last
		/// positional argument: -1 when the first argument is named or there are none, and Count-1
		/// when none is named.
		/// </summary>
		public int GetLastNumberedArgument() {
			for (int index = 0; index < _Arguments.Count; index++) {
				ArgumentRange argumentRange = (ArgumentRange)_Arguments[index];
				if (argumentRange.IsNamedParameter)
					return index-1;
			}
			return _Arguments.Count-1;
		}
		
		/// <summary>
		/// Matches only named arguments that have a non-empty name; positional arguments are never
		/// returned.
		/// </summary>
		public ArgumentRange GetArgumentByName(string name) {
			for (int index = 0; index < _Arguments.Count; index++) {
				ArgumentRange argumentRange = (ArgumentRange)_Arguments[index];
				if (argumentRange.IsNamedParameter && 
					argumentRange.Name != null &&
					argumentRange.Name != string.Empty &&
					argumentRange.Name == name)
					return argumentRange;
			}
			return null;
		}

		/// <summary>
		/// Positions up to the last positional argument map straight to _Arguments. Later positions
		/// are turned into a name through the collection's ParamNames and looked up among the named
		/// arguments. Example: `Foo(1, c: 3)` with parameters a, b, c gives position 0 → 1,
		/// position 2 → `c: 3`, and position 1 → null because b is not passed.
		/// </summary>
		public ArgumentRange GetArgumentByDeclarationNumber(int posInDeclaration) {
			if (posInDeclaration < 0 || _Arguments == null)
				return null;
			
			int lastNumbered = GetLastNumberedArgument();
			if (posInDeclaration <= lastNumbered)
				return (ArgumentRange)_Arguments[posInDeclaration];
			
			StringCollection paramNames = null;
			if (_ParentCollection != null)
				paramNames = _ParentCollection.ParamNames;

			if (paramNames == null || posInDeclaration < 0 || 
				posInDeclaration > (paramNames.Count-1)) 
				return null;
			string paramName = paramNames[posInDeclaration];
			return GetArgumentByName(paramName);
		}
		
		/// <summary>
		/// Ignores null or empty text. On a child this adds to the collection shared with the
		/// parent.
		/// </summary>
		public void AddVariableDeclarationToCollection(string newVariable) {
			if (_NewVariables == null || newVariable == null || newVariable.Length == 0) return;
			_NewVariables.Add(newVariable);
		}
		
		/// <summary>
		/// Trims the expression before adding it, and skips it when it is null or empty.
		/// </summary>
		public void AddExpressionToCollection(StringCollection collection, string expression) {
			if (expression == null || expression == string.Empty) return;
			expression = expression.Trim();
			collection.Add(expression);
		}

		public void AddExpressionsToCollection(StringCollection collection, string[] expressions) {
			if (expressions == null) return;
			for (int index = 0; index < expressions.Length; index++)
				AddExpressionToCollection(collection, expressions[index]);
		}
		
		/// <summary>
		/// Clamps the index to 0..Count, so a negative index inserts at the front and an index past
		/// the end appends.
		/// </summary>
		public void InsertExpressionToCollection(string expression, StringCollection collection, int index) {
			if (expression == null || expression == string.Empty) return;
			if (index < 0) index = 0;
			expression = expression.Trim();
			if (index >= collection.Count) {
				collection.Add(expression);
				return;
			}
			collection.Insert(index, expression);
		}

		//usefull for base call ranges
		public void CombineWithNewVariables(ArrayList callRanges) {
			if (callRanges == null || callRanges.Count == 0) return;
			for (int index = 0; index < callRanges.Count; index++) {
				MethodCallRange methodCallRange = callRanges[index] as MethodCallRange;
				if (methodCallRange == null) continue;
				for (int i = 0; i < methodCallRange.NewVariables.Count; i++)
					AddVariableDeclarationToCollection(methodCallRange.NewVariables[i]);
			}
		}

		//usefull for base call ranges
		public void CombineWithCurrentExpressions(ArrayList callRanges) {
			if (callRanges == null || callRanges.Count == 0) return;
			int lastProcessedIndex = _IndexInDeclarationList;
			for (int index = 0; index < callRanges.Count; index++) {
				MethodCallRange methodCallRange = callRanges[index] as MethodCallRange;
				if (methodCallRange != null) {
					CombineWithCurrentExpressions(methodCallRange.CurrentExpressions, lastProcessedIndex, methodCallRange._IndexInDeclarationList, methodCallRange._NewVariableName);
					lastProcessedIndex = methodCallRange._IndexInDeclarationList;
				}
			}
		}
		
		//mark all calls (should be done ony for first method call range)
		public void MarkCommonMethodCalls(ArrayList callRanges) {
			if (callRanges == null || callRanges.Count == 0) return;
			ArrayList references = CreateReferencesForCalls(callRanges);
			ReplaceReferencesWithMarkers(references);
		}

		public void DefineSignatureReplacements(MethodCallReplacementInfo info) {
			DefineSignatureReplacements(info, false);
		}

		/// <summary>
		/// Records the new method name, applies the change to every child first, and then changes
		/// this range, so the nested call text is already updated in the shared buffer.
		/// </summary>
		public void DefineSignatureReplacements(MethodCallReplacementInfo info, bool makeVariableTags) {
			if (info == null || _MethodCallRanges == null) return;
			_NewMethodName = info.NewMethodName;
			for (int index = 0; index < _MethodCallRanges.Count; index++) {
				MethodCallRange methodCallRange = (MethodCallRange)_MethodCallRanges[index];
				methodCallRange.DefineSignatureReplacements(info, makeVariableTags);
			}
			CreateSignatureChanges(info, makeVariableTags);
		}

		/// <summary>
		/// The out value is overwritten by each child and finally by this range's transformer, so
		/// only the last one determines what the caller sees.
		/// </summary>
		public void DefineToPropertyTransformation(string newReferencesName, out bool createsVariable) {
			createsVariable = false;
			if (_MethodCallRanges == null) return;

			for (int index = 0; index < _MethodCallRanges.Count; index++) {
				MethodCallRange methodCallRange = (MethodCallRange)_MethodCallRanges[index];
				methodCallRange.DefineToPropertyTransformation(newReferencesName, out createsVariable);
			}
			ToPropertyTransformer changer = new ToPropertyTransformer(this);
			changer.MakeTransformation(newReferencesName, out createsVariable);
		}

		/// <summary>
		/// Children are converted first, then this range. A negative parameter number or null
		/// parameter list does nothing.
		/// </summary>
		public void ConvertToParameters(int paramNumber, 
			LanguageElementCollection convertedParameters, StringCollection memberNames) {
			if (_MethodCallRanges == null ||
				paramNumber < 0 || convertedParameters == null) return;

			for (int index = 0, count = _MethodCallRanges.Count; index < count; index++) {
				MethodCallRange methodCallRange = (MethodCallRange)_MethodCallRanges[index];
                methodCallRange.ConvertToParameters(paramNumber, convertedParameters, memberNames);
			}

			ConvertToParametersTransformer changer = 
				new ConvertToParametersTransformer(this);
			changer.MakeTransformation(paramNumber, convertedParameters, memberNames);
		}

		/// <summary>
		/// Reparsing first keeps the tree consistent with the current text, because
		/// GetCurrentElement looks up the tree at the paste range start. A failure is logged, and
		/// both points keep whatever values they had.
		/// </summary>
		public void DefineSignaturePastePoints() {
			//necessary for ISymbol transaction
			if (_ParseBeforeGettingOfPastePoints)
				SolriNex.Source.ParseIfTextChanged();

			try {
				_NewVariablesPoint = GetVariablesPastePoint();
				_BaseExpressionsPoint = GetBaseExpressionsPastePoint();
			}
			catch (Exception ex) {
				Log.SendException("MethodCallsReplacing : can not define paste points for MethodCall", ex);
			}
		}

		/// <summary>
		/// Adopts the given edit points and rebuilds the paste range from them. The call is ignored
		/// when either point is null.
		/// </summary>
		public void SetPasteRangePoints(EditPoint startPoint, EditPoint endPoint) {
			if (startPoint == null || endPoint == null) return;
			_StartPos = startPoint;
			_EndPos = endPoint;
			UpdatePasteRange();
		}

		/// <summary>
		/// Returns zero, one or two points, skipping any that are null.
		/// </summary>
		public ArrayList GetEditPoints() {
			ArrayList editPoints = new ArrayList();
			if (_StartPos != null) editPoints.Add(_StartPos);
			if (_EndPos != null) editPoints.Add(_EndPos);
			return editPoints;
		}

		/// <summary>
		/// Without an open document the range is valid when it is non-empty. With a document, both
		/// edit points must exist and match the stored range exactly, otherwise the PasteRange
		/// getter rebuilds it from the points.
		/// </summary>
		private bool PasteRangeIsValid {
			get {
				if (_Document == null) 
					return _PasteRange != SourceRange.Empty;
				if (_PasteRange == SourceRange.Empty || _StartPos == null || _EndPos == null)
					return false;
				return 
					_StartPos.Line == _PasteRange.Start.Line && 
					_StartPos.Offset == _PasteRange.Start.Offset && 
					_EndPos.Line == _PasteRange.End.Line && 
					_EndPos.Offset == _PasteRange.End.Offset;
			}
		}

		public TextDocument Document {
			get {return _Document;}
		}

		public SourceFile SourceFile {
			get {return _SourceFile;}
		}

		public string LanguageID {
			get {return _LanguageID;}
		}
		
		public MethodCallCollection ParentCollection {
			get {return _ParentCollection;}
		}

		public MethodCallRange ParentMethodCallRange {
			get {return _ParentMethodCallRange;}
		}

		public ArrayList MethodCallRanges {
			get {return _MethodCallRanges;}
		}

		public string Name {
			get {return _Name;}
		}
		
		public LanguageElementType ElementType {
			get {return _ElementType;}
		}

		public string SourceName {
			get {return _SourceName;}
		}

		public string NewMethodName {
			get {return _NewMethodName;}
		}

		public ArrayList Arguments {
			get {return _Arguments;}
		}

		public CommentCollection AttachedComments {
			get {return _AttachedComments;}
		}

		/// <summary>
		/// Children defer to the root range, which holds the declaration-list data.
		/// </summary>
		public string[] PrevDeclarationsInList {
			get {
				if (_ParentMethodCallRange != null)
					return _ParentMethodCallRange.PrevDeclarationsInList;
				return _PrevDeclarationsInList;
			}
		}

		public string[] NextDeclaratonsInList {
			get {
				if (_ParentMethodCallRange != null)
					return _ParentMethodCallRange.NextDeclaratonsInList;
				return _NextDeclaratonsInList;
			}
		}

		public LanguageElementType QualifierType {
			get {return _QualifierType;}
		}

		public string MemberType {
			get {return _MemberType;}
		}

		public TypeReferenceExpression MemberTypeReference {
			get {return _MemberTypeReference;}
		}

		public Expression DefaultReturnExpression {
			get {return _DefaultReturnExpression;}
		}

		public TypeReferenceExpressionCollection TypeArguments {
			get {return _TypeArguments;}
		}
		
		public string VariableName {
			get {return _VariableName;}
		}
		
		public string VariableType {
			get {return _VariableType;}
		}

		public TypeReferenceExpression VariableTypeReference {
			get {return _VariableTypeReference;}
		}

		public string NewVariableName {
			get {return _NewVariableName;}
			set {_NewVariableName = value;}
		}

		public bool IsExpression {
			get {return _IsExpression;}
		}
		public bool IsExtensionMethod 
		{
			get {return _IsExtensionMethod;}
		}
		public bool InAssignment {
			get {return _InAssignment;}
		}
		
		public bool InVariableDeclaration {
			get {return _InVariableDeclaration;}
		}
		
		public bool InVariableDeclarationList {
			get {
				if (_ParentMethodCallRange != null)
					return _ParentMethodCallRange._InVariableDeclarationList;
				return _InVariableDeclarationList;
			}
		}

		public bool InDetailNodesStatement {
			get {return _InDetailNodesStatement;}
		}
		
		public bool InSingleLineIfStatement {
			get {return _InSingleLineIfStatement;}
		}

		public bool IsObjectCreationExpression {
			get {return _IsObjectCreationExpression;}
		}

		public bool IsConstructorInitializer {
			get {return _IsConstructorInitializer;}
		}
        public InitializerTarget InitializerTarget {
            get { return _InitializerTarget; }
        }

		public int IndexInDeclarationList {
			get {return _IndexInDeclarationList;}
		}

		public bool StartsInNewMethod {
			get {return _StartsInNewMethod;}
			set {_StartsInNewMethod = value;}
		}

		public bool ParseBeforeGettingOfPastePoints {
			get {return _ParseBeforeGettingOfPastePoints;}
			set {_ParseBeforeGettingOfPastePoints = value;}
		}

		/// <summary>
		/// The getter resyncs from the edit points when they no longer match. The setter ignores a
		/// range equal to the current one; otherwise it stores the range and moves or creates the
		/// edit points.
		/// </summary>
		public SourceRange PasteRange {
			get {
				if (!PasteRangeIsValid) UpdatePasteRange();
				return _PasteRange;
			}
			set {
				if (_PasteRange.Start == value.Start && 
					_PasteRange.End == value.End) return;
				_PasteRange = value;
				UpdatePastePoints(_PasteRange);
			}
		}
		
		public SmartTextBuffer TextBuffer {
			get {return _TextBuffer;}
		}

		public TextReference CallReference {
			get {return _CallReference;}
		}
		
		public TextReference TotalCallReference {
			get {return _TotalCallReference;}
		}

		public TextReference ArgumentsReference {
			get {return _ArgumentsReference;}
		}

		public TextReference ExpressionReference {
			get {return _ExpressionReference;}
		}

		public ILinkedIdentifierList NameLinkList {
			get {return _NameLinkList;}
		}

		public StringCollection NewVariables {
			get {return _NewVariables;}
		}
		
		public StringCollection CurrentExpressions {
			get {return _CurrentExpressions;}
		}

		public StringCollection BaseExpressions {
			get {return _BaseExpressions;}
		}

		public SourcePoint NewVariablesPoint {
			get {return _NewVariablesPoint;}
		}

		public SourcePoint BaseExpressionsPoint {
			get {return _BaseExpressionsPoint;}
		}
		public bool HasNativeCompileOptions {
			get { return _HasNativeCompileOptions; }
		}
	}
}
