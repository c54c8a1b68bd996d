/*
 * Turns a parsed tree of LanguageElement objects into a graph of PG nodes used for assignment and
 * flow-break analysis. GetPGNodeFromElement is the entry point. Statements, expressions and
 * variable declarations become PGTermNode leaves. Methods, blocks, loops, using, lock, try and
 * unsafe become sequence nodes, while if, switch and the conditional operator become a sequence of
 * their condition followed by a parallel node of alternative branches. An Empty term is added
 * where a path may skip all branch code, as in an if without else or a switch without default.
 * Each builder passes the node it is filling as the parent of the children it creates.
 */
using System.Collections;
using System.Diagnostics;
using DevExpress.Refactor;

namespace DevExpress.SolriNex.StructuralParser.CodeAnalysis
{
    /// <summary>
    /// Parallel graph nodes constructor class.
    /// </summary>
    public class PGConstructor
    {
        /// <summary>
        /// Decides how for loops are modelled: Sequence, set in the constructor, treats the body as
        /// running once, while Parallel also adds a path where it never runs.
        /// </summary>
        private PGConstructorCalculationMode _LoopsMode;

        #region Private methods
        private bool IsSimpleNode(LanguageElement element)
        {
            if (element == null)
                return false;
            // Elements flagged CompletesPrevious yield no term, and the null that
            // GetPGNodeFromElement then returns is dropped by AddNode; the If and Try builders
            // read Else, Catch and Finally siblings themselves.
            if (element.CompletesPrevious)
                return false;

            if (element is Statement) return true;
            if (element is Expression) return true;
            if (element is Variable) return true;
            if (element is InitializedVariable) return true;

            return false;
        }

        private bool IsParallelNode(LanguageElement element)
        {
            if (element is If) return true;
            if (element is Switch) return true;
            if (element is ConditionalExpression) return true;

            return false;
        }

        private bool IsSequenceNode(LanguageElement element)
        {
            if (element is Method) return true;

            if (element is Block) return true;

            if (element is Do) return true;

            if (element is While) return true;

            if (element is For) return true;

            if (element is ForEach) return true;

            if (element is UsingStatement) return true;

            if (element is Lock) return true;

            if (element is Try) return true;

            if (element is UnsafeStatement) return true;

            return false;
        }

        /// <summary>
        /// GetPGNodeFromElement checks this before IsSimpleNode, so an element that passes both
        /// tests is built as a composite.
        /// </summary>
        private bool IsCompositeNode(LanguageElement element)
        {
            if (IsSequenceNode(element)) return true;
            if (IsParallelNode(element)) return true;
            return false;
        }

        /// <summary>
        /// Walks forward over Catch siblings following the Try and returns the first Finally;
        /// returns null when the run of Catch and Finally siblings ends without one.
        /// </summary>
        private Finally GetFinallyForTry(Try element)
        {
            Finally result = null;
            if (element == null)
                return result;
            LanguageElement sibling = element.NextSibling;
            while (sibling != null && ((sibling is Catch) || (sibling is Finally)))
            {
                if (sibling is Catch)
                    sibling = sibling.NextSibling;
                if (sibling is Finally)
                {
                    result = sibling as Finally;
                    break;
                }
            }
            return result;
        }

        private PGSequenceNode GetPGNodeFromSequenceBlock(PGNode parent, LanguageElement element)
        {
            if (element == null)
                return null;

            // Uses the element's Nodes, its body, and not its DetailNodes, from which the cycle
            // and branch builders read conditions.
            return GetPGNodeFromSequelceElements(parent, element.Nodes);
        }

        private PGSequenceNode GetPGNodeFromSequelceElements(PGNode parent, IList nodes)
        {
            // Returns null for a missing or empty list, so an empty body contributes no node to
            // its parent.
            if (nodes == null || nodes.Count == 0)
                return null;

            PGSequenceNode result = new PGSequenceNode(parent);
            for (int i = 0; i < nodes.Count; i++)
            {
                // Entries that are not LanguageElement are skipped; children that map to no node
                // come back null and AddNode drops them.
                LanguageElement child = nodes[i] as LanguageElement;
                if (child != null)
                {
                    PGNode pgChild = GetPGNodeFromElement(result, child);
                    result.AddNode(pgChild);
                }
            }
            return result;
        }

