using System;
using System.Collections;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Text;

namespace Refactor_Temps.SplitTemporaryVariable
{
    #region Class InformationUtils
    internal sealed partial class InformationUtils
    {
        private InformationUtils() { }
        /// <summary>
        /// Walks up from the element to the nearest enclosing ParentingStatement. It returns null
        /// once a Method or Accessor is the direct parent, so the search never leaves the member
        /// body.
        /// </summary>
        static ParentingStatement FindParentBlock(LanguageElement element)
        {
            if (element == null)
                return null;
            // This check comes before the ParentingStatement check, so a statement sitting
            // directly in a method or accessor body has no parent block.
            if (element.Parent is Method || element.Parent is Accessor)
                return null;
            if (element.Parent is ParentingStatement)
                return element.Parent as ParentingStatement;
            return FindParentBlock(element.Parent);
        }

        public static bool CaretIsOnAssignmentOrParameter(LanguageElement active, SourcePoint caret)
        {
            // An assignment under the caret takes precedence. Otherwise the caret counts only when
            // it lies on a parameter's name, not on its type or modifiers.
            if (CaretIsOnAssignment(active, caret))
                return true;

            Param param = active as Param;
            // The active element may be the parameter itself or something nested in it, so the
            // parameter is also looked up among the parents.
            if (param == null)
                param = active.GetParent(LanguageElementType.Parameter) as Param;

            if (param == null)
                return false;

            return param.NameRange.Contains(caret);
        }
        /// <summary>
        /// Generates the declaration for the specified variable.
        /// </summary>
        /// <param name="name">The variable name.</param>
        /// <param name="type">The variable type.</param>
        /// <param name="value">An initialization value (can be string or IExpression).</param>
        /// <param name="isInitialized">Sign that defines whether a variable should be initialized.</param>
        /// <param name="namePos">The start position of the variable name in the declaration expression.</param>
        /// <returns>A string containing the declaration.</returns>
        public static string GenerateDeclaration(string name, TypeReferenceExpression type, object value, bool isInitialized, out int namePos)
        {
            // namePos stays -1 when name is null or when no tag in the generated text matches the
            // name.
            namePos = -1;
            if (name == null)
                return string.Empty;

            // The name is wrapped in text tags so that, once the language generator has produced
            // the declaration, the tags can be removed and their recorded offsets give the exact
            // position of the name in the final string.
            string renamed = SolriNex.StrUtil.AddTagsToText(name);

            // The variable kind depends on the inputs. With an initializer and a type it becomes
            // an InitializedVariable, with an initializer and no type an ImplicitVariable with a
            // value, with only a type a plain Variable, and with neither an ImplicitVariable
            // without a value.
            Variable variable = null;
            Expression exp;
            if (isInitialized && value != null)
            {
                // A value that is neither a string nor an Expression leaves exp null, so the
                // variable is still built as initialized, only with no expression.
                exp = null;
                if (value is string)
                    exp = new SnippetExpression(value as string);
                else if (value is Expression)
                    exp = value as Expression;

				if (type != null)
                	variable = new InitializedVariable(type.Name, renamed, exp);
				else
					variable = new ImplicitVariable(renamed, exp);
            }
            else if (type != null)
            {
                variable = new Variable(type.Name, renamed);
            }
			else
				variable = new ImplicitVariable(renamed);
            
            // The type reference is assigned even when it is null, which is what the implicit
            // variants are built with.
            variable.MemberTypeReference = type;
            string declaration = SolriNex.Language.GenerateElement(variable);
            // RemoveTextTags strips the tags out of declaration in place and returns them, so
            // declaration afterwards holds the text the user will see.
            ArrayList tags = new ArrayList(SolriNex.StrUtil.RemoveTextTags(ref declaration));
            for (int i = 0; i < tags.Count; i++)
            {
                TagText tag = (TagText)tags[i];
                // The first tag whose text equals the original name gives the name offset. Any
                // later match is ignored.
                if (tag.Text == name)
                {
                    namePos = tag.StartIndex;
                    break;
                }
            }

            // The generator ends the declaration with a line terminator. It is removed so the
            // caller can decide how the text is placed.
            declaration = SolriNex.StrUtil.RemoveLastLineTerminator(declaration);
            return declaration;
        }

