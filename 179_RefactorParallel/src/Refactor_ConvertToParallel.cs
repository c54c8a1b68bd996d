using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Drawing;
using DevExpress.ZenmeRix;
using Constants = DevExpress.ZenmeRix.Constants;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.Refactor.Core;  // For our RefactoringProvider base class
using DevExpress.Refactor.Core.UI; // For the resource strings we need (in the Resources namespace)
using DevExpress.SolriNex.StructuralParser; // For LanguageElement, and other code element types
using DevExpress.SolriNex.UserControls; // For CodePreviewWindow
using System.Collections;

namespace Refactor_Parallel
{
	public partial class ConvertToParallelPlugIn : StandardPlugIn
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

		#region Constants

		private const string STR_Parallel = "Parallel";
		private const string STR_For = "For";
		private const string STR_ForEach = "ForEach";
		private const string STR_SystemThreading = "System.Threading";
		private const string STR_SystemThreadingCollections = "System.Threading.Collections";
		private const string STR_Loop = "loop";
		private const string STR_Stop = "Stop";
		private const string STR_Results = "results";
		private const string STR_ConcurrentStack = "ConcurrentStack";
		private const string STR_SystemCollectionsGenericIEnumerable = "System.Collections.Generic.IEnumerable`1";
		private const string STR_SystemCollectionsIEnumerable = "System.Collections.IEnumerable";
		private const string STR_Push = "Push";
		private const string STR_ParallelState = "ParallelState";
		private const string STR_LoopMethod = "loopMethod";
		private const string STR_DelegateMethod = "DelegateMethod";
		private const string STR_AsParallel = "AsParallel";

		#endregion

		#region Variables

		private ElementBuilder _ElementBuilder;
		private ModeParallel _Mode;
		private bool _HandlingEditorForegroundPaint = false;
		private CodePreviewWindow _PreviewWindow;
		private SourceRange _PreviewRange;
		private string _DelegateMethodName;
		#endregion

		public ConvertToParallelPlugIn()
		{
			InitializeComponent();
			LoadUserInterfaceText();
		}

		#region Properties
		public ElementBuilder ElementBuilder
		{
			get {
				// Created lazily for the active language. InitializeFields clears it on every
				// check so the language is read again.
				if (_ElementBuilder == null)
					_ElementBuilder = SolriNex.Language.GetActiveElementBuilder();
				return _ElementBuilder;
			}
		}
		#endregion

		#region Lint
		/// <summary>
		/// Return expression initializer of the loop.
		/// </summary>
		/// <param name="activeFor">For loop.</param>
		/// <returns>Element which contains initialize information.</returns>
		private LanguageElement GetInitializer(For activeFor)
		{
			LanguageElementList initializers = activeFor.Initializers;
			// Exactly one initializer is required. "for (int i = 0, j = 0; ...)" is rejected
			// because Parallel.For has only one index.
			if (initializers == null || initializers.Count != 1)
				return null;
			return initializers[0];
		}

		/// <summary>
		/// Returns the declaration of the loop's initializer.
		/// </summary>
		/// <param name="initializer">Expression initializer.</param>
		/// <returns>Declaration element.</returns>
		private IElement GetDeclarationInitializer(LanguageElement initializer)
		{
			if (initializer is AssignmentExpression)
			{
				Expression leftSide = ((AssignmentExpression)initializer).LeftSide;
				if (leftSide == null)
					return null;
				return leftSide.GetDeclaration();
			}
			else if (initializer is Variable)
			{
				return initializer;
			}
			return null;
		}

		/// <summary>
		/// Checks the "To" expression is not null.
		/// </summary>
		/// <param name="activeFor">Start "For" element.</param>
		/// <returns>True, if "To" expression is not null.</returns>
		private bool IsValidForNextParameters(For activeFor)
		{
			Expression toExpression = activeFor.ToExpression;
			if (toExpression == null)
				return false;
			return true;
		}

		/// <summary>
		/// Checks that the condition is valid, i.e. it uses the initializer element
		/// and has 'less' or 'greater' operator.
		/// </summary>
		/// <param name="condition">Condition element.</param>
		/// <param name="initializer">Initializer.</param>
		/// <returns>True if condition is valid.</returns>
		private bool IsValidCondition(LanguageElement condition, IElement initializer)
		{
			RelationalOperation relational = condition as RelationalOperation;
			if (relational == null)
				return false;

			Expression leftSide = relational.LeftSide;
			Expression rightSide = relational.RightSide;

			if (leftSide == null || rightSide == null)
				return false;

			IElement declaration = leftSide.GetDeclaration();
			// Only "var < bound" or "bound > var" are accepted. For example, "i < n" and "n > i"
			// pass, while "i <= n", "i != n" and "i > 0" are rejected. Parallel.For takes an
			// exclusive upper bound.
			if (declaration == initializer && relational.RelationalOperator == RelationalOperator.LessThan)
				return true;

			declaration = rightSide.GetDeclaration();
			if (declaration == initializer && relational.RelationalOperator == RelationalOperator.GreaterThan)
				return true;

			return false;
		}

		/// <summary>
		/// Returns the incrementor of the loop.
		/// </summary>
		/// <param name="activeFor">For loop.</param>
		/// <returns>>Expression Incrementor.</returns>
		private LanguageElement GetIncrementor(For activeFor)
		{
			LanguageElementList incrementors = activeFor.Incrementors;
			// Exactly one incrementor is required. A loop that updates two variables cannot be
			// mapped to Parallel.For.
			if (incrementors == null || incrementors.Count != 1)
				return null;

			return incrementors[0];
		}

		/// <summary>
		/// The incrementor steps the loop variable up: "i++", "++i" or "i += step".
		/// </summary>
		private bool IsValidIncrementor(LanguageElement incrementor, IElement initializer)
		{
			Expression target = null;
			if (incrementor is UnaryIncrement)
				target = ((UnaryIncrement)incrementor).Expression;
			else if (incrementor is AssignmentExpression && ((AssignmentExpression)incrementor).AssignmentOperator == AssignmentOperatorType.PlusEquals)
				target = ((AssignmentExpression)incrementor).LeftSide;
			return target != null && target.GetDeclaration() == initializer;
		}

		/// <summary>
		/// The start value the initializer gives the loop variable.
		/// </summary>
		private Expression GetInitializerValue(LanguageElement initializer)
		{
			if (initializer is AssignmentExpression)
				return ((AssignmentExpression)initializer).RightSide;
			if (initializer is InitializedVariable)
				return ((InitializedVariable)initializer).Expression;
			return null;
		}

		/// <summary>
		/// Checks parameters: initialize, conditions and incrementor.
		/// </summary>
		/// <param name="activeFor">Start "For".</param>
		/// <param name="initializer">Initializer.</param>
		/// <returns>True, if parameters "For" correct.</returns>
		private bool IsValidForParameters(For activeFor, IElement initializer)
		{
			Expression condition = activeFor.Condition;
			if (condition == null)
				return false;

			if (!IsValidCondition(condition, initializer))
				return false;

			LanguageElement incrementor = GetIncrementor(activeFor);
			if (incrementor == null)
				return false;

			if (!IsValidIncrementor(incrementor, initializer))
				return false;

			return true;
		}

		/// <summary>
		/// Checks the parameters of the loop.
		/// </summary>
		/// <param name="activeFor">Start "For" element.</param>
		/// <param name="initializer">Initializer.</param>
		/// <returns>True, if parameters valid.</returns>
		private bool IsValidLoopParameters(For activeFor, IElement initializer)
		{
			// For a Basic For...Next loop, only a To expression is required. Condition and
			// incrementor checks apply to C# only.
			if (SolriNex.Language.IsBasic)
				return IsValidForNextParameters(activeFor);

			return IsValidForParameters(activeFor, initializer);
		}

		/// <summary>
		/// Checks that the "For" element is a valid and stores the local variable.
		/// </summary>
		/// <param name="activeFor">Start "For" element.</param>
		/// <returns>True if "For" element is a valid.</returns>
		private bool IsValidFor(For activeFor)
		{
			LanguageElement initializer = GetInitializer(activeFor);
			if (initializer == null)
				return false;

			IElement declarationInitializer = GetDeclarationInitializer(initializer);
			if (declarationInitializer == null)
				return false;

			if (!IsValidLoopParameters(activeFor, initializer))
				return false;

			List<LoopKeyword> loopKeywords = FindLoopKeywords(activeFor);
			if (IsKeyword(loopKeywords, LoopKeyword.Return))
				return false;

			if (SolriNex.Language.IsBasic)
			{
				// Basic loops that reference locals are rejected. In Basic the body is moved into
				// a separate method, where those locals would not be in scope.
				if (ParallelHelper.IsLocalReferenceInElement(activeFor))
					return false;
			}

			return true;
		}

		/// <summary>
		/// Checks availability of "For "element.
		/// </summary>
		/// <param name="active">Active element.</param>
		/// <param name="selectionExists">True, if selection exist.</param>
		/// <param name="selection">Selection range.</param>
		/// <param name="caret">Current caret position.</param>
		/// <returns>True, if element applicable.</returns>
		private bool IsAvailableFor(LanguageElement active, bool selectionExists, SourceRange selection, SourcePoint caret)
		{
			For activeFor = active as For;
			if (activeFor == null)
				return false;

			if (!IsValidSelection(activeFor, selectionExists, selection, caret))
				return false;

			if (!IsValidFor(activeFor))
				return false;

			return true;
		}

