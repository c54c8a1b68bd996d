/*
 * Models properties in the element tree. LitePropertyElement holds a type reference, optional
 * getter and setter method elements and a byte of flags, and LiteIndexerPropertyElement adds a
 * lazily created parameter list. Each child slot is set through a setter that makes this property
 * its parent, and the same slots drive visiting, child enumeration, ReplaceChild and cloning.
 * Binary serialization writes the base data first and then the subclass data in a fixed order,
 * which ReadData must read back identically. For a plain property IsIndexed is false and
 * Parameters is a shared empty collection whose setter ignores values; the indexer overrides both.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using System.IO;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser
{
    [Serializable]
    internal class LitePropertyElement : LiteMemberElement, IPropertyElement
    {
        LiteTypeReferenceExpression _Type;
        LiteMethodElement _GetMethod;
        LiteMethodElement _SetMethod;
        /// <summary>
        /// Packs two boolean flags, explicit interface member and auto-implemented, into one byte
        /// that is cloned and serialized as a whole.
        /// </summary>
        private byte _Flags;

        /// <summary>
        /// Flag identifiers passed to LiteElementHelper to choose which flag in _Flags is read or
        /// changed. The two values must differ so the flags do not overwrite each other.
        /// </summary>
        private const int IsExplicitInterfaceMemberFlag = 0;
		private const int IsAutoImplementedFlag = 1;

        public LitePropertyElement()
        {
        }
        public LitePropertyElement(string name, LiteTypeReferenceExpression type)
            : base(name)
        {
            SetType(type);
        }

        protected override void Accept(IElementVisitor visitor)
        {
            base.Accept(visitor);
            if (_Type != null)
                visitor.Visit(_Type);
            if (_GetMethod != null)
                visitor.Visit(_GetMethod);
            if (_SetMethod != null)
                visitor.Visit(_SetMethod);
        }

		private IEnumerable<IElement> GetBaseAllChildren()
		{
			return base.GetAllChildren();
		}
		
		/// <summary>
		/// Yields the base children first, then the type, the getter and the setter in that order,
		/// skipping any that are null.
		/// </summary>
		protected override IEnumerable<IElement> GetAllChildren()
        {
            foreach (IElement child in GetBaseAllChildren())
                yield return child;

            if (_Type != null)
                yield return _Type;

			if (_GetMethod != null)
				yield return _GetMethod;

			if (_SetMethod != null)
				yield return _SetMethod;
            yield break;
        }

        /// <summary>
        /// Getter and setter slots accept null, which clears the slot without touching the old
        /// method's parent.
        /// </summary>
        protected void SetGetMethod(LiteMethodElement method)
        {
            _GetMethod = method;
            if (_GetMethod != null)
                _GetMethod.SetParent(this);
        }

        protected void SetSetMethod(LiteMethodElement method)
        {
            _SetMethod = method;
            if (_SetMethod != null)
                _SetMethod.SetParent(this);
        }

        protected void SetType(LiteTypeReferenceExpression type)
        {
            _Type = type;
            if (_Type != null)
                _Type.SetParent(this);
        }

        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;

            base.CloneDataFrom(source, options);

            if (!(source is LitePropertyElement))
                return;

            LitePropertyElement otherProperty = (LitePropertyElement)source;

            // Flags are copied as a whole, so both the explicit-interface and the auto-implemented
            // states carry over.
            _Flags = otherProperty._Flags;

            if (otherProperty._Type != null)
				SetType(otherProperty._Type.Clone(options) as LiteTypeReferenceExpression);

            // Each accessor present on the source is cloned and parented to this property. An
            // accessor missing on the source leaves this slot as it was.
            LiteMethodElement method = null;
            if (otherProperty._GetMethod != null)
            {
				method = otherProperty._GetMethod.Clone() as LiteMethodElement;
                SetGetMethod(method);
            }

            if (otherProperty._SetMethod != null)
            {
				method = otherProperty._SetMethod.Clone() as LiteMethodElement;
                SetSetMethod(method);
            }
        }

        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            // Slots are checked by reference in the order type, getter, setter, and the base class
            // handles any other element. A newElement of the wrong kind becomes null through the
            // as cast and so clears the matching slot.
            if (_Type == oldElement)
                SetType(newElement as LiteTypeReferenceExpression);
            else if (_GetMethod == oldElement)
                SetGetMethod(newElement as LiteMethodElement);
            else if (_SetMethod == oldElement)
                SetSetMethod(newElement as LiteMethodElement);
            else
                base.ReplaceChild(oldElement, newElement);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LitePropertyElement result = new LitePropertyElement();
            result.CloneDataFrom(this, options);
            return result;
        }

        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
            // These reads mirror WriteData exactly: type, getter, setter, then the flags byte.
            // Changing either side's order breaks data written earlier.
            SetType((LiteTypeReferenceExpression) Read(reader));
            SetGetMethod((LiteMethodElement) Read(reader));
            SetSetMethod((LiteMethodElement) Read(reader));
            _Flags = reader.ReadByte();
        }

        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
            Write(writer, _Type);
            Write(writer, _GetMethod);
            Write(writer, _SetMethod);
            writer.Write(_Flags);
        }
        public virtual bool IsIndexed
        {
            get { return false; }
        }
        public override bool IsExplicitInterfaceMember
        {
            get { return LiteElementHelper.BitIsSet(_Flags, IsExplicitInterfaceMemberFlag); }
            set { LiteElementHelper.ChangeBit(ref _Flags, IsExplicitInterfaceMemberFlag, value); }
        }

        public bool IsAutoImplemented
        {
            get { return LiteElementHelper.BitIsSet(_Flags, IsAutoImplementedFlag); }
            set { LiteElementHelper.ChangeBit(ref _Flags, IsAutoImplementedFlag, value); }
        }
        public ITypeReferenceExpression Type
        {
            get { return _Type; }
        }
        public IMethodElement GetMethod
        {
            get { return _GetMethod; }
            // A value that is not a LiteMethodElement is stored as null.
            set { SetGetMethod(value as LiteMethodElement); }
        }

        public IMethodElement SetMethod
        {
            get { return _SetMethod; }
            set { SetSetMethod(value as LiteMethodElement); }
        }

        public virtual IParameterElementCollection Parameters
        {
            // A plain property has no parameters, so this returns a shared empty collection and
            // the setter ignores any value.
            get { return EmptyLiteElements.EmptyIParameterElementCollection; }
            set
            {
            }
        }
        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.Property; }
        }

        public override int ImageIndex { get { return 34; } }
    }

    [Serializable]
    internal class LiteIndexerPropertyElement : LitePropertyElement
    {
        /// <summary>
        /// Created only on first use through ParametersList, so an indexer with no parameters keeps
        /// this field null. Code that must not allocate checks the field directly.
        /// </summary>
        LiteParameterElementCollection _ParametersList;

        public LiteIndexerPropertyElement()
        {
        }
        public LiteIndexerPropertyElement(string name, LiteTypeReferenceExpression type)
            : base(name, type)
        {
        }

        private LiteParameterElementCollection ParametersList
        {
            get
            {
                if (_ParametersList == null)
                    _ParametersList = new LiteParameterElementCollection();

                return _ParametersList;
            }
        }

        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;

            base.CloneDataFrom(source, options);

            if (!(source is LiteIndexerPropertyElement))
                return;

            LiteIndexerPropertyElement otherProperty = (LiteIndexerPropertyElement)source;

			// The parameter list is deep-cloned with the same options, so the clone gets its own
			// parameter objects.
			if (otherProperty._ParametersList != null)
			{
				_ParametersList = otherProperty._ParametersList.DeepClone(options) as LiteParameterElementCollection;
				SetParent(_ParametersList);
			}
        }

        protected override void Accept(IElementVisitor visitor)
        {
            base.Accept(visitor);
            if (_ParametersList != null)
                LiteModelUtils.VisitNodeList(_ParametersList, visitor);
        }

		private IEnumerable<IElement> GetBaseAllChildren()
		{
			return base.GetAllChildren();
		}

        /// <summary>
        /// Parameters come after all children from LitePropertyElement, and each parameter is
        /// yielded on its own rather than as a collection.
        /// </summary>
        protected override IEnumerable<IElement> GetAllChildren()
        {
            foreach (IElement child in GetBaseAllChildren())
                yield return child;

			if (_ParametersList != null)
				foreach (IElement parameterElement in _ParametersList)
					yield return parameterElement;
           yield break;
        }


        public void AddParameter(LiteParameterElement parameter)
        {
            if (parameter == null)
                return;

            // Goes through ParametersList, so adding the first parameter creates the list.
            LiteElementHelper.AddElement(this, ParametersList, parameter);
        }

        public void AddParameters(LiteParameterElementCollection parameters)
        {
            if (parameters == null)
                return;

            LiteElementHelper.AddElements(this, ParametersList, parameters);
        }

        /// <summary>
        /// Clearing first makes the new parameters replace the old ones. A null argument leaves an
        /// empty but allocated list.
        /// </summary>
        public void SetParameters(LiteParameterElementCollection parameters)
        {
            ParametersList.Clear();
            AddParameters(parameters);
        }

        public void RemoveParameter(LiteParameterElement parameter)
        {
            LiteElementHelper.RemoveElement(_ParametersList, parameter);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteIndexerPropertyElement result = new LiteIndexerPropertyElement();
            result.CloneDataFrom(this, options);
            return result;
        }

        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            // Only a parameter held in this list is replaced here. Anything else, such as the type
            // or an accessor, falls through to the base class.
            if (LiteElementHelper.Contains(_ParametersList, oldElement))
                LiteElementHelper.Replace(_ParametersList, oldElement, newElement);
            else
                base.ReplaceChild(oldElement, newElement);
        }

        public override void ReadData(BinaryReader reader)
        {
            base.ReadData(reader);
            // The list is passed by ref so the helper can assign the field. This read must follow
            // the base data, just as Write does in WriteData.
            ReadElements(ref _ParametersList, reader);
        }

        public override void WriteData(BinaryWriter writer)
        {
            base.WriteData(writer);
            Write(writer, _ParametersList);
        }

        public override bool IsIndexed
        {
            get { return true; }
        }

        public override IParameterElementCollection Parameters
        {
            get
            {
                // Returns the shared empty collection until a list exists, rather than null.
                if (_ParametersList == null)
                    return EmptyLiteElements.EmptyIParameterElementCollection;

                return _ParametersList;
            }
            // A value that is not a LiteParameterElementCollection becomes null, which through
            // SetParameters just clears the list.
            set { SetParameters(value as LiteParameterElementCollection); }
        }
    }
}
