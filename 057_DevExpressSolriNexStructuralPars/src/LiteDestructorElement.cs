/*
 * Represents a class destructor as a method element with no extra state. Clone builds a
 * LiteDestructorElement so copies keep this type, serialization defers entirely to the method
 * base, and IsDestructor and MethodType identify the element as a destructor.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A destructor function for a class.
	/// </summary>
	[Serializable]
	internal class LiteDestructorElement : LiteMethodElement
	{
		public LiteDestructorElement() : base()
		{
		}
		public LiteDestructorElement(string name) : base(name)
		{
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
		  LiteDestructorElement element = new LiteDestructorElement();
		  element.CloneDataFrom(this, options);
		  return element;
		}

		/// <summary>
		/// No fields of its own, so the stream layout is identical to that of the base method
		/// element.
		/// </summary>
		public override void ReadData(BinaryReader reader)
		{
		  base.ReadData(reader);
		}

		public override void WriteData(BinaryWriter writer)
		{
		  base.WriteData(writer);
		}

		public override bool IsDestructor
		{
			get
			{
				return true;
			}
		}

		public override MethodTypeEnum MethodType
		{
			get
			{
				return MethodTypeEnum.Destructor;
			}
		}
	}
}
