/*
 * Represents a type parameter that carries one extra type reference, exposed through
 * ActivatedType, and keeps that reference's parent pointed at this element. The constructor,
 * cloning and deserialization all set the reference through SetActivatedType, and WriteData and
 * ReadData handle it after the base data, in the same order.
 */
using System;
using EnvDTE;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	class LiteActivatedTypeParameterElement : LiteTypeParameterElement
	{
		private LiteTypeReferenceExpression _ActivatedType;
		public LiteActivatedTypeParameterElement() : base() { }
		public LiteActivatedTypeParameterElement(string name, LiteTypeReferenceExpression type): base(name)
		{
			SetActivatedType(type);
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			// A source of another type still gets its base data copied; only the activated type is
			// skipped.
			if (!(source is LiteActivatedTypeParameterElement))
				return;
			LiteActivatedTypeParameterElement casted = (LiteActivatedTypeParameterElement)source;
			if (casted._ActivatedType != null)
				SetActivatedType(casted._ActivatedType.Clone(options) as LiteTypeReferenceExpression);
		}
		public void SetActivatedType(LiteTypeReferenceExpression type)
		{
			_ActivatedType = type;
			if (_ActivatedType != null)
				_ActivatedType.SetParent(this);
		}
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteActivatedTypeParameterElement result = new LiteActivatedTypeParameterElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override void WriteData(System.IO.BinaryWriter writer)
		{
			base.WriteData(writer);
			LiteElement.Write(writer, _ActivatedType);
		}
		public override void ReadData(System.IO.BinaryReader reader)
		{
			base.ReadData(reader);
			SetActivatedType((LiteTypeReferenceExpression)LiteElement.Read(reader));
		}
		public override ITypeReferenceExpression ActivatedType { get { return _ActivatedType; } }
	}
}