		/// <summary>
		/// Checks that the element member use IEnumerable or IEnumerable<T> instead
		/// of the attribute "Iterator". This is necessary because the attribute
		/// Iterator is not available by default (1.0), rules added in .NET 2.0.
		/// </summary>
		/// <param name="element">Language element.</param>
		/// <returns>True, if element is iterator.</returns>
		private bool IsValidIterator(LanguageElement element)
		{
			// The iterator's element type is taken from the enclosing method's declared return
			// type.
			Method method = element.GetParentMethod();
			if (method == null)
				return false;

			TypeReferenceExpression typeReference = method.MemberTypeReference;
			if (typeReference == null)
				return false;

			ITypeElement typeElement = typeReference.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
			if (typeElement == null)
				return false;

			if (typeElement.FullName == STR_SystemCollectionsIEnumerable)
				return true;

			if (typeElement.FullName == STR_SystemCollectionsGenericIEnumerable)
			{
				TypeReferenceExpressionCollection typeArgs = typeReference.TypeArguments;

				if (typeArgs == null || typeArgs.Count == 0)
					return false;

				TypeReferenceExpression typeArgument = typeReference.TypeArguments[0];
				if (typeArgument == null)
					return false;

				return true;
			}
			return false;
		}

		/// <summary>
		/// Checks the element member have one yield break and use IEnumerable
		/// or IEnumerable<T> instead of the attribute "Iterator". This is necessary because the attribute
		/// Iterator is not available by default (1.0), rules added in .NET 2.0.
		/// </summary>
		/// <param name="activeForEach">Language element.</param>
		/// <returns>True, if element is iterator.</returns>
		private bool IsValidIteratorWithYieldBreak(ForEach activeForEach)
		{
			if (!IsValidIterator(activeForEach))
				return false;

			Method method = activeForEach.GetParentMethod();
			if (method == null)
				return false;

			NodeList nodes = method.Nodes;
			if (nodes == null)
				return false;

			// yield break is accepted only when the loop is the only statement in the method.
			// Rewriting it as loop.Stop() plus return is then the same as ending the iterator.
			if (nodes.Count != 1)
				return false;

			return object.ReferenceEquals( nodes[0], activeForEach);
		}

		/// <summary>
		/// Checks that the 'forearch' element is valid, i.e. exists the declare local iterator.
		/// </summary>
		/// <param name="activeForEach">Start "ForEach" element.</param>
		/// <returns>True, if element is valid.</returns>
		private bool IsValidForEach(ForEach activeForEach)
		{
			LanguageElement initializer = GetInitalizerForEach(activeForEach);
			if (initializer == null)
				return false;

			Expression expression = activeForEach.Expression;
			if (expression == null)
				return false;

			List<LoopKeyword> loopKeywords = FindLoopKeywords(activeForEach);

			if (IsKeyword(loopKeywords, LoopKeyword.Return))
				return false;

			// yield return is accepted only inside a method returning IEnumerable or
			// IEnumerable<T>. The element type of the results stack comes from that return type.
			if (IsKeyword(loopKeywords, LoopKeyword.YieldReturn))
			{
				if (!IsValidIterator(activeForEach))
					return false;
			}

			if (IsKeyword(loopKeywords, LoopKeyword.YieldBreak))
			{
				if (!IsValidIteratorWithYieldBreak(activeForEach))
					return false;
			}

			if (SolriNex.Language.IsBasic)
			{
				if (ParallelHelper.IsLocalReferenceInElement(activeForEach))
					return false;
			}

			return true;
		}

		/// <summary>
		/// Checks that the "ForEach" element is not null and is valid.
		/// </summary>
		/// <param name="active">Active element.</param>
		/// <param name="selectionExists">True, if element is selected.</param>
		/// <param name="selection">Selection range.</param>
		/// <param name="caret">Caret position.</param>
		/// <returns>True, if element ForEach is valid.</returns>
		private bool IsAvailableForEach(LanguageElement active, bool selectionExists, SourceRange selection, SourcePoint caret)
		{
			ForEach activeForEach = active as ForEach;
			if (activeForEach == null)
				return false;

			if (!IsValidSelection(activeForEach, selectionExists, selection, caret))
				return false;

			if (!IsValidForEach(activeForEach))
				return false;

			return true;
		}

		/// <summary>
		/// Checks that the element is in the 'In' part of ForEach.
		/// </summary>
		/// <param name="activeElementReference">Reference element.</param>
		/// <returns>True, if 'In' the part 'ForEach'.</returns>
		private bool IsValidElementReference(ElementReferenceExpression activeElementReference)
		{
			// Only a reference that is the "in" part of a foreach or a query source qualifies for
			// AsParallel.
			InExpression inExpression = activeElementReference.Parent as InExpression;
			if (inExpression == null)
				return false;

			return true;
		}

