/*
 * Abstract base for operator expressions; it adds no data, so reading and writing pass straight
 * through to LiteExpression.
 */
using System;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	abstract class LiteOperatorExpression : LiteExpression, IOperatorExpression
	{
		public LiteOperatorExpression()
			: base() { }
		#region Implementation of ISerializable
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
		}

		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
		}
		#endregion
	}
}
