/*
 * Models a delegate type with a type reference, a parameter list and a collection of delegate
 * methods. The type reference and the parameters are children: SetType and the add methods set
 * their parent. They are visited and enumerated after the inherited children, with the type first,
 * and ReplaceChild falls back to the base class for anything else. The delegate-method collection
 * is cloned and serialized, but Accept and GetAllChildren do not walk it. The stream order is base
 * data, then delegate methods, parameters and the type.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	class LiteDelegateElement : LiteTypeElement, IDelegateElement
	{
		/// <summary>
		/// Held as a child; it is assigned only through SetType so that its parent stays this
		/// element.
		/// </summary>
		private LiteTypeReferenceExpression _Type;
		private LiteParameterElementCollection _ParametersList;
		/// <summary>
		/// Created lazily by the DelegateMethods property and filled by AddDelegateMethod or
		/// ReadData.
		/// </summary>
		private IElementCollection _DelegateMethods;
		public LiteDelegateElement()
		{}
		public LiteDelegateElement(string name, LiteTypeReferenceExpression type)
			: base(name)
		{
			SetType(type);
		}
		/// <summary>
		/// The type reference is checked first, then the parameters; only when neither holds
		/// oldElement does the base class handle the replacement.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (_Type == oldElement)
			{
				SetType(newElement as LiteTypeReferenceExpression);
			}
			else if (LiteElementHelper.Contains(_ParametersList, oldElement))
			{
				LiteElementHelper.Replace(_ParametersList, oldElement, newElement);
			}
			else
			{
				base.ReplaceChild(oldElement, newElement);
			}
		}
		#region LiteElement Overrides
		/// <summary>
		/// Inherited children are visited first, then the type, then each parameter.
		/// </summary>
		protected override void Accept(IElementVisitor visitor)
		{
			base.Accept(visitor);
			if (_Type != null)
			{
				visitor.Visit(_Type);
			}
			if (_ParametersList != null)
			{
				LiteModelUtils.VisitNodeList(_ParametersList, visitor);
			}
		}
		/// <summary>
		/// Wraps base.GetAllChildren so the iterator below can yield the inherited children before
		/// this element's own.
		/// </summary>
		private IEnumerable<IElement> GetBaseAllChildren()
		{
			return base.GetAllChildren();
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			foreach (IElement childElement in GetBaseAllChildren())
			{
				yield return childElement;
			}
			if (_Type != null)
			{
				yield return _Type;
			}
			if (_ParametersList != null)
			{
				foreach (IElement childElement in _ParametersList)
				{
					yield return childElement;
				}
			}
		}
		#endregion
		#region Methods
		/// <summary>
		/// A null type is stored without error; otherwise the reference is given this element as
		/// its parent.
		/// </summary>
		protected void SetType(LiteTypeReferenceExpression type)
		{
			_Type = type;
			if(_Type != null)
			{
				_Type.SetParent(this);
			}
		}
		#endregion
		/// <summary>
		/// A null source changes nothing, and a source that is not a delegate copies only the base
		/// data. The type, the parameters and the delegate methods are deep-cloned and the copies
		/// are given this element as their parent.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteDelegateElement))
				return;
			LiteDelegateElement src = (LiteDelegateElement)source;
			if (src._Type != null)
			{
				SetType(src._Type.Clone(options) as LiteTypeReferenceExpression);
			}
			if (src._ParametersList != null)
			{
				_ParametersList = src._ParametersList.DeepClone(options) as LiteParameterElementCollection;
				SetParent(_ParametersList);
			}
			if (src._DelegateMethods != null)
			{
				_DelegateMethods = src._DelegateMethods.DeepClone(options);
				SetParent(_DelegateMethods);
			}
		}
		#region Private Properties
		private  LiteParameterElementCollection ParametersList
		{
			get
			{
				if (_ParametersList == null)
				{
					_ParametersList = new LiteParameterElementCollection();
				}
				return _ParametersList;
			}
		}
		public IElementCollection DelegateMethods
		{
			get
			{
				if (_DelegateMethods == null)
				{
					_DelegateMethods = new IElementCollection();
				}
				return _DelegateMethods;
			}
		}
		#endregion
		#region IDelegateElement Members
		public void AddParameter(LiteParameterElement parameter)
		{
			if (parameter == null)
				return;
			LiteElementHelper.AddElement(this, ParametersList, parameter);
		}
		/// <summary>
		/// The method is added to the collection and then given this element as its parent. The
		/// cast to IElement throws InvalidCastException if the modifier is not also an IElement.
		/// </summary>
		public void AddDelegateMethod(IElementModifier method)
		{
			if (method == null)
				return;
			DelegateMethods.Add((IElement)method);
			method.SetParent(this);
		}
		/// <summary>
		/// A null collection is ignored; otherwise every parameter is added through the helper,
		/// which also takes care of parenting.
		/// </summary>
		public void AddParameters(LiteParameterElementCollection parameters)
		{
			if (parameters == null)
				return;
			LiteElementHelper.AddElements(this, ParametersList, parameters);
		}
		/// <summary>
		/// Clearing comes first, so passing null leaves the delegate with no parameters. For
		/// example, a delegate with parameters (a, b) given null ends with zero parameters.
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
		#endregion
		#region ITemplateDelegateElement Members
		#region IDelegateElement Members
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteDelegateElement result = new LiteDelegateElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// The write order, delegate methods then parameters then type, must match the read order
		/// in ReadData.
		/// </summary>
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			LiteElement.Write(writer, _DelegateMethods);
			LiteElement.Write(writer, _ParametersList);
			LiteElement.Write(writer, _Type);
		}

		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			ReadElements(ref _DelegateMethods, reader);
			ReadElements(ref _ParametersList, reader);
			SetType((LiteTypeReferenceExpression)LiteElement.Read(reader));
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Delegate; }
		}
		public override int ImageIndex
		{
			get
			{
				return 11;
			}
		}
		public ITypeReferenceExpression Type
		{
			get { return _Type; }
		}
		/// <summary>
		/// With no list yet, the getter returns the shared empty collection. The setter routes
		/// through SetParameters, so a value that is not a LiteParameterElementCollection becomes
		/// null and simply clears the list.
		/// </summary>
		public IParameterElementCollection Parameters
		{
			get
			{
				if (_ParametersList == null)
					return EmptyLiteElements.EmptyIParameterElementCollection;
				return _ParametersList;
			}
			set 
			{
				SetParameters(value as LiteParameterElementCollection);
			}
		}
		#endregion
		#endregion
	}
}
