/*
 * Cast-target variant of the type cast node. It has the same type reference and target children
 * and no data of its own, so only ElementType and the type created by Clone differ, and its stream
 * layout is that of LiteTypeCastExpression.
 */
using System;
using System.IO;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	class LiteCastTargetExpression : LiteTypeCastExpression, ICastTargetExpression
	{
		public LiteCastTargetExpression()
			: base() { }
		public LiteCastTargetExpression(LiteTypeReferenceExpression typeReference, LiteExpression target)
			: base(typeReference, target)
		{
			SetTarget(target);
			SetTypeReference(typeReference);
		}
		[ EditorBrowsable(EditorBrowsableState.Never) ]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			// Clone is overridden so that the copy stays a LiteCastTargetExpression and is not
			// turned into the base cast type.
			LiteCastTargetExpression result = new LiteCastTargetExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
		}
		#region Implementation of ILanguageElement
		public override LanguageElementType ElementType { get { return LanguageElementType.CastTargetExpression; } }
		#endregion
	}
}
