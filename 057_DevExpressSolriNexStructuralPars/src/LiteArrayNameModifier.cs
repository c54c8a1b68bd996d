/*
 * Models an array name modifier whose only children are size expressions held in a collection that
 * is created on first use. AddSizeInitializer adds them and ReplaceChild swaps them. Visiting and
 * child enumeration read the field directly, so an element with no sizes never allocates a
 * collection just to be walked. Cloning deep-copies the collection only when it holds items, and
 * ReadData reads it back after the base data, in the order WriteData wrote it.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using EnvDTE;
using DevExpress.SolriNex.PlugInCore;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	class LiteArrayNameModifier : LiteSolidElement, IArrayNameModifier
	{
		private LiteExpressionCollection _SizeInitializers;
		public LiteArrayNameModifier() : base()
		{
		}
		/// <summary>
		/// This getter and the interface getter both create an empty collection on first access, so
		/// callers never receive null.
		/// </summary>
		public LiteExpressionCollection SizeInitializers
		{
			get
			{ 
				if (_SizeInitializers == null)
					_SizeInitializers = new LiteExpressionCollection();
				return _SizeInitializers; 
			}
		}
		IExpressionCollection IArrayNameModifier.SizeInitializers
		{
			get
			{ 
				if (_SizeInitializers == null)
					_SizeInitializers = new LiteExpressionCollection();
				return _SizeInitializers; 
			}
		}
		public void AddSizeInitializer(LiteElement element)
		{
			// A null element is ignored rather than added.
			if (element == null) 
				return;
			LiteElementHelper.AddElement(this, this.SizeInitializers, element);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteArrayNameModifier result = new LiteArrayNameModifier();
			result.CloneDataFrom(this, options);
			return result;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null) 
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteArrayNameModifier)) 
				return;
			LiteArrayNameModifier casted = (LiteArrayNameModifier)source;
			// An absent or empty source collection leaves this element's collection unallocated.
			if(casted._SizeInitializers != null && casted._SizeInitializers.Count != 0)
			{
				_SizeInitializers = casted._SizeInitializers.DeepClone() as LiteExpressionCollection;
				SetParent(_SizeInitializers);
			}
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			// Going through the property allocates an empty collection if none exists; an
			// oldElement that is not a size initializer is left alone.
			if (LiteElementHelper.Contains(this.SizeInitializers, oldElement))
				LiteElementHelper.Replace(this.SizeInitializers, oldElement, newElement);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			if (_SizeInitializers != null)
				LiteModelUtils.VisitNodeList(this._SizeInitializers, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_SizeInitializers != null)
			{
				foreach (IElement sizeInitializer in _SizeInitializers)
					yield return sizeInitializer;
			}
			yield break;
		}
		public override void WriteData(System.IO.BinaryWriter writer)
		{			
			base.WriteData(writer);
			LiteElement.Write(writer, _SizeInitializers);
		}
		public override void ReadData(System.IO.BinaryReader reader)
		{
			base.ReadData(reader);
			ReadElements(ref _SizeInitializers, reader);
		}
		#region ILanguageElement
		public override LanguageElementType ElementType { get { return LanguageElementType.ArrayInitializerExpression; } }
		#endregion
		#region IHasImageIndex
		public override int ImageIndex { get { return 58; } }
		#endregion
	}
}
