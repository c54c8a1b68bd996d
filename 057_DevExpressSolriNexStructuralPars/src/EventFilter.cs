/*
 * Accepts an element when its ElementType is Event or when it is an Event instance; either test
 * alone is enough.
 */
namespace DevExpress.SolriNex.StructuralParser
{
    public class EventFilter : ElementFilterBase
    {
        public EventFilter()
        {
        }

        public override bool Apply(IElement element)
        {
            if (element == null)
                return false;

            return element.ElementType == LanguageElementType.Event ||
                element is Event;
        }
    }
}