        /// <summary>
        /// Used for while, foreach, using and lock: the first detail node is analysed as the header
        /// before the body.
        /// </summary>
        private PGSequenceNode GetPGNodeFromPriorConditionCycle(PGNode parent, LanguageElement element)
        {
            if (element == null)
                return null;

            PGSequenceNode result = new PGSequenceNode(parent);

            PGNode conditionNode = null;
            if (element.DetailNodes.Count > 0)
                conditionNode = GetPGNodeFromElement(result, element.DetailNodes[0] as LanguageElement);

            result.AddNode(conditionNode);

            PGSequenceNode block = GetPGNodeFromSequenceBlock(result, element);

            result.AddNode(block);

            return result;
        }

        /// <summary>
        /// Used for do loops: the body comes first and the condition, from the first detail node,
        /// after it, matching a body that runs before the test.
        /// </summary>
        private PGSequenceNode GetPGNodeFromPostConditionCycle(PGNode parent, LanguageElement element)
        {
            if (element == null)
                return null;

            PGSequenceNode result = new PGSequenceNode(parent);

            PGSequenceNode block = GetPGNodeFromSequenceBlock(result, element);
            result.AddNode(block);

            PGNode conditionNode = null;
            if (element.DetailNodes.Count > 0)
                conditionNode = GetPGNodeFromElement(result, element.DetailNodes[0] as LanguageElement);

            result.AddNode(conditionNode);
            return result;

        }

        /// <summary>
        /// Builds the condition followed by a parallel node of the then block and the else part,
        /// giving condition + (then | else).
        /// </summary>
        private PGSequenceNode GetPGNodeFromIf(PGNode parent, If element)
        {
            if (element == null)
                return null;

            PGSequenceNode result = new PGSequenceNode(parent);

            PGNode conditionNode = null;
            if (element.DetailNodes.Count > 0)
                conditionNode = GetPGNodeFromElement(result, element.DetailNodes[0] as LanguageElement);

            result.AddNode(conditionNode);

            PGParallelNode blocks = new PGParallelNode(result);
            PGSequenceNode ifBlock = GetPGNodeFromSequenceBlock(blocks, element);

            blocks.AddNode(ifBlock);

            // Without an Else sibling, the else branch is an Empty term, which models the path
            // that skips the then block.
            PGNode elseBlock = new PGTermNode(blocks);
            if (element.NextSibling != null && element.NextSibling is Else)
            {
                Else elseStatement = element.NextSibling as Else;
                elseBlock = GetPGNodeFromSequenceBlock(blocks, elseStatement);
            }

            // An Else with an empty body yields null here and adds no branch, leaving the parallel
            // node with only the then block.
            if (elseBlock != null)
                blocks.AddNode(elseBlock);

            result.AddNode(blocks);
            return result;
        }

        /// <summary>
        /// Each Case becomes one parallel branch after the switch expression; cases with empty
        /// bodies add no branch.
        /// </summary>
        private PGCompositeNode GetPGNodeFromSwitch(PGNode parent, Switch element)
        {
            if (element == null)
                return null;

            PGCompositeNode result = new PGSequenceNode(parent);

            PGNode conditionNode = null;
            if (element.DetailNodes.Count > 0)
                conditionNode = GetPGNodeFromElement(result, element.DetailNodes[0] as LanguageElement);

            result.AddNode(conditionNode);

            PGCompositeNode blocks = new PGParallelNode(result);
            bool defaultPresented = false;
            for (int i = 0; i < element.NodeCount; i++)
            {
                Case element_case = element.Nodes[i] as Case;
                if (element_case != null)
                {
                    if (element_case.IsDefault)
                        defaultPresented = true;
                    PGSequenceNode caseblock = GetPGNodeFromSequenceBlock(blocks, element_case);
                    if (caseblock != null)
                        blocks.AddNode(caseblock);
                }
            }

            // Without a default case, an Empty branch models a value that matches no case.
            if (!defaultPresented)
            {
                PGTermNode termNode = new PGTermNode(blocks);
                blocks.AddNode(termNode);
            }

            result.AddNode(blocks);
            return result;
        }

