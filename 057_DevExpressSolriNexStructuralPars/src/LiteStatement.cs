/*
 * Abstract base for statements: it reports the Statement element type, defers reading and writing
 * to its base, and stores HasDelimitedBlock as bit 0x01 of hf.
 */
using System;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser {
	[Serializable]
	abstract class LiteStatement : LiteSolidElement, IStatement {
		#region Overrides
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
		}
		#endregion

		#region Properties
		public override LanguageElementType ElementType { get { return LanguageElementType.Statement; } }
		public bool HasDelimitedBlock {
			get { return LiteElementHelper.BitIsSet(hf, 0x01); }
			set { LiteElementHelper.ChangeBit(ref hf, 0x01, value); }
		}
		protected LiteStatement() : base() { }
		#endregion
	}
}
