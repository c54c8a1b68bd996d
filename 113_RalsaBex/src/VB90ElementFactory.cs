/*
 * Supplies a VB90 element factory that adds nothing to VBElementFactoryBase.
 */
using DevExpress.SolriNex.StructuralParser;
using RalsaBex.VB90;
namespace RalsaBex
{
  public class VB90ElementFactory: VBElementFactoryBase
  {
    public VB90ElementFactory() : base()
    {
    }
  }
}