		/// <summary>
		/// Checks that the 'ElementReferenceExpression' element is not null and is valid.
		/// </summary>
		/// <param name="active">Active element.</param>
		/// <param name="selectionExists">True, if element is selected.</param>
		/// <param name="selection">Selection range.</param>
		/// <param name="caret">Caret position.</param>
		/// <returns>True, if element 'ElementReferenceExpression' is valid.</returns>
		private bool IsAvailableAsParallel(LanguageElement active, bool selectionExists, SourceRange selection, SourcePoint caret)
		{
			ElementReferenceExpression activeElementReference = active as ElementReferenceExpression;
			if (activeElementReference == null)
				return false;

			if (!IsValidSelection(activeElementReference, selectionExists, selection, caret))
				return false;

			if (!IsValidElementReference(activeElementReference))
				return false;

			return true;
		}
		/// <summary>
		/// Linear search over the small list of keywords that were found.
		/// </summary>
		private bool IsKeyword(List<LoopKeyword> keywords, LoopKeyword needKeyword)
		{
			foreach (LoopKeyword keyWord in keywords)
			{
				if (keyWord == needKeyword)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Keeps the list free of duplicates, so each keyword type has at most one replacement
		/// entry.
		/// </summary>
		private void AddKeyword(List<LoopKeyword> keywords, LoopKeyword addKeyword)
		{
			foreach (LoopKeyword keyWord in keywords)
			{
				if (keyWord == addKeyword)
					return;
			}
			keywords.Add(addKeyword);
		}
		/// <summary>
		/// Save keywords 'break', 'continue', 'return' found into tree element.
		/// </summary>
		/// <param name="node">Tree element</param>
		/// <param name="keywords">Keywords</param>
		private void FindLoopKeywordInNode(LanguageElement node, List<LoopKeyword> keywords)
		{
			// At most one keyword is recorded per node, since a node is only one statement type.
			if ((node is Continue))
			{
				AddKeyword(keywords, LoopKeyword.Continue);
				return;
			}
			if ((node is Break))
			{
				AddKeyword(keywords, LoopKeyword.Break);
				return;
			}
			if (node is YieldReturn)
			{
				AddKeyword(keywords, LoopKeyword.YieldReturn);
				return;
			}

			if (node is YieldBreak)
			{
				AddKeyword(keywords, LoopKeyword.YieldBreak);
				return;
			}
			if (node is Return)
			{
				AddKeyword(keywords, LoopKeyword.Return);
				return;
			}

		}
		/// <summary>
		/// Save keywords 'break', 'continue', 'return' found into tree element.
		/// </summary>
		/// <param name="element">Top Tree element</param>
		/// <returns>Keywords</returns>
		private List<LoopKeyword> FindLoopKeywords(LanguageElement element)
		{
			return FindLoopKeywords(element, new List<LoopKeyword>());
		}

		/// <summary>
		/// Save keywords 'break', 'continue', 'return' found into tree element.
		/// </summary>
		/// <param name="element">Top Tree element</param>
		/// <returns>Keywords</returns>
		private List<LoopKeyword> FindLoopKeywords(LanguageElement element, List<LoopKeyword> findedKeywords)
		{
			if (element == null)
				return findedKeywords;

			FindLoopKeywordInNode(element, findedKeywords);

			NodeList nodes = element.Nodes;

			if (nodes == null || nodes.Count == 0)
				return findedKeywords;


			foreach (LanguageElement node in nodes)
			{
				if (node == null)
					continue;

				// Nested loops are not searched. Their break/continue/return must not stop the
				// outer loop from being converted, nor add loop.Stop() to it.
				if ((node is ForEach) ||
					(node is For) ||
					(node is While))
					continue;

				findedKeywords = FindLoopKeywords(node, findedKeywords);
			}
			return findedKeywords;
		}

		private void InitializeFields()
		{
			_ElementBuilder = null;
			_DelegateMethodName = STR_DelegateMethod;
		}

		/// <summary>
		/// Returns the first detail element, i.e. element found by '[' and ']'.
		/// </summary>
		private SourceRange GetValidRangeElement(LanguageElement element)
		{

			SourceRange range = element.Range;
			if (range.IsEmpty)
				return SourceRange.Empty;

			// An element reference has no header part, so the caret may be anywhere inside it.
			if (element is ElementReferenceExpression)
				return range;

			
			LanguageElement firstDetail = element.FirstDetail;
			if (firstDetail == null)
				return SourceRange.Empty;

			SourceRange firsDetailRange = firstDetail.Range;
			if (firsDetailRange.IsEmpty)
				return SourceRange.Empty;

			// The header range runs from the element's start to the start of its first detail. For
			// "foreach (var x in xs)" the caret is accepted from "foreach" up to the variable
			// declaration.
			return new SourceRange(range.Start, firsDetailRange.Start);
		}

		/// <summary>
		/// Checks of the element is not null and element 'For' or 'ForEach'.
		/// Selection is 'For' or 'ForEach' or '['+ 'For' or '['+ 'ForEach'
		/// or caret is '['+'For' or '['+'ForEach'.
		/// </summary>
		/// <param name="active"> Active lanuage element.</param>
		/// <param name="selectionExists">True if selection exists.</param>
		/// <param name="selection">Validate range selection.</param>
		/// <param name="caret">Caret position.</param>
		/// <returns>True, if active element is applicable</returns>
		private bool IsValidSelection(LanguageElement active, bool selectionExists, SourceRange selection, SourcePoint caret)
		{
			// With a selection, it must match the loop's range exactly. Without one, the caret
			// must lie in the header range that GetValidRangeElement returns.
			if (selectionExists)
			{
				if (selection.IsEmpty)
					return false;
				return selection == active.Range;
			}

			if (caret.IsEmpty)
				return false;

			SourceRange range = GetValidRangeElement(active);
			if (range.IsEmpty)
				return false;

			return range.Contains(caret);
		}


		/// <summary>
		/// Return expression initialize argument.
		/// </summary>
		/// <param name="activeFor">"For" element.</param>
		/// <returns>Expression initialize argument.</returns>
		private Expression GetArgumentStart(For activeFor)
		{
			LanguageElement initializer = GetInitializer(activeFor);
			if (initializer == null)
				return null;

			Expression expression = GetInitializerValue(initializer);
			if (expression == null)
				return null;

			return expression.Clone() as Expression;
		}

		/// <summary>
		/// Return expression to argument.
		/// </summary>
		/// <returns>Expression argument.</returns>
		private Expression GetArgumentEndForNext(For activeFor)
		{
			return activeFor.ToExpression;
		}

		/// <summary>
		/// Return expression to argument.
		/// </summary>
		/// <param name="activeFor">"For" element.</param>
		/// <returns>Expression argument.</returns>
		private Expression GetArgumentEndFor(For activeFor)
		{
			LanguageElement initializer = GetInitializer(activeFor);
			if (initializer == null)
				return null;

			IElement declarationInitializer = GetDeclarationInitializer(initializer);
			if (declarationInitializer == null)
				return null;

			RelationalOperation relational = activeFor.Condition as RelationalOperation;
			if (relational == null)
				return null;

			Expression leftSide = relational.LeftSide;
			Expression rightSide = relational.RightSide;

			if (leftSide == null || rightSide == null)
				return null;

			// Returns the side of the condition that is not the loop variable. For "i < n" that is
			// n, and for "n > i" it is also n.
			IElement declaration = leftSide.GetDeclaration();
			if (declaration != declarationInitializer)
				return leftSide;

			return rightSide;
		}

		/// <summary>
		/// Return expression to argument.
		/// </summary>
		/// <param name="activeFor">"For" element.</param>
		/// <returns>Expression argument.</returns>
		private Expression GetArgumentEnd(For activeFor)
		{
			Expression endExpression = null;

			if (SolriNex.Language.IsBasic)
				endExpression = GetArgumentEndForNext(activeFor);
			else
				endExpression = GetArgumentEndFor(activeFor);

			if (endExpression == null)
				return null;

			return endExpression.Clone() as Expression;
		}

		/// <summary>
		/// Returns the step for "For/Next" element.
		/// </summary>
		/// <param name="activeFor">"For" element.</param>
		/// <returns>Return the expression step.</returns>
		private Expression GetArgumentStepForNext(For activeFor)
		{
			return activeFor.StepExpression;
		}

		/// <summary>
		/// Returns the step from argument.
		/// </summary>
		/// <param name="activeFor">"For" element.</param>
		/// <returns>Step for ForEach element.</returns>
		private Expression GetArgumentStepFor(For activeFor)
		{
			LanguageElement incrementor = GetIncrementor(activeFor);
			if (incrementor == null)
				return null;

			// Only an assignment incrementor supplies a step argument. Otherwise no step is added,
			// and Parallel.For gets only start, end and body.
			if (incrementor is AssignmentExpression)
				return ((AssignmentExpression)incrementor).RightSide;
				
			return null;
		}

		/// <summary>
		/// Returns the step value.
		/// </summary>
		/// <param name="activeFor">"For" element.</param>
		/// <returns>Step value expression.</returns>
		private Expression GetArgumentStep(For activeFor)
		{
			Expression step = null;

			if (SolriNex.Language.IsBasic)
				step = GetArgumentStepForNext(activeFor);
			else
				step = GetArgumentStepFor(activeFor);

			if (step == null)
				return null;

			return step.Clone() as Expression;
		}

		private Expression GenerateArgumentDelegate(For activeFor, string nameParam)
		{
			LambdaExpression newDelegate = new LambdaExpression();
			LambdaImplicitlyTypedParam param = new LambdaImplicitlyTypedParam(nameParam);
			newDelegate.AddParameter(param);

			List<LoopKeyword> findedKeywords = new List<LoopKeyword>();
			LanguageElementCollection replaceElements = new LanguageElementCollection();

			List<LoopKeyword> loopKeyworsds = FindLoopKeywords(activeFor);

			// break becomes loop.Stop() followed by return. This requires a second lambda
			// parameter named loop for the loop state.
			if (IsKeyword(loopKeyworsds, LoopKeyword.Break))
			{
				findedKeywords.Add(LoopKeyword.Break);

				LambdaImplicitlyTypedParam p = new LambdaImplicitlyTypedParam(STR_Loop);

				newDelegate.AddParameter(p);

				MethodCall newBreak = ElementBuilder.BuildMethodCall(STR_Loop + SolriNex.Language.PointerAccessOperator + STR_Stop);
				replaceElements.Add(newBreak);
			}
			// continue becomes return, which ends only the current iteration's delegate call.
			if (IsKeyword(loopKeyworsds, LoopKeyword.Continue))
			{
				findedKeywords.Add(LoopKeyword.Continue);

				Return newReturn = new Return();
				replaceElements.Add(newReturn);
			}
			CopyNodesWithReplaceLoopKeywords(newDelegate, activeFor.Nodes, replaceElements, findedKeywords);
			return newDelegate;
		}

		/// <summary>
		/// Generates expression delegate.
		/// </summary>
		/// <param name="activeFor">"For" element.</param>
		/// <returns>Expression delegate.</returns>
		private Expression GetArgumentDelegate(For activeFor)
		{
			LanguageElement initializer = GetInitializer(activeFor);
			if (initializer == null)
				return null;

			IElement declarationInitializer = GetDeclarationInitializer(initializer);
			if (declarationInitializer == null)
				return null;
			string nameParam = declarationInitializer.Name;
			return GenerateArgumentDelegate(activeFor, nameParam);
		}

		private Expression GetArgumentDelegateMethodReference()
		{
			ElementReferenceExpression element = new ElementReferenceExpression(_DelegateMethodName);

			return new AddressOfExpression(element);
		}
		/// <summary>
		/// Returns the arguments in the collection.
		/// </summary>
		/// <param name="activeFor">"For" element.</param>
		/// <returns>Collection of arguments.</returns>
		private ExpressionCollection GetArgumentsMethodCall(For activeFor, bool isForNext)
		{
			// The argument order is start, end, optional step, then the body delegate. It must
			// match the Parallel.For overloads.
			ExpressionCollection argumentEx = new ExpressionCollection();
			Expression start = GetArgumentStart(activeFor);
			if (start == null)
				return argumentEx;

			Expression end = GetArgumentEnd(activeFor);
			if (end == null)
				return argumentEx;

			argumentEx.Add(start);
			argumentEx.Add(end);

			Expression step = GetArgumentStep(activeFor);

			if (step != null)
				argumentEx.Add(step);

			

			Expression argumentDelegate = isForNext ?
				GetArgumentDelegateMethodReference() : GetArgumentDelegate(activeFor);

			if (argumentDelegate == null)
				return null;

			argumentEx.Add(argumentDelegate);
			return argumentEx;
		}

		private string GetNameStaticMethodCall(string nameClass, string nameMethod)
		{
			return nameClass + SolriNex.Language.TypeAccessOperator + nameMethod;
		}

		/// <summary>
		/// Generate element 'Parallel.For'.
		/// </summary>
		/// <param name="activeFor">"For" element.</param>
		/// <returns>Statement Parallel.For</returns>
		private LanguageElement GenerateParallelFor(For activeFor, bool isForNext)
		{
			string nameStaticMethod = GetNameStaticMethodCall(STR_Parallel, STR_For);

			MethodCall parallelFor = ElementBuilder.BuildMethodCall(nameStaticMethod);
			if (parallelFor == null)
				return null;

			ExpressionCollection arguments = GetArgumentsMethodCall(activeFor, isForNext);
			foreach (Expression arg in arguments)
			{
				parallelFor.AddArgument(arg);
			}

			return parallelFor;
		}

		/// <summary>
		/// Generates param for 'Stop' method, used in 'Break' keyword.
		/// </summary>
		/// <returns>Param - ParallelStop loopMethod<returns>
		private Param GetParallelStateParam()
		{
			return new Param(STR_ParallelState, STR_LoopMethod);
		}

		/// <summary>
		/// Generate element 'DelegateMethod'.
		/// </summary>
		/// <param name="activeFor">"For" element.</param>
		/// <returns>Method DelegateMethod.</returns>
		private Method GetDelegateMethod(For activeFor)
		{
			// The name is made unique within the enclosing type, so repeated conversions create
			// DelegateMethod, DelegateMethod1 and so on, with no collision.
			_DelegateMethodName = NameCollision.GetUniqueNameInsideScope(activeFor.GetParentClassInterfaceOrStruct(), STR_DelegateMethod);
			Method newMethod = new Method(_DelegateMethodName);
			newMethod.MethodType = MethodTypeEnum.FunctionPrivate;
			Param param = GetFirstParam(activeFor);

			if (param == null)
				return null;

			newMethod.Parameters.Add(param);

			List<LoopKeyword> findedKeywords = new List<LoopKeyword>();
			LanguageElementCollection replaceElements = new LanguageElementCollection();

			List<LoopKeyword> loopKeyworsds = FindLoopKeywords(activeFor);

			// In Basic the loop state comes in as a ParallelState parameter named loopMethod. The
			// replacement call names loopMethod too.
			if (IsKeyword(loopKeyworsds, LoopKeyword.Break))
			{
				findedKeywords.Add(LoopKeyword.Break);

				Param p = GetParallelStateParam();

				newMethod.Parameters.Add(p);

				MethodCall newBreak = ElementBuilder.BuildMethodCall(STR_LoopMethod + SolriNex.Language.PointerAccessOperator + STR_Stop);
				replaceElements.Add(newBreak);
			}
			if (IsKeyword(loopKeyworsds, LoopKeyword.Continue))
			{
				findedKeywords.Add(LoopKeyword.Continue);

				Return newReturn = new Return();
				replaceElements.Add(newReturn);
			}

			CopyNodesWithReplaceLoopKeywords(newMethod, activeFor.Nodes, replaceElements, findedKeywords);
			return newMethod;
		}

		/// <summary>
		/// Inserts the delegate method into text document.
		/// </summary>
		/// <param name="insertPoint">Insert point startup of method.</param>
		/// <param name="method">Method.</param>
		/// <param name="textDocument">Text document.</param>
		private void AddDelegateMethod(SourcePoint insertPoint, Method method, TextDocument textDocument)
		{
			string textElement = SolriNex.Language.GenerateElement(method);

			if (String.IsNullOrEmpty(textElement) || insertPoint.IsEmpty)
				return;

			SolriNex.TextExpansions.Insert(textDocument, insertPoint, textElement, false, true);
		}

		/// <summary>
		/// Returns insert point for new delegate method.
		/// </summary>
		private SourcePoint GetMethodInsertionPoint(LanguageElement loop)
		{
			Method method = loop.GetParentMethod();

			if (method == null)
				return SourcePoint.Empty;

			return method.Range.Start;
		}

		private bool IsNotChangedExpression(Expression expression)
		{
			if (expression is PrimitiveExpression)
				return true;

			if (expression is ElementReferenceExpression)
			{
				if (expression is QualifiedElementReference)
					return false;
				return true;	
			}

			if (expression is UnaryOperatorExpression)
				return IsNotChangedExpression(((UnaryOperatorExpression)expression).Expression);
			
			if (expression is BinaryOperatorExpression)
			{
				BinaryOperatorExpression binaryOperator = (BinaryOperatorExpression)expression;
				Expression leftSide = binaryOperator.LeftSide;
				Expression rightSide = binaryOperator.RightSide;

				return IsNotChangedExpression(leftSide)
					&& IsNotChangedExpression(rightSide);
			}

			return false;
		}

		private bool IsNotChangedUpperBound(For activeFor)
		{
			Expression upperBoundExpression = GetArgumentEnd(activeFor);

			return IsNotChangedExpression(upperBoundExpression);
		
		}

		private string GetTODOCommentText(For activeFor, TextDocument textDocument)
		{
			Expression upperBoundExpression = GetArgumentEnd(activeFor);

			return textDocument.GetText(upperBoundExpression.Range);
		}
		/// <summary>
		/// Inserts the comment TODO into text document.
		/// </summary>
		private void AddTODOComment(SourcePoint insertionPoint, string upperBoundExpressionAsString,TextDocument textDocument)
		{
			string strTodo = String.Format("TODO: Check potentially-changing upper bound expression \"{0}\" which is now called only *once*,", upperBoundExpressionAsString);
			strTodo += Environment.NewLine;
			strTodo += " to ensure the new Parallel.For call matches behavior in the original for-loop";
			strTodo += Environment.NewLine;
			strTodo += "(where this upper bound expression had previously been evaluated at the start of *every* loop iteration).";
							
			Comment comment = ElementBuilder.BuildComment(strTodo, CommentType.MultipleSlashes);
			string textElement = SolriNex.Language.GenerateElement(comment);

			SolriNex.TextExpansions.Insert(textDocument, insertionPoint, textElement, true, true);
		}

		/// <summary>
		/// Apply changes in the current document.
		/// </summary>
		/// <param name="active">Active element.</param>
		/// <param name="textDocument">Text document.</param>
		private void ApplyRefactoringFor(LanguageElement active, TextDocument textDocument)
		{
			For activeFor = active as For;
			if (activeFor == null)
				return;

			LanguageElement parallelFor = null;

			Method delegateMethod = null;

			// In Basic the body is built as a separate private method and passed with AddressOf.
			// It must be built first so its unique name is known when the reference argument is
			// generated.
			if (SolriNex.Language.IsBasic)
			{
				delegateMethod = GetDelegateMethod(activeFor);
				
				if (delegateMethod == null)
					return;

				parallelFor = GenerateParallelFor(activeFor, true);
			}
			else
			{
				parallelFor = GenerateParallelFor(activeFor, false);
			}

			if (parallelFor == null)
				return;

			SourcePoint methodPointInsertion = GetMethodInsertionPoint(activeFor);

			methodPointInsertion.BindToCode(textDocument);

			SourcePoint insertPoint = activeFor.Range.Start;
			insertPoint.BindToCode(textDocument);

			// The text of the upper bound must be read before ChangeDocument deletes the original
			// loop. After the deletion its range no longer holds that text.
			string upperBoundExpressionAsString = GetTODOCommentText(activeFor, textDocument);

			ChangeDocument(activeFor, parallelFor, textDocument, STR_SystemThreading);


			if (!IsNotChangedUpperBound(activeFor))
				AddTODOComment(insertPoint, upperBoundExpressionAsString, textDocument);

			// The delegate method is inserted last, at the bound point before the parent method,
			// after the loop has already been replaced.
			if (delegateMethod != null)
				AddDelegateMethod(methodPointInsertion, delegateMethod, textDocument);
		}

		private Expression GetFirstArgument(ForEach activeForEach)
		{
			Expression expression = activeForEach.Expression;
			if (expression == null)
				return null;
			return expression.Clone() as Expression;
		}

		private LanguageElement GetInitalizerForEach(ForEach activeForEach)
		{
			// Initalizer for loop can be depending on comments.
			LanguageElement firsDetail = activeForEach.FirstDetail;
			// Comments may be attached as detail nodes before the loop variable. The first detail
			// that is not a comment is taken as the iterator declaration.
			if (!(firsDetail is Comment))
				return firsDetail;

			// Index 0 was already checked above and is a comment, so the search starts at 1.
			if (activeForEach.DetailNodeCount > 1) // whe need to start at 1
			{
				for (int i = 1; i < activeForEach.DetailNodeCount; i++)
				{
					LanguageElement detailNode = (LanguageElement)(activeForEach.DetailNodes[i]);
					if (!(detailNode is Comment))
						return detailNode;
				}
			}
			return null;
		}

		private void PrepareCopyNodes(LambdaExpression lambda, List<LoopKeyword> findedKeywords,
			out List<LoopKeyword> keywords,
			out LanguageElementCollection replaceElements)
		{
			keywords = new List<LoopKeyword>();
			replaceElements = new LanguageElementCollection();

			bool needAddParameterLoop = false;
			if (IsKeyword(findedKeywords, LoopKeyword.Break))
			{
				keywords.Add(LoopKeyword.Break);

				LambdaImplicitlyTypedParam parameter = new LambdaImplicitlyTypedParam(STR_Loop);
				lambda.AddParameter(parameter);
				needAddParameterLoop = true;

				MethodCall newBreak = ElementBuilder.BuildMethodCall(STR_Loop + SolriNex.Language.PointerAccessOperator + STR_Stop);
				replaceElements.Add(newBreak);
			}

			if (IsKeyword(findedKeywords, LoopKeyword.YieldBreak))
			{
				keywords.Add(LoopKeyword.YieldBreak);

				// Both break and yield break use the same "loop" parameter. It is added only once,
				// because a second parameter with the same name would not compile.
				if (needAddParameterLoop == false)
				{
					LambdaImplicitlyTypedParam parameter = new LambdaImplicitlyTypedParam(STR_Loop);
					lambda.AddParameter(parameter);
				}
				
				MethodCall newBreak = ElementBuilder.BuildMethodCall(STR_Loop + SolriNex.Language.PointerAccessOperator + STR_Stop);
				replaceElements.Add(newBreak);
			}

			if (IsKeyword(findedKeywords, LoopKeyword.Continue))
			{
				keywords.Add(LoopKeyword.Continue);

				replaceElements.Add(new Return());
			}

			// yield return becomes results.Push(value). The value is added as the argument when
			// the node is replaced.
			if (IsKeyword(findedKeywords, LoopKeyword.YieldReturn))
			{
				// Only for add to list. keywords in theses functions are not checked.
				keywords.Add(LoopKeyword.YieldReturn);

				// The Link command here ties each results.Push call to the results declaration
				// built in GenerateInitializerResult. Each yielded value is added as the Push
				// argument when the keyword is replaced.
				MethodCall newBreak = ElementBuilder.BuildMethodCall(Constants.TextCommands.Link(STR_Results) + SolriNex.Language.PointerAccessOperator + STR_Push);
				replaceElements.Add(newBreak);
			}
		}

		private void PrepareCopyNodesForNext(Method method, List<LoopKeyword> findedKeywords,
			out List<LoopKeyword> keywords,
			out LanguageElementCollection replaceElements)
		{
			keywords = new List<LoopKeyword>();
			replaceElements = new LanguageElementCollection();
			bool needAddParameterLoop = false;

			if (IsKeyword(findedKeywords, LoopKeyword.Break))
			{
				keywords.Add(LoopKeyword.Break);

				Param p = GetParallelStateParam();
				method.Parameters.Add(p);

				needAddParameterLoop = true;

				MethodCall newBreak = ElementBuilder.BuildMethodCall(STR_LoopMethod + SolriNex.Language.PointerAccessOperator + STR_Stop);
				replaceElements.Add(newBreak);
			}
			if (IsKeyword(findedKeywords, LoopKeyword.YieldBreak))
			{
				keywords.Add(LoopKeyword.YieldBreak);
				
				// The ParallelState parameter is added only once, even when both break and yield
				// break occur.
				if (needAddParameterLoop != true)
				{
					Param p = GetParallelStateParam();
					method.Parameters.Add(p);
				}
				MethodCall newBreak = ElementBuilder.BuildMethodCall(STR_LoopMethod + SolriNex.Language.PointerAccessOperator + STR_Stop);
				replaceElements.Add(newBreak);
			}
			if (IsKeyword(findedKeywords, LoopKeyword.Continue))
			{
				keywords.Add(LoopKeyword.Continue);
				replaceElements.Add(new Return());
			}
			if (IsKeyword(findedKeywords, LoopKeyword.YieldReturn))
			{
				keywords.Add(LoopKeyword.YieldReturn);

				MethodCall newBreak = ElementBuilder.BuildMethodCall(Constants.TextCommands.Link(STR_Results) + SolriNex.Language.PointerAccessOperator + STR_Push);
				replaceElements.Add(newBreak);
			}
		}

		private Expression GetSecondArgument(ForEach activeForEach, List<LoopKeyword> findedKeywords)
		{
			LanguageElement initializer = GetInitalizerForEach(activeForEach);
			if (initializer == null)
				return null;

			string nameParam = initializer.Name;


			LambdaImplicitlyTypedParam param = new LambdaImplicitlyTypedParam(nameParam);
			LambdaExpression lambda = new LambdaExpression();
			lambda.AddParameter(param);

			List<LoopKeyword> keywords;
			LanguageElementCollection replaceElements;

			PrepareCopyNodes(lambda, findedKeywords, out keywords, out replaceElements);
			
			CopyNodesWithReplaceLoopKeywords(lambda, activeForEach.Nodes, replaceElements, keywords);
	
			return lambda;
		}

		/// <summary>
		/// Retuns the arguments in the collection.
		/// </summary>
		/// <returns>Collection of arguments.</returns>
		private ExpressionCollection GetArgumentsMethodCall(ForEach activeForEach, List<LoopKeyword> findedKeywords, bool isForEachNext)
		{
			ExpressionCollection argumentEx = new ExpressionCollection();
			Expression firstArgument = GetFirstArgument(activeForEach);
			if (firstArgument == null)
				return argumentEx;

			Expression secondArgument = isForEachNext ?
				GetArgumentDelegateMethodReference() : GetSecondArgument(activeForEach, findedKeywords);

			if (secondArgument == null)
				return argumentEx;

			argumentEx.Add(firstArgument);
			argumentEx.Add(secondArgument);
			return argumentEx;
		}

		/// <summary>
		/// Returns the new element Paralle.ForEach.
		/// </summary>
		/// <param name="activeForEach">"ForEach" element.</param>
		/// <returns>Returns the 'Parallel.ForEach' element.</returns>
		private LanguageElement GenerateParallelForEach(ForEach activeForEach, List<LoopKeyword> findedKeywords, bool isForEachNext)
		{
			string nameStaticMethod = GetNameStaticMethodCall(STR_Parallel,STR_ForEach);


			MethodCall paralleForEach = ElementBuilder.BuildMethodCall(nameStaticMethod);
			if (paralleForEach == null)
				return null;
			ExpressionCollection arguments = GetArgumentsMethodCall(activeForEach, findedKeywords, isForEachNext);
			foreach (Expression arg in arguments)
			{
				paralleForEach.AddArgument(arg);
			}

			return paralleForEach;
		}

		/// <summary>
		/// Generate type reference for initializer new element.
		/// </summary>
		private TypeReferenceExpression GetNameTypeArgument(ForEach activeForEach)
		{
			Method method = activeForEach.GetParentMethod();
			if (method == null)
				return null;

			TypeReferenceExpression typeReference = method.MemberTypeReference;
			if (typeReference == null)
				return null;

			// Member without 'IEnumerator' or 'IEnumerator(Of T)' skip.
			ITypeElement typeElement = typeReference.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
			if (typeElement == null)
				return null;

			// A non-generic IEnumerable return type gives a ConcurrentStack of object. A generic
			// one needs exactly one type argument, which becomes the stack's element type.
			if (typeElement.FullName == STR_SystemCollectionsIEnumerable)
			{
				return new TypeReferenceExpression("object");
			}

			if (typeElement.FullName == STR_SystemCollectionsGenericIEnumerable)
			{
				if (typeReference.TypeArguments == null || typeReference.TypeArguments.Count != 1)
					return null;

				TypeReferenceExpression genericType = typeReference.TypeArguments[0];
				if (genericType == null)
					return null;

				return genericType.Clone() as TypeReferenceExpression;
			}
	
			return null;
		}

		private LanguageElement GenerateInitializerResult(ForEach activeForEach)
		{
			TypeReferenceExpressionCollection arguments = new TypeReferenceExpressionCollection();

			TypeReferenceExpression argument = GetNameTypeArgument(activeForEach);

			if (argument == null)
				return null;

			arguments.Add(argument);

			TypeReferenceExpression reference = new TypeReferenceExpression(STR_ConcurrentStack, arguments, SourceRange.Empty);

			ObjectCreationExpression creationExpression = new ObjectCreationExpression(reference);

			// The caret, Link and BlockAnchor text commands make "results" a linked identifier.
			// The user can then rename the declaration, the Push calls and the return all at once
			// after the expansion.
			ImplicitVariable initResult = new ImplicitVariable(Constants.TextCommands.Caret + Constants.TextCommands.Link(STR_Results)
				+ Constants.TextCommands.BlockAnchor, creationExpression);

			return initResult;
		}

		private LanguageElement GenerateReturnResults()
		{
			ElementReferenceExpression element = new ElementReferenceExpression(Constants.TextCommands.Link(STR_Results));

			return new Return(element);
		}

		/// <summary>
		/// Clones only the top-level statements of the method that follow the loop, in their
		/// original order. The statements before the loop are left in the document untouched.
		/// </summary>
		private void AddNodesAfterForEach(ForEach activeForEach, LanguageElementCollection newElements)
		{
			Method method = activeForEach.GetParentMethod();
			if (method == null)
				return;

			NodeList nodes = method.Nodes;
			if (nodes == null || nodes.Count == 0)
				return;

			bool add = false;

			foreach (LanguageElement node in nodes)
			{
				if (object.ReferenceEquals(node , activeForEach))
				{
					add = true;
					continue;
				}

				if (!add)
					continue;

				LanguageElement clone = node.Clone() as LanguageElement;

				if (clone == null)
					return;

				newElements.Add(clone);
			}
		}

		private LanguageElementCollection GetNewElementsReplaceForEach(ForEach activeForEach, LanguageElement parallelForEach)
		{
			LanguageElementCollection newElements = new LanguageElementCollection();

			LanguageElement results = GenerateInitializerResult(activeForEach);
			if (results == null)
				return newElements;

			LanguageElement returnResults = GenerateReturnResults();
			if (returnResults == null)
				return newElements;

			// The order is: results declaration, Parallel.ForEach call, the statements that
			// followed the loop, then return results. The stack must exist before the loop pushes
			// into it.
			newElements.Add(results);
			newElements.Add(parallelForEach);
			AddNodesAfterForEach(activeForEach, newElements);
			newElements.Add(returnResults);

			return newElements;
		}

		

		/// <summary>
		/// Generates element 'DelegateMethod'.
		/// </summary>
		/// <returns>Method DelegateMethod</returns>
		private Method GetDelegateMethod(ForEach activeForEach, List<LoopKeyword> findedKeywords)
		{
			LanguageElement initialiser = GetInitalizerForEach(activeForEach);
			if (initialiser == null)
				return null;

			_DelegateMethodName = NameCollision.GetUniqueNameInsideScope(activeForEach.GetParentClassInterfaceStructOrModule(), STR_DelegateMethod);
			Method newMethod = new Method(_DelegateMethodName);
			Param param = GetFirstParam(activeForEach);
			if (param == null)
				return null;

			newMethod.MethodType = MethodTypeEnum.FunctionPrivate;

			newMethod.Parameters.Add(param);

			List<LoopKeyword> keywords;
			LanguageElementCollection replaceElements;

			PrepareCopyNodesForNext(newMethod, findedKeywords, out keywords, out replaceElements);

			CopyNodesWithReplaceLoopKeywords(newMethod, activeForEach.Nodes, replaceElements, keywords);

			return newMethod;
		}
		/// <summary>
		/// Apply changes in the current document.
		/// </summary>
		/// <param name="active">Active element.</param>
		/// <param name="textDocument">Text document.</param>
		private void ApplyRefactoringForEach(LanguageElement active, TextDocument textDocument)
		{
			ForEach activeForEach = active as ForEach;
			if (activeForEach == null)
				return;

			List<LoopKeyword> keywords = FindLoopKeywords(activeForEach);


			LanguageElement parallelForEach = null;
			Method delegateMethod = null;

			if (SolriNex.Language.IsBasic)
			{
				delegateMethod = GetDelegateMethod(activeForEach, keywords);
				if (delegateMethod == null)
					return;

				parallelForEach = GenerateParallelForEach(activeForEach, keywords, true);
			}
			else
			{
				parallelForEach = GenerateParallelForEach(activeForEach, keywords, false);
			}

			if (parallelForEach == null)
				return;

			SourcePoint methodPointInsertion = GetMethodInsertionPoint(activeForEach);
			methodPointInsertion.BindToCode(textDocument);
			

			// A loop with yield return or yield break is replaced together with the rest of the
			// method. It also needs System.Threading.Collections for ConcurrentStack.
			if (IsKeyword(keywords, LoopKeyword.YieldReturn) ||
				IsKeyword(keywords, LoopKeyword.YieldBreak))
			{

				LanguageElementCollection newElements = GetNewElementsReplaceForEach(activeForEach, parallelForEach);

				if (newElements == null || newElements.Count == 0)
					return;

				List<string> namespaces = new List<string>();
				namespaces.Add(STR_SystemThreading);
				namespaces.Add(STR_SystemThreadingCollections);

				ChangeDocument(activeForEach, newElements, textDocument, namespaces);
			}
			else
			{
				ChangeDocument(activeForEach, parallelForEach, textDocument, STR_SystemThreading);
			}
			// As with For, the delegate method goes in after the loop text has been replaced. The
			// bound insertion point stays valid through the edits.
			if (delegateMethod != null)
				AddDelegateMethod(methodPointInsertion, delegateMethod, textDocument);
		}

		/// <summary>
		/// Prepare call generate element 'AsParallel' in 'Parallel Extensions'
		/// </summary>
		/// <param name="activeElementReference">'InExpression' element</param>
		/// <returns>'Parallel Extensions' element</returns>
		private MethodCallExpression GenerateCallAsParallel(ElementReferenceExpression activeElementReference)
		{
			// The reference is cloned so the original tree is left unchanged; the result is
			// source.AsParallel().
			ElementReferenceExpression clone = activeElementReference.Clone() as ElementReferenceExpression;
			if (clone == null)
				return null;

			MethodReferenceExpression methodReference = new MethodReferenceExpression(clone, STR_AsParallel, SourceRange.Empty);
			MethodCallExpression parallelExtensions = new MethodCallExpression(methodReference);

			return parallelExtensions;
		}
		/// <summary>
		/// Apply convert to Parallel Extension
		/// </summary>
		/// <param name="active">Active element</param>
		/// <param name="textDocument">Text document</param>
		private void ApplyRefactoringAsParallel(LanguageElement active, TextDocument textDocument)
		{
			ElementReferenceExpression activeElementReference = active as ElementReferenceExpression;
			if (activeElementReference == null)
				return;

			MethodCallExpression parallelExtension = GenerateCallAsParallel(activeElementReference);
			if (parallelExtension == null)
				return;

			// AsParallel needs no namespace import here, so an empty name is passed.
			ChangeDocument(activeElementReference, parallelExtension, textDocument, string.Empty);
		}

		/// <summary>
		/// Get First Argument 'Parallel.For' for 'DelegateMethod'.
		/// </summary>
		private Param GetFirstParam(LanguageElement loop)
		{
			LanguageElement loopInitializer = null;

			if (loop is For)
				loopInitializer = GetInitializer((For)loop);
			else if (loop is ForEach)
				loopInitializer = GetInitalizerForEach((ForEach)loop);

			if (loopInitializer == null)
				return null;

			IElement declarationInitializer = null;

			if (loopInitializer is AssignmentExpression)
			{
				Expression leftSide = ((AssignmentExpression)loopInitializer).LeftSide;
				if (leftSide == null)
					return null;
				declarationInitializer = leftSide.GetDeclaration();
			}
			else
				declarationInitializer = loopInitializer.GetDeclaration();

			if (declarationInitializer == null)
				return null;

			string name = declarationInitializer.Name;

			// Get type name.
			IHasType member = declarationInitializer as IHasType;
			if (member == null)
				return null;

			ITypeReferenceExpression type = member.Type;
			if (type == null)
				return null;

			ITypeElement typeElement = type.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
			if (typeElement == null)
				return null;

			// The parameter type is written without its namespace. The generated method relies on
			// the file's existing imports.
			string strType = SolriNex.Source.StripNamespace(typeElement);

			return new Param(strType, name);
		}

		/// <summary>
		/// Copy node elements to collection parameter.
		/// </summary>
		/// <param name="element">Element.</param>
		/// <param name="nodes">Nodes.</param>
		private void CopyNodes(LanguageElement element, NodeList nodes)
		{
			if (nodes != null)
			{
				foreach (LanguageElement child in nodes)
				{
					if (child == null)
						continue;

					LanguageElement newElement = child.Clone() as LanguageElement;

					if (newElement == null)
						continue;

					element.AddNode(newElement);
				}
			}
		}

		/// <summary>
		/// Replaces keyword in the nodes to element.
		/// </summary>
		/// <param name="oldNodes">Old nodes.</param>
		/// <param name="replaceElements">Replace collection.</param>
		/// <param name="keywords">Keywords.</param>
		private void ReplaceNodes(NodeList oldNodes, LanguageElementCollection replaceElements, List<LoopKeyword> keywords)
		{
			// Children are rewritten into a new list first, then put back. One break may expand to
			// two statements, for example loop.Stop() and return.
			LanguageElementCollection newElements = new LanguageElementCollection();
			foreach (LanguageElement oldNode in oldNodes)
			{
				LanguageElementCollection replaceNodes =  ReplaceLoopKeyWords(oldNode, replaceElements, keywords);

				newElements.AddRange(replaceNodes);
			}

			oldNodes.Clear();
			foreach (LanguageElement element in newElements)
			{
				oldNodes.Add(element);
			}
		}

		private LanguageElementCollection GetReplaceElements(LanguageElement node, LanguageElementCollection replaceElements, List<LoopKeyword> keywords)
		{
			LanguageElementCollection newElements = new LanguageElementCollection();
			// A single Return instance follows both a rewritten break and a rewritten yield break.
			// Once the body calls loop.Stop(), the return leaves the body at once, as the original
			// loop would have.
			Return returnElement = new Return();
			for (int i = 0; i < keywords.Count; i++)
			{
				LoopKeyword keyword = keywords[i];
				switch (keyword)
				{
					case LoopKeyword.Break:
						if (!(node is Break))
							break;
						newElements.Add(replaceElements[i]);
						newElements.Add(returnElement);
						break;
					case LoopKeyword.Continue:
						if (!(node is Continue))
							break;
						newElements.Add(replaceElements[i]);
						break;
					case LoopKeyword.YieldReturn:
						if (!(node is YieldReturn))
							break;
						
						Expression expression = ((YieldReturn)node).Expression;
						MethodCall method = replaceElements[i].Clone() as MethodCall;
						if (method != null || expression != null)
						{
							method.AddArgument(expression);
						}
						newElements.Add(method);
						break;
					case LoopKeyword.YieldBreak:
						if (!(node is YieldBreak))
							break;
			
						newElements.Add(replaceElements[i]);
						newElements.Add(returnElement);
						break;
				}
			}

			return newElements;
		}

		/// <summary>
		/// Replace keyword in the element to elements.
		/// </summary>
		/// <param name="node">Old node element.</param>
		/// <param name="replaceElements">Elements.</param>
		/// <param name="keywords">Keywords replace to element.</param>
		private LanguageElementCollection ReplaceLoopKeyWords(LanguageElement node, LanguageElementCollection replaceElements, List<LoopKeyword> keywords)
		{
			LanguageElementCollection newElements = new LanguageElementCollection();

			if (node == null)
				return newElements;

			// Nested For, ForEach and While statements are copied unchanged. A break or continue
			// inside them belongs to the inner loop and must keep its meaning. FindLoopKeywords
			// skips nested loops for the same reason.
			if ((node is For) ||
				(node is ForEach) ||
				(node is While))
			{
				newElements.Add(node);
				return newElements;
			}

			LanguageElementCollection replacedElements = GetReplaceElements(node, replaceElements, keywords);

			// A node that is itself a keyword statement is replaced as a whole. Its children are
			// not searched.
			if (replacedElements != null && replacedElements.Count != 0)
			{
				return replacedElements;
			}

			NodeList nodes = node.Nodes;

			if (nodes == null || nodes.Count == 0)
			{
				newElements.Add(node);
				return newElements;
			}

			ReplaceNodes(nodes, replaceElements, keywords);

			newElements.Add(node);

			return newElements;
		}
		/// <summary>
		/// Copy node elements to collection parameter. Replace loop keywords to new elements.
		/// </summary>
		/// <param name="element">Element.</param>
		/// <param name="nodes">Nodes.</param>
		/// <param name="replaceElements">New elements to insert.</param>
		/// <param name="keywords">Keywords.</param>
		private void CopyNodesWithReplaceLoopKeywords(LanguageElement element, NodeList nodes, LanguageElementCollection replaceElements, List<LoopKeyword> keywords)
		{
			if(keywords == null || keywords.Count == 0)
			{
				CopyNodes(element, nodes);
				return;
			}
			if (nodes != null)
			{
				foreach (LanguageElement child in nodes)
				{
					if (child == null)
						continue;

					// The clone is rewritten, not the original, so the source loop stays intact
					// until the document text is replaced.
					LanguageElement newElement = child.Clone() as LanguageElement;

					LanguageElementCollection replacedElements = ReplaceLoopKeyWords(newElement, replaceElements, keywords);

					foreach (LanguageElement replacedElement in replacedElements)
					{
						element.AddNode(replacedElement);
					}



				}
			}
		}

		/// <summary>
		/// Return range for delete in text document.
		/// </summary>
		/// <param name="element">LanguageElement</param>
		/// <returns>'SourceRange' range for delete in text document.</returns>
		private SourceRange GetDeleteRange(LanguageElement element)
		{
			Method parentMethod = element.GetParentMethod();

			if (parentMethod == null)
				return SourceRange.Empty;

			if (parentMethod.Nodes == null || parentMethod.NodeCount == 0)
				return SourceRange.Empty;

			// The method's last top-level statement marks the end of what will be regenerated.
			LanguageElement last = parentMethod.Nodes[parentMethod.NodeCount - 1] as LanguageElement;

			if (last == null)
				return SourceRange.Empty;

			return new SourceRange(element.Range.Start, last.Range.End);
		}
		/// <summary>
		/// Update element into current document.
		/// </summary>
		/// <param name="oldElement">Old element.</param>
		/// <param name="newElements">New elements..</param>
		/// <param name="textDocument">Text document.</param>
		private void ChangeDocument(LanguageElement oldElement, LanguageElementCollection newElements, TextDocument textDocument, List<string> namespaces)
		{
			// The delete range runs from the loop to the end of the method's last statement. Every
			// statement after the loop is regenerated after Parallel.ForEach, followed by "return
			// results".
			SourceRange deleteRange = GetDeleteRange(oldElement);

			string textElements = string.Empty;

			foreach (LanguageElement element in newElements)
			{
				textElements += SolriNex.Language.GenerateElement(element);
			}

			// The caret command at the front puts the cursor at the start of the inserted code.
			// The last line terminator is removed so no blank line is left where the old code
			// ended.
			textElements = Constants.TextCommands.Caret + SolriNex.StrUtil.RemoveLastLineTerminator(textElements);

			textDocument.DeleteText(deleteRange);

			SourceRange range = SolriNex.TextExpansions.Insert(textDocument, deleteRange.Start, textElements, false, true);

			// Every linked identifier inside the inserted text is gathered into one new list. The
			// list each came from is then cleared, so the results names edit as a single group.
			ILinkedIdentifierStorage linkedIdentifierStorage = SolriNex.LinkedIdentifiers.GetStorage(textDocument);

			ILinkedIdentifierList list = linkedIdentifierStorage.NewList();

			ILinkedIdentifierList oldList = null;
			foreach (ILinkedIdentifier identifier in linkedIdentifierStorage.Find(range))
			{
				SourceRange identifierRange = identifier.Range;
				oldList = identifier.List;
				list.Add(identifierRange);
			}

			if (oldList != null)
				oldList.Clear();


			foreach (string ns in namespaces)
			{
				SolriNex.Source.DeclareNamespaceReference(ns);
			}
		}

		/// <summary>
		/// Update element into current document.
		/// </summary>
		/// <param name="oldElement">Old element.</param>
		/// <param name="newElement">New element.</param>
		/// <param name="textDocument">Text document.</param>
		/// <param name="namespaceDeclared">Namespace.</param>
		private void ChangeDocument(LanguageElement oldElement, LanguageElement newElement, TextDocument textDocument, string namespaceDeclared)
		{
			// The single-element form replaces only the element's own range and imports one
			// namespace.
			SourceRange deleteRange = oldElement.Range;
			string textElement = SolriNex.Language.GenerateElement(newElement);

			textElement = Constants.TextCommands.Caret + SolriNex.StrUtil.RemoveLastLineTerminator(textElement);

			textDocument.DeleteText(deleteRange);
			SolriNex.TextExpansions.Insert(textDocument, deleteRange.Start, textElement, false, true);

			SolriNex.Source.DeclareNamespaceReference(namespaceDeclared);
		}
		/// <summary>
		/// Apply changes in the current document.
		/// </summary>
		/// <param name="active">Active element.</param>
		/// <param name="textDocument">Text document.</param>
		private void ApplyRefactoring(LanguageElement active, TextDocument textDocument)
		{
			switch (_Mode)
			{
				case ModeParallel.For:
					ApplyRefactoringFor(active, textDocument);
					break;
				case ModeParallel.ForEach:
					ApplyRefactoringForEach(active, textDocument);
					break;
				case ModeParallel.AsParallel:
					ApplyRefactoringAsParallel(active, textDocument);
					break;
			}
		}

		/// <summary>
		/// Checks the provider is available for the current language.
		/// </summary>
		private void rpConvertToParallel_LanguageSupported(LanguageSupportedEventArgs ea)
		{
			// The refactoring is offered only in Basic and C#. Every Basic/C# branch in this class
			// relies on that.
			ea.Handled = SolriNex.Language.IsBasic || SolriNex.Language.IsCSharp;
		}
		private void rpConvertToParallel_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
		{
			// State is reset on every availability check. This makes ElementBuilder re-read the
			// active language and restores the default delegate method name.
			InitializeFields();

			// When the parallel extensions are not installed, the method returns before Available
			// is set, so the refactoring is not offered.
			if (!ParallelHelper.IsInstallParallelExtensions())
				return;

			// The checks run in a fixed order: For first, then ForEach, then AsParallel. The first
			// match sets _Mode, which both Apply and the preview later switch on.
			_Mode = ModeParallel.None;
			if (IsAvailableFor(ea.Element, ea.Selection.Exists, ea.SelectionRange, ea.Caret))
				_Mode = ModeParallel.For;
			else if (IsAvailableForEach(ea.Element, ea.Selection.Exists, ea.SelectionRange, ea.Caret))
				_Mode = ModeParallel.ForEach;
			else if (IsAvailableAsParallel(ea.Element, ea.Selection.Exists, ea.SelectionRange, ea.Caret))
				_Mode = ModeParallel.AsParallel;

			ea.Available = _Mode != ModeParallel.None;
		}

		private void rpConvertToParallel_Apply(object sender, ApplyContentEventArgs ea)
		{
			// _Mode was set by the last availability check and selects the rewrite to apply.
			ApplyRefactoring(ea.Element, ea.TextDocument);
		}

		private void rpConvertToParallel_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
		{
			PreparePreview(ea.Element, ea.TextView);
		}

		private void rpConvertToParallel_HidePreview(object sender, HideContentPreviewEventArgs ea)
		{
			HidePreview(ea.TextView);
		}

		#region Preview
		#region Helpers
		/// <summary>
		/// Removes all selection-related text commands from the input string.
		/// </summary>
		/// <param name="text">String to process.</param>
		/// <returns>A copy of the input string with all appropriate text commands removed.</returns>
		private string RemoveSelection(string text)
		{
			string result = text;
			result = result.Replace(Constants.TextCommands.Caret, String.Empty);
			result = result.Replace(Constants.TextCommands.BlockAnchor, String.Empty);
			return result;
		}
		#endregion

		#region Preview helpers for 'For'
		/// <summary>
		/// Returns preview range for element 'For'.
		/// </summary>
		/// <param name="active">Active element.</param>
		/// <returns>Preview range element 'For'.</returns>
		private SourceRange GetForPreviewRange(LanguageElement active)
		{
			For activeFor = active as For;
			if (activeFor == null)
				return SourceRange.Empty;

			return activeFor.Range;
		}

		/// <summary>
		/// Returns preview text for element 'For'.
		/// </summary>
		/// <param name="active">Active element.</param>
		/// <returns>String preview element 'For'.</returns>
		private string GetForPreviewText(LanguageElement active)
		{
			For activeFor = active as For;
			if (activeFor == null)
				return string.Empty;

			// The preview builds the same call as Apply, passing true for Basic to get the
			// method-reference form.
			LanguageElement parallelFor = GenerateParallelFor(activeFor, SolriNex.Language.IsBasic);
			if (parallelFor == null)
				return string.Empty;

			string previewText = SolriNex.Language.GenerateElement(parallelFor);

			return SolriNex.StrUtil.RemoveLastLineTerminator(previewText);
		}
		#endregion

		#region Preview helpers for 'ForEach'
		#region Helpers
		/// <summary>
		/// Removes all 'SelectAndLinks' text commands from the input string.
		/// </summary>
		/// <param name="text">String to process.</param>
		/// <returns>A copy of the input string with all appropriate text commands removed.</returns>
		private string RemoveSelectAndLinks(string text)
		{
			string result = text;
			result = result.Replace(Constants.TextCommands.Caret, String.Empty);
			result = result.Replace(Constants.TextCommands.BlockAnchor, String.Empty);
			// This removes the «Link( ... )» wrappers added around the results name, leaving only
			// the name itself.
			result = result.Replace("«Link(", String.Empty);
			result = result.Replace(")»", String.Empty);
			return result;
		}
		#endregion

		/// <summary>
		/// Returns preview range for Element 'ForEach'.
		/// </summary>
		/// <param name="active">Active element.</param>
		/// <returns>Range for Element 'ForEach'.</returns>
		private SourceRange GetForEachPreviewRange(LanguageElement active)
		{
			ForEach activeForEach = active as ForEach;
			if (activeForEach == null)
				return SourceRange.Empty;

			List<LoopKeyword> keywords = FindLoopKeywords(active);

			// A yield-return loop without yield break replaces everything to the method's end. The
			// preview crosses out that whole span, not just the loop.
			if (IsKeyword(keywords, LoopKeyword.YieldReturn) &&
				!IsKeyword(keywords, LoopKeyword.YieldBreak))
			{

				return GetDeleteRange(active);
			}

			return activeForEach.Range;
		}

		/// <summary>
		/// Returns preview text  for Element 'ForEach'.
		/// </summary>
		/// <param name="active">Active element.</param>
		/// <returns>String for Element 'ForEach'.</returns>
		private string GetForEachPreviewText(LanguageElement active)
		{
			ForEach activeForEach = active as ForEach;
			if (activeForEach == null)
				return string.Empty;

			List<LoopKeyword> keywords = FindLoopKeywords(activeForEach);
			LanguageElement parallelForEach = GenerateParallelForEach(activeForEach, keywords, SolriNex.Language.IsBasic);
			if (parallelForEach == null)
				return string.Empty;

			string textPreview = string.Empty;
			// The preview repeats the yield-return rewrite so it shows the results stack, the
			// loop, the following statements and the return.
			if (IsKeyword(keywords, LoopKeyword.YieldReturn))
			{
				LanguageElementCollection newElements = GetNewElementsReplaceForEach(activeForEach, parallelForEach);

				foreach (LanguageElement element in newElements)
				{
					textPreview += SolriNex.Language.GenerateElement(element);
				}
			}
			else
			{
				textPreview += SolriNex.Language.GenerateElement(parallelForEach);
			}

			textPreview = SolriNex.StrUtil.RemoveLastLineTerminator(textPreview);

			// Text commands are removed from the preview because it is displayed as plain code and
			// is not expanded.
			textPreview = RemoveSelectAndLinks(textPreview);

			return textPreview;
		}
		#endregion

		#region  Preview helpers for 'AsParallel'
		/// <summary>
		/// Returns preview range for Element 'AsParallel'.
		/// </summary>
		/// <param name="active">Active element.</param>
		/// <returns>Range for Element 'AsParallel'.</returns>
		private SourceRange GetAsParallelPreviewRange(LanguageElement active)
		{
			ElementReferenceExpression activeElementReference = active as ElementReferenceExpression;
			if (activeElementReference == null)
				return SourceRange.Empty;

			return activeElementReference.Range;
		}

		/// <summary>
		/// Returns preview text for Element 'AsParallel'.
		/// </summary>
		/// <param name="active">Active element.</param>
		/// <returns>String preview for 'AsParallel'.</returns>
		private string GetAsParallelPreviewText(LanguageElement active)
		{
			ElementReferenceExpression activeElementReference = active as ElementReferenceExpression;
			if (activeElementReference == null)
				return string.Empty;

			MethodCallExpression parallelExtension = GenerateCallAsParallel(activeElementReference);
			if (parallelExtension == null)
				return string.Empty;

			string text = SolriNex.Language.GenerateElement(parallelExtension);

			return SolriNex.StrUtil.RemoveLastLineTerminator(text);
		}
		#endregion
		/// <summary>
		/// Returns the viauble range.
		/// </summary>
		/// <param name="active">Active element in the text document.</param>
		/// <returns> Visual range.</returns>
		private SourceRange GetPreviewRange(LanguageElement active)
		{
			switch (_Mode)
			{
				case ModeParallel.For:
					return GetForPreviewRange(active);
				case ModeParallel.ForEach:
					return GetForEachPreviewRange(active);
				case ModeParallel.AsParallel:
					return GetAsParallelPreviewRange(active);
				default:
					break;
			}

			return SourceRange.Empty;
		}

		/// <summary>
		/// Returns the visual text.
		/// </summary>
		/// <param name="active">Active element in the text document.</param>
		/// <returns>Visual string.</returns>
		private string GetPreviewText(LanguageElement active)
		{
			switch (_Mode)
			{
				case ModeParallel.For:
					return GetForPreviewText(active);
				case ModeParallel.ForEach:
					return GetForEachPreviewText(active);
				case ModeParallel.AsParallel:
					return GetAsParallelPreviewText(active);
				default:
					break;
			}

			return string.Empty;
		}

		/// <summary>
		/// Store range and text to preparing preview, catch paint events.
		/// </summary>
		/// <param name="active">Active element.</param>
		/// <param name="textView">Text view preview.</param>
		private void PreparePreview(LanguageElement active, TextView textView)
		{
			_PreviewRange = GetPreviewRange(active);

			string textPreview = GetPreviewText(active);

			// No window is shown and no paint handler is attached when there is no text or no
			// range to preview.
			if (string.IsNullOrEmpty(textPreview) || _PreviewRange.IsEmpty)
				return;

			// The flag makes sure the paint handler is subscribed only once, even when the preview
			// is prepared again before it is hidden.
			if (!_HandlingEditorForegroundPaint)
			{
				_HandlingEditorForegroundPaint = true;
				EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
			}

			InvalidatePreviews(textView);

			CreatePreviewWindow(textView, textPreview);
		}

		/// <summary>
		/// Hide preview window.
		/// </summary>
		/// <param name="textView">Text view preview.</param>
		private void HidePreview(TextView textView)
		{
			if (_PreviewWindow != null)
			{
				_PreviewWindow.HidePreview();
				_PreviewWindow = null;
			}

			if (_HandlingEditorForegroundPaint)
			{
				_HandlingEditorForegroundPaint = false;
				// A new delegate for the same target and method compares equal to the one added
				// earlier, so this unsubscribes it.
				EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
			}

			InvalidatePreviews(textView);

			// The range is cleared last, because InvalidatePreviews above still needs it to
			// repaint the area that was crossed out.
			_PreviewRange = SourceRange.Empty;
		}

		/// <summary>
		/// Repaint rectangle for range select.
		/// </summary>
		/// <param name="textView">Text view preview.</param>
		private void InvalidatePreviews(TextView textView)
		{
			// Nothing is repainted when no preview range is stored, for example before any preview
			// or after HidePreview.
			if (_PreviewRange.IsEmpty)
				return;

			int padding = textView.SpaceWidth * 2;
			int lineHeight = textView.LineHeight;

			Rectangle invalidRectangle = textView.GetRectangleFromRange(_PreviewRange);
			// The rectangle is inflated by two space widths sideways and one line height up and
			// down. The strike-through at the range edges is then repainted as well.
			invalidRectangle.Inflate(padding, lineHeight);

			textView.Invalidate(invalidRectangle);
		}

		/// <summary>
		/// Repaint color rectangle.
		/// </summary>
		/// <param name="ea">Editor paint event arguments.</param>
		private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea)
		{
			// The paint handler runs for every editor repaint. It draws only while a preview range
			// is set.
			if (_PreviewRange.IsEmpty)
				return;

			using (StrikeThrough strikeThrough = new StrikeThrough())
			{
				strikeThrough.TextView = ea.TextView;
				strikeThrough.FillColor = RefactorColors.StrikeThrough;
				strikeThrough.Range = _PreviewRange;
				strikeThrough.Paint(ea.Graphics);
			}
		}

		/// <summary>
		/// Show preview window.
		/// </summary>
		/// <param name="textView">Text view preview.</param>
		/// <param name="strPreview">Preview text.</param>
		private void CreatePreviewWindow(TextView textView, string strPreview)
		{
			if (textView == null)
				return;

			// The preview window is anchored at the top line of the range being replaced.
			if (_PreviewWindow != null)
				_PreviewWindow.HidePreview();
			_PreviewWindow = new CodePreviewWindow(textView, _PreviewRange.Top);
			_PreviewWindow.AddCode(strPreview);
			_PreviewWindow.ShowPreview();
		}
		#endregion
		#endregion
	}

}
