/*
 * Rewrites each reference to a method so that one argument is replaced by a list of member
 * accesses on it, emitting text edits instead of changing the tree. CollectReplacements finds
 * references in a scope chosen from the method's visibility and locates the argument by position
 * or by name. When that argument is neither a literal nor a reference, a local declaration (or a
 * let clause inside a query) is inserted before the enclosing statement, with braces added where
 * that statement needs them. CollectChanges then overwrites the argument's range with one access
 * per ParamWrapper. The naming state (parentMember, declarationCnt) and the set of statements
 * already given braces are shared across all references handled by one CollectReplacements call.
 */
using System;
using System.Collections;

using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.Refactor.Core;

using SR = DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core.Replacement;
using DevExpress.SolriNex.StructuralParser.CodeAnalysis;

namespace Refactor_DecomposeParameters
{
    public class ReferencesChanger
	{
		/// <summary>
		/// Filled on first use by the Builder property and reused afterwards.
		/// </summary>
		private ElementBuilder _Builder;

		/// <summary>
		/// Narrows the reference search. A private method that is not a prototype is searched only
		/// in its containing type, and an internal one only in its project. Anything else is
		/// searched across the solution, falling back to the project when no solution is attached.
		/// </summary>
		private LanguageElement GetScope(Method method)
		{
			if (method.Visibility == MemberVisibility.Private && !(method is MethodPrototype))
				return method.GetParentClassInterfaceStructOrModule();
			if (method.Visibility == MemberVisibility.Internal)
				return method.Project;
			if (method.Solution != null)
				return method.Solution;
			return method.Project;
		}

		private ExpressionCollection GetArgumentList(LanguageElement e)
		{
			if (e is IHasArguments)
				return ((IHasArguments)e).Arguments;
			return null;
		}

		/// <summary>
		/// Matches only named arguments (AttributeVariableInitializer), ignoring case when the
		/// active language is not case sensitive; returns null when no name matches.
		/// </summary>
		private Expression GetArgumentByName(ExpressionCollection arguments, string name)
		{
			for (int i = 0; i < arguments.Count; i++)
			{
				AttributeVariableInitializer init = arguments[i] as AttributeVariableInitializer;
				if (init == null)
					continue;
				if (String.Compare(init.Name, name, !SolriNex.Language.IsCaseSensitive) == 0)
					return init;
			}
			return null;
		}

		/// <summary>
		/// Tries the position first. A negative index gives null, and an index past the end or one
		/// landing on a named argument falls back to a name search, since named arguments need not
		/// sit at their parameter's position. For example, index 1 in (a, x := b) hits the named
		/// entry, so the lookup is done by name.
		/// </summary>
		private Expression GetArgument(ExpressionCollection arguments, int index, string name)
		{
			if (index < 0)
				return null;
			if (index >= arguments.Count)
				return GetArgumentByName(arguments, name);
			Expression arg = arguments[index];
			if (arg is IAttributeVariableInitializer)
				return GetArgumentByName(arguments, name);
			return arg;
		}

		private Expression GetArgument(LanguageElement e, int paramIndex, string paramName)
		{
			ExpressionCollection arguments = GetArgumentList(e);
			if (arguments == null)
				return null;
			return GetArgument(arguments, paramIndex, paramName);
		}

		/// <summary>
		/// A named argument yields the value on its right side and sets isNamed, so the expansion
		/// is written back with names; a positional argument is returned unchanged.
		/// </summary>
		private Expression GetArgumentExpression(Expression argument, out bool isNamed)
		{
			isNamed = false;
			if (argument == null)
				return null;
			if (argument is AttributeVariableInitializer)
			{
				isNamed = true;
				return ((BinaryOperatorExpression)argument).RightSide;
			}
			return argument;
		}

		/// <summary>
		/// Literals and references can be repeated inside every generated member access as they
		/// are, so only other expressions, such as calls or object creations, get a local
		/// declaration.
		/// </summary>
		private bool GetDeclarationNecessity(Expression expr)
		{
			return !(expr is PrimitiveExpression)
				&& !(expr is ReferenceExpressionBase);
		}

		/// <summary>
		/// Builds name := expr. An empty name leaves the expression positional, and a null
		/// expression yields null.
		/// </summary>
		private Expression BuildNamedArgument(string name, Expression expr)
		{
			if (expr == null)
				return null;
			if (SolriNex.StrUtil.IsNullOrEmpty(name))
				return expr;
			Token t = new Token(0, 0, 0, 0, 0, ":=");
			return new AttributeVariableInitializer(
				new ElementReferenceExpression(name), t, expr);
		}