        /// <summary>
        /// Determines whether the specified element is assigned somewhere.
        /// </summary>
        /// <param name="element">The element that should be checked.</param>
        /// <returns>If the element is somwhere in a left side of an assignment, the element is assigned, and the result is true. Otherwise false.</returns>
        public static bool ElementIsAssigned(LanguageElement element)
        {
            if (element == null)
                return false;

            // The nearest AssignmentExpression is tested first. When one is found, its answer is
            // final and the Assignment statement and out-argument checks are skipped, even if the
            // element is on its right side.
            AssignmentExpression assignment = element.GetParent(LanguageElementType.AssignmentExpression) as AssignmentExpression;
            if (assignment != null)
                return ((assignment.LeftSide != null) && ((assignment.LeftSide == element) || assignment.LeftSide.HasInDetails(element) || assignment.LeftSide.HasInNodes(element)));

            Assignment statement = element.GetParent(LanguageElementType.Assignment) as Assignment;
            if (statement != null)
                return ((statement.LeftSide != null) && ((statement.LeftSide == element) || statement.LeftSide.HasInDetails(element) || statement.LeftSide.HasInNodes(element)));
            
            // When the element is in no assignment, it still counts as assigned when it is passed
            // as an out argument. Passing it by ref does not count.
            ArgumentDirectionExpression argument = element.GetParent(LanguageElementType.ArgumentDirectionExpression) as ArgumentDirectionExpression;
            return (argument != null && argument.Direction == ArgumentDirection.Out);
        }

        /// <summary>
        /// Determines whether a valid parent statement is an assignment expression.
        /// </summary>
        /// <param name="assignment">The expression of an assignment.</param>
        /// <param name="element">The element that should be checked.</param>
        /// <returns>If a valid parent expression is an assignment, the result is <code>true</code>.</returns>
        public static bool ElementInAssignmentExpression(LanguageElement assignment, LanguageElement element)
        {
            if (assignment == null || element == null)
                return false;

            // For both assignment forms only the value side is searched. An element on the left
            // side therefore gives false.
            if (assignment is Assignment)
            {
                Assignment ass = (Assignment)assignment;
                if (ass.Expression != null)
                {
                    SourceRange sr = ass.Expression.Range;
                    return sr.Contains(element.Range);
                }
                return false;
            }
            if (assignment is AssignmentExpression)
            {
                AssignmentExpression ass = (AssignmentExpression)assignment;
                if (ass.RightSide != null)
                    return ass.RightSide.Range.Contains(element.Range);
                return false;
            }
            return false;
        }
        
        /// <summary>
        /// Determines whether a valid parent statement is an assignment expression.
        /// </summary>
        /// <param name="element">The element that should be checked.</param>
        /// <returns>If a valid parent expression is an assignment, the result is <code>true</code>.</returns>
        public static bool ElementInAssignmentExpression(LanguageElement element)
        {
            if (element == null)
                return false;

            // The nearest assignment may also be an out-argument expression. That form falls
            // through to false in the overload below.
            LanguageElement assignment = GetParentAssignment(element);
            
            if (assignment == null)
                return false;

            return ElementInAssignmentExpression(assignment, element);
        }
        
        /// <summary>
        /// Gets all the references of a declaration in the member.
        /// </summary>
        /// <param name="member">The member that can contain all references.</param>
        /// <param name="declaration">The declaration that should be analyzed.</param>
        /// <returns>An arraylist with all the references. The result can contain also elements that cannot be used as references. Before using result check the element type.</returns>
        public static ArrayList GetReferencesFromMember(LanguageElement member, LanguageElement declaration)
        {
            if (member == null || declaration == null)
                return new ArrayList();

            ArrayList references = SolriNex.Refactoring.FindAllLocalReferences(member, declaration);
            // The references are sorted with LanguageElementComparer so that callers can walk them
            // in order. Lists of zero or one element are returned as they are.
            if (references != null && references.Count > 1)
                references.Sort(new LanguageElementComparer());

            return references;
        }

