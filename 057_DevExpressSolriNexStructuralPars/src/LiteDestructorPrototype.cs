/*
 * Marks a destructor as a prototype, with no body: it reports the MethodPrototype element type and
 * implements IMethodPrototypeElement. IsDestructor and MethodType Destructor are still inherited,
 * and serialization simply uses the base layout.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A destructor prototype for an abstract class.
	/// </summary>
	[Serializable]
	internal class LiteDestructorPrototype : LiteDestructorElement , IMethodPrototypeElement
	{
		public LiteDestructorPrototype() : base()
		{
		}
		public LiteDestructorPrototype(string name) : base(name)
		{
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
		  // Creating this exact type keeps a cloned prototype from turning into a plain destructor
		  // element.
		  LiteDestructorPrototype element = new LiteDestructorPrototype();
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