		private bool IsPointer(Expression expr)
		{
			IElement exprType = SolriNex.Refactoring.GetExpressionType(expr);
			return (exprType is ITypeReferenceExpression
				&& ((ITypeReferenceExpression)exprType).TypeReferenceType == TypeReferenceType.Pointer);
		}

		private TypeReferenceExpression TransformToPointer(TypeReferenceExpression typeRef, bool projectIsNative)
		{
			typeRef = new TypeReferenceExpression(typeRef);
			typeRef.TypeReferenceType = TypeReferenceType.Pointer;
			typeRef.IsManaged = !projectIsNative;
			return typeRef;
		}
		/// <summary>
		/// Falls back to object when the expression's type cannot be resolved.
		/// </summary>
		private TypeReferenceExpression GetDeclarationType(Expression expr)
		{
			IElement exprType = SolriNex.Refactoring.GetExpressionType(expr);
			if (exprType == null)
				exprType = new TypeReferenceExpression("object");
			TypeReferenceExpression typeRef = SourceModelUtils.CreateTypeReferenceExpression(exprType);
			typeRef.SetParent(expr);
			return typeRef;
		}

		/// <summary>
		/// Inserts text at insPoint through a zero-length range. The text is either a typed
		/// initialized variable or, inside a query, a let clause that binds the name to a clone of
		/// the expression. The type is simplified against the file when one is given.
		/// </summary>
		private void AddDeclarationChange(
			FileChangeCollection changes,
			SourceFile file,
			SourcePoint insPoint,
			bool declareAsLet,
			string name,
			Expression expr)
		{
			TypeReferenceExpression typeRef = GetDeclarationType(expr);
			if (file != null)
				typeRef = SourceModelUtils.SimplifyTypeReference(file, typeRef);
			InitializedVariable declaration = Builder.BuildInitializedVariable(typeRef, name, expr.Clone() as Expression);
			string str = SolriNex.Language.GenerateElement(declaration);
			// A typed local cannot be declared inside a query, so the generated declaration text
			// is replaced by the let clause.
			if (declareAsLet)
			{
				LetExpression letExpression = new LetExpression();
				QueryIdent letDeclaration = new QueryIdent(name);
				letDeclaration.Expression = expr.Clone() as Expression;
				letExpression.AddDeclaration(letDeclaration);
				str = SolriNex.Language.GenerateElement(letExpression);
			}
			FileChange ch = new FileChange(file.FilePath, new SourceRange(insPoint, insPoint), str);
			changes.Add(ch);
		}

		/// <summary>
		/// Finds the parenting statement around pos; when pos is not among the nearest statement's
		/// nodes, the next enclosing parenting statement is used instead.
		/// </summary>
		private SR.ParentingStatement GetParentingStatement(LanguageElement scope, SourcePoint pos)
		{
			if (scope == null || pos.IsEmpty)
				return null;
			ParentingStatement parentingStatement = scope.GetNearestParentingStatement(pos);
			if (parentingStatement == null)
				return null;
			if (!parentingStatement.PointInNodes(pos))
				parentingStatement = parentingStatement.GetParentParentingStatement();
			return parentingStatement;
		}

		/// <summary>
		/// Asks the language where block start and end tags are needed around the statement that
		/// will receive the declaration; empty points on both sides mean nothing is added.
		/// statementsWithBlock records each statement already handled, so several declarations
		/// under the same statement add its braces only once.
		/// </summary>
		private void AddBlockChanges(
			FileChangeCollection changes,
			SourceFile file,
			LanguageElement scope,
			SourcePoint pos,
			Hashtable statementsWithBlock)
		{
			if (file == null)
				return;

			ParentingStatement statement = GetParentingStatement(scope, pos);
			if (statement == null)
				return;
			BlockInformationArgs blockInformation = SolriNex.Language.GetBlockNecessityInformation(statement);
			if (blockInformation.BlockStartPoint.IsEmpty && blockInformation.BlockEndPoint.IsEmpty)
				return;
			if (statementsWithBlock != null)
			{
				if (statementsWithBlock.ContainsKey(statement))
					return;
				statementsWithBlock.Add(statement, statement);
			}
			string script = Utils.GetText(file.FilePath);

			if (blockInformation.BlockStartPoint.IsEmpty == false)
			{
				FileChange chStart = new FileChange(file.FilePath, 
					new SourceRange(blockInformation.BlockStartPoint, blockInformation.BlockStartPoint),
					blockInformation.BlockStartTag + "\r\n");
				changes.Add(chStart);
			}
			if (blockInformation.BlockEndPoint.IsEmpty == false)
			{
				FileChange chEnd = new FileChange(file.FilePath,
					new SourceRange(blockInformation.BlockEndPoint, blockInformation.BlockEndPoint),
					"\r\n" + blockInformation.BlockEndTag);
				changes.Add(chEnd);
			}
		}

