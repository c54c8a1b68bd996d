/*
 * Defines lightweight syntax-tree nodes: a member initializer that binds a name to one value
 * expression, an object initializer, an XML expression and a from query clause, each owning its
 * child elements. Clone creates an empty instance and calls CloneDataFrom on it to copy the base
 * data and then the node's own children. WriteData and ReadData handle the base data first and
 * then the node's fields in the same order, so the two must stay in step. GetAllChildren and
 * Accept expose the children, and ReplaceChild swaps one child in place. The list-holding nodes
 * create their list on the first add and return a shared empty collection from their public getter
 * while no list exists.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
    [Serializable]
    internal class LiteMemberInitializerExpression : LiteExpression, IMemberInitializerExpression
    {
        /// <summary>
        /// The bound name. WriteData passes it to BinaryWriter.Write(string), which throws on null,
        /// so a name must be set before the node is serialized.
        /// </summary>
        private string _Name;
        /// <summary>
        /// The only child of this node. SetValue and CloneDataFrom set this node as its parent
        /// whenever they assign it.
        /// </summary>
        private LiteExpression _Value;

        /// <summary>
        /// Used by Clone and by deserialization. Both fields stay null until CloneDataFrom or
        /// ReadData fills them.
        /// </summary>
        public LiteMemberInitializerExpression()
            : base()
        {
        }

        public LiteMemberInitializerExpression(string name, LiteExpression value)
            : base()
        {
            _Name = name;
            SetValue(value);
        }

        /// <summary>
        /// Assigning through this method keeps the child's parent link pointing here. A null value
        /// is accepted and leaves the node with no child.
        /// </summary>
        protected void SetValue(LiteExpression value)
        {
            _Value = value;
            if (_Value == null) return;
            _Value.SetParent(this);
        }

        /// <summary>
        /// The resolver picks its handling by the node's type. A null resolver yields null instead
        /// of an exception.
        /// </summary>
        public override IElement Resolve(ISourceTreeResolver resolver)
        {
            if (resolver == null)
                return null;
            return resolver.Resolve(this);
        }

        /// <summary>
        /// Replaces the value only when oldElement is the current value by reference, and ignores
        /// any other element. If newElement is not a LiteExpression, the as-cast leaves the value
        /// null.
        /// </summary>
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            if (oldElement == _Value)
                _Value = newElement as LiteExpression;
        }

        /// <summary>
        /// Clone is a two-step copy: a blank instance, then CloneDataFrom, which fills in the name
        /// and a copied value.
        /// </summary>
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteMemberInitializerExpression result = new LiteMemberInitializerExpression();
            result.CloneDataFrom(this, options);
            return result;
        }

        /// <summary>
        /// Reads in the order WriteData writes: the base data, then the name string, then the value
        /// element. The value goes through SetValue so its parent link is restored after loading.
        /// </summary>
        public override void ReadData(System.IO.BinaryReader reader)
        {
            base.ReadData(reader);
            _Name = reader.ReadString();
            // The cast throws InvalidCastException if the stored element is not a LiteExpression.
            SetValue((LiteExpression)LiteElement.Read(reader));
        }

        public override void WriteData(System.IO.BinaryWriter writer)
        {
            base.WriteData(writer);
            writer.Write(_Name);
            LiteElement.Write(writer, _Value);
        }

        /// <summary>
        /// When the source is some other element type, the base data is still copied but the name
        /// and value are not. The value is copied with the parameterless Clone, so the options here
        /// do not reach it.
        /// </summary>
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            if (!(source is LiteMemberInitializerExpression))
                return;
            LiteMemberInitializerExpression src = (LiteMemberInitializerExpression)source;
            if (src.Value != null)
            {
                _Value = src.Value.Clone() as LiteExpression;
                _Value.SetParent(this);
            }

            _Name = src._Name;
        }

        /// <summary>
        /// Only the value is visited. The name is not an element, and a null visitor makes this do
        /// nothing.
        /// </summary>
        protected override void Accept(IElementVisitor visitor)
        {
            if (visitor == null)
                return;
            if (Value != null)
                visitor.Visit(Value);
        }

        /// <summary>
        /// Yields zero or one child, depending on whether a value is set.
        /// </summary>
        protected override System.Collections.Generic.IEnumerable<IElement> GetAllChildren()
        {
            if (_Value != null)
                yield return _Value;
        }

        public override string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
            }
        }

        /// <summary>
        /// Read-only through the interface. The value is set only by the constructor, ReadData or
        /// cloning.
        /// </summary>
        public IExpression Value
        {
            get { return _Value; }
        }

        #region IElementInformation Members

        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.MemberInitializerExpression; }
        }

        public override int ImageIndex
        {
            get
            {
                return 18;
            }
        }

        #endregion
    }

    [Serializable]
    internal class LiteObjectInitializerExpression : LiteExpression, IObjectInitializerExpression
    {
        /// <summary>
        /// Stays null until the first AddInitializer, ReadElements or clone supplies a list.
        /// </summary>
        private LiteExpressionCollection _InitializersList;

        public LiteObjectInitializerExpression()
            : base()
        {
        }

        /// <summary>
        /// The list is deep-cloned with the caller's options, so each initializer is copied rather
        /// than shared with the source.
        /// </summary>
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            if (!(source is LiteObjectInitializerExpression))
                return;
            LiteObjectInitializerExpression src = (LiteObjectInitializerExpression)source;
            if (src._InitializersList != null)
            {
                _InitializersList = src._InitializersList.DeepClone(options) as LiteExpressionCollection;
                SetParent(_InitializersList);
            }
        }

        /// <summary>
        /// Visits each initializer in list order. A node with no list visits nothing.
        /// </summary>
        protected override void Accept(IElementVisitor visitor)
        {
            if (_InitializersList != null)
                LiteModelUtils.VisitNodeList(_InitializersList, visitor);
        }

        protected override System.Collections.Generic.IEnumerable<IElement> GetAllChildren()
        {
            if (_InitializersList != null)
                foreach (IElement element in _InitializersList)
                    yield return element;
        }

        /// <summary>
        /// Only a child found in the initializer list is replaced, and it keeps its position there.
        /// Any other element is ignored.
        /// </summary>
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            if (LiteElementHelper.Contains(_InitializersList, oldElement))
                LiteElementHelper.Replace(_InitializersList, oldElement, newElement);
        }

        /// <summary>
        /// Always returns null without using the resolver, unlike the member initializer, which
        /// delegates to it.
        /// </summary>
        public override IElement Resolve(ISourceTreeResolver resolver)
        {
            return null;
        }

        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteObjectInitializerExpression result = new LiteObjectInitializerExpression();
            result.CloneDataFrom(this, options);
            return result;
        }

        /// <summary>
        /// Null initializers are skipped. Going through InitializersList creates the list on first
        /// use, and this node is passed to AddElement as the owner.
        /// </summary>
        public void AddInitializer(LiteExpression initializer)
        {
            if (initializer == null)
                return;
            LiteElementHelper.AddElement(this, InitializersList, initializer);
        }

        public override void ReadData(System.IO.BinaryReader reader)
        {
            base.ReadData(reader);
            // ReadElements fills the field by reference, matching the single collection that
            // WriteData writes after the base data.
            this.ReadElements(ref _InitializersList, reader);
        }

        public override void WriteData(System.IO.BinaryWriter writer)
        {
            base.WriteData(writer);
            LiteElement.Write(writer, _InitializersList);
        }

        /// <summary>
        /// Private accessor that allocates. Only the add path uses it, so reading through
        /// Initializers never creates a list.
        /// </summary>
        private LiteExpressionCollection InitializersList
        {
            get
            {
                if (_InitializersList == null)
                    _InitializersList = new LiteExpressionCollection();
                return _InitializersList;
            }
        }

        #region IObjectInitializerExpression Members

        /// <summary>
        /// A new node reports EmptyIExpressionCollection. After one AddInitializer call it reports
        /// its own list, with a count of 1.
        /// </summary>
        public IExpressionCollection Initializers
        {
            get
            {
                if (_InitializersList == null)
                    return EmptyLiteElements.EmptyIExpressionCollection;
                return _InitializersList;
            }
        }

        #endregion

        #region IElementInformation Members

        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.ObjectInitializerExpression; }
        }

        public override int ImageIndex
        {
            get
            {
                return 18;
            }
        }

        #endregion
    }

    [Serializable]
    internal class LiteXmlExpression : LiteExpression, IXmlExpression
    {
        /// <summary>
        /// Holds children of any element type, not only expressions, because AddChild takes any
        /// LiteElement.
        /// </summary>
        private IElementCollection _ChildrenList;

        public LiteXmlExpression()
            : base()
        {
        }

        /// <summary>
        /// Copies the base data, then deep-clones the children with the given options. If the
        /// source has no children, the list stays null.
        /// </summary>
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            if (!(source is LiteXmlExpression))
                return;
            LiteXmlExpression src = (LiteXmlExpression)source;
            if (src._ChildrenList != null)
            {
                _ChildrenList = src._ChildrenList.DeepClone(options);
                SetParent(_ChildrenList);
            }
        }

        protected override void Accept(IElementVisitor visitor)
        {
            if (_ChildrenList != null)
                LiteModelUtils.VisitNodeList(_ChildrenList, visitor);
        }

        protected override System.Collections.Generic.IEnumerable<IElement> GetAllChildren()
        {
            if (_ChildrenList != null)
                foreach (IElement element in _ChildrenList)
                    yield return element;
        }

        /// <summary>
        /// Null elements are ignored. The first add creates the list through ChildrenList, and
        /// AddElement receives this node as the owner.
        /// </summary>
        public override void AddChild(LiteElement element)
        {
            if (element == null)
                return;
            LiteElementHelper.AddElement(this, ChildrenList, element);
        }

        /// <summary>
        /// Swaps a child only when it is found in the list, and leaves the other children in place.
        /// </summary>
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            if (LiteElementHelper.Contains(_ChildrenList, oldElement))
                LiteElementHelper.Replace(_ChildrenList, oldElement, newElement);
        }

        public override IElement Resolve(ISourceTreeResolver resolver)
        {
            if (resolver == null)
                return null;
            return resolver.Resolve(this);
        }

        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteXmlExpression result = new LiteXmlExpression();
            result.CloneDataFrom(this, options);
            return result;
        }

        /// <summary>
        /// Reads in the order WriteData writes: the base data, then the children collection.
        /// </summary>
        public override void ReadData(System.IO.BinaryReader reader)
        {
            base.ReadData(reader);
            this.ReadElements(ref _ChildrenList, reader);
        }

        public override void WriteData(System.IO.BinaryWriter writer)
        {
            base.WriteData(writer);
            LiteElement.Write(writer, _ChildrenList);
        }

        /// <summary>
        /// Allocates only for AddChild. CodeChildren instead returns the shared empty collection
        /// while no child exists.
        /// </summary>
        private IElementCollection ChildrenList
        {
            get
            {
                if (_ChildrenList == null)
                    _ChildrenList = new IElementCollection();
                return _ChildrenList;
            }
        }

        public override IElementCollection CodeChildren
        {
            get
            {
                if (_ChildrenList == null)
                    return EmptyLiteElements.EmptyIElementCollection;
                return _ChildrenList;
            }
        }

        #region IElementInformation Members

        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.ObjectInitializerExpression; }
        }

        public override int ImageIndex
        {
            get
            {
                return 18;
            }
        }

        #endregion
    }

    /// <summary>
    /// Adds no fields of its own. Its ReadData and WriteData only forward to the base, so derived
    /// query nodes write the base data followed by their own fields.
    /// </summary>
    [Serializable]
    internal abstract class LiteQueryExpressionBase : LiteExpression, IQueryExpressionBase
    {
        public override void ReadData(System.IO.BinaryReader reader)
        {
            base.ReadData(reader);
        }

        public override void WriteData(System.IO.BinaryWriter writer)
        {
            base.WriteData(writer);
        }
    }

    [Serializable]
    internal class LiteFromExpression : LiteQueryExpressionBase, IFromExpression
    {
        /// <summary>
        /// The clause's expressions. The list is null until AddInExpression, ReadElements or a
        /// clone creates it.
        /// </summary>
        private LiteExpressionCollection _InExpressionsList;

        public LiteFromExpression()
            : base()
        {
        }

        /// <summary>
        /// Same pattern as the object initializer: copy the base data, then deep-clone the list
        /// with the options so no expression is shared with the source.
        /// </summary>
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            if (!(source is LiteFromExpression))
                return;
            LiteFromExpression src = (LiteFromExpression)source;
            if (src._InExpressionsList != null)
            {
                _InExpressionsList = src._InExpressionsList.DeepClone(options) as LiteExpressionCollection;
                SetParent(_InExpressionsList);
            }
        }

        protected override void Accept(IElementVisitor visitor)
        {
            if (_InExpressionsList != null)
                LiteModelUtils.VisitNodeList(_InExpressionsList, visitor);
        }

        protected override System.Collections.Generic.IEnumerable<IElement> GetAllChildren()
        {
            if (_InExpressionsList != null)
                foreach (IElement element in _InExpressionsList)
                    yield return element;
        }

        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteFromExpression result = new LiteFromExpression();
            result.CloneDataFrom(this, options);
            return result;
        }

        /// <summary>
        /// Always returns null and does not use the resolver.
        /// </summary>
        public override IElement Resolve(ISourceTreeResolver resolver)
        {
            return null;
        }

        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            if (LiteElementHelper.Contains(_InExpressionsList, oldElement))
                LiteElementHelper.Replace(_InExpressionsList, oldElement, newElement);
        }

        /// <summary>
        /// Null expressions are dropped. Otherwise the expression is appended in call order, which
        /// is also the order used by Accept, GetAllChildren and WriteData.
        /// </summary>
        public void AddInExpression(LiteExpression expression)
        {
            if (expression == null)
                return;
            LiteElementHelper.AddElement(this, InExpressionsList, expression);
        }

        /// <summary>
        /// Must mirror WriteData: the base data, then the expression collection.
        /// </summary>
        public override void ReadData(System.IO.BinaryReader reader)
        {
            base.ReadData(reader);
            this.ReadElements(ref _InExpressionsList, reader);
        }

        public override void WriteData(System.IO.BinaryWriter writer)
        {
            base.WriteData(writer);
            LiteElement.Write(writer, _InExpressionsList);
        }

        private LiteExpressionCollection InExpressionsList
        {
            get
            {
                if (_InExpressionsList == null)
                    _InExpressionsList = new LiteExpressionCollection();
                return _InExpressionsList;
            }
        }

        #region IFromExpression Members

        /// <summary>
        /// Returns the shared empty collection until an expression has been added or read, so
        /// callers get a collection rather than null.
        /// </summary>
        public IExpressionCollection InExpressions
        {
            get
            {
                if (_InExpressionsList == null)
                    return EmptyLiteElements.EmptyIExpressionCollection;
                return _InExpressionsList;
            }
        }

        #endregion

        #region IElementInformation Members

        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.FromExpression; }
        }

        public override int ImageIndex
        {
            get
            {
                return 18;
            }
        }

        #endregion
    }
}