        /// <summary>
        /// Gets an expression from a passed assignment.
        /// </summary>
        /// <param name="assignment">An assigment statement or an assignment expression.</param>
        /// <returns>For an assignment statement it is an rvalue and for an assignment expression it is the right side.</returns>
        public static Expression GetExpressionFromAssignment(LanguageElement assignment)
        {
            if (assignment == null)
                return null;
            if (assignment is Assignment)
                return ((Assignment)assignment).Expression;
            if (assignment is AssignmentExpression)
                return ((AssignmentExpression)assignment).RightSide;
            return null;
        }
        
        /// <summary>
        /// Gets an argument collection from the element.
        /// </summary>
        /// <param name="element">The element which holds the arguments.</param>
        /// <returns>An expression collection with the arguments.</returns>
        public static ExpressionCollection GetArguments(LanguageElement element)
        {
            if (element == null)
                return null;
            if (element is MethodCall)
                return (element as MethodCall).Arguments;
            if (element is MethodCallExpression)
                return (element as MethodCallExpression).Arguments;
            return null;
        }

        /// <summary>
        /// Determines whether the passed element is in the arguments.
        /// </summary>
        /// <param name="reference">The element that can be in the arguments.</param>
        /// <param name="args">The arguments where to search.</param>
        /// <returns>True if the element is in the arguments.</returns>
        public static bool ElementInArguments(LanguageElement reference, ExpressionCollection args)
        {
            if (reference == null || args == null || args.Count == 0)
                return false;

            for (int i = 0; i < args.Count; i++)
            {
                // An argument matches when it is the reference or holds it anywhere below, as a
                // node or as a detail.
                if ((args[i] == reference) ||
                    (args[i].HasInNodes(reference)) ||
                    (args[i].HasInDetails(reference)))
                    return true;
            }
            return false;
        }

        public static bool InDetails(LanguageElement parent, LanguageElement element)
        {
            if (parent == null || element == null || parent.DetailNodeCount == 0)
                return false;

            // Only the span from the start of the first detail node to the end of the last one is
            // tested, so an element lying between details also counts.
            LanguageElement first = parent.DetailNodes[0] as LanguageElement;
            LanguageElement last = parent.DetailNodes[parent.DetailNodeCount-1] as LanguageElement;

            if (first == null || last == null)
                return false;
            
            SourceRange range = new SourceRange(first.Range.Start, last.Range.End);

            if (range.Contains(element.Range))
                return true;

            return false;
        }
        /// <summary>
        /// Determines whether the passed element is a valid loop.
        /// </summary>
        /// <param name="loop">The loop element.</param>
        /// <returns>True if the passed element is a valid loop.</returns>
        public static bool IsValidLoop(LanguageElement loop)
        {
            // If is treated as a loop here together with foreach, while and for.
            return (loop != null &&
                (
                   (loop.ElementType == LanguageElementType.If)
                || (loop.ElementType == LanguageElementType.ForEach)
                || (loop.ElementType == LanguageElementType.While)
                || (loop.ElementType == LanguageElementType.For)
                ));
        }

        /// <summary>
        /// Determines whether the element is valid condition.
        /// </summary>
        /// <param name="element">An element that should be checked.</param>
        /// <returns>True if the element is a valid condition.</returns>
        public static bool IsValidCondition(LanguageElement element)
        {
            // The condition kinds are if, switch and the conditional ?: expression.
            if (element == null || (!(element is If) && !(element is Switch) && !(element is ConditionalExpression)))
                return false;
            
            return true;
        }

