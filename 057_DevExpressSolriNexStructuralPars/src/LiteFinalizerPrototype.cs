/*
 * Marks a finalizer as a prototype: it reports the MethodPrototype element type and implements
 * IMethodPrototypeElement, while MethodType Finalizer and the base serialization layout are
 * inherited unchanged.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A finalizer prototype.
	/// </summary>
	[Serializable]
	internal class LiteFinalizerPrototype : LiteFinalizerElement, IMethodPrototypeElement
	{
		public LiteFinalizerPrototype() : base()
		{
		}
		public LiteFinalizerPrototype(string name) : base(name)
		{
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
		  // Creating this exact type keeps a cloned prototype from becoming a plain finalizer
		  // element.
		  LiteFinalizerPrototype element = new LiteFinalizerPrototype();
		  element.CloneDataFrom(this, options);
		  return element;
		}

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
				return LanguageElementType.MethodPrototype;
			}
		}
	}
}
