/*
 * Accepts only method elements that DeclarationTester reports as destructors.
 */
namespace DevExpress.SolriNex.StructuralParser
{
    public class DestructorFilter : ElementFilterBase
    {
        public DestructorFilter()
        {
        }

        public override bool Apply(IElement element)
        {
            if (element == null)
                return false;

            // Anything other than an IMethodElement is rejected before the tester is asked.
            if (!(element is IMethodElement))
                return false;

            return DeclarationTester.IsDestructor(element);
        }
    }
}