		/// <summary>
		/// Arguments of pointer type and object creations are accessed with the pointer member
		/// operator; all other arguments use a dot.
		/// </summary>
		private MemberAccesOperatorType GetAccessType(Expression expr)
		{
			bool isPtr = IsPointer(expr);
			MemberAccesOperatorType accessType = MemberAccesOperatorType.Dot;
			if (isPtr
				|| expr is ObjectCreationExpression)
				accessType = MemberAccesOperatorType.UnaryPointer;
			return accessType;
		}

		/// <summary>
		/// Produces one comma-separated entry per wrapper: the qualifier joined to the wrapper's
		/// member location, or the default initializer of the wrapper's type when the argument was
		/// a null literal. Entries carry the wrapper's parameter name when the original argument
		/// was named. With qualifier p and members X and Y, the result is "p.X, p.Y".
		/// </summary>
		private string GetNewArgumentExpansion(string qualifier, ArrayList paramWrappers, 
			bool isNamed, bool isNullArgument, MemberAccesOperatorType accessType)
		{
			string res = String.Empty;
			int count = paramWrappers.Count;
			for (int j = 0; j < count; j++)
			{
				ParamWrapper wrapper = (ParamWrapper)paramWrappers[j];
				Expression newArg = null;
				if (!isNullArgument)
					newArg = Builder.BuildMemberAccessReference(qualifier, wrapper.PropertyOrFieldLocation, accessType);
				else
					newArg = DefaultValueGenerator.GetDefaultInitializerForType(wrapper.Type);
				if (isNamed)
					newArg = BuildNamedArgument(wrapper.ParamName, newArg);
				res += SolriNex.Language.GenerateElement(newArg);
				if (j < count - 1)
					res += ", ";
			}
			return res;
		}

		/// <summary>
		/// The replaced range is that of the whole original argument, including any name prefix,
		/// because the caller passes the argument rather than its value. A null literal is
		/// recognised as a void primitive holding null.
		/// </summary>
		private void CollectChanges(
			FileChangeCollection changes, 
			Expression argument, 
			string qualifier,
			ArrayList paramWrappers,
			bool isNamed,
			bool replaceArgument)
		{
			if (argument == null || paramWrappers.Count == 0)
				return;
			
			MemberAccesOperatorType accessType = GetAccessType(argument);

			bool isNullArgument = false;
			if (argument is PrimitiveExpression)
			{
				PrimitiveExpression argPrim = (PrimitiveExpression)argument;
				isNullArgument = argPrim.PrimitiveType == PrimitiveType.Void && argPrim.PrimitiveValue == null;
			}
			string newArgExpansion = GetNewArgumentExpansion(qualifier, paramWrappers, isNamed, isNullArgument, accessType);

			string argFilePath = argument.FileNode.FilePath;
			SourceRange argRange = argument.Range;

			// Keeps the original argument in front of the expansion, for example "p, p.X, p.Y".
			if (!replaceArgument)
				newArgExpansion = qualifier + ", " + newArgExpansion;

			FileChange ch = new FileChange(argFilePath, argRange, newArgExpansion);
			changes.Add(ch);
		}

		/// <summary>
		/// Returns the text used to qualify the member accesses: the argument's own source text
		/// when no declaration is needed, otherwise the name of a new local inserted at
		/// declarationPos. When the enclosing method or accessor changes, the counter resets and
		/// that member's range is added to formatRanges with empty text. Later arguments in the
		/// same member get numbered names such as p, p1 and p2, which are then made unique inside
		/// the member.
		/// </summary>
		private string ExtractDeclaration(
			FileChangeCollection changes, 
			SourcePoint declarationPos, 
			bool declareAsLet, 
			string declarationName,
			Expression argExpression,
			Hashtable statementsWithBlock,
			FileChangeCollection formatRanges,
			ref LanguageElement parentMember,
			ref int declarationCnt)
		{
			bool needsDeclaration = GetDeclarationNecessity(argExpression);
			string qualifier = Utils.GetText(argExpression);
			if (!needsDeclaration)
				return qualifier;
			LanguageElement newParentMember = argExpression.GetParentMethodOrAccessor();
			if (parentMember == null || parentMember != newParentMember)
			{
				parentMember = newParentMember;
				declarationCnt = 0;
				if (parentMember != null)
				{
					FileChange formatPositionChange = new FileChange(parentMember.FileNode.FilePath, parentMember.Range, string.Empty);
					formatRanges.Add(formatPositionChange);
				}
			}
			else
				declarationCnt++;
			SourceFile argSourceFile = argExpression.FileNode;
			// Let clauses sit inside a query rather than a statement list, so no braces are added
			// for them.
			if (declareAsLet == false)
				AddBlockChanges(changes, argSourceFile, newParentMember, declarationPos, statementsWithBlock);
			if (declarationCnt > 0)
				declarationName = String.Format("{0}{1}", declarationName, declarationCnt);
			declarationName = NameCollision.GetUniqueNameInsideScope(parentMember, declarationName, SolriNex.Language.IsCaseSensitive);
			AddDeclarationChange(changes, argSourceFile, declarationPos, declareAsLet, declarationName, argExpression);
			qualifier = declarationName;
			return qualifier;
		}

