/*
 * Describes what a source range selects inside a scope: the nodes it touches, its top-level root
 * nodes, their common parent and, where possible, a single expression they form. Get computes
 * these values eagerly. Loop enclosure, return-style flow breaks, the selections before and after
 * the range, and an assignment-analysis graph are built on first access and cached in fields.
 * Because Scope and Range never change after Get, the cached values stay valid for the instance's
 * lifetime. AnalyseAssignments feeds the root nodes that start inside the range to the
 * program-graph builder and asks how a variable is assigned.
 */
using DevExpress.SolriNex.StructuralParser.CodeAnalysis;

namespace DevExpress.SolriNex.StructuralParser
{
    using System;

    public class NodesSelection
    {
        private LanguageElementCollection _SelectedNodes;
        private LanguageElementCollection _RootNodes;
        /// <summary>
        /// Filled lazily from RootNodes and holds only roots whose start is not before the
        /// selection start.
        /// </summary>
        private LanguageElementCollection _RootNodesAfterStart;
        private LanguageElement _CommonParent;
        private Expression _Expression;
        private LanguageElement _Scope;
        private SourceRange _Range;
        private bool _IsRangeEnclosedInLoop;
        /// <summary>
        /// Each cached bool has a companion flag, because false is both a valid result and the
        /// field's default.
        /// </summary>
        private bool _IsRangeEnclosedInLoopValid;
        private bool _HasReturnFlowBreaks;
        private bool _HasReturnFlowBreaksValid;

        /// <summary>
        /// Selections of the rest of the scope after and before the range, built on demand through
        /// Get.
        /// </summary>
        private NodesSelection _SelectionAfter;
        private NodesSelection _SelectionBefore;

        /// <summary>
        /// Creates a new instance of <see cref="DevExpress.SolriNex.StructuralParser.NodesSelection"/>.
        /// </summary>
        private NodesSelection()
        {
        }

