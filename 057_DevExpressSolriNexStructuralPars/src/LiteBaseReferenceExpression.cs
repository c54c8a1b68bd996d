using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A base reference node has no children and no data of its own. Visiting, child listing
	/// and replacing are no-ops; cloning copies only the base data.
	/// </summary>
	[Serializable]
	class LiteBaseReferenceExpression : LiteExpression, IBaseReferenceExpression
	{
		#region Implementation of IElement
		public LiteBaseReferenceExpression()
			: base() { }
		protected override void Accept(IElementVisitor visitor) { }
		protected override IEnumerable<IElement> GetAllChildren()
		{
			yield break;
		}
		/// <summary>
		/// Only the base CloneDataFrom is called, as this node has no data of its own.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteBaseReferenceExpression))
				return;
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
		}
		[ EditorBrowsable(EditorBrowsableState.Never) ]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteBaseReferenceExpression result = new LiteBaseReferenceExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			return resolver.Resolve(this);
		}
		#endregion Implementation of IElement
		/// <summary>
		/// Only the base expression data is written, and ReadData mirrors this.
		/// </summary>
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
		}
		#region Implementation of ILanguageElement
		public override LanguageElementType ElementType { get { return LanguageElementType.BaseReferenceExpression; } }
		public override int ImageIndex { get { return 104; } }
		#endregion
	}
}
