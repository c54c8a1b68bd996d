/*
 * Models a type parameter with a name, an optional constraint reference, a list of constraints, a
 * list of attributes and an activated type. The add and set methods allocate the constraint and
 * attribute collections only when needed. The public read properties hand back shared empty
 * collections when nothing has been added. Visiting, child enumeration, cloning, child replacement
 * and persistence all cover the constraint reference, the constraint list and the attributes,
 * though not always in the same order.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
    [Serializable]
    class LiteTypeParameterElement : LitePartialElement, ITypeParameter, ITypeParameterModifier, IHasAttributes
    {
        string _Name;
        /// <summary>
        /// A single constraint reference kept apart from the constraint list. It is assigned
        /// through SetConstraintReference or by cloning, and both paths make this element its
        /// parent.
        /// </summary>
        LiteTypeReferenceExpression _ConstraintReference;
        LiteTypeParameterConstraintCollection _ConstraintsList;
        /// <summary>
        /// This field is not a child: it is not visited, enumerated, cloned or persisted here.
        /// IsActivated tests the virtual ActivatedType, whose default getter returns this field.
        /// </summary>
        ITypeReferenceExpression _ActivatedType;
        LiteAttributeElementCollection _AttributeList;

        public LiteTypeParameterElement()
        {
        }

        public LiteTypeParameterElement(string name)
        {
            _Name = name;
        }

        /// <summary>
        /// Visits the constraint reference, then each constraint, then each attribute;
        /// GetAllChildren yields the children in the same order.
        /// </summary>
        protected override void Accept(IElementVisitor visitor)
        {
            if (_ConstraintReference != null)
                visitor.Visit(_ConstraintReference);
            if (_ConstraintsList != null)
                LiteModelUtils.VisitNodeList(_ConstraintsList, visitor);
            if (_AttributeList != null)
                LiteModelUtils.VisitNodeList(_AttributeList, visitor);
        }

        protected override IEnumerable<IElement> GetAllChildren()
        {
            if (_ConstraintReference != null)
                yield return _ConstraintReference;
            if (_ConstraintsList != null)
                foreach (IElement element in _ConstraintsList)
                    yield return element;
            if (_AttributeList != null)
                foreach (IElement element in _AttributeList)
                    yield return element;
        }

        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            // A source of another type contributes only its base data, and the name and child
            // fields stay as they were.
            if (!(source is LiteTypeParameterElement))
                return;
            LiteTypeParameterElement typedSource = (LiteTypeParameterElement)source;
            _Name = typedSource._Name;
            // Each child part is deep-copied and re-parented only when the source has it, so a
            // part the source lacks keeps this element's current value.
            if (typedSource._ConstraintsList != null)
            {
                _ConstraintsList = typedSource._ConstraintsList.DeepClone(options) as LiteTypeParameterConstraintCollection;
                SetParent(_ConstraintsList);
            }
            if (typedSource._ConstraintReference != null)
            {
                _ConstraintReference = typedSource._ConstraintReference.Clone(options) as LiteTypeReferenceExpression;
                SetParent(_ConstraintReference);
            }

            if (typedSource._AttributeList != null)
            {
                _AttributeList = typedSource._AttributeList.DeepClone(options) as LiteAttributeElementCollection;
                SetParent(_AttributeList);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteTypeParameterElement result = new LiteTypeParameterElement();
            result.CloneDataFrom(this, options);
            return result;
        }

        protected void SetActivatedType(ITypeReferenceExpression type)
        {
            _ActivatedType = type;
        }

        protected void SetConstraintReference(LiteTypeReferenceExpression constraintReference)
        {
            _ConstraintReference = constraintReference;
            if (_ConstraintReference != null)
                _ConstraintReference.SetParent(this);
        }

        public void SetAttributes(LiteAttributeElementCollection attributes)
        {
            // Existing attributes are cleared before the new ones are added. A null argument
            // therefore leaves an allocated but empty list.
            AttributeList.Clear();
            AddAttributes(attributes);
        }

        public void AddAttribute(LiteAttributeElement attr)
        {
            if (attr == null)
                return;
            LiteElementHelper.AddElement(this, AttributeList, attr);
        }

        public void AddAttributes(LiteAttributeElementCollection attributes)
        {
            if (attributes == null)
                return;
            LiteElementHelper.AddElements(this, AttributeList, attributes);
        }

        #region IModel Members

        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            // Checks the constraint list, then the constraint reference, then the attributes, and
            // stops at the first match. An element found in none of them is ignored, and base
            // ReplaceChild is never called.
            if (LiteElementHelper.Contains(_ConstraintsList, oldElement))
            {
                LiteElementHelper.Replace(_ConstraintsList, oldElement, newElement);
                return;
            }
            if (_ConstraintReference == oldElement)
            {
                // A replacement that is not a LiteTypeReferenceExpression clears the constraint
                // reference.
                SetConstraintReference(newElement as LiteTypeReferenceExpression);
                return;
            }
            if (LiteElementHelper.Contains(_AttributeList, oldElement))
            {
                LiteElementHelper.Replace(_AttributeList, oldElement, newElement);
                return;
            }
        }

        #endregion

        public void AddConstraint(LiteTypeParameterConstraintElement constraint)
        {
            if (constraint == null)
                return;
            LiteElementHelper.AddElement(this, ConstraintsList, constraint);
        }

        public void RemoveConstraint(LiteTypeParameterConstraintElement constraint)
        {
            // Uses the field rather than ConstraintsList, so removing a constraint from a
            // parameter that has none does not allocate a list.
            LiteElementHelper.RemoveElement(_ConstraintsList, constraint);
        }

        #region IPersistence Members

        public override void WriteData(System.IO.BinaryWriter writer)
        {
            // The order is constraint reference, constraint list, then attributes, each after the
            // base data; ReadData must consume them in this same sequence.
            base.WriteData(writer);
            LiteElement.Write(writer, _ConstraintReference);
            LiteElement.Write(writer, _ConstraintsList);
            LiteElement.Write(writer, _AttributeList);
        }

        public override void ReadData(System.IO.BinaryReader reader)
        {
            base.ReadData(reader);
            // Routing the value through SetConstraintReference parents the loaded reference. The
            // direct cast throws if the stored element has another type.
            SetConstraintReference((LiteTypeReferenceExpression)LiteElement.Read(reader));
            ReadElements(ref _ConstraintsList, reader);
            ReadElements(ref _AttributeList, reader);
        }

        #endregion

        /// <summary>
        /// This lazily allocating accessor is used only by the add and set paths. Readers use
        /// Constraints, which does not allocate.
        /// </summary>
        LiteTypeParameterConstraintCollection ConstraintsList
        {
            get
            {
                if (_ConstraintsList == null)
                    _ConstraintsList = new LiteTypeParameterConstraintCollection();
                return _ConstraintsList;
            }
        }

        LiteAttributeElementCollection AttributeList
        {
            get
            {
                if (_AttributeList == null)
                    _AttributeList = new LiteAttributeElementCollection();
                return _AttributeList;
            }
        }

        #region ITypeParameter Members

        public override string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        /// <summary>
        /// A read-only view that never allocates; it returns a shared empty collection when no
        /// constraint has been added.
        /// </summary>
        public ITypeParameterConstraintCollection Constraints
        {
            get
            {
                if (_ConstraintsList == null)
                    return EmptyLiteElements.EmptyITypeParameterConstraintCollection;
                else
                    return _ConstraintsList;
            }
        }

        public bool IsActivated
        {
            get { return ActivatedType != null; }
        }

        public virtual ITypeReferenceExpression ActivatedType
        {
            get { return _ActivatedType; }
            // The setter casts with as, so an ITypeReferenceExpression that is not a
            // LiteTypeReferenceExpression is stored as null and makes IsActivated false.
            set { SetActivatedType(value as LiteTypeReferenceExpression); }
        }

        #endregion

        #region IElementBase Members

        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.TypeParameter; }
        }

        public override int ImageIndex
        {
            get { return 129; }
        }

        #endregion

        #region ITypeParameterModifier Members

        public LiteTypeReferenceExpression ConstraintReference
        {
            get { return _ConstraintReference; }
            // Goes through SetConstraintReference, so an assigned reference is parented and null
            // clears it.
            set { SetConstraintReference(value); }
        }


        /// <summary>
        /// This explicit interface member stores the argument as given, without the
        /// LiteTypeReferenceExpression filter that the ActivatedType setter applies.
        /// </summary>
        void ITypeParameterModifier.SetActivatedType(ITypeReferenceExpression type)
        {
            SetActivatedType(type);
        }

        #endregion

        #region IHasAttributes Members

        public IAttributeElementCollection Attributes
        {
            get
            {
                if (_AttributeList == null)
                    return EmptyLiteElements.EmptyIAttributeElementCollection;
                else
                    return _AttributeList;
            }
            // Assignment replaces the attributes instead of appending to them. A value that is not
            // a LiteAttributeElementCollection empties the list.
            set { this.SetAttributes(value as LiteAttributeElementCollection); }
        }

        #endregion
    }
}
