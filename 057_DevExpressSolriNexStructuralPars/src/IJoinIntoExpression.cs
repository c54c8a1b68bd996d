namespace DevExpress.SolriNex.StructuralParser {
    /// <summary>
    /// Join clause that adds a collection of into elements to the join contract.
    /// </summary>
    public interface IJoinIntoExpression : IJoinExpression, IQueryExpressionBase, IExpression, IElement {
        IElementCollection IntoElements {
            get;
        }

    }
}