        /// <summary>
        /// The first detail node is the condition, and the second and third are the two result
        /// expressions, each becoming one parallel branch.
        /// </summary>
        private PGCompositeNode GetPGNodeFromConditionalExpression(PGNode parent, ConditionalExpression element)
        {
            if (element == null)
                return null;

            PGCompositeNode result = new PGSequenceNode(parent);

            PGNode conditionNode = null;
            if (element.DetailNodes.Count > 0)
                conditionNode = GetPGNodeFromElement(result, element.DetailNodes[0] as LanguageElement);

            result.AddNode(conditionNode);

            PGParallelNode blocks = new PGParallelNode(result);
            PGNode ifBlock = GetPGNodeFromElement(blocks, element.DetailNodes[1] as LanguageElement);

            blocks.AddNode(ifBlock);

            PGNode elseBlock = GetPGNodeFromElement(blocks, element.DetailNodes[2] as LanguageElement);

            blocks.AddNode(elseBlock);

            result.AddNode(blocks);
            return result;
        }

        /// <summary>
        /// Initializers and the condition always come first; where the body and incrementors go
        /// depends on _LoopsMode.
        /// </summary>
        private PGCompositeNode GetPGNodeFromFor(PGNode parent, For element)
        {
            if (element == null)
                return null;

            PGCompositeNode result = new PGSequenceNode(parent);

            PGSequenceNode initialization = GetPGNodeFromSequelceElements(result, element.Initializers);

            PGNode conditionNode = GetPGNodeFromElement(result, element.Condition);

            result.AddNode(initialization);
            result.AddNode(conditionNode);

            if (_LoopsMode == PGConstructorCalculationMode.Parallel)
            {
                // Parallel mode puts the body and then the incrementors in one branch and an Empty
                // term in the other, so the analysis also sees zero iterations.
                PGParallelNode cycle = new PGParallelNode(result);

                PGSequenceNode seqNode = new PGSequenceNode(cycle);
                cycle.AddNode(seqNode);
                PGSequenceNode incrementors = GetPGNodeFromSequelceElements(seqNode, element.Incrementors);
                PGSequenceNode block = GetPGNodeFromSequenceBlock(seqNode, element);
                seqNode.AddNode(block);
                seqNode.AddNode(incrementors);

                PGTermNode emptyNode = new PGTermNode(cycle);
                cycle.AddNode(emptyNode);

                result.AddNode(cycle);
            }
            else
            {
                // Sequence mode appends the body and then the incrementors directly, as if the
                // loop ran exactly once.
                PGSequenceNode incrementors = GetPGNodeFromSequelceElements(result, element.Incrementors);
                PGSequenceNode block = GetPGNodeFromSequenceBlock(result, element);
                result.AddNode(block);
                result.AddNode(incrementors);
            }

            return result;
        }

        /// <summary>
        /// Returns null when the Try has no Finally, and AddNode then leaves the finally slot out.
        /// </summary>
        private PGSequenceNode GetPGNodeFromFinally(PGNode parent, Try element)
        {
            Finally finallyElement = GetFinallyForTry(element);
            if (finallyElement == null)
                return null;
            return GetPGNodeFromSequenceBlock(parent, finallyElement);
        }

        /// <summary>
        /// Returns null unless the element right after the Try is a Catch; otherwise collects each
        /// consecutive Catch, following NextCodeSibling, as one parallel branch.
        /// </summary>
        private PGParallelNode GetPGNodeFromCatch(PGNode parent, Try element)
        {
            if (element == null||
                element.NextSibling == null||
                !(element.NextSibling is Catch))
                return null;

            PGParallelNode catches = new PGParallelNode(parent);

            Catch element_catch = element.NextCodeSibling as Catch;
            while (element_catch != null)
            {
                PGSequenceNode catchBlock = GetPGNodeFromSequenceBlock(catches, element_catch);
                catches.AddNode(catchBlock);
                element_catch = element_catch.NextCodeSibling as Catch;
            }

            return catches;
        }

        /// <summary>
        /// The try block and the catch group are alternatives in one parallel node, and the finally
        /// block follows in sequence, so finally code is analysed after either path.
        /// </summary>
        private PGCompositeNode GetPGNodeFromTry(PGNode parent, Try element)
        {
            if (element == null)
                return null;

            PGCompositeNode result = new PGSequenceNode(parent);
            PGParallelNode catchPart = new PGParallelNode(result);

            PGSequenceNode tryBlock = GetPGNodeFromSequenceBlock(catchPart, element);
            PGParallelNode catches = GetPGNodeFromCatch(catchPart, element);

            catchPart.AddNode(tryBlock);
            catchPart.AddNode(catches);

            PGSequenceNode finalPart = GetPGNodeFromFinally(result, element);

            result.AddNode(catchPart);
            result.AddNode(finalPart);

            return result;
        }

