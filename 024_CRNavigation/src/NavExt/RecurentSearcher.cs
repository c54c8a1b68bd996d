using System.Collections.Generic;
using DevExpress.SolriNex.StructuralParser;

namespace CR_Navigation.NavExt
{
    /// <summary>
    /// Walks from a start element through the elements that a collection container hands out for
    /// each (its children, its base types), and finds those that a validation container accepts.
    /// The start element itself is not one of them.
    /// </summary>
    public static class RecurentSearcher<T> where T : class, IElement
    {
        /// <summary>
        /// Adds each element found to the result, unless the comparer finds it there already.
        /// </summary>
        /// <param name="searched">The elements already walked (a type reached twice through its
        /// ancestors is walked once); null on the first call.</param>
        /// <param name="recursive">Whether the walk goes on from the elements handed out.</param>
        public static void SearchForElements(T start, ICollection<T> searched, List<IElement> result, IValidationContainer validation,
                                             ICollectionContainer<T> container, IEqualityComparer<T> comparer, bool recursive)
        {
            if (start == null)
                return;
            if (searched == null)
                searched = new HashSet<T>();
            searched.Add(start);
            foreach (T element in container.GetCollection(start))
            {
                if (searched.Contains(element))
                    continue;
                if (validation.IsValid(element) && !Contains(result, element, comparer))
                    result.Add(element);
                if (recursive)
                    SearchForElements(element, searched, result, validation, container, comparer, true);
            }
        }

        /// <summary>
        /// Whether the walk finds any element that the validation container accepts; it stops at
        /// the first.
        /// </summary>
        public static bool CanFindFirstElement(T start, ICollection<T> searched, ICollectionContainer<T> container, IValidationContainer validation, bool recursive)
        {
            if (start == null)
                return false;
            if (searched == null)
                searched = new HashSet<T>();
            searched.Add(start);
            foreach (T element in container.GetCollection(start))
            {
                if (searched.Contains(element))
                    continue;
                if (validation.IsValid(element))
                    return true;
                if (recursive && CanFindFirstElement(element, searched, container, validation, true))
                    return true;
            }
            return false;
        }

        static bool Contains(List<IElement> result, T element, IEqualityComparer<T> comparer)
        {
            if (comparer == null)
                return result.Contains(element);
            foreach (IElement item in result)
            {
                T other = item as T;
                if (other != null && comparer.Equals(other, element))
                    return true;
            }
            return false;
        }
    }
}
