/*
 * Models the using statement and the continue and break statements as lightweight tree nodes. The
 * using node owns two lazily created lists, initializers and body statements, kept apart so that
 * adds, replacements, visits and serialization each touch the right list. Continue and break have
 * no children, so visiting, enumeration and replacement do nothing, and cloning copies only what
 * the base type holds.
 */
using System.Collections.Generic;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
	[System.Serializable]
	internal class LiteUsingStatement : LiteStatement, IUsingStatement
	{
		/// <summary>
		/// Resources in the statement's header. This is filled only through AddInitializer,
		/// ReadData or cloning.
		/// </summary>
		IElementCollection _InitializersList;
		/// <summary>
		/// Body statements, filled by AddChild.
		/// </summary>
		IElementCollection _ChildrenList;

		public LiteUsingStatement()
		{
		}

		/// <summary>
		/// Initializers are visited before the body, matching the order of GetAllChildren.
		/// </summary>
		protected override void Accept(IElementVisitor visitor)
		{
			if (_InitializersList != null)
				LiteModelUtils.VisitNodeList(_InitializersList, visitor);

			if (_ChildrenList != null)
				LiteModelUtils.VisitNodeList(_ChildrenList, visitor);
		}

		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_InitializersList != null)
							foreach (IElement element in _InitializersList)
					yield return element;

			if (_ChildrenList != null)
							foreach (IElement element in _ChildrenList)
					yield return element;
		}

		/// <summary>
		/// Each list is cloned only if the source has one, so a missing list stays null in the
		/// copy.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;

			base.CloneDataFrom(source, options);

			if (!(source is LiteUsingStatement))
				return;

			LiteUsingStatement liteSource = (LiteUsingStatement)source;
			if (liteSource._InitializersList != null)
			{
				_InitializersList = liteSource._InitializersList.DeepClone(options);
				SetParent(_InitializersList);
			}
			if (liteSource._ChildrenList != null)
			{
				_ChildrenList = liteSource._ChildrenList.DeepClone(options);
				SetParent(_ChildrenList);
			}
		}
		/// <summary>
		/// AddChild puts elements into the body only. Initializers must go through AddInitializer.
		/// </summary>
		public override void AddChild(LiteElement element)
		{
			if (element == null)
				return;

			LiteElementHelper.AddElement(this, ChildrenList, element);
		}

		/// <summary>
		/// Initializers are searched first, so an element present in both lists would be replaced
		/// only among the initializers.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (LiteElementHelper.Contains(_InitializersList, oldElement))
				LiteElementHelper.Replace(_InitializersList, oldElement, newElement);
			else if (LiteElementHelper.Contains(_ChildrenList, oldElement))
				LiteElementHelper.Replace(_ChildrenList, oldElement, newElement);
		}

		public void AddInitializer(LiteElement initializer)
		{
			if (initializer == null)
				return;

			LiteElementHelper.AddElement(this, InitializersList, initializer);
		}

		/// <summary>
		/// Uses the field, not the property, so removing never creates an empty list.
		/// </summary>
		public void RemoveInitializer(LiteElement initializer)
		{
			LiteElementHelper.RemoveElement(_InitializersList, initializer);
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteUsingStatement result = new LiteUsingStatement();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// Reads the body before the initializers, the reverse of the visit order. It must stay in
		/// step with WriteData or data lands in the wrong list.
		/// </summary>
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			ReadElements(ref _ChildrenList, reader);
			ReadElements(ref _InitializersList, reader);
		}
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			Write(writer, _ChildrenList);
			Write(writer, _InitializersList);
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
		/// Created only on the first AddInitializer.
		/// </summary>
		private IElementCollection InitializersList
		{
			get
			{
				if (_InitializersList == null)
					_InitializersList = new IElementCollection();
				return _InitializersList;
			}
		}
		#region IUsingStatement Members
		public override IElementCollection CodeChildren
		{
			get
			{
				if (_ChildrenList == null)
					return EmptyLiteElements.EmptyIElementCollection;
				else
					return _ChildrenList;
			}
		}

		/// <summary>
		/// Returns the shared empty collection when no initializers exist.
		/// </summary>
		public IElementCollection Initializers
		{
			get
			{
				if (_InitializersList == null)
					return EmptyLiteElements.EmptyIElementCollection;
				else
					return _InitializersList;
			}
		}
		#endregion
		public override LanguageElementType ElementType
		{
			get
			{
				return LanguageElementType.UsingStatement;
			}
		}
		public override int ImageIndex
		{
			get
			{
				return 54;
			}
		}
	}
	/// <summary>
	/// Continue statement node with no children and no data of its own.
	/// </summary>
	[System.Serializable]
	internal class LiteContinueStatement : LiteFlowBreakStatement, IContinueStatement
	{
    public LiteContinueStatement()
		{
		}

		protected override void Accept(IElementVisitor visitor)
		{
		}

		protected override IEnumerable<IElement> GetAllChildren()
		{
			yield break;
		}
		/// <summary>
		/// With no children there is nothing to replace, so the call is ignored.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
		}
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public override LiteElement Clone(ElementCloneOptions options)
    {
      LiteContinueStatement result = new LiteContinueStatement();
      result.CloneDataFrom(this, options);
      return result;
    }
    /// <summary>
    /// Only base data is serialized because the class adds no fields.
    /// </summary>
    public override void ReadData(BinaryReader reader)
    {
      base.ReadData(reader);
    }
    public override void WriteData(BinaryWriter writer)
    {
      base.WriteData(writer);
    }
		public override LanguageElementType ElementType
		{
			get
			{
				return LanguageElementType.Continue;
			}
		}
		public override int ImageIndex
		{
			get
			{
				return 80;
			}
		}
	}
	/// <summary>
	/// Same shape as the continue node, differing only in ElementType, ImageIndex and the type that
	/// Clone creates.
	/// </summary>
	[System.Serializable]
	internal class LiteBreakStatement : LiteFlowBreakStatement, IBreakStatement
	{
    public LiteBreakStatement()
		{
    }

		protected override void Accept(IElementVisitor visitor)
		{
		}

		protected override IEnumerable<IElement> GetAllChildren()
		{
			yield break;
		}
    public override void ReadData(BinaryReader reader)
    {
      base.ReadData(reader);
    }
    public override void WriteData(BinaryWriter writer)
    {
      base.WriteData(writer);
    }
    public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
    {
    }
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public override LiteElement Clone(ElementCloneOptions options)
    {
      // Creates a break so the copy keeps its type, then copies base data through CloneDataFrom.
      LiteBreakStatement result = new LiteBreakStatement();
      result.CloneDataFrom(this, options);
      return result;
    }
		public override LanguageElementType ElementType
		{
			get
			{
				return LanguageElementType.Break;
			}
		}
		public override int ImageIndex
		{
			get
			{
				return 83;
			}
		}
	}
}
