/*
 * Typed list of PGNode roots over CollectionBase, plus an entry point that runs assignment
 * detection on the whole list as if its nodes ran one after another. Detect wraps the nodes in a
 * new parentless sequence node and returns that node's result, discarding the return state.
 */
namespace DevExpress.SolriNex.StructuralParser.CodeAnalysis
{
    /// <summary>
    /// Parallel graph nodes collection.
    /// </summary>
    public class PGNodeCollection : System.Collections.CollectionBase
    {
        #region Public methods
        public int Add(PGNode aPGNode)
        {
            return List.Add(aPGNode);
        }

        /// <summary>
        /// Compares entries with == and returns -1 when the node is absent.
        /// </summary>
        public int IndexOf(PGNode aPGNode)
        {
            for (int i = 0; i < List.Count; i++)
                if (this[i] == aPGNode)
                    return i;
            return -1;
        }

        public void Insert(int index, PGNode aPGNode)
        {
            List.Insert(index, aPGNode);
        }

        public void Remove(PGNode aPGNode)
        {
            List.Remove(aPGNode);
        }

        public PGNode Find(PGNode aPGNode)
        {
            foreach (PGNode node in this)
                if (node == aPGNode)
                    return node;
            return null;
        }

        public bool Contains(PGNode aPGNode)
        {
            return (Find(aPGNode) != null);
        }

        /// <summary>
        /// The same node objects are added to the new sequence node; their Parent values are not
        /// changed.
        /// </summary>
        public PGSequenceNode GetAnalysisNode()
        {
            PGSequenceNode node = new PGSequenceNode(null);

            for (int i = 0; i < Count; i++)
                node.AddNode(this[i]);

            return node;
        }

        /// <summary>
        /// Defaults to taking flow breaks into account.
        /// </summary>
        public AssignmentAnalysisResult Detect(string refName)
        {
            return Detect(refName, true);
        }

        public AssignmentAnalysisResult Detect(string refName, bool considerFlowBreaks)
        {
            PGSequenceNode parallelNode = GetAnalysisNode();
            ReturnState state;
            return parallelNode.GetDetectionResult(refName, considerFlowBreaks, out state);
        }
        #endregion

        #region Public properities
        public PGNode this[int index]
        {
            get { return (PGNode)List[index]; }
            set { List[index] = value; }
        }
        #endregion
    }
}