        /// <summary>
        /// Determines whether the reference is in the assignment expression.
        /// </summary>
        /// <param name="assignment">The assignment.</param>
        /// <param name="reference">The element that is searched in the assignment.</param>
        /// <returns>True if the element is in the assignment, otherwise false.</returns>
        public static bool IsInAssignment(LanguageElement assignment, LanguageElement reference)
        {
            LanguageElement expression = GetExpressionFromAssignment(assignment);
            
            // The check covers only the value side, not the target.
            return expression != null && expression.Contains(reference);
        }
        
        /// <summary>
        /// Determines whether the assignment holds a reassignment.
        /// </summary>
        /// <param name="assignment">The assignment.</param>
        /// <param name="references">The references which should be searched in the assignment.</param>
        /// <returns>True if the assignment is a compound assignment or holds a declaration reference in the expression that is not a source reference.</returns>
        public static bool IsReassignment(LanguageElement assignment, ArrayList references)
        {
            return IsReassignment(assignment, references, true);
        }
        
        /// <summary>
        /// Determines whether the assignment holds a reassignment.
        /// </summary>
        /// <param name="assignment">The assignment.</param>
        /// <param name="references">The references which should be searched in the assignment.</param>
        /// <param name="checkSources">If true check for source elements.</param>
        /// <returns>True if the assignment is a compound assignment or holds a declaration reference in the expression that is not a source reference.</returns>
        public static bool IsReassignment(LanguageElement assignment, ArrayList references, bool checkSources)
        {
            if (assignment == null || references == null || references.Count == 0)
                return false;
            
            
            if (assignment is AssignmentExpression)
            {
                AssignmentExpression exp = (AssignmentExpression)assignment;
                // Any compound operator such as += reads the old value, so the assignment is
                // always a reassignment regardless of the references.
                if (exp.AssignmentOperator != AssignmentOperatorType.Assignment)
                    return true;
            }
            
            if (assignment is Assignment)
            {
                Assignment exp = (Assignment)assignment;
                if (exp.AssignmentOperator != AssignmentOperatorType.Assignment)
                    return true;
            }

            // The list may hold plain elements or ReferenceDescriptions. Entries of neither kind
            // are skipped.
            for (int i = 0; i < references.Count; i++)
            {
                LanguageElement le = references[i] as LanguageElement;
                if (le == null)
                {
                    ReferenceDescription description = references[i] as ReferenceDescription;
                    if (description != null)
                        le = description.Reference;
                }
                    
                if (le != null)
                    if (IsInAssignment(assignment, le) && !(checkSources && ReferenceIsSource(le)))
                        return true;
            }
            
            return false;
        }

        /// <summary>
        /// Determines whether a reference is a source reference.
        /// </summary>
        /// <param name="reference">The reference.</param>
        /// <returns>True if the reference is a source.</returns>
        public static bool ReferenceIsSource(LanguageElement reference)
        {
            if (reference == null || !(reference is ElementReferenceExpression))
                return false;
            
            ElementReferenceExpression refExp = reference as ElementReferenceExpression;
            
            if (refExp.Parent == null || !(refExp.Parent is IHasQualifier))
                return false;
            
            IHasQualifier parent = reference.Parent as IHasQualifier;
            // The reference is a source only when it is the qualifier of its parent, for example x
            // in x.Foo, and not when it is the member name.
            return (parent.Qualifier != null && parent.Qualifier == refExp);
        }
        
        /// <summary>
        /// Determines whether an expression has a source reference.
        /// </summary>
        /// <param name="assignment">The assignment.</param>
        /// <param name="references">The references that belong to the declaration.</param>
        /// <returns>True if the assignment holds a source reference.</returns>
        public static bool HasSourceReferencesInExpression(LanguageElement assignment, ArrayList references)
        {
            if (assignment == null || references == null || references.Count == 0)
                return false;
            
            
            for (int i = 0; i < references.Count; i++)
            {
                // The elements are not null-checked here, so references is expected to hold
                // LanguageElements.
                LanguageElement le = references[i] as LanguageElement;
                if (IsInAssignment(assignment, le))
                    if (ReferenceIsSource(le))
                        return true;
            }
            return false;
        }
        
