/*
 * Inverts an Is expression by passing it unchanged to the base class's default inversion.
 */
using DevExpress.SolriNex.StructuralParser;

namespace RalsaBex {
   public class VB71ExpressionInverter : ExpressionInverterBase {
      #region Protected members
      protected override Expression InvertIsExpression(Is expression) {
         return ExpressionInverterBase.DefaultInvert(expression);
      }
      #endregion
   }
}
