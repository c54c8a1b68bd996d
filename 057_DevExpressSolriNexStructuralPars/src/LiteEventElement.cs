/*
 * Models an event member with a type reference, a lazily created parameter list, optional add,
 * remove and raise accessor methods, an initializer expression and a flag byte. Each child is
 * parented to the event when set. Visiting and child enumeration go base, type, parameters, add,
 * remove, raise, initializer. Serialization uses a different order: type, accessors, initializer,
 * parameters, flags, so ReadData and WriteData must be changed together.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// An event element.
	/// </summary>
	[Serializable]
	internal class LiteEventElement : LiteMemberElement, IEventElement
	{
		public LiteEventElement() : base()
		{
		}

		public LiteEventElement(string name, LiteTypeReferenceExpression type) : base(name)
		{
			SetType(type);
		}

		/// <summary>
		/// Allocates the parameter collection on first write; the Parameters getter returns a
		/// shared empty collection instead, so reads do not allocate.
		/// </summary>
		private LiteParameterElementCollection ParametersList
		{
			get
			{
				if (_ParametersList == null)
				  _ParametersList = new LiteParameterElementCollection();
				return _ParametersList;
			}
		}

		protected override void Accept(IElementVisitor visitor)
		{
			base.Accept(visitor);
			if (_Type != null)
				visitor.Visit(_Type);
			if (_ParametersList != null)
				LiteModelUtils.VisitNodeList(_ParametersList, visitor);
		  if (_AddMethod != null)
		    visitor.Visit(_AddMethod);
		  if (_RemoveMethod != null)
		    visitor.Visit(_RemoveMethod);
		  if (_RaiseMethod != null)
		    visitor.Visit(_RaiseMethod);
		  if (_Initializer != null)
		    visitor.Visit(_Initializer);
		}

		/// <summary>
		/// Keeps the base call in an ordinary method, since a base access written inside the
		/// iterator below would be compiled into the iterator's generated class.
		/// </summary>
		private IEnumerable<IElement> GetBaseAllChildren()
		{
			return base.GetAllChildren();
		}

		protected override IEnumerable<IElement> GetAllChildren()
		{
		  foreach (IElement element in GetBaseAllChildren())
			yield return element;

		  if (_Type != null)
		    yield return _Type;

		  if (_ParametersList != null)
		    foreach (IElement element in _ParametersList)
				yield return element;
		  
		  if (_AddMethod != null)
			yield return _AddMethod;

		  if (_RemoveMethod != null)
			yield return _RemoveMethod;

		  if (_RaiseMethod != null)
			yield return _RaiseMethod;

		  if (_Initializer != null)
			yield return _Initializer;
		}

		/// <summary>
		/// Every setter below follows one pattern: store the child, then claim it as this event's
		/// child if it is not null.
		/// </summary>
		protected void SetAddMethod(LiteMethodElement method)
		{
		  _AddMethod = method;
		  if (_AddMethod != null)
			_AddMethod.SetParent(this);
		}

		protected void SetRemoveMethod(LiteMethodElement method)
		{
		  _RemoveMethod = method;
		  if (_RemoveMethod != null)
			_RemoveMethod.SetParent(this);
		}

		protected void SetRaiseMethod(LiteMethodElement method)
		{
		  _RaiseMethod = method;
		  if (_RaiseMethod != null)
			_RaiseMethod.SetParent(this);
		}

		protected void SetInitializer(LiteExpression initializer)
		{
		  _Initializer = initializer;
		  if (_Initializer != null)
			_Initializer.SetParent(this);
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

			if (!(source is LiteEventElement))
				return;
			LiteEventElement clone = (LiteEventElement)source;

			// Flags are copied as a raw byte, so the explicit-interface bit travels with the
			// clone.
			_Flags = clone._Flags;

			if (clone._Type != null)
				SetType(clone._Type.Clone(options) as LiteTypeReferenceExpression);

		  // One variable is reused for the three accessor clones; each is handed to its setter
		  // before the next is made.
		  LiteMethodElement methodClone = null;
			if (clone._ParametersList != null)
			{
				_ParametersList = clone._ParametersList.DeepClone(options) as LiteParameterElementCollection;
				SetParent(_ParametersList);
			}

		  if (clone._AddMethod != null)
			{
			  methodClone = (clone._AddMethod.Clone() as LiteMethodElement);
			  SetAddMethod(methodClone);
			}

		  if (clone._RemoveMethod != null)
			{
			  methodClone = (clone._RemoveMethod.Clone() as LiteMethodElement);
			  SetRemoveMethod(methodClone);
			}

		  if (clone._RaiseMethod != null)
			{
			  methodClone = (clone._RaiseMethod.Clone() as LiteMethodElement);
			  SetRaiseMethod(methodClone);
			}

		  if (clone._Initializer != null)
			SetInitializer(clone._Initializer.Clone() as LiteExpression);
		}

		public void AddParameter(LiteParameterElement parameter)
		{
			if (parameter == null)
				return;
			LiteElementHelper.AddElement(this, ParametersList, parameter);
		}

		public void AddParameters(LiteParameterElementCollection parameters)
		{
			if (parameters == null)
				return;
			LiteElementHelper.AddElements(this, ParametersList, parameters);
		}

		/// <summary>
		/// Goes through ParametersList, so the collection exists after this call even when
		/// parameters is null; the event then has an empty, allocated list.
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

		/// <summary>
		/// Slots are checked in a fixed order: type, parameters, add, remove, raise, initializer.
		/// Only when none holds oldElement is the base class asked to replace it.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
		  if (_Type == oldElement)
		  {
			// A replacement of the wrong element type leaves the slot null; the same holds for the
			// accessor and initializer slots below.
			SetType(newElement as LiteTypeReferenceExpression);
			return;
		  }

		  if (LiteElementHelper.Contains(_ParametersList, oldElement))
		  {
			LiteElementHelper.Replace(_ParametersList, oldElement, newElement);
			return;
		  }

		  if (_AddMethod == oldElement)
		  {
			SetAddMethod(newElement as LiteMethodElement);
			return;
		  }

		  if (_RemoveMethod == oldElement)
		  {
			SetRemoveMethod(newElement as LiteMethodElement);
			return;
		  }

		  if (_RaiseMethod == oldElement)
		  {
			SetRaiseMethod(newElement as LiteMethodElement);
			return;
		  }

		  if (_Initializer == oldElement)
		  {
			SetInitializer(newElement as LiteExpression);
			return;
		  }
		  
		  base.ReplaceChild(oldElement, newElement);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteEventElement element = new LiteEventElement();
			element.CloneDataFrom(this, options);
			return element;
		}

		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			SetType((LiteTypeReferenceExpression)Read(reader));
		  SetAddMethod((LiteMethodElement)Read(reader));
		  SetRemoveMethod((LiteMethodElement)Read(reader));
		  SetRaiseMethod((LiteMethodElement)Read(reader));
		  SetInitializer((LiteExpression)Read(reader));
			ReadElements<LiteParameterElementCollection>(ref _ParametersList, reader);
			// The flag byte is the last field, matching its position at the end of WriteData.
			_Flags = reader.ReadByte();
		}

		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			LiteElement.Write(writer, _Type);
		  LiteElement.Write(writer, _AddMethod);
		  LiteElement.Write(writer, _RemoveMethod);
		  LiteElement.Write(writer, _RaiseMethod);
		  LiteElement.Write(writer, _Initializer);

		  LiteElement.Write(writer, _ParametersList);
			writer.Write(_Flags);
		}

		public ITypeReferenceExpression Type
		{
			get	{return _Type;}
		}

		public IParameterElementCollection Parameters
		{
		  get
		  {
			if (_ParametersList == null)
			  return EmptyLiteElements.EmptyIParameterElementCollection;
			return _ParametersList;
		  }
		  // A value that is not a LiteParameterElementCollection becomes null, so assigning it
		  // clears the existing parameters and adds none.
		  set {SetParameters(value as LiteParameterElementCollection);}
		}

		public IMethodElement AddMethod
		{
		  get {return _AddMethod;}
		  set {SetAddMethod(value as LiteMethodElement);}
		}

		public IMethodElement RemoveMethod
		{
		  get {return _RemoveMethod;}
		  set {SetRemoveMethod(value as LiteMethodElement);}
		}

		public IMethodElement RaiseMethod
		{
		  get {return _RaiseMethod;}
		  set {SetRaiseMethod(value as LiteMethodElement);}
		}

		public IExpression Initializer
		{
		  get {return _Initializer;}
		  set {SetInitializer(value as LiteExpression);}
		}

		/// <summary>
		/// Stored at index 0 of _Flags through the helper, which is why cloning and serialization
		/// only need to handle the whole byte.
		/// </summary>
		public override bool IsExplicitInterfaceMember
		{
			get
			{
				return LiteElementHelper.BitIsSet(_Flags, 0);
			}
			set
			{
				LiteElementHelper.ChangeBit(ref _Flags, 0, value);
			}
		}

		public override LanguageElementType ElementType
		{
			get
			{
				return LanguageElementType.Event;
			}
		}

		public override int ImageIndex
		{
			get
			{
				return 17;
			}
		}

		private LiteTypeReferenceExpression _Type;
		private LiteMethodElement _AddMethod;
		private LiteMethodElement _RemoveMethod;
		private LiteMethodElement _RaiseMethod;
		private LiteExpression _Initializer;
		private LiteParameterElementCollection _ParametersList = null;
		private byte _Flags = 0;
	}
}
