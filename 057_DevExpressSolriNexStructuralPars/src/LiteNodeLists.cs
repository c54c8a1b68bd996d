/*
 * Typed collection classes built on NodeList, each pairing the shared node storage with one
 * element interface. Each class overrides CreateInstance to return a new object of its own
 * concrete type, so NodeList gets a fresh instance of the same class whenever it asks for one. The
 * interface members are explicit implementations that forward to NodeList: IndexOf reuses the base
 * search, and the typed indexer reads the base slot and casts it with as. If a slot holds an
 * object of another type, the typed indexer returns null rather than throwing. Every class except
 * MemberElementCollection is also serializable and reports a fixed CollectionType value.
 */
using System;
using System.Collections;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
    /// <summary>
    /// Holds attribute elements; only the typed view assumes that, since NodeList itself accepts
    /// any node.
    /// </summary>
    [Serializable]
    class LiteAttributeElementCollection : NodeList, IAttributeElementCollection, ISerializableCollection
    {
        /// <summary>
        /// Returns an empty instance of this exact class, not a NodeList, so the concrete type is
        /// kept.
        /// </summary>
        protected override NodeList CreateInstance() { return new LiteAttributeElementCollection(); }
        /// <summary>
        /// Constant tag that identifies this collection kind through ISerializableCollection; each
        /// class returns a different enum member.
        /// </summary>
        public CollectionType CollectionType { get { return CollectionType.AttributeElementCollection; } }

        #region IAttributeElementCollection Members

        /// <summary>
        /// Forwards to NodeList.IndexOf, so matching and the not-found result follow the base
        /// implementation.
        /// </summary>
        int IAttributeElementCollection.IndexOf(IAttributeElement e)
        {
            return this.IndexOf(e);
        }

        IAttributeElement IAttributeElementCollection.this[int index]
        {
            get
            {
                // The as cast gives null for a stored node that is not an IAttributeElement, while
                // an out-of-range index still fails in the base indexer.
                return this[index] as IAttributeElement;
            }
        }
        #endregion
    }

    /// <summary>
    /// Same pattern as the attribute collection, typed for IExpression items.
    /// </summary>
    [Serializable]
    class LiteExpressionCollection : NodeList, IExpressionCollection, ISerializableCollection
    {
        protected override NodeList CreateInstance() { return new LiteExpressionCollection(); }
        public CollectionType CollectionType { get { return CollectionType.ExpressionCollection; } }

        #region IExpressionCollection Members

        int IExpressionCollection.IndexOf(IExpression e)
        {
            return this.IndexOf(e);
        }

        IExpression IExpressionCollection.this[int index]
        {
            get
            {
                // Null when the item at this index is not an IExpression.
                return this[index] as IExpression;
            }
        }
        #endregion
    }

    /// <summary>
    /// Typed view over HTML attribute nodes, tagged HtmlAttributeCollection.
    /// </summary>
    [Serializable]
    class LiteHtmlAttributeCollection : NodeList, IHtmlAttributeCollection, ISerializableCollection
    {
        protected override NodeList CreateInstance() { return new LiteHtmlAttributeCollection(); }
        public CollectionType CollectionType { get { return CollectionType.HtmlAttributeCollection; } }

        #region IHtmlAttributeCollection Members

        int IHtmlAttributeCollection.IndexOf(IHtmlAttribute e)
        {
            return this.IndexOf(e);
        }

        IHtmlAttribute IHtmlAttributeCollection.this[int index]
        {
            get
            {
                return this[index] as IHtmlAttribute;
            }
        }
        #endregion
    }

    /// <summary>
    /// Typed view over join expressions, tagged JoinExpressionCollection.
    /// </summary>
    [Serializable]
    class LiteJoinExpressionCollection : NodeList, IJoinExpressionCollection, ISerializableCollection
    {
        protected override NodeList CreateInstance() { return new LiteJoinExpressionCollection(); }
        public CollectionType CollectionType { get { return CollectionType.JoinExpressionCollection; } }

        #region IJoinExpressionCollection Members

        int IJoinExpressionCollection.IndexOf(IJoinExpression e)
        {
            return this.IndexOf(e);
        }

        IJoinExpression IJoinExpressionCollection.this[int index]
        {
            get
            {
                // A node of any other type at this slot reads back as null.
                return this[index] as IJoinExpression;
            }
        }
        #endregion
    }

    /// <summary>
    /// Member collection that also exposes its items as IEnumerable&lt;IElement&gt;.
    /// </summary>
    [Serializable]
    class LiteMemberElementCollection : NodeList, IMemberElementCollection, ISerializableCollection
    {
        protected override NodeList CreateInstance() { return new LiteMemberElementCollection(); }
        public CollectionType CollectionType { get { return CollectionType.MemberElementCollection; } }

        #region IMemberElementCollection Members

        /// <summary>
        /// An iterator, so nothing runs until enumeration starts; foreach casts each item to
        /// IElement and throws InvalidCastException on a node that is not one.
        /// </summary>
        IEnumerable<IElement> IMemberElementCollection.GetEnumerable() { foreach (IElement element in this) yield return element; }
        int IMemberElementCollection.IndexOf(IMemberElement m)
        {
            return this.IndexOf(m);
        }

        IMemberElement IMemberElementCollection.this[int index]
        {
            get
            {
                return this[index] as IMemberElement;
            }
        }
        #endregion
    }

    /// <summary>
    /// Public counterpart of LiteMemberElementCollection, without the Serializable attribute,
    /// ISerializableCollection or a CollectionType tag.
    /// </summary>
    public class MemberElementCollection : NodeList, IMemberElementCollection
    {
        /// <summary>
        /// Returns MemberElementCollection, so copies made through CreateInstance stay
        /// unserializable too.
        /// </summary>
        protected override NodeList CreateInstance() { return new MemberElementCollection(); }

        #region IMemberElementCollection Members

        /// <summary>
        /// Lazy like the Lite version; enumeration fails on the first item that is not an IElement.
        /// </summary>
        IEnumerable<IElement> IMemberElementCollection.GetEnumerable() { foreach (IElement element in this) yield return element; }
        int IMemberElementCollection.IndexOf(IMemberElement m)
        {
            return this.IndexOf(m);
        }

        IMemberElement IMemberElementCollection.this[int index]
        {
            get
            {
                return this[index] as IMemberElement;
            }
        }
        #endregion
    }

    /// <summary>
    /// Typed view over namespace elements, tagged NamespaceElementCollection.
    /// </summary>
    [Serializable]
    class LiteNamespaceElementCollection : NodeList, INamespaceElementCollection, ISerializableCollection
    {
        protected override NodeList CreateInstance() { return new LiteNamespaceElementCollection(); }
        public CollectionType CollectionType { get { return CollectionType.NamespaceElementCollection; } }

        #region INamespaceElementCollection Members

        int INamespaceElementCollection.IndexOf(INamespaceElement e)
        {
            return this.IndexOf(e);
        }

        INamespaceElement INamespaceElementCollection.this[int index]
        {
            get
            {
                return this[index] as INamespaceElement;
            }
        }
        #endregion
    }

    /// <summary>
    /// Typed view over parameter elements, tagged ParameterElementCollection.
    /// </summary>
    [Serializable]
    class LiteParameterElementCollection : NodeList, IParameterElementCollection, ISerializableCollection
    {
        protected override NodeList CreateInstance() { return new LiteParameterElementCollection(); }
        public CollectionType CollectionType { get { return CollectionType.ParameterElementCollection; } }

        #region IParameterElementCollection Members

        int IParameterElementCollection.IndexOf(IParameterElement e)
        {
            return this.IndexOf(e);
        }

        IParameterElement IParameterElementCollection.this[int index]
        {
            get
            {
                return this[index] as IParameterElement;
            }
        }
        #endregion
    }

    /// <summary>
    /// Typed view over project elements, tagged ProjectElementCollection.
    /// </summary>
    [Serializable]
    class LiteProjectElementCollection : NodeList, IProjectElementCollection, ISerializableCollection
    {
        protected override NodeList CreateInstance() { return new LiteProjectElementCollection(); }
        public CollectionType CollectionType { get { return CollectionType.ProjectElementCollection; } }

        #region IProjectElementCollection Members

        int IProjectElementCollection.IndexOf(IProjectElement e)
        {
            return this.IndexOf(e);
        }

        IProjectElement IProjectElementCollection.this[int index]
        {
            get
            {
                return this[index] as IProjectElement;
            }
        }
        #endregion
    }

    /// <summary>
    /// Typed view over query identifiers, tagged QueryIdentCollection.
    /// </summary>
    [Serializable]
    class LiteQueryIdentCollection : NodeList, IQueryIdentCollection, ISerializableCollection
    {
        protected override NodeList CreateInstance() { return new LiteQueryIdentCollection(); }
        public CollectionType CollectionType { get { return CollectionType.QueryIdentCollection; } }

        #region IQueryIdentCollection Members

        int IQueryIdentCollection.IndexOf(IQueryIdent e)
        {
            return this.IndexOf(e);
        }

        IQueryIdent IQueryIdentCollection.this[int index]
        {
            get
            {
                return this[index] as IQueryIdent;
            }
        }
        #endregion
    }

    /// <summary>
    /// Typed view over type elements, tagged TypeElementCollection.
    /// </summary>
    [Serializable]
    class LiteTypeElementCollection : NodeList, ITypeElementCollection, ISerializableCollection
    {
        protected override NodeList CreateInstance() { return new LiteTypeElementCollection(); }
        public CollectionType CollectionType { get { return CollectionType.TypeElementCollection; } }

        #region ITypeElementCollection Members

        int ITypeElementCollection.IndexOf(ITypeElement t)
        {
            return this.IndexOf(t);
        }

        ITypeElement ITypeElementCollection.this[int index]
        {
            get
            {
                // Null for any slot whose node is not an ITypeElement.
                return this[index] as ITypeElement;
            }
        }
        #endregion
    }
}