        /// <summary>
        /// Covers the span from the selection's end to the end of the scope's logical range. An
        /// empty or zero-length remainder yields null, and since null is also the property's
        /// not-yet-computed mark, it is recomputed on each access.
        /// </summary>
        private static NodesSelection GetSelectionAfter(LanguageElement scope, SourceRange range)
        {
            if (scope == null || range.IsEmpty)
                return null;

            SourceRange logicalRange = scope.Range.LogicalRange;
            SourceRange afterRange = new SourceRange(range.End, logicalRange.End);

            if (afterRange.IsEmpty || afterRange.IsPoint)
                return null;

            return NodesSelection.Get(scope, afterRange);
        }
        /// <summary>
        /// Mirror of GetSelectionAfter, covering the scope's logical start up to the selection
        /// start.
        /// </summary>
        private static NodesSelection GetSelectionBefore(LanguageElement scope, SourceRange range)
        {
            if (scope == null || range.IsEmpty)
                return null;

            SourceRange logicalRange = scope.Range.LogicalRange;
            SourceRange beforeRange = new SourceRange(logicalRange.Start, range.Start);

            if (beforeRange.IsEmpty || beforeRange.IsPoint)
                return null;

            return NodesSelection.Get(scope, beforeRange);
        }
        /// <summary>
        /// Walks every element under the scope, looking for a loop that contains the range without
        /// the range also containing the whole loop. Selecting an entire loop statement therefore
        /// gives false, while selecting a statement in its body gives true.
        /// </summary>
        private static bool GetRangeEnclosedInLoop(LanguageElement scope, SourceRange range)
        {
            if (scope == null || range == SourceRange.Empty)
                return false;

            System.Collections.IEnumerator enumerator = new SourceTreeEnumerator(scope);
            while (enumerator.MoveNext())
            {
                LanguageElement element = enumerator.Current as LanguageElement;
                if (element != null && element.IsLoop)
                {
                    if (element.Contains(range) && !range.Contains(element.Range))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Scans the top-level list in order. A Return answers true at once. The first Exit decides
        /// the result without looking further: true for leaving a function, property or sub, false
        /// for other exit kinds.
        /// </summary>
        private static bool CheckReturnFlowBreaks(LanguageElementCollection nodes)
        {
            if (nodes == null || nodes.Count == 0)
            {
                return false;
            }

            for (int i = nodes.Count, j = 0; j < i; j++)
            {
                LanguageElement element = nodes[j];
                if (element is Return)
                {
                    return true;
                }
                else if (element is Exit)
                {
                    Exit exit = (Exit)element;
                    return (exit.ExitKind == ExitKind.Function || exit.ExitKind == ExitKind.Property || exit.ExitKind == ExitKind.Sub);
                }
            }
            return false;
        }
		
		/// <summary>
		/// Treats several operands as one expression when each is a direct operand of a binary
		/// operator compatible with the first operand's operator; for example, two operands of '+'
		/// give a container holding both. Any null, any non-expression, an operand of something
		/// else or an incompatible operator yields null.
		/// </summary>
		private static Expression GetAssociativeExpression(LanguageElement[] rootNodes)
		{
			if(rootNodes == null || rootNodes.Length == 0)
				return null;
			
			ExpressionCollection list = new ExpressionCollection();
			BinaryOperatorType op = BinaryOperatorType.None;
			
			for(int i = 0; i < rootNodes.Length; i++)
			{
				LanguageElement element = rootNodes[i];
				if(element == null) return null;
				if(!(element is Expression)) return null;
				Expression expression = (Expression)element;
				LanguageElement parent = expression.Parent;
				if(!(parent is BinaryOperatorExpression)) return null;
				BinaryOperatorExpression binaryOperator = (BinaryOperatorExpression)parent;
				if(i == 0)
				{
					// first - remember op
					op = binaryOperator.BinaryOperator;
				}
				else if(!SourceModelUtils.IsCompatibleBinaryOperator(binaryOperator.BinaryOperator, op))
				{
					return null;
				}
				list.Add(expression);
			}
			return new AssociativeContainerExpression(list);
		}
		
		private static Expression GetExpression(LanguageElement[] rootNodes)
		{
      if (rootNodes == null || rootNodes.Length == 0)
      {
        return null;
      }

      // Comments among the selected roots would otherwise stop the selection from being recognised
      // as an expression.
      rootNodes = RemoveComments(rootNodes);

      if (rootNodes.Length == 1)
      {
        if (rootNodes[0] is Expression)
        {
          return (Expression)rootNodes[0];
        }
        else
        {
          // A single non-expression root still counts when it has exactly one child, in Nodes or
          // in DetailNodes but not both, spanning the same range, such as a statement wrapping one
          // expression. The child is returned only if it is an Expression, otherwise null.
          LanguageElement parent = rootNodes[0];
          if (parent == null)
          {
            return null;
          }
          LanguageElement child = null;
          if (parent.DetailNodeCount == 1 && parent.NodeCount == 0)
          {
            child = parent.DetailNodes[0] as LanguageElement;
          }
          if (parent.DetailNodeCount == 0 && parent.NodeCount == 1)
          {
            child = parent.Nodes[0] as LanguageElement;
          }

          if (child == null)
          {
            return null;
          }
          if (child.Range == parent.Range)
          {
            return (child as Expression);
          }
        }
      }
      // Reached for several roots, for no roots left after removing comments, or for a single root
      // whose child range differs; the last two yield null there.
      return GetAssociativeExpression(rootNodes);
		}

    private LanguageElementCollection GetRootNodesAfterSelectionStart()
    {
      LanguageElementCollection rootNodes = RootNodes;
      SourceRange selectionRange = Range;
      LanguageElementCollection result = new LanguageElementCollection();
      for (int i = 0; i < rootNodes.Count; i++)
      {
        LanguageElement current = rootNodes[i];
        // Roots that begin before the selection start, such as one only partly overlapped, are
        // left out, as are null entries.
        if (current == null || (current.Range.Start < selectionRange.Start))
          continue;

        result.Add(current);
      }
      return result;
    }

      private static LanguageElement[] RemoveComments(LanguageElement[] nodes)
      {
          System.Collections.ArrayList list = new System.Collections.ArrayList();

          foreach (LanguageElement element in nodes)
          {
              if (!(element is Comment))
              {
                  list.Add(element);
              }
          }

          return (LanguageElement[])list.ToArray(typeof(LanguageElement));
      }

        #region API
        /// <summary>
        /// The only way to create an instance. The selected nodes, root nodes, common parent and
        /// expression are all computed here, and the remaining properties are derived later from
        /// Scope and Range.
        /// </summary>
        public static NodesSelection Get(LanguageElement scope, SourceRange range)
        {
            NodesSelection result = new NodesSelection();
            result._Scope = scope;
            result._Range = range;

            LanguageElementCollection nodes = SourceModelUtils.GetSelectedNodes(scope, range);
            result._SelectedNodes = nodes;

            LanguageElement[] rootNodes = SourceModelUtils.GetRootNodesInsideRange(scope, range);
            result._RootNodes = LanguageElementCollection.FromArray(rootNodes);

            result._CommonParent = SourceModelUtils.GetCommonParent(nodes);
            result._Expression = GetExpression(rootNodes);

            return result;
        }
        public AssignmentAnalysisResult AnalyseAssignments(BaseVariable local) 
        {
          return AnalyseAssignments(local, true);
        }
        /// <summary>
        /// Returns CanNotBeDetermined when there is no variable or no graph could be built.
        /// Otherwise it returns the graph's verdict for the variable, looked up by name, and
        /// discards the final exit kind.
        /// </summary>
        public AssignmentAnalysisResult AnalyseAssignments(BaseVariable local, bool considerFlowBreaks)
        {
          if (local == null)
            return AssignmentAnalysisResult.CanNotBeDetermined;

          PGSequenceNode analysisNode = AnalysisNode;
          if (analysisNode == null)
            return AssignmentAnalysisResult.CanNotBeDetermined;

          ReturnState finalExitKind;
          return analysisNode.GetDetectionResult(local.Name, considerFlowBreaks, out finalExitKind);
        }
        #endregion

    private PGSequenceNode _AnalysisNode;
    /// <summary>
    /// Built once from RootNodesAfterSelectionStart, so roots beginning before the selection are
    /// not analysed.
    /// </summary>
    private PGSequenceNode AnalysisNode
    {
      get 
      {
        if (_AnalysisNode == null)
        {
          PGConstructor constructor = new PGConstructor();
          System.Collections.ArrayList list = new System.Collections.ArrayList(RootNodesAfterSelectionStart);
          PGNodeCollection nodeCollection = constructor.GetPGNodeCollectionFromElementNodes(null, list);
          _AnalysisNode = nodeCollection.GetAnalysisNode();
        }
        return _AnalysisNode;
      }
    }

        #region Properties
        /// <summary>
        /// Never returns null: an empty collection is created if Get stored none.
        /// </summary>
        public LanguageElementCollection SelectedNodes
        {
            get
            {
                if (_SelectedNodes == null)
                {
                    _SelectedNodes = new LanguageElementCollection();
                }
                return _SelectedNodes;
            }
        }
        public LanguageElementCollection RootNodes
        {
            get
            {
                if (_RootNodes == null)
                {
                    _RootNodes = new LanguageElementCollection();
                }
                return _RootNodes;
            }
        }
        public LanguageElementCollection RootNodesAfterSelectionStart
        {
          get
          {
            if (_RootNodesAfterStart == null)
            {
              _RootNodesAfterStart = GetRootNodesAfterSelectionStart();
            }
            return _RootNodesAfterStart;
          }
        }
        public LanguageElement CommonParent
        {
            get
            {
                return _CommonParent;
            }
        }
        public Expression Expression
        {
            get
            {
                return _Expression;
            }
        }
        public LanguageElement Scope
        {
            get
            {
                return _Scope;
            }
        }
        public SourceRange Range
        {
            get
            {
                return _Range;
            }
        }
        public bool IsRangeEnclosedInLoop
        {
            get
            {
                if (!_IsRangeEnclosedInLoopValid)
                {
                    _IsRangeEnclosedInLoopValid = true;
                    _IsRangeEnclosedInLoop = GetRangeEnclosedInLoop(Scope, Range);
                }
                return _IsRangeEnclosedInLoop;
            }
        }
        public NodesSelection SelectionAfter
        {
            get
            {
                if (_SelectionAfter == null)
                {
                    _SelectionAfter = GetSelectionAfter(Scope, Range);
                }
                return _SelectionAfter;
            }
        }
        public NodesSelection SelectionBefore
        {
            get
            {
                if (_SelectionBefore == null)
                {
                    _SelectionBefore = GetSelectionBefore(Scope, Range);
                }
                return _SelectionBefore;
            }
        }
        public bool HasReturnFlowBreaks
        {
            get
            {
                if (!_HasReturnFlowBreaksValid)
                {
                    _HasReturnFlowBreaksValid = true;
                    // Reads the field directly, so a null field gives false without creating the
                    // empty collection.
                    _HasReturnFlowBreaks = CheckReturnFlowBreaks(_SelectedNodes);
                }
                return _HasReturnFlowBreaks;
            }
        }
        #endregion
    }
}
