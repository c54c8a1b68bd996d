/*
 * Abstract base for the type parameter constraint elements; it adds no state, and WriteData and
 * ReadData only defer to the solid element base.
 */
using System;
using EnvDTE;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	abstract class LiteTypeParameterConstraintElement : LiteSolidElement, ITypeParameterConstraint
	{
		public LiteTypeParameterConstraintElement() : base()
		{
		}
		public override void WriteData(System.IO.BinaryWriter writer)
		{
			base.WriteData(writer);
		}
		public override void ReadData(System.IO.BinaryReader reader)
		{
			base.ReadData(reader);
		}
	}
}
