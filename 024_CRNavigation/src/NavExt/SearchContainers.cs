using System.Collections.Generic;
using DevExpress.SolriNex.StructuralParser;

namespace CR_Navigation.NavExt
{
    /// <summary>
    /// Which elements a search accepts.
    /// </summary>
    public interface IValidationContainer
    {
        bool IsValid(IElement element);
    }

    /// <summary>
    /// Where a search goes from an element.
    /// </summary>
    public interface ICollectionContainer<T>
    {
        IEnumerable<T> GetCollection(T element);
    }

    /// <summary>
    /// Accepts the elements of the kind T (a statement, a flow break, a type).
    /// </summary>
    public class ElementTypeValidationContainer<T> : IValidationContainer
    {
        public bool IsValid(IElement element)
        {
            return element is T;
        }
    }

    /// <summary>
    /// Goes from an element to its children.
    /// </summary>
    public class ChildrenCollectonContainer<T> : ICollectionContainer<T> where T : class, IElement
    {
        public IEnumerable<T> GetCollection(T element)
        {
            List<T> result = new List<T>();
            if (element.Children == null)
                return result;
            foreach (IElement child in element.Children)
            {
                T item = child as T;
                if (item != null)
                    result.Add(item);
            }
            return result;
        }
    }

    /// <summary>
    /// Goes from a type to its base class and interfaces.
    /// </summary>
    public class BaseTypesCollectionContainer<T> : ICollectionContainer<T> where T : class, ITypeElement
    {
        public IEnumerable<T> GetCollection(T element)
        {
            List<T> result = new List<T>();
            ITypeElement[] baseTypes = element.GetBaseTypes();
            if (baseTypes == null)
                return result;
            foreach (ITypeElement baseType in baseTypes)
            {
                T item = baseType as T;
                if (item != null)
                    result.Add(item);
            }
            return result;
        }
    }
}