        /// <summary>
        /// Determines whether an element contains references in its details.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="references">The references to check against.</param>
        /// <returns>True if the element has references.</returns>
        public static bool HasReferencesInDetails(LanguageElement element, ArrayList references)
        {
            if (element == null || references == null || references.Count == 0)
                return false;

            for (int i = 0; i < references.Count; i++)
            {
                LanguageElement le = references[i] as LanguageElement;
                if (le != null)
                    if (InDetails(element, le))
                        return true;
            }

            return false;
        }
        
        /// <summary>
        /// Determines whether the declaration has references before an assignment.
        /// </summary>
        /// <param name="assignment">The element that will be checked against the references.</param>
        /// <param name="references">The references.</param>
        /// <returns>True if there are references before the assignment.</returns>
        public static bool HasReferencesBeforeAssignment(Assignment assignment, ArrayList references)
        {
            if (assignment == null || references == null || references.Count == 0)
                return false;
            
            for (int i = 0; i < references.Count; i++)
            {
                LanguageElement le = references[i] as LanguageElement;
                if (le != null)
                    if (le != assignment && le.Range.Start < assignment.Range.Start)
                        return true;
            }
            
            return false;
        }
        
        /// <summary>
        /// Gets the first element in the hierarchy that is an AssignmentExpression or Assignment.
        /// </summary>
        /// <param name="element">The passed element from which the hierarchy gets checked.</param>
        /// <returns>The first element in the hierarchy or else null.</returns>
        public static LanguageElement GetParentAssignment(LanguageElement element)
        {
            if (element == null)
                return null;
                
            // The element is returned when it is itself an assignment or an argument-direction
            // expression, which includes ref arguments as well as out arguments.
            if (element is Assignment || element is AssignmentExpression || 
                element is ArgumentDirectionExpression)
                return element;

            // The order of the lookups sets precedence: an enclosing AssignmentExpression wins
            // over an out argument, and an out argument wins over an Assignment statement.
            LanguageElement assignment = element.GetParent(LanguageElementType.AssignmentExpression);

            if (assignment != null)
                return assignment;
            
            assignment = element.GetParent(LanguageElementType.ArgumentDirectionExpression);

			if (assignment != null)
				return assignment;

			return element.GetParent(LanguageElementType.Assignment);  
        }
        
        /// <summary>
        /// Gets the first loop in the hierarchy that is a valid loop.
        /// </summary>
        /// <param name="element">The passed element from which the hierarchy gets checked.</param>
        /// <returns>The first element in the hierarchy or else null.</returns>
        public static LanguageElement GetParentLoop(LanguageElement element)
        {
            if (element == null || element is Method)
                return null;
            if (IsValidLoop(element))
                return element;
            return GetParentLoop(element.Parent);
        }

        /// <summary>
        /// Gets the last valid loop in the parents hierarchy.
        /// </summary>
        /// <param name="element">The element from which to check.</param>
        /// <param name="lastLoop">The loop that will be holded.</param>
        public static void GetLastLoopParent(LanguageElement element, ref LanguageElement lastLoop)
        {
            // Because the walk goes all the way up to the method, lastLoop ends as the outermost
            // valid loop. It keeps its incoming value when none is found.
            if (element == null || element is Method)
                return;
            if (IsValidLoop(element))
                lastLoop = element;
            GetLastLoopParent(element.Parent, ref lastLoop);
        }
        
