/*
 * Accepts only IWithSource elements whose Source is null. Any other element, including null, is
 * rejected.
 */
namespace DevExpress.SolriNex.StructuralParser
{
    public class FirstLevelReferenceFilter : ElementFilterBase
    {
        public override bool Apply(IElement element)
        {
            if (!(element is IWithSource))
                return false;

            IWithSource withSource = (IWithSource)element;
            return withSource.Source == null;
        }
    }
}
