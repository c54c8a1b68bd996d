/*
 * Represents creating a new object from a type reference, an optional object initializer and an
 * argument list. The type and initializer setters set each child's parent to this node. Visiting
 * and GetAllChildren both go type, then initializer, then arguments; for new Foo(a, b) { X = 1 }
 * the children come out as Foo, the initializer, a, b. The argument list is created lazily when an
 * argument is first added. The public Arguments property returns a shared empty collection instead
 * of allocating one. Serialization writes arguments, initializer, then type, and ReadData reads
 * them back in that same order.
 */
namespace DevExpress.SolriNex.StructuralParser {
    using System.IO;

    using System.Collections.Generic;

    using DevExpress.SolriNex.PlugInCore;

    using System.ComponentModel;

    using System;





[Serializable()]
    internal class LiteObjectCreationExpression : LiteExpression, IObjectCreationExpression {
        #region Private Fields
        /// <summary>
        /// Stays null until an argument is added, cloned or read, so code that reads the field
        /// directly must handle null.
        /// </summary>
        private LiteExpressionCollection _ArgumentsList;
        private LiteTypeReferenceExpression _ObjectType;
        private LiteObjectInitializerExpression _ObjectInitializer;
        #endregion

        #region Constructors
        public LiteObjectCreationExpression() : base() {
        }
        public LiteObjectCreationExpression(LiteTypeReferenceExpression objectType) : base() {
            SetObjectType(objectType);
        }
        #endregion

        #region Accept/Get All Children

        protected override void Accept(IElementVisitor visitor) {
            if (_ObjectType != null) {
                visitor.Visit(_ObjectType);
            }
            if (_ObjectInitializer != null) {
                visitor.Visit(_ObjectInitializer);
            }
            if (_ArgumentsList != null) {
                // The arguments are visited through a helper that walks each node in the list.
                LiteModelUtils.VisitNodeList(_ArgumentsList, visitor);
            }
        }

        protected override IEnumerable<IElement> GetAllChildren()
        {
            if (_ObjectType != null)
                yield return _ObjectType;
            if (_ObjectInitializer != null)
                yield return _ObjectInitializer;
            if (_ArgumentsList != null)
                foreach (IElement node in _ArgumentsList)
                    yield return node;
        }
        #endregion

        #region CloneDataFrom, SetObjectType, SetObjectInitializer, ReplaceChild
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null) return;
            base.CloneDataFrom(source, options);
            if (source is LiteObjectCreationExpression)
            {
                LiteObjectCreationExpression element = (LiteObjectCreationExpression)source;
                // Each child is cloned with the same options and re-parented through its setter,
                // so the copy shares no child with the source.
                if (element._ObjectType != null) SetObjectType(element._ObjectType.Clone(options) as LiteTypeReferenceExpression);
                if (element._ObjectInitializer != null) SetObjectInitializer(element._ObjectInitializer.Clone(options) as LiteObjectInitializerExpression);
                if (element._ArgumentsList != null)
                {
                    // The whole argument list is deep-cloned in one call rather than item by item.
                    _ArgumentsList = element._ArgumentsList.DeepClone(options) as LiteExpressionCollection;
                    SetParent(_ArgumentsList);
                }
            }
        }
        protected void SetObjectType(LiteTypeReferenceExpression objectType)
        {
            _ObjectType = objectType;
            if (_ObjectType == null) return;
            _ObjectType.SetParent(this);
        }
        public void SetObjectInitializer(LiteObjectInitializerExpression objectInitializer)
        {
            _ObjectInitializer = objectInitializer;
            if (_ObjectInitializer == null) return;
            _ObjectInitializer.SetParent(this);
        }
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            // The object type is checked first and returns on a match; otherwise the argument list
            // is searched. A replacement of the wrong type becomes null through the as cast.
            if (_ObjectType == oldElement)
            {
                SetObjectType(newElement as LiteTypeReferenceExpression);
                return;
            }
            if (LiteElementHelper.Contains(_ArgumentsList, oldElement))
            {
                LiteElementHelper.Replace(_ArgumentsList, oldElement, newElement);
                return;
            }
        }
        #endregion

        #region Resolve
        public override IElement Resolve(ISourceTreeResolver resolver) {
            if (resolver == null) return null;
            return resolver.Resolve(this);
        }
        #endregion

        #region Interface Implementations
        #region IExpressionCollections
        public void AddArgument(LiteExpression argument) {
            // Null arguments are ignored. Going through the ArgumentsList property creates the
            // collection on first use.
            if (argument == null) return;
            LiteElementHelper.AddElement(this, this.ArgumentsList, argument);
        }
        public void RemoveArgument(LiteExpression argument) {
            // Uses the field directly, so removing never creates a collection.
            LiteElementHelper.RemoveElement(this._ArgumentsList, argument);
        }
        #endregion
        #endregion

        #region Clone
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteObjectCreationExpression clone = new LiteObjectCreationExpression();
            clone.CloneDataFrom(this,options);
            return clone;
        }
        #endregion

        #region I/O Methods
        public override void WriteData(BinaryWriter writer) {
            base.WriteData(writer);
            // The order is arguments, initializer, type. ReadData must read in the same order, or
            // each element lands in the wrong field.
            LiteElement.Write(writer, _ArgumentsList);
            LiteElement.Write(writer, _ObjectInitializer);
            LiteElement.Write(writer, _ObjectType);
        }
        public override void ReadData(BinaryReader reader) {
            base.ReadData(reader);
            // Fills the argument field by reference. The other two go through their setters so
            // their parent links are restored.
            ReadElements<LiteExpressionCollection>(ref this._ArgumentsList, reader);
            SetObjectInitializer((LiteObjectInitializerExpression)LiteElement.Read(reader));
            SetObjectType((LiteTypeReferenceExpression)LiteElement.Read(reader));
        }
        #endregion

        #region Accessors and Mutators
        #region ExpressionCollections
        LiteExpressionCollection ArgumentsList {
            // Lazily creates the list. The return sits outside the if, so it runs on every call
            // and always returns a non-null collection.
            get {
                if (this._ArgumentsList == null)
                    _ArgumentsList = new LiteExpressionCollection(); return this._ArgumentsList;
            }
        }
        #endregion
        #endregion

        public override LanguageElementType ElementType { get { return LanguageElementType.ObjectCreationExpression; } }
        public override int ImageIndex { get { return 91; } }

        #region Private Members
        #endregion

        #region Public Members
        #region Count Accessors
        #endregion
        #region Count Existence Accessors
        #endregion
        #region Case-sensitive Accessors
				#endregion
		#region General Accessors
        /// <summary>
        /// Returns the shared empty collection when no list exists, so callers never see null and
        /// nothing is allocated just to read.
        /// </summary>
        public IExpressionCollection Arguments { get { if (_ArgumentsList != null) return _ArgumentsList; return EmptyLiteElements.EmptyIExpressionCollection; } }
        public ITypeReferenceExpression ObjectType { get { return _ObjectType; } }
        public IObjectInitializerExpression ObjectInitializer { get { return _ObjectInitializer; } }
				#endregion
		#region Iterator Methods
				#endregion
        #endregion
    }
}