        /// <summary>
        /// Gets the last valid condition in the parents hierarchy.
        /// </summary>
        /// <param name="element">The element from which to check.</param>
        /// <param name="lastCondition">The condition that will be holded.</param>
        public static void GetLastConditionParent(LanguageElement element, ref LanguageElement lastCondition)
        {
            if (element == null || element is Method)
                return;
            
            // An Else stands for the If before it, so the If is what gets recorded. The result is
            // the outermost condition.
            if ((element is If || element is Switch || element is ConditionalExpression))
                lastCondition = element;
            else if (element is Else)
				lastCondition = element.PreviousSibling;
            
            GetLastConditionParent(element.Parent, ref lastCondition);
        }

        public static LanguageElement GetFirstConditionParent(LanguageElement element)
        {
            if (element == null || element is Method)
                return null;

			// An Else is replaced by its preceding If before the test, so the nearest condition is
			// the If that owns the else branch.
			if (element is Else)
				element = element.PreviousSibling;

            if ((element is If || element is Switch || element is ConditionalExpression))
                return element;
            
            return GetFirstConditionParent(element.Parent);
        }

        /// <summary>
        /// Finds the next condition in an element hierarchy.
        /// </summary>
        /// <param name="element">The element in the hierarchy that will be checked.</param>
        /// <param name="checkCurrentElement">true if the current element should be checked.</param>
        /// <returns>The first condition that is found.</returns>
        public static LanguageElement GetNextCondition(LanguageElement element, bool checkCurrentElement)
        {
            // An element with no child nodes returns null before its own kind is tested, so a
            // condition with no children is never matched, even when checkCurrentElement is true.
            if (element == null || element.Nodes == null || element.Nodes.Count == 0)
                return null;

            if (checkCurrentElement)
            {
                if (element is If || element is Switch || element is ConditionalExpression)
                    return element;
            }
            
            // The search is depth-first and pre-order, so the first condition in source order
            // among the descendants wins.
            for (int i = 0; i < element.Nodes.Count; i++)
            {
                LanguageElement cur = (LanguageElement) element.Nodes[i];

                LanguageElement condition = GetNextCondition(cur, true);
                if (condition != null)
                    return condition;
            }
            return null;
        }


        /// <summary>
        /// Gets the last element in the hierarchy that is a block expression or a method.
        /// </summary>
        /// <param name="element">The passed element from which the hierarchy gets checked.</param>
        /// <returns>The first element in the hierarchy that a block expression or a method or else null.</returns>
        public static LanguageElement GetLastBlockParent(LanguageElement element)
        {
            if (element == null)
                return null;

            LanguageElement parent = element;
			// An Else is swapped for its preceding If, so the climb continues from the whole
			// if/else statement.
			if (parent is Else)
				parent = parent.PreviousSibling;

            // The climb stops at the outermost element directly under the member, or at the top
            // when there is no parent.
            if (parent.Parent == null || parent.Parent is Method || parent.Parent is Accessor)
                return parent;			

            return GetLastBlockParent(parent.Parent);
        }

		/// <summary>
		/// Gets the last element in the hierarchy that is a block expression or a method and has its start column after a certain position.
		/// </summary>
		/// <param name="element">The passed element from which the hierarchy gets checked.</param>
		/// <param name="point">Only elements with a start column after that positon is considered.</param>
		/// <returns>The first element in the hierarchy that a block expression or a method or else null.</returns>
        public static ParentingStatement GetLastBlockParentAfterPoint(LanguageElement element, SourcePoint point)
        {
            if (element == null)
                return null;

			// With an empty point this method behaves like GetLastBlockParent, limited to
			// ParentingStatement results.
			if (point == SourcePoint.Empty)
				return GetLastBlockParent(element) as ParentingStatement;

			ParentingStatement lastBlockParent = FindParentBlock(element);
			// The climb stops at the first enclosing block that starts at or before the point. In
			// that case the current element is returned, but only when it is itself a block.
			if (lastBlockParent == null || lastBlockParent.Range.Start <= point)
			{
				if (element is ParentingStatement)
					return element as ParentingStatement;
                return null;
			}
            return GetLastBlockParentAfterPoint(lastBlockParent, point);
        }

