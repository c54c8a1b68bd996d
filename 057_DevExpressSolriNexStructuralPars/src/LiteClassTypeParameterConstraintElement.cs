/*
 * Represents the constraint kind reported as ClassTypeParameterConstraint, an element with no
 * children and no data of its own. Visiting, child enumeration and child replacement do nothing,
 * and cloning copies only base data. WriteData and ReadData just pass through to the base. Only
 * its runtime type and ElementType set it apart from the other constraint elements.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using EnvDTE;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	class LiteClassTypeParameterConstraintElement : LiteTypeParameterConstraintElement, IClassTypeParameterConstraint
	{
		public LiteClassTypeParameterConstraintElement() : base()
		{
		}

		protected override void Accept(IElementVisitor visitor)
		{
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			yield break;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null) 
				return;
			base.CloneDataFrom(source, options);
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			// A fresh instance of this exact type is filled from this element, so the copy keeps
			// this constraint kind.
			LiteClassTypeParameterConstraintElement result = new LiteClassTypeParameterConstraintElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override void WriteData(System.IO.BinaryWriter writer)
		{			
			base.WriteData(writer);
		}
		public override void ReadData(System.IO.BinaryReader reader)
		{
			base.ReadData(reader);
		}
		#region ILanguageElement
		public override LanguageElementType ElementType { get { return LanguageElementType.ClassTypeParameterConstraint; } }
		#endregion
		#region IHasImageIndex
		public override int ImageIndex { get { return 58; } }
		#endregion
	}
}
