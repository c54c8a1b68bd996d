/*
 * Models one attribute usage: a name, an optional qualifier expression, an argument list and a
 * flag for a target node. Child expressions are given this element as their parent when they are
 * set or added, and a clone deep-copies them so it never shares children with its source. Visitors
 * and child enumeration see the arguments first and the qualifier last. Serialization writes the
 * base data, then the flag, the qualifier and the arguments, and ReadData reads them back in that
 * order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	internal class LiteAttributeElement : LiteSolidElement, IAttributeElement, IWithSource
	{
		#region Fields
		private string _Name;
		/// <summary>
		/// Also returned as IWithSource.Source; it is only changed through SetQualifier so that its
		/// parent link stays correct.
		/// </summary>
		private LiteExpression _Qualifier;
		/// <summary>
		/// Stays null until the first argument is added or read from a stream; the Arguments
		/// property returns a shared empty collection in the meantime.
		/// </summary>
		private LiteExpressionCollection _ArgumentsList;
		private bool _HasTargetNode;
		#endregion

		#region Constructors
		public LiteAttributeElement()
		{}
		public LiteAttributeElement(string name)
		{
			_Name = name;
		}
		public LiteAttributeElement(string name, LiteExpression qualifier)
		{
			_Name = name;
			SetQualifier(qualifier);
		}
		#endregion

		#region Methods
		/// <summary>
		/// Stores the qualifier and makes this element its parent; passing null clears it without
		/// error.
		/// </summary>
		protected void SetQualifier(LiteExpression qualifier)
		{
			_Qualifier = qualifier;
			if(_Qualifier != null)
			{
				_Qualifier.SetParent(this);
			}
		}
		#endregion
		#region LiteElement Overrides
		/// <summary>
		/// Arguments are visited before the qualifier, the same order in which GetAllChildren
		/// yields them.
		/// </summary>
		protected override void Accept(IElementVisitor visitor)
		{
			if (_ArgumentsList != null)
			{
				LiteModelUtils.VisitNodeList(_ArgumentsList, visitor);
			}
			if (_Qualifier != null)
			{
				visitor.Visit(_Qualifier);
			}
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_ArgumentsList != null)
			{
				foreach (IElement childElement in _ArgumentsList)
				{
					yield return childElement;
				}
			}
			if (_Qualifier != null)
			{
				yield return _Qualifier;
			}
		}
		/// <summary>
		/// A null source changes nothing, and a source of another element type copies only the base
		/// data. The qualifier and the arguments are cloned rather than shared, and the copies are
		/// given this element as their parent.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteAttributeElement))
				return;
			LiteAttributeElement src = (LiteAttributeElement)source;
			_Name = src.Name;
			_HasTargetNode = src._HasTargetNode;
			if (src._Qualifier != null)
			{
				SetQualifier(src._Qualifier.Clone(options) as LiteExpression);
			}
			if (src._ArgumentsList != null)
			{
				_ArgumentsList = src._ArgumentsList.DeepClone(options) as LiteExpressionCollection;
				SetParent(_ArgumentsList);
			}
		}
		/// <summary>
		/// The qualifier is checked first. A replacement that is not a LiteExpression becomes null
		/// through the as cast and so clears the qualifier. If oldElement is in neither place, the
		/// call does nothing.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (_Qualifier == oldElement)
			{
				SetQualifier(newElement as LiteExpression);
			}
			else if (LiteElementHelper.Contains(_ArgumentsList, oldElement))
			{
				LiteElementHelper.Replace(_ArgumentsList, oldElement, newElement);
			}
		}
		#endregion
		#region ITemplateAttributeElement Members
		#region IAttributeElement Members
		/// <summary>
		/// Null arguments are ignored; going through the ArgumentsList property creates the list on
		/// the first add.
		/// </summary>
		public void AddArgument(LiteExpression argument)
		{
			if (argument == null)
				return;
			LiteElementHelper.AddElement(this, ArgumentsList, argument);
		}
		public void RemoveArgument(LiteExpression argument)
		{
			LiteElementHelper.RemoveElement(_ArgumentsList, argument);
		}
		#endregion
		#endregion
		#region SmartString Overridables
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteAttributeElement result = new LiteAttributeElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// The write order here, flag then qualifier then arguments, must match the read order in
		/// ReadData.
		/// </summary>
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			writer.Write(_HasTargetNode);
			LiteElement.Write(writer, _Qualifier);
			LiteElement.Write(writer, _ArgumentsList);
		}

		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			_HasTargetNode = reader.ReadBoolean();
			SetQualifier((LiteExpression)LiteElement.Read(reader));
			// ReadElements fills the field through ref, so the list may be replaced by what the
			// stream holds.
			ReadElements(ref _ArgumentsList, reader);
		}
		#endregion
		/// <summary>
		/// Lazily creates the argument list for internal callers that add to it.
		/// </summary>
		private LiteExpressionCollection ArgumentsList
		{
			get
			{
				if (_ArgumentsList == null)
				{
					_ArgumentsList = new LiteExpressionCollection();
				}
				return _ArgumentsList;
			}
		}

		public override string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}
		public bool HasTargetNode
		{
			get { return _HasTargetNode; }
			set { _HasTargetNode = value; }
		}
		#region IAttributeElement Members
		/// <summary>
		/// Reading arguments never allocates; with no list yet, callers get the shared empty
		/// collection.
		/// </summary>
		public IExpressionCollection Arguments
		{
			get
			{
				if (_ArgumentsList == null)
					return EmptyLiteElements.EmptyIExpressionCollection;
				return _ArgumentsList;
			}
		}
		public IExpression Qualifier
		{
			get { return _Qualifier; }
		}
		#endregion
		#region ITemplateAttributeElement Members
		#region IAttributeElement Members
		public override LanguageElementType ElementType
		{
			get
			{
				return LanguageElementType.Attribute;
			}
		}
		public override int ImageIndex
		{
			get
			{
				return 71;
			}
		}
		#endregion
		#endregion
		#region IWithSource Members

		/// <summary>
		/// Explicit implementation that exposes the qualifier as the source expression.
		/// </summary>
		IExpression IWithSource.Source
		{
			get { return Qualifier; }
		}

		#endregion
	}
}