        /// <summary>
        /// Gets the position where the member ends.
        /// </summary>
        /// <param name="member">The member from which to check.</param>
        /// <returns>An source point where the member ends.</returns>
        public static SourcePoint GetMemberRangeEnd(LanguageElement member)
        {
			SourcePoint memberEnds = SourcePoint.Empty;
            if (member == null)
                return memberEnds;

            // For a member with braces the end is the start of the closing delimiter, so text
            // inserted there stays inside the body. Otherwise column 1 of the member's last line
            // is used.
            if (member is DelimiterCapableBlock && ((DelimiterCapableBlock)member).HasDelimitedBlock)
			{
				memberEnds = ((DelimiterCapableBlock)member).BlockEnd.Start;
			}
			else
			{
                SourcePoint end = member.Range.End;
                memberEnds = new SourcePoint(end.Line, 1);
            }
            return memberEnds;
        }

        /// <summary>
        /// Gets the first child of a member.
        /// </summary>
        /// <param name="member">The parent from which to get the first child.</param>
        /// <returns>The first element or null.</returns>
        public static LanguageElement GetFirstMemberChild(LanguageElement member)
        {
            if (member == null || member.NodeCount == 0)
                return null;
            
            // Comments are skipped, so a member holding only comments gives null.
            for (int i = 0; i < member.Nodes.Count; i++)
                if (!(member.Nodes[i] is Comment))
                    return member.Nodes[i] as LanguageElement;
            
            return null;
        }

        /// <summary>
        /// Gets the last child of a member.
        /// </summary>
        /// <param name="member">The parent from which to get the last child.</param>
        /// <returns>The last element or null.</returns>
        public static LanguageElement GetLastMemberChild(LanguageElement member)
        {
            if (member == null || member.NodeCount == 0)
                return null;
            
            for (int i = member.Nodes.Count-1; i >= 0; i--)
                if (!(member.Nodes[i] is Comment))
                    return member.Nodes[i] as LanguageElement;

            return null;
        }
        
        private static LanguageElement GetFirstRenamingReference(ArrayList references)
        {
            for (int i = 0; i < references.Count; i++)
            {
                ReferenceDescription desc = references[i] as ReferenceDescription;
                if (desc != null && desc.MakeReplacement)
                    return desc.Reference;
            }
            return null;
        }
        
        /// <summary>
        /// Gets the first assignment that is renamed along with the first reference that is renamed.
        /// </summary>
        /// <param name="assignmentDescriptions">Arraylist of AssignmentDescriptions.</param>
        /// <param name="referenceDescriptions">Arraylist of ReferenceDescriptions.</param>
        /// <returns>Assignment if everything between the first renaming reference and the assignment start are renamed; otherwise null.</returns>
        public static Assignment GetFirstRenamingAssignment(ArrayList assignmentDescriptions, ArrayList referenceDescriptions)
        {
            if (assignmentDescriptions == null || referenceDescriptions == null)
                return null;
            
            LanguageElement firstRenamingItem = GetFirstRenamingReference(referenceDescriptions);
            if (firstRenamingItem == null)
                return null;

            SourcePoint firstRenamingItemStart = firstRenamingItem.Range.Start;
            if (firstRenamingItemStart.IsEmpty)
                return null;

            for (int i = 0; i < assignmentDescriptions.Count; i++)
            {
                AssignmentDescription desc = assignmentDescriptions[i] as AssignmentDescription;
                if (desc != null && desc.UseAsSplitPoint)
                {
                    Assignment assignment = desc.Assignment as Assignment;
                    // The assignment is chosen only when its target starts at the same point as
                    // the first reference marked for replacement and it is a split point. Only
                    // statement assignments qualify, so expression assignments are never returned
                    // here.
                    if (assignment != null && assignment.LeftSide.Range.Start == firstRenamingItemStart)
                        return assignment;
                }
            }
            return null;
        }
    }
    #endregion
}
