/*
 * Represents a class finalizer as a method element with no extra state. Clone keeps the
 * LiteFinalizerElement type, serialization defers to the method base, and MethodType reports
 * Finalizer.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A finalizer for a class.
	/// </summary>
	[Serializable]
	internal class LiteFinalizerElement : LiteMethodElement
	{
		public LiteFinalizerElement() : base()
		{
		}

		public LiteFinalizerElement(string name) : base(name)
		{
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteFinalizerElement element = new LiteFinalizerElement();
			element.CloneDataFrom(this, options);
			return element;
		}

		/// <summary>
		/// No fields of its own, so the stream layout matches the method base.
		/// </summary>
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
		}

		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
		}

		public override MethodTypeEnum MethodType
		{
			get
			{
				return MethodTypeEnum.Finalizer;
			}
		}
	}
}
