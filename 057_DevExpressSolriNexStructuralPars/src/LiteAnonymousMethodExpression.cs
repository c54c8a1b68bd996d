/*
 * Models an anonymous method in the parsed tree as two lists: parameters and body children. Each
 * list stays null until something is added, cloned or read, and the public getters return shared
 * empty collections until then. Visiting, child enumeration, replacement and binary writing all
 * handle parameters before children. ReadData has to read in exactly the order WriteData writes:
 * base data, then parameters, then children.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	class LiteAnonymousMethodExpression : LiteExpression, IAnonymousMethodExpression
	{
		/// <summary>
		/// Null until the first parameter is added, cloned or deserialized, so code that reads the
		/// field directly checks for null first.
		/// </summary>
		private LiteParameterElementCollection _ParametersList;
		private IElementCollection _ChildrenList;

		public LiteAnonymousMethodExpression()
		{
		}
		/// <summary>
		/// Creates the list on first use so the add methods always have a target. The public
		/// Parameters getter does not go through here, so reading parameters never allocates.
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

		/// <summary>
		/// Parameters are searched before children, so an element held in both lists is replaced
		/// only in the parameter list. An element found in neither list leaves the node unchanged.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (LiteElementHelper.Contains(_ParametersList, oldElement))
				LiteElementHelper.Replace(_ParametersList, oldElement, newElement);
			else if(LiteElementHelper.Contains(_ChildrenList, oldElement))
				LiteElementHelper.Replace(_ChildrenList, oldElement, newElement);
		}

		protected override void Accept(IElementVisitor visitor)
		{
			if (_ParametersList != null)
				LiteModelUtils.VisitNodeList(_ParametersList, visitor);
			if (_ChildrenList != null)
				LiteModelUtils.VisitNodeList(_ChildrenList, visitor);
		}

		protected override IEnumerable<IElement> GetAllChildren()
		{
			if(_ParametersList != null)
				foreach(IElement element in _ParametersList)
					yield return element;
			if(_ChildrenList != null)
				foreach(IElement element in _ChildrenList)
					yield return element;
		}

		/// <summary>
		/// A null source is ignored. A source of another type copies only the base data. Each
		/// non-null list is deep-cloned and then passed to SetParent, which attaches the copied
		/// elements to this clone.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;

			base.CloneDataFrom(source, options);
			if (source is LiteAnonymousMethodExpression)
			{
				LiteAnonymousMethodExpression anonymousMethodSource = (LiteAnonymousMethodExpression) source;

				if (anonymousMethodSource._ParametersList != null)
				{
					// The `as` cast gives null if DeepClone returns some other collection type,
					// and the clone is then left with no parameters.
					_ParametersList = anonymousMethodSource._ParametersList.DeepClone(options) as LiteParameterElementCollection;
					SetParent(_ParametersList);
				}

				if (anonymousMethodSource._ChildrenList != null)
				{
					_ChildrenList = anonymousMethodSource._ChildrenList.DeepClone(options);
					SetParent(_ChildrenList);
				}
			}
		}
		public override void AddChild(LiteElement element)
		{
			if (element == null)
				return;
			LiteElementHelper.AddElement(this, ChildrenList, element);
		}

		public void AddParameter(LiteParameterElement parameter)
		{
			if (parameter == null)
				return;
			LiteElementHelper.AddElement(this, ParametersList, parameter);
		}
		public void AddParameters(LiteParameterElementCollection parameters)
		{
			if (parameters == null) return;
			LiteElementHelper.AddElements(this, ParametersList, parameters);
		}
		/// <summary>
		/// Clearing first makes this a full replacement. Passing null leaves an empty list, because
		/// AddParameters ignores null. ParametersList also creates the list if it did not exist
		/// yet.
		/// </summary>
		public void SetParameters(LiteParameterElementCollection parameters)
		{
			ParametersList.Clear();
			AddParameters(parameters);
		}

		/// <summary>
		/// Passes the raw field, which is still null if no parameter was ever added.
		/// </summary>
		public void RemoveParameter(LiteParameterElement parameter)
		{
			LiteElementHelper.RemoveElement(_ParametersList, parameter);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteAnonymousMethodExpression result = new LiteAnonymousMethodExpression();
			result.CloneDataFrom(this, options);
			return result;
		}

		public override IElement Resolve (ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			return resolver.Resolve(this);
		}

		/// <summary>
		/// This write order is the stored layout that ReadData relies on.
		/// </summary>
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			LiteElement.Write(writer, _ParametersList);
			LiteElement.Write(writer, _ChildrenList);
		}

		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			ReadElements<LiteParameterElementCollection>(ref _ParametersList, reader);
			ReadElements<IElementCollection>(ref _ChildrenList, reader);
		}

		private IElementCollection ChildrenList
		{
			get
			{
				if (_ChildrenList == null)
					_ChildrenList = new IElementCollection();
				return _ChildrenList;
			}
		}
		/// <summary>
		/// Returns the shared empty collection while no child exists, so reads never create the
		/// list.
		/// </summary>
		public override IElementCollection CodeChildren
		{
			get
			{
				if (_ChildrenList == null)
					return EmptyLiteElements.EmptyIElementCollection;
				return _ChildrenList;
			}
		}
		public IParameterElementCollection Parameters
		{
			get
			{
				if (_ParametersList == null)
					return EmptyLiteElements.EmptyIParameterElementCollection;
				return _ParametersList;
			}
			// Because of the `as` cast, a value that is not a LiteParameterElementCollection
			// counts as null and just clears the existing parameters.
			set
			{
				SetParameters(value as LiteParameterElementCollection);
			}
		}
		public override LanguageElementType ElementType
		{
			get
			{
				return LanguageElementType.AnonymousMethodExpression;
			}
		}
		/// <summary>
		/// Returns the same index as LiteArrayInitializerExpression.
		/// </summary>
		public override int ImageIndex
		{
			get
			{
				return 58;
			}
		}
	}
}