        /// <summary>
        /// Dispatches on the same three types that IsParallelNode accepts.
        /// </summary>
        private PGCompositeNode GetPGNodeFromParallelElement(PGNode parent, LanguageElement element)
        {
            if (element is If)
                return GetPGNodeFromIf(parent, element as If);
            if (element is Switch)
                return GetPGNodeFromSwitch(parent, element as Switch);

            if (element is ConditionalExpression)
                return GetPGNodeFromConditionalExpression(parent, element as ConditionalExpression);

            return null;
        }

        /// <summary>
        /// Method, Block and UnsafeStatement are plain bodies; ForEach, UsingStatement and Lock
        /// share the while-style builder with their header first.
        /// </summary>
        private PGCompositeNode GetPGNodeFromSequenceElement(PGNode parent, LanguageElement element)
        {
            if (element is Method
                || element is Block
                || element is UnsafeStatement)
                return GetPGNodeFromSequenceBlock(parent, element);

            if (element is Do)
                return GetPGNodeFromPostConditionCycle(parent, element);

            if (element is While)
                return GetPGNodeFromPriorConditionCycle(parent, element);

            if (element is For)
                return GetPGNodeFromFor(parent, element as For);

            if (element is ForEach)
                return GetPGNodeFromPriorConditionCycle(parent, element);

            if (element is UsingStatement)
                return GetPGNodeFromPriorConditionCycle(parent, element);

            if (element is Lock)
                return GetPGNodeFromPriorConditionCycle(parent, element);

            if (element is Try)
                return GetPGNodeFromTry(parent, element as Try);

            return null;
        }

        /// <summary>
        /// Reached only for elements IsCompositeNode accepted, so anything not parallel is handled
        /// as a sequence element.
        /// </summary>
        private PGCompositeNode GetPGCompositeNodeFromElement(PGNode parent, LanguageElement element)
        {
            if (element == null)
                return null;
            if (IsParallelNode(element))
                return GetPGNodeFromParallelElement(parent, element);
            else
                return GetPGNodeFromSequenceElement(parent, element);
        }

        private PGTermNode GetPGTermNodeFromElement(PGNode parent, LanguageElement element)
        {
            return new PGTermNode(parent, element);
        }
        #endregion

        #region Public methods
        public PGConstructor()
        {
            _LoopsMode = PGConstructorCalculationMode.Sequence;
            // Term numbers come from static counters shared by every PGTermNode, so creating a
            // constructor restarts numbering for all trees built afterwards.
            PGTermNode.RefreshCounters();
        }

        /// <summary>
        /// Returns null for null input and for elements that are neither composite nor simple;
        /// callers that add the result rely on AddNode dropping null.
        /// </summary>
        public PGNode GetPGNodeFromElement(PGNode parent, LanguageElement element)
        {
            PGNode result = null;

            if (element == null)
                return result;

            if (IsCompositeNode(element))
                return GetPGCompositeNodeFromElement(parent, element);

            if (IsSimpleNode(element))
                return GetPGTermNodeFromElement(parent, element);

            return result;
        }

        /// <summary>
        /// Builds one root per LanguageElement in the list, each with a null parent. Non-elements
        /// and elements that produce no node are skipped, and a null or empty list gives an empty
        /// collection.
        /// </summary>
        public PGNodeCollection GetPGNodeCollectionFromElementNodes(PGNode parent, ArrayList nodes)
        {
            PGNodeCollection result = new PGNodeCollection();

            if (nodes == null || nodes.Count == 0)
                return result;


            for (int i = 0; i < nodes.Count; i++)
            {
                LanguageElement analysisElement = nodes[i] as LanguageElement;
                if (analysisElement == null)
                    continue;

                PGNode rootNode = GetPGNodeFromElement(null, analysisElement);
                if (rootNode != null)
                    result.Add(rootNode);
            }

            return result;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Internal, so only this assembly can switch for loops to Parallel mode.
        /// </summary>
        internal PGConstructorCalculationMode LoopsMode
        {
            get { return _LoopsMode; }
            set { _LoopsMode = value; }
        }
        #endregion
    }
}
