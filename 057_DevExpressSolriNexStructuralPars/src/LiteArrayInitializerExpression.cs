/*
 * Models an array initializer as a single list of element expressions, created lazily on the first
 * add. Visiting, enumeration, replacement, cloning and serialization all operate on that one list
 * and skip it while it is null. The public Initializers getter returns a shared empty collection
 * until an element exists.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	class LiteArrayInitializerExpression : LiteExpression, IArrayInitializerExpression
	{
		/// <summary>
		/// Stays null until the first initializer is added, cloned or deserialized.
		/// </summary>
		LiteExpressionCollection _InitializersList;

		public LiteArrayInitializerExpression()
		{
		}

		/// <summary>
		/// Used only by AddInitializer, so read paths never create the list.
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

		/// <summary>
		/// Does nothing if the element is not in the list.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (LiteElementHelper.Contains(_InitializersList, oldElement))
				LiteElementHelper.Replace(_InitializersList, oldElement, newElement);
		}

		protected override void Accept(IElementVisitor visitor)
		{
			if (_InitializersList != null)
				LiteModelUtils.VisitNodeList(_InitializersList, visitor);
		}

		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_InitializersList != null)
				foreach (IElement element in _InitializersList)
					yield return element;
		}

		/// <summary>
		/// A null source is ignored, and a source of another type copies only the base data. The
		/// list is deep-cloned and then reparented through SetParent so it belongs to this clone.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source ==  null)
				return;

			base.CloneDataFrom(source, options);
			if (source is LiteArrayInitializerExpression)
			{
				LiteArrayInitializerExpression arrayInitializerSource = (LiteArrayInitializerExpression) source;
				if (arrayInitializerSource._InitializersList != null)
				{
					_InitializersList = arrayInitializerSource._InitializersList.DeepClone(options) as LiteExpressionCollection;
					SetParent(_InitializersList);
				}
			}
		}
		/// <summary>
		/// Null is ignored, so the list is never created just for a null argument.
		/// </summary>
		public void AddInitializer(LiteExpression initializer)
		{
			if (initializer == null)
				return;
			LiteElementHelper.AddElement(this, InitializersList, initializer);
		}
		/// <summary>
		/// Passes the raw field, which is null if nothing was ever added.
		/// </summary>
		public void RemoveInitializer(LiteExpression initializer)
		{
			LiteElementHelper.RemoveElement(_InitializersList, initializer);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteArrayInitializerExpression result = new LiteArrayInitializerExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		
		public override IElement Resolve (ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			
			// The resolved result is returned as any IElement, like the other nodes.
			return resolver.Resolve(this);
		}

		/// <summary>
		/// WriteData and ReadData must handle base data and the list in the same order.
		/// </summary>
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			LiteElement.Write(writer, _InitializersList);
		}

		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			ReadElements<LiteExpressionCollection>(ref _InitializersList, reader);
		}

		public IExpressionCollection Initializers
		{
			get
			{
				if (_InitializersList == null)
					return EmptyLiteElements.EmptyIExpressionCollection;
				return _InitializersList;
			}
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.ArrayInitializerExpression; } }
		/// <summary>
		/// Returns the same index as LiteAnonymousMethodExpression.
		/// </summary>
		public override int ImageIndex { get { return 58; } }
	}
}
