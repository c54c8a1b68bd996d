/*
 * Decides whether a selected source range, or the single expression it covers, can be pulled out
 * by an extraction refactoring, and adds a few text helpers for that work. SelectionCanBeExtracted
 * is the main path: it rejects null, empty and very large selections, accepts a selected XML
 * literal outright, and runs whole-tree checks for flow breaks, With blocks, goto labels and
 * struct constructors. It then branches. A single selected expression is attached to the tree and
 * vetted by ExpressionCanBeExtracted. Otherwise the root nodes of the selection go through
 * RangeIsAroundNodes, RangeBrakesNodes, NodesCanBeExtracted and the directive checks. The class
 * keeps no state beyond one constant, and its text helpers return empty values when the parser has
 * no string service.
 */
using System;
using System.Collections;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.Refactor.Core{
	public sealed partial class ExtractionUtils{
  		#region constants
  		/// <summary>
  		/// Any selection spanning more than this many lines is refused by IsLargeSelection before
  		/// any tree walking starts: 3000 lines pass, 3001 lines fail.
  		/// </summary>
  		const int LargeSelectionLineCount = 3000;
		#endregion constants
		#region ctor
		/// <summary>
		/// Private, so the class is never instantiated and its members are called statically.
		/// </summary>
		private ExtractionUtils(){
		}
		#endregion ctor
		#region Comments
		/// <summary>
		/// Prepends a CRLF when the text to the left holds anything but whitespace and appends one
		/// when the text to the right does, so the expansion sits on its own lines. For example,
		/// left "x = 1;" with an empty right side gives "\r\n" plus the expansion. Null or
		/// whitespace-only sides add nothing.
		/// </summary>
		private static string FormatExpansion(string leftText, string rightText, string expansion){
			string result = expansion;
			if(leftText != null && leftText.Trim( ) != string.Empty)
				result = string.Format("\r\n{0}", result);
			if(rightText != null && rightText.Trim( ) != string.Empty)
				result = string.Format("{0}\r\n", result);
			return result;
		}
		#endregion Comments
		#region Directives
		private static bool DirectiveCanBeExtracted(PreprocessorDirective directive){
			if(directive == null)
				return false;
			if(directive.ElementType == LanguageElementType.ErrorDirective)
				return false;
			if(directive.ElementType == LanguageElementType.PragmaWarningDirective)
				return false;
			if(directive.ElementType == LanguageElementType.PragmaDirective)
				return false;
			if(directive.ElementType == LanguageElementType.LineDirective)
				return false;
			if(directive.ElementType == LanguageElementType.DefineDirective)
				return false;
			if(directive.ElementType == LanguageElementType.UndefineDirective)
				return false;
			if(directive.ElementType == LanguageElementType.IfDirective)
				return false;
			if(directive.ElementType == LanguageElementType.WarningDirective)
				return false;
			if(directive.ElementType == LanguageElementType.IncludeDirective)
				return false;
			if(directive.ElementType == LanguageElementType.EndifDirective)
				return false;
			return true;
		}
		/// <summary>
		/// A null or empty array counts as extractable. Elements that are not PreprocessorDirective
		/// are skipped, and a single refused directive fails the whole set.
		/// </summary>
		private static bool DirectivesCanBeExtracted(LanguageElement[] directives){
			if(directives == null || directives.Length == 0)
				return true;
			int length = directives.Length;
			for(int i = 0; i < length; ++i){
				PreprocessorDirective directive = directives[i] as PreprocessorDirective;
				if(directive != null && !DirectiveCanBeExtracted(directive))
					return false;
			}
			return true;
		}
		/// <summary>
		/// Gathers the directives the range touches under the compiler-directive root and,
		/// separately, under the region root, and requires both sets to pass. A null target or an
		/// empty range fails before either lookup.
		/// </summary>
		private static bool DirectivesCanBeExtracted(LanguageElement target, SourceRange range, RegionDirective rootRegion, CompilerDirective rootDirectives){
			if(target == null)
				return false;
			if(range.IsEmpty)
				return false;
			LanguageElement rootElement = rootDirectives;
			LanguageElement[] extractionDirectives = SourceModelUtils.GetNodesAffectedByRange(rootElement, range);
			LanguageElement rootRegionElement = rootRegion;
			LanguageElement[] regionDirectives = SourceModelUtils.GetNodesAffectedByRange(rootRegionElement, range);
			return DirectivesCanBeExtracted(extractionDirectives) && DirectivesCanBeExtracted(regionDirectives);
		}
		#endregion Directives
		#region Statements
		/// <summary>
		/// Among statements, only a call to a base constructor is refused; any other method call or
		/// statement passes, and null fails.
		/// </summary>
		private static bool StatementCanBeExtracted(Statement statement){
			if(statement == null)
				return false;
			if(statement is MethodCall){
				MethodCall methodcall = (MethodCall)statement;
				return !methodcall.IsBaseConstructorCall;
			}
			return true;
		}
		#endregion Statements
		#region WITH
		/// <summary>
		/// Walks every element under element. For each member access lying wholly inside the range
		/// that belongs to a With, it returns true when the With itself lies outside the range,
		/// because the extracted code would lose the With's object. It also returns true when the
		/// With's expression starts with a member access, even if the With is selected. Elements
		/// not fully inside the range are ignored.
		/// </summary>
		public static bool IsEnclosedInWith(LanguageElement element, SourceRange range){
			IEnumerator enumerator = new SourceTreeEnumerator(element);
			while(enumerator.MoveNext( )){
				LanguageElement language = enumerator.Current as LanguageElement;
				if(language != null){
					if(range.Contains(language.Range))
						if(language is MemberAccessExpression){
							MemberAccessExpression memberAccess = (MemberAccessExpression)language;
							LanguageElement with = memberAccess.ParentWith;
							if(with != null){
								if(!range.Contains(with.Range))
									return true;
								// The cast treats the element reported by ParentWith as a With
								// statement.
								With withStatement = (With)with;
								LanguageElement start = QualifiedExpressionHelper.GetStartElement(withStatement.Expression);
								if(start is MemberAccessExpression)
									return true;
							}
						}
				}
			}
			return false;
		}
		#endregion WITH
		#region Constructor
		/// <summary>
		/// Only a constructor whose parent type is a struct is refused. Non-method targets,
		/// ordinary methods and constructors with no parent type all pass; nodes is only checked
		/// for null.
		/// </summary>
		private static bool IsExtractionFromStructConstructorAllowed(LanguageElement target, LanguageElement[] nodes){
			if(target == null || nodes == null)
				return false;
			if(!(target is Method))
				return true;
			Method method = (Method)target;
			if(!method.IsConstructor)
				return true;
			LanguageElement typeDeclaration = method.GetParentTypeDeclaration( );
			if(typeDeclaration == null)
				return true;
			if(typeDeclaration.ElementType != LanguageElementType.Struct)
				return true;
			return false;
		}
		#endregion Constructor
		#region ArgumentDirection
		/// <summary>
		/// Looks through all ancestors, not just the direct parent, for an argument-direction
		/// expression.
		/// </summary>
		private static bool IsInsideArgumentDirection(Expression expression){
		  if(expression == null)
			return false;
		  LanguageElement direction = expression.GetParent(LanguageElementType.ArgumentDirectionExpression);
		  if(direction != null)
			return true;
		  return false;
		}  
		#endregion ArgumentDirection
		#region Special Expression
		/// <summary>
		/// Climbs through any number of parentheses, so an expression in checked((x)) still counts.
		/// The answer comes from the first parent that is not a parenthesized expression.
		/// </summary>
		private static bool IsInsideSpecialExpression(Expression expression){
			if(expression == null)
				return false;
			LanguageElement parent = expression.Parent;
			if(parent == null)
				return false;
			ParenthesizedExpression parenthesized = parent as ParenthesizedExpression;
			if(parenthesized != null)
				return IsInsideSpecialExpression(parenthesized);
			return parent.ElementType == LanguageElementType.CheckedExpression || parent.ElementType == LanguageElementType.UncheckedExpression;
		}
		#endregion
		#region Expression Statement
		/// <summary>
		/// True only when the parent is a plain statement with no child nodes whose single detail
		/// is this very expression, that is, the expression makes up the whole statement.
		/// ExpressionCanBeExtracted refuses such expressions.
		/// </summary>
		private static bool IsInsideExpressionStatement(Expression expression){
		  if(expression == null)
			return false;
		  LanguageElement parent = expression.Parent;
		  if(parent == null || parent.ElementType != LanguageElementType.Statement)
			return false;
		  return parent.NodeCount == 0 && parent.DetailNodeCount == 1 && parent.FirstDetail == expression;
		}
		#endregion ExpressionStatement
		#region AddHandler/RemoveHandler - VB only
		/// <summary>
		/// Only the direct parent is checked; parentheses are not climbed here.
		/// </summary>
		public static bool IsInsideAddOrRemoveHandler(Expression expression){
			if(expression == null)
				return false;
			LanguageElement parent = expression.Parent;
			if(parent == null)
				return false;
			return parent.ElementType == LanguageElementType.AddHandler || parent.ElementType == LanguageElementType.RemoveHandler;
		}
		#endregion AddHandler/RemoveHandler - VB only
		#region Object Creation
		/// <summary>
		/// True when the expression is the direct initializer of a variable flagged as an
		/// object-creation initialization.
		/// </summary>
		private static bool IsObjectCreationInit(Expression expression){
			if(expression == null)
				return false;
			LanguageElement parent = expression.Parent;
			if(parent == null)
				return false;
			InitializedVariable variable = parent as InitializedVariable;
			return variable != null && variable.IsObjectCreationInit;
		}
		#endregion Object Creation
		#region StackAlloc
		/// <summary>
		/// Array creations flagged as stackalloc are refused by ExpressionCanBeExtracted; any other
		/// expression type gives false.
		/// </summary>
		private static bool IsStackAllocCreation(Expression expression){
			if(expression == null)
				return false;
			ArrayCreateExpression arrayCreation = expression as ArrayCreateExpression;
			if(arrayCreation == null)
				return false;
			return arrayCreation.IsStackAlloc;
		}
		#endregion StackAlloc
		#region RangesAreEmpty
		/// <summary>
		/// Same check with the trailing statement terminator not allowed.
		/// </summary>
		public static bool LeadingAndTrailingRangesAreEmpty(string text, SourceRange parent, SourceRange child){
			return LeadingAndTrailingRangesAreEmpty(text, parent, child, false);
		}
		/// <summary>
		/// Requires the child range to sit inside the parent and only whitespace to separate them
		/// at both ends. With allowStatementTerminator, the trimmed trailing text may instead be
		/// exactly the current language's statement terminator. Without a string service GetText
		/// returns empty, so both ends count as empty.
		/// </summary>
		public static bool LeadingAndTrailingRangesAreEmpty(string text, SourceRange parent, SourceRange child, bool allowStatementTerminator){
			if(text == null)
				return false;
			if(parent.IsEmpty || child.IsEmpty)
				return false;
			if(!parent.Contains(child))
				return false;
			SourceRange leadSourceRange = new SourceRange(parent.Start, child.Start);
			// Rebased on parent.Start because text holds only the parent range's text, as
			// RangeIsAroundNodes passes the selection text with the selection range as parent.
			leadSourceRange = leadSourceRange.ExtractFromDocument(parent.Start);
			string leadingText = GetText(text, leadSourceRange);
			if(leadingText.Trim( ) != string.Empty)
				return false;
			SourceRange trailingSourceRange = new SourceRange(child.End, parent.End);
			trailingSourceRange = trailingSourceRange.ExtractFromDocument(parent.Start);
			string trailingText = GetText(text, trailingSourceRange);
			trailingText = trailingText.Trim( );
			if(allowStatementTerminator){
				string terminator = DevExpress.SolriNex.Core.SolriNex.Language.StatementTerminator;
				return trailingText == string.Empty || trailingText == terminator;
			}
			return trailingText == string.Empty;
		}
		#endregion RangesAreEmpty
		#region AdjustExpansion
		/// <summary>
		/// The left text is read around the range start and the right text around the range end;
		/// ignore takes the unused half of each call. An empty start or end returns the expansion
		/// unchanged.
		/// </summary>
		public static string AdjustExpansion(TextDocument document, SourceRange range, string expansion){
			SourcePoint start = range.Start;
			SourcePoint end = range.End;
			if(start.IsEmpty || end.IsEmpty)
				return expansion;
			string left = string.Empty;
			string right = string.Empty;
			string ignore = string.Empty;
			document.GetSurroundingText(start, out left, out ignore);
			document.GetSurroundingText(end, out ignore, out right);
			return FormatExpansion(left, right, expansion);
		}
		/// <summary>
		/// Single-point form: both sides are read around the same insertion point.
		/// </summary>
		public static string AdjustExpansion(TextDocument document, SourcePoint point, string expansion){
			if(point.IsEmpty)
				return expansion;
			string left = string.Empty;
			string right = string.Empty;
			document.GetSurroundingText(point, out left, out right);
			return FormatExpansion(left, right, expansion);
		}
		#endregion AdjustExpansion
		#region IsInsideTargetBlock
		/// <summary>
		/// For a delimited block, the selection must lie between the end of the opening delimiter
		/// and the start of the closing one. A block missing either delimiter range accepts any
		/// selection, and a target that is not such a block gives false.
		/// </summary>
		public static bool IsInsideTargetBlock(LanguageElement target, SourceRange selectedRange){
			DelimiterCapableBlock block = target as DelimiterCapableBlock;
			if(block != null){
				SourceRange range = SourceRange.Empty;
				if(block.BlockStart != SourceRange.Empty && block.BlockEnd != SourceRange.Empty){
					range = new SourceRange(block.BlockStart.End, block.BlockEnd.Start);
				}else
					return true;
				return range.Contains(selectedRange);
			}
			return false;
		}
		#endregion
		#region RangeIsAroundNodes
		/// <summary>
		/// Returns true when the selection would split a construct. That happens when a node
		/// completes its previous code sibling and that sibling is outside the range, or when the
		/// next code sibling completes this node and lies outside. It also happens when a node is
		/// neither inside the range nor equal to it. An empty range or no nodes gives false.
		/// </summary>
		public static bool RangeBrakesNodes(SourceRange range, LanguageElement[] nodes){
			if(range == SourceRange.Empty)
				return false;
			if(nodes == null || nodes.Length == 0)
				return false;
			int length = nodes.Length;
			for(int i = 0; i < length; ++i){
				LanguageElement node = nodes[i];
				LanguageElement previous = node.PreviousCodeSibling;
				LanguageElement next = node.NextCodeSibling;
				if(node.CompletesPrevious && previous != null)
					if(!range.Contains(previous.Range))
						return true;
				if(next != null)
					if(next.CompletesPrevious)
						if(!range.Contains(next.Range))
							return true;
				if(!range.Contains(node.Range))
					if(node.Range != range)
						return true;
			}
			return false;
		}
		public static SourceRange GetRangeOccupiedByNodes(LanguageElement[] nodes){
			if(nodes == null || nodes.Length == 0)
				return SourceRange.Empty;
			SourceRange result = SourceRange.Empty;
			for(int i = 0; i < nodes.Length; ++i){
				LanguageElement node = nodes[i];
				SourceRange range = node.Range;
				if(result == SourceRange.Empty)
					result = node.Range;
				else{
					if(result.Start > range.Start)
						result.Start = range.Start;
					if(result.End < range.End)
						result.End = range.End;
				}
			}
			return result;
		}
    /// <summary>
    /// Compares the selection with the span the nodes occupy. An exact match gives true, and a
    /// selection strictly inside the span gives false. A selection enclosing the span gives true
    /// only if the extra text is whitespace, partial overlap gives false, and a disjoint range
    /// gives true.
    /// </summary>
    public static bool RangeIsAroundNodes(string text, SourceRange range, LanguageElement[] nodes){
      if(text == null || range.IsEmpty || nodes == null)
        return false;
      SourceRange occupied = GetRangeOccupiedByNodes(nodes);
      if(occupied == range)
        return true;
      if(occupied.Contains(range))
        return false;
      if(range.Contains(occupied))
        return LeadingAndTrailingRangesAreEmpty(text, range, occupied);
      if(range.Intersects(occupied))
        return false;
      return true;
    }
		#endregion RangeIsAroundNodes
		#region TextEndPoint
		public static SourcePoint GetTextEndPoint(string text, SourcePoint start){
			if(text == null || text.Length == 0)
				return new SourcePoint(start);
			SourceRange range = ToSourceRange(text, 0, text.Length - 1);
			SourcePoint endPoint = range.End;
			int line = 0;
			int offset = 0;
			if(endPoint.Line == 1){
				line = start.Line;
				offset = start.Offset + endPoint.Offset - 1;
			}else{
				line = start.Line + endPoint.Line - 1;
				offset = endPoint.Offset;
			}
			return new SourcePoint(line, offset);
		}
		#endregion TextEndPoint
		#region AddressOf - VB only
		/// <summary>
		/// Climbs through parentheses, so an expression in AddressOf (x) is still found.
		/// </summary>
		private static bool IsInsideAddressOfExpression(Expression expression){
			if(expression == null)
				return false;
			if(expression.Parent is AddressOfExpression)
				return true;
			ParenthesizedExpression parent = expression.Parent as ParenthesizedExpression;
			return parent != null && IsInsideAddressOfExpression(parent);
		}
		#endregion AddressOf - VB only
		#region Select Case
		/// <summary>
		/// A direct Case or CaseClause parent counts, also through any number of parentheses.
		/// </summary>
		private static bool IsInsideCase(Expression expression){
			if(expression == null)
				return false;
			if(expression.Parent is Case || expression.Parent is CaseClause)
				return true;
			ParenthesizedExpression parent = expression.Parent as ParenthesizedExpression;
			return parent != null && IsInsideCase(parent);
		}
		#endregion Select Case
		#region Const
		/// <summary>
		/// Uses the nearest enclosing statement or variable; only a variable marked const or const
		/// volatile makes this true.
		/// </summary>
		private static bool IsInsideConst(Expression expression){
			if(expression == null)
				return false;
			LanguageElement parent = expression.GetParentStatementOrVariable( );
			if(parent == null)
				return false;
			BaseVariable variable = parent as BaseVariable;
			if(variable == null)
				return false;
			return variable.IsConst || variable.IsConstVolatile;
		}
		#endregion Const
		#region ShortInitialization - C# only
		/// <summary>
		/// True when the direct parent is an initialized value flagged as a short initialization.
		/// </summary>
		private static bool IsInsideShortInitializedVariable(Expression expression){
			if(expression == null)
				return false;
			InitializedValue parent = expression.Parent as InitializedValue;
			if(parent == null)
				return false;
			return parent.IsShortInitialize;
		}
		#endregion ShortInitialization - C# only
		#region Anonymous Type
		/// <summary>
		/// An object creation with no object type is treated as an anonymous type creation.
		/// </summary>
		private static bool IsAnonymousTypeCreationExpression(Expression expression){
			if(expression == null)
				return false;
			ObjectCreationExpression creation = expression as ObjectCreationExpression;
			if(creation == null)
				return false;
			return creation.ObjectType == null;
		}
		#endregion Anonymous Type
		#region Xml Literals
		/// <summary>
		/// Searches all ancestors for an XML expression.
		/// </summary>
		static bool IsInsideXmlExpression(Expression expression){
			if(expression == null)
				return false;
			LanguageElement parent = expression.GetParent(LanguageElementType.VbXmlExpression);
			return parent != null;
		}
		/// <summary>
		/// Checks only the expression's own element type, not its children.
		/// </summary>
		private static bool IsXmlReference(Expression expression){
			if(expression == null)
				return false;
			if(expression.ElementType == LanguageElementType.XmlContentReference)
				return true;
			if(expression.ElementType == LanguageElementType.XmlEmbedded)
				return true;
			return false;
		}
		/// <summary>
		/// Searches the expression's children for an embedded XML expression first, then for an XML
		/// content reference.
		/// </summary>
		private static bool ContainsXmlReferences(Expression expression){
			if(expression == null)
				return false;
			LanguageElement found = expression.FindChildByElementType(LanguageElementType.XmlEmbedded, true);
			if(found != null)
				return true;
			found = expression.FindChildByElementType(LanguageElementType.XmlContentReference, true);
			if(found != null)
				return true;
			return false;
		}
		#endregion Xml Literals
		#region ObjectInitializerExpression
		/// <summary>
		/// These kinds bound the upward search in GetParentObjectInitializerExpression, so an
		/// object initializer beyond the enclosing statement, variable, anonymous method, method or
		/// property is not reported.
		/// </summary>
		static bool IsParentEndBlock(LanguageElement parent){
			return parent is Statement
				|| parent is Variable
				|| parent is AnonymousMethodExpression
				|| parent is Method
				|| parent is Property;
		}
		/// <summary>
		/// Walks parents until it reaches an object initializer or a boundary kind from
		/// IsParentEndBlock; null means none lies within the boundary.
		/// </summary>
		private static ObjectInitializerExpression GetParentObjectInitializerExpression(Expression expression){
			if(expression == null)
				return null;
			LanguageElement last = expression;
			LanguageElement parent = last.Parent;
			while(parent != null){
				if(IsParentEndBlock(parent))
					return null;
				if(parent is ObjectInitializerExpression)
					return (ObjectInitializerExpression)parent;
				last = parent;
				parent = last.Parent;
			}
			return null;
		}
		/// <summary>
		/// Outside an object initializer this always passes. Inside one, only an expression with no
		/// member access among its children can be extracted.
		/// </summary>
		private static bool CanExtractFromObjectInitializerExpression(Expression expression){
			if(expression == null)
				return false;
			ObjectInitializerExpression initializer = GetParentObjectInitializerExpression(expression);
			if(initializer == null)
				return true;
			MemberAccessExpression memberAccess = expression.FindChildByElementType(LanguageElementType.MemberAccessExpression, true) as MemberAccessExpression;
			return memberAccess == null;
		}
		#endregion ObjectInitializerExpression
		#region Fixed Statement
		/// <summary>
		/// Returns the first InitializedVariable among the node's detail nodes, or null if none is
		/// found.
		/// </summary>
		private static InitializedVariable GetInitializedVariableFromDetails(LanguageElement node){
			if(node == null)
				return null;
			NodeList details = node.DetailNodes;
			int length = node.DetailNodeCount;
			for(int i = 0; i < length; ++i){
				InitializedVariable variable = details[i] as InitializedVariable;
				if(variable != null)
					return variable;
			}
			return null;
		}
		/// <summary>
		/// True only when the expression is exactly the initializer of the variable declared by the
		/// nearest enclosing fixed statement; other expressions inside the fixed statement give
		/// false.
		/// </summary>
		private static bool IsInsideFixedStatementExpression(Expression expression){
			if(expression == null)
				return false;
			Fixed fixedStatement = expression.GetParent(LanguageElementType.Fixed) as Fixed;
			if(fixedStatement == null)
				return false;
			InitializedVariable variable = GetInitializedVariableFromDetails(fixedStatement);
			if(variable == null)
				return false;
			return variable.Expression == expression;
		}
		#endregion Fixed Statement
		#region CanBeExtracted
		/// <summary>
		/// An assignment is extractable only when its direct parent is an anonymous method
		/// expression; any other assignment is refused.
		/// </summary>
		static bool AssignmentExpressionCanBeExtracted(AssignmentExpression expression){
			if(expression == null)
				return false;
			IAnonymousMethodExpression anonymous = expression.Parent as IAnonymousMethodExpression;
			if(anonymous == null)
				return false;
			return true;
		}
		/// <summary>
		/// Runs the tests in order and returns at the first one that decides. Assignments are
		/// settled first, before the left-side test, so an assignment in an anonymous method can
		/// pass. The later tests cover context the expression sits in, from parents and
		/// declarations, as well as its own kind.
		/// </summary>
		public static bool ExpressionCanBeExtracted(Expression expression){
			if(expression == null)
				return false;
			// Special cases we support
			if(expression is AssignmentExpression)
				return AssignmentExpressionCanBeExtracted((AssignmentExpression)expression);
			// Special cases we don't support - yet
			if(SourceUtils.IsAssignmentLeftSide(expression))
				return false;
			if(expression is AttributeVariableInitializer)
				return false;
			if(expression is TypeReferenceExpression)
				return false;
			if(expression is PrimitiveExpression)
				return false;
			if(expression is MethodReferenceExpression)
				return false;
			if(expression is ArrayInitializerExpression)
				return false;
			if(expression is QualifiedNestedReference)
				return false;
			if(expression is AddressOfExpression)
				return false;
			// Query expression bases are refused unless they are a full QueryExpression.
			if(expression is QueryExpressionBase)
				if(!(expression is QueryExpression))
					return false;
			if(expression is InExpression)
				return false;
			if(expression is QualifiedAliasExpression)
				return false;
			if(expression is MemberInitializerExpression)
				return false;
			if(expression is ObjectInitializerExpression)
				return false;
			if(!CanExtractFromObjectInitializerExpression(expression))
				return false;
			// Special cases
			if(IsAnonymousTypeCreationExpression(expression))
				return false;
			if(IsInsideCase(expression))
				return false;
			if(IsInsideConst(expression))
				return false;
			if(IsInsideShortInitializedVariable(expression))
				return false;
			if(IsInsideAddressOfExpression(expression))
				return false;
			if(IsInsideFixedStatementExpression(expression))
				return false;
			if(IsObjectCreationInit(expression))
				return false;
			if(IsStackAllocCreation(expression))
				return false;
			if(IsInsideAddOrRemoveHandler(expression))
				return false;
			if(IsInsideSpecialExpression(expression))
				return false;
			if(IsInsideExpressionStatement(expression))
				return false;
			if(expression is ThisReferenceExpression)
				return false;
			if(expression is BaseReferenceExpression)
				return false;
			if(expression is DeleteExpression)
				return false;
			if(expression is ArgumentDirectionExpression || IsInsideArgumentDirection(expression))
				return false;
			// An element reference at level 1 is refused when no resolver is registered or when
			// the resolver finds a local declaration for it.
			if(expression is ElementReferenceExpression && expression.Level == 1){
				if(!ParserServices.HasSourceTreeResolver)
					return false;
				ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
				IElement declaration = resolver.FindLocalDeclaration(expression);
				if(declaration != null)
					return false;
			}
			if(IsReDimExpression(expression))
				return false;
			// Expressions that don't support refactoring - no matter the language
			LanguageElement codeBlock = expression.GetParentCodeBlock();
			if(codeBlock != null && codeBlock.HasInDetails(expression))
				return false;
			// Any expression inside a method call ancestor is refused, whatever its depth.
			LanguageElement methodCall = expression.GetParent(LanguageElementType.MethodCall);
			if(methodCall != null)
				return false;
			if(!IsValidExpressionType(expression))
				return false;
			if(IsEventAddExpression(expression))
				return false;
			if(IsRaiseExpression(expression))
				return false;
			return true;
		}
		/// <summary>
		/// With no sibling list, the declaration-list and lone identifier-declaration tests in the
		/// main overload are skipped.
		/// </summary>
		public static bool NodeCanBeExtracted(LanguageElement node){
			return NodeCanBeExtracted(null, node);
		}
		#region XmlLiteral
		/// <summary>
		/// XML literals count only when the current language is Basic.
		/// </summary>
		public static bool LanguageSupportsXmlLiterals(){
			return DevExpress.SolriNex.Core.SolriNex.Language.IsBasic;
		}
		public static bool IsXmlLiteralNode(LanguageElement node){
			return node != null && node is HtmlElement && LanguageSupportsXmlLiterals();
		}
		/// <summary>
		/// True only for a list of exactly one element that is an HtmlElement.
		/// </summary>
		public static bool IsSingleXmlLiteralNode(IList nodes){
			if(nodes == null || nodes.Count != 1)
				return false;
			return IsXmlLiteralNode(nodes[0] as LanguageElement);
		}
		static Expression GetXmlLiteralExtraction(LanguageElement literal, SourceRange range){
			if(literal == null)
				return null;
			return new XmlLiteralExtraction(literal, range);
		}
		static bool CanExtractPartialXmlLiteral(LanguageElement node){
			if(node == null)
				return false;
			return XmlLiteralExtraction.IsPartialXmlLiteral(node);
		}
		/// <summary>
		/// Widens a quoted attribute value by one character on each side to take in the quotes: a
		/// value at (2,10)-(2,15) becomes (2,9)-(2,16). Unquoted values are returned as they are.
		/// </summary>
		static SourceRange GetValueRangeWithQuotes(HtmlAttribute node){
			if(node == null)
				return SourceRange.Empty;
			SourceRange valueRange = node.ValueRange;
			if(node.AttributeQuoteType == QuoteType.None)
				return valueRange;
			return new SourceRange(valueRange.Start.Line, valueRange.Start.Offset - 1, valueRange.End.Line, valueRange.End.Offset + 1);
		}
		/// <summary>
		/// Uses the node at the selection start, which must contain the whole range and be a
		/// partial XML literal. For an attribute, the selection must equal the bare value of an
		/// unquoted attribute or the value together with its quotes; selecting only inside the
		/// quotes gives null. For a text node, any range it contains qualifies.
		/// </summary>
		static Expression GetPartialXmlLiteral(LanguageElement target, SourceRange range){
			if(target == null)
				return null;
			if(range.IsEmpty)
				return null;
			LanguageElement node = target.GetNodeAt(range.Start);
			if(node == null)
				return null;
			if(!node.Contains(range))
				return null;
			if(!CanExtractPartialXmlLiteral(node))
				return null;
			HtmlAttribute attribute = node as HtmlAttribute;
			if(attribute != null){
				SourceRange valueRange = GetValueRangeWithQuotes(attribute);
				if(attribute.ValueRange == range){
					if(attribute.AttributeQuoteType != QuoteType.None)
						return null;
					return GetXmlLiteralExtraction(attribute, range);
				}
				if(valueRange == range)
					return GetXmlLiteralExtraction(attribute, range);
				return null;
			}
			HtmlText textNode = node as HtmlText;
			if(textNode != null){
				if(textNode.Contains(range))
					return GetXmlLiteralExtraction(textNode, range);
				return null;
			}
			return null;
		}
		/// <summary>
		/// Tries a partial literal first. Otherwise, exactly one root node inside the range must be
		/// an XML literal element; in a language other than Basic the result is always null.
		/// </summary>
		public static Expression GetSelectedXmlLiteral(LanguageElement target, SourceRange range){
			if(!LanguageSupportsXmlLiterals())
				return null;
			Expression partial = GetPartialXmlLiteral(target, range);
			if(partial != null)
				return partial;
			LanguageElement[] nodes = SourceModelUtils.GetNodesAffectedByRange(target, range);
			int length = nodes.Length;
			if(length == 0)
				return null;
			LanguageElement[] rootNodes = SourceModelUtils.GetRootNodesInsideRange(nodes, range);
			if(rootNodes.Length == 0)
				return null;
			if(IsSingleXmlLiteralNode(rootNodes)){
				LanguageElement literal = rootNodes[0];
				return GetXmlLiteralExtraction(literal, range);	
			}
			return null;
		}
		#endregion XmlLiteral
		/// <summary>
		/// When nodes is given it holds the other selected nodes. This matters for a lone
		/// identifier declaration, which is refused, and for variables in a declaration list.
		/// </summary>
		public static bool NodeCanBeExtracted(ArrayList nodes, LanguageElement node){
			if(node == null)
				return false;
			if(node.IsDetailNode && node.Parent is ParentingStatement)
				return false;
			if(node is QueryIdent)
				return false;
			if(node.ElementType == LanguageElementType.IdentifierDeclaration && nodes != null && nodes.Count == 1)
				return false;
			switch(node.ElementType){
				case LanguageElementType.LabelicDirective:	// Record directive has no corresponding statement
					return false;
			}
			Variable v = node as Variable;
			if(v != null){
				// With nodes null this declaration-list test is skipped and any variable passes.
				if(v.IsInDeclarationList && nodes != null){
					ArrayList declarationList = v.GetDeclarationList( );		// Prevent user from separating declared fields in a declaration list
					for(int i = 0; i < declarationList.Count; i++){
						Variable vr = declarationList[i] as Variable;
						if(!nodes.Contains(vr))
							return false;
					}
				}
				return true;
			}
			if(node is Statement)
				return StatementCanBeExtracted((Statement)node);
			// Any node that is not a variable or statement passes only if it is a comment or a
			// const.
			return node is Comment || node is Const;
		}
		/// <summary>
		/// Copies the array into an ArrayList so the list overload, and NodeCanBeExtracted's
		/// sibling checks, can use it.
		/// </summary>
		public static bool NodesCanBeExtracted(LanguageElement[] nodes){
			if(nodes == null)
				return false;
			ArrayList array = new ArrayList();
			for(int i = 0; i < nodes.Length; ++i)
			  array.Add(nodes[i]);
			return NodesCanBeExtracted(array);
		}
		/// <summary>
		/// True only for a non-empty list made up entirely of labels and comments.
		/// </summary>
		static bool CheckAllLabelsOrComments(ArrayList nodes){
			if(nodes == null || nodes.Count == 0)
				return false;
			foreach(Object test in nodes)
				if(!(test is Label) && !(test is Comment))
					return false;
			return true;
		}
		/// <summary>
		/// A lone flow break or exit is refused, except a return that carries an expression. A
		/// single XML literal passes at once, while a list of only labels and comments fails. Every
		/// node must then pass NodeCanBeExtracted, and any Case node fails the list.
		/// </summary>
		public static bool NodesCanBeExtracted(ArrayList nodes){
			if(nodes == null)
				return false;
			if(nodes.Count == 0)
				return false;
			if(nodes.Count == 1){
				if(nodes[0] is FlowBreak || nodes[0] is Exit){
					FlowBreak flow = (FlowBreak)nodes[0];
					if(flow is Return){
						return ((Return)flow).Expression != null;
					}
					return false;
				}
			}
			if(IsSingleXmlLiteralNode(nodes))
				return true;
			if(CheckAllLabelsOrComments(nodes))
				return false;
			int commentCount = 0;
			int variableCount = 0;
			for(int i = 0; i < nodes.Count; i++){
				LanguageElement node = (LanguageElement)nodes[i];
				if(!NodeCanBeExtracted(nodes, node))
					return false;
				if(node is Comment)
					commentCount++;
				if(node is Variable && !(node is InitializedVariable))
					variableCount++;
				if(node is Case)
					return false;
			}
			// if all the nodes are comments or all the nodes are uninitialized variables
			// the nodes are not extractable
			if(variableCount + commentCount == nodes.Count)
				return false;
			return true;
		}
		/// <summary>
		/// Checks the nodes the range affects under target; a null target or empty range fails
		/// first.
		/// </summary>
		public static bool NodesCanBeExtracted(LanguageElement target, SourceRange range){
			if(target == null)
				return false;
			if(range == SourceRange.Empty)
				return false;
			return NodesCanBeExtracted(SourceModelUtils.GetNodesAffectedByRange(target, range));
		}
		public static bool SelectionCanBeExtracted(LanguageElement target, SourceRange range, string selectionText){
			return SelectionCanBeExtracted(target, range, selectionText, false);
		}
		/// <summary>
		/// The directive roots come from the target's file; they stay null when the target has no
		/// file node.
		/// </summary>
		public static bool SelectionCanBeExtracted(LanguageElement target, SourceRange range, string selectionText, bool allowStatementTerminator){
			RegionDirective rootRegion = null;
			CompilerDirective rootDirectives = null;
			SourceFile file = target.FileNode;
			if(file != null){
				rootRegion = file.RegionRootNode;
				rootDirectives = file.CompilerDirectiveRootNode;
			}
			return SelectionCanBeExtracted(target, range, selectionText, rootRegion, rootDirectives, allowStatementTerminator);
		}
		/// <summary>
		/// An empty range means every object creation under target is checked.
		/// </summary>
		static bool ContainsAnonymousTypes(LanguageElement target){
			return ContainsAnonymousTypes(target, SourceRange.Empty);
		}
		/// <summary>
		/// Only object creations lying wholly inside a non-empty range are tested.
		/// </summary>
		static bool ContainsAnonymousTypes(LanguageElement target, SourceRange range){
			if(target == null)
				return false;
			SourceTreeEnumerator enumerator = new SourceTreeEnumerator(target);
			while(enumerator.MoveNext( )){
				ObjectCreationExpression expression = enumerator.Current as ObjectCreationExpression;
				if(expression != null){
					if(range.IsEmpty || range.Contains(expression.Range)){
						if(IsAnonymousTypeCreationExpression(expression))
							return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Same check with the statement terminator not allowed after the selection.
		/// </summary>
		public static bool SelectionCanBeExtracted(LanguageElement target, SourceRange range, string selectionText, RegionDirective rootRegion, CompilerDirective rootDirectives){
			return SelectionCanBeExtracted(target, range, selectionText, rootRegion, rootDirectives, false);
		}
		/// <summary>
		/// Whether the range holds a label that a goto outside it jumps to, or a goto to a label
		/// outside it.
		/// </summary>
		static bool SeparatesFlowBreakLabels(LanguageElement target, SourceRange range){
			// Pairs every label with every goto under target by name; a pair is split when exactly
			// one of the two lies inside the range.
			foreach(LanguageElement label in new ElementEnumerable(target, typeof(Label), true))
				foreach(Goto jump in new ElementEnumerable(target, typeof(Goto), true))
					if(jump.Label == label.Name && range.Contains(label.Range) != range.Contains(jump.Range))
						return true;
			return false;
		}
		/// <summary>
		/// Cheap argument checks come first, then the XML literal shortcut, then whole-tree checks
		/// over the nodes the range affects, and finally either the expression path or the
		/// statement path.
		/// </summary>
		public static bool SelectionCanBeExtracted(LanguageElement target, SourceRange range, string selectionText, RegionDirective rootRegion, CompilerDirective rootDirectives, bool allowStatetementTerminator){
			if(selectionText == null)
				return false;
			if(target == null)
				return false;
			if(range == SourceRange.Empty)
				return false;
			if(IsLargeSelection(range))
				return false;
			Expression xmlLiteralExtraction = GetSelectedXmlLiteral(target, range);
			if(xmlLiteralExtraction != null)
				return true;
			LanguageElement[] nodes = SourceModelUtils.GetNodesAffectedByRange(target, range);
			int length = nodes.Length;
			if(length == 0)
				return false;
			if(SourceUtils.ContainsOutSideFlowBreaksOrYields(target, range))
				return false;
			if(IsEnclosedInWith(target, range))
				return false;
			if(SeparatesFlowBreakLabels(target, range))
				return false;
			if(!IsExtractionFromStructConstructorAllowed(target, nodes))
				return false;
			Expression expression = SourceUtils.GetSelectedExpression(target, range);
			if(expression != null){
				// The expression is attached to the tree while the checks run, since they depend
				// on its parents. The finally block detaches it on every path, including when a
				// check throws.
				SourceUtils.AttachToSourceTree(expression);
				try{
					if(ExpressionCanBeExtracted(expression) && IsInsideTargetBlock(target, range) && SourceUtils.IsFullySelected(selectionText, expression, range, allowStatetementTerminator)){
						return true;
					}
					return false;
				}finally{
					SourceUtils.DetachFromSourceTree(expression);
				}
			}else{
				// Statement path: only the root nodes inside the range are checked, and at least
				// one is needed.
				LanguageElement[] roots = SourceModelUtils.GetRootNodesInsideRange(nodes, range);
				if(roots.Length == 0)
					return false;
				if(!RangeIsAroundNodes(selectionText, range, roots))
					return false;
				if(RangeBrakesNodes(range, roots) && expression == null)
					return false;
				if(!NodesCanBeExtracted(roots))
					return false;
				if(!IsInsideTargetBlock(target, range))
					return false;
				// When the first root's parent is itself a delimited block, the selection must
				// also fall inside that block's delimiters.
				if(roots[0].Parent is DelimiterCapableBlock && !IsInsideTargetBlock(roots[0].Parent, range))
					return false;
				if(!DirectivesCanBeExtracted(target, range, rootRegion, rootDirectives))
					return false;
				return true;
			}
		}
		#endregion CanBeExtracted
		#region Text
		/// <summary>
		/// Returns empty when no string service is registered; LeadingAndTrailingRangesAreEmpty
		/// then sees blank text.
		/// </summary>
		public static string GetText(string text, SourceRange range){
			if(!ParserServices.HasStringService)
				return string.Empty;
			IStringService service = ParserServices.StringService;
			return service.GetText(text, range);
		}
		public static SourceRange ToSourceRange(string text, int start, int end){
			if(!ParserServices.HasStringService)
				return SourceRange.Empty;
			IStringService service = ParserServices.StringService;
			return service.ToSourceRange(text, start, end);
		}
		#endregion Text
		#region ReDim Expression
		/// <summary>
		/// True when the direct parent's element type is AttributeVariableInitializer.
		/// </summary>
		public static bool IsReDimExpression(Expression expression){
			if(expression == null)
				return false;
			LanguageElement parent = expression.Parent;
			return parent != null && parent.ElementType == LanguageElementType.AttributeVariableInitializer;
		}
		#endregion ReDim Expression
		#region IsValidExpressionType - VB only
		/// <summary>
		/// Passes when no source model service is registered. Otherwise, for a reference expression
		/// or one with clean references, it refuses an expression whose declaration is an
		/// enumeration, a namespace or a type.
		/// </summary>
		public static bool IsValidExpressionType(Expression expression){
			if(!ParserServices.HasSourceModelService)
				return true;
			if(QualifiedExpressionHelper.HasCleanReferences(expression) || expression is ReferenceExpressionBase){
				ISourceModelService modelService = ParserServices.SourceModelService;
				if(modelService == null)
					return true;
				IElement declaration = DevExpress.SolriNex.Core.SolriNex.Source.GetDeclaration(expression);
				if(declaration is IEnumerationElement || declaration is INamespaceElement || declaration is ITypeElement)
					return false;
			}
			return true;
		}
		#endregion IsValidExpressionType - VB only
		#region AddHandler/RemoveHandler AddressOf events C# only
		/// <summary>
		/// True when the expression is an element reference passed as an argument to the creation
		/// of an object whose declared type is a delegate. Expressions not among the creation's
		/// arguments, and anonymous creations, give false.
		/// </summary>
		public static bool IsEventAddExpression(Expression expression){
			if(expression == null)
				return false;
			IObjectCreationExpression parent = expression.GetParent(LanguageElementType.ObjectCreationExpression) as IObjectCreationExpression;
			if(parent == null || parent.Arguments.IndexOf(expression) < 0)
				return false;
			if(parent.ObjectType == null)
				return false;
			if(!(expression is IElementReferenceExpression))
				return false;
			IElement element = DevExpress.SolriNex.Core.SolriNex.Source.GetDeclaration(parent.ObjectType);
			if(element is IDelegateElement)
				return true;
			return false;
		}
	  /// <summary>
	  /// Only the direct parent is checked for a RaiseEvent.
	  /// </summary>
	  public static bool IsRaiseExpression(Expression expression){
		if(expression == null)
		  return false;
		return expression.Parent is RaiseEvent;
	  }
		#endregion AddHandler/RemoveHandler AddressOf events C# only
		#region XmlEmbedded C# only
		/// <summary>
		/// Wraps the code in an embedded-expression marker; null or empty code gives an empty
		/// string rather than an empty marker.
		/// </summary>
		public static string AddXmlEmbedding(string code){
			if(string.IsNullOrEmpty(code))
				return string.Empty;
			return string.Format("<%= {0} %>", code);
		}
		#endregion XmlEmbedded C# only
		#region LargeSelection
		/// <summary>
		/// Strictly more than LargeSelectionLineCount lines counts as large.
		/// </summary>
		public static bool IsLargeSelection(SourceRange range){
			return range.LineCount > LargeSelectionLineCount;
		}
		#endregion LargeSelection
	}
}