		/// <summary>
		/// Walks up to the nearest statement or variable that is not a query identifier, stopping
		/// with null at a method, property, accessor or type boundary.
		/// </summary>
		private LanguageElement GetParentDeclaration(LanguageElement element)
		{
			if (element == null)
				return null;
			LanguageElement parent = element.Parent;
			while (parent != null)
			{
				if ((parent is Statement || parent is Variable) && (!(parent is QueryIdent)))
					return parent;
				if (parent is Method || parent is Property || parent is Accessor || parent is TypeDeclaration)
					break;
				parent = parent.Parent;
			}
			return null;
		}

		/// <summary>
		/// Chooses where the temporary goes. It uses the first variable of a multi-variable
		/// declaration and the previous sibling of an element that completes it. For a detail node
		/// it uses the parent, and if that parent is a let expression the new declaration must also
		/// be a let. With no enclosing statement or variable, the reference's own start is used.
		/// </summary>
		private SourcePoint GetDeclarationPos(LanguageElement element, out bool declareAsLet)
		{
			declareAsLet = false;
			LanguageElement declaration = element.GetParentStatementOrVariable();
			if (declaration == null)
				return element.Range.Start;
			if (declaration is InitializedVariable)
				declaration = ((InitializedVariable)declaration).FirstVariable;
			if (declaration.CompletesPrevious)
				declaration = declaration.PreviousSibling;
			if (declaration.IsDetailNode)
			{
				declaration = declaration.Parent;
				declareAsLet = declaration is LetExpression;
			}
			return declaration.Range.Start;
		}

		/// <summary>
		/// Returns without changes on null inputs, a negative index, a missing scope or no
		/// references. References with no argument at the parameter's position or name are skipped.
		/// </summary>
		public void CollectReplacements(
			FileChangeCollection changes,
			Method method,
			int parameterIndex,
			ArrayList paramWrappers,
			bool replaceArgument,
			FileChangeCollection formatRanges)
		{
			if (changes == null || method == null || paramWrappers == null || parameterIndex < 0)
				return;
			LanguageElement scope = GetScope(method);
			if (scope == null)
				return;
			ReferenceSearcher searcher = new ReferenceSearcher();
			LanguageElementCollection references = searcher.FindReferences(scope, method);
			if (references == null || references.Count == 0)
				return;
			Param param = (Param)method.Parameters[parameterIndex];
			string paramName = param.Name;
			// Base name of any extracted local, built from the parameter name through the
			// FormatLocalName string.
			string qualifier = SolriNex.Strings.Get("FormatLocalName",paramName);
			int declarationCnt = 0;
			LanguageElement parentMember = null;
			// Shared by all references, so a statement gets braces at most once even when several
			// calls inside it are rewritten.
			Hashtable statementsWithBlock = new Hashtable();
			for (int i = 0; i < references.Count; i++)
			{
				LanguageElement reference = references[i];
				Expression arg = GetArgument(reference, parameterIndex, paramName);
				if (arg != null)
				{
					bool isNamed;
					Expression argExpression = GetArgumentExpression(arg, out isNamed);
					bool declareAsLet;
					SourcePoint declarationPos = GetDeclarationPos(reference, out declareAsLet);
					string exprText = ExtractDeclaration(changes, declarationPos, declareAsLet, qualifier,
						argExpression, statementsWithBlock, formatRanges, ref parentMember, ref declarationCnt);

					CollectChanges(changes, arg, exprText, paramWrappers, isNamed, replaceArgument);
				}
			}
		}

		/// <summary>
		/// Fetched from the active language the first time it is needed, then cached in _Builder.
		/// </summary>
		private ElementBuilder Builder
		{
			get
			{
				if (_Builder == null)
					_Builder = SolriNex.Language.GetActiveElementBuilder();
				return _Builder;
			}
		}
	}
}
