/*
 * Element base that keeps at most one location: one source file and one name range, plus a flag
 * byte whose bit 0 marks a fake node. Cloning copies the file, the name range and the flags. The
 * serialized order is file, name range, then flag byte, for both reading and writing.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser {
	[Serializable]
	abstract class LiteSolidElement : LiteElement {
		[NonSerialized]
		private ISourceFile _File;
		private TextRange _NameRange;
		protected byte hf = 0x00;

		public LiteSolidElement() {
			ClearLocation();
		}
		private void ClearLocation() {
			// A value of -1 in every field means the element has no location.
			_NameRange = new TextRange(-1, -1, -1, -1);
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteSolidElement))
				return;

			LiteSolidElement lse = (LiteSolidElement)source;
			hf = lse.hf;
			_File = lse._File;
			_NameRange = lse._NameRange.Clone();
		}
		/// <summary>
		/// A null file is ignored. An empty name range falls back to the full range, and the full
		/// range is not stored otherwise.
		/// </summary>
		public override void AddLocation(SourceFile file, TextRange range, TextRange nameRange) {
			if (file == null)
				return;
			_File = file;
			_NameRange = nameRange;
			if (nameRange.IsEmpty)
				_NameRange = range;
		}
		public override void RemoveLocation(SourceFile file) {
			if (file != _File)
				return;
			RemoveLocationAt(0);
		}
		/// <summary>
		/// Only index 0 exists, so any other index is ignored.
		/// </summary>
		public override void RemoveLocationAt(int index) {
			if (index != 0)
				return;
			_File = null;
			ClearLocation();
		}
		public override void ReadData(BinaryReader reader) {
			_File = ReadFile(reader);
			_NameRange = ReadRange(reader);
			hf = reader.ReadByte();
		}
		public override void WriteData(BinaryWriter writer) {
			WriteFile(writer, _File);
			WriteRange(writer, _NameRange);
			writer.Write(hf);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void SetFakeFlag(bool isFakeNode) {
			LiteElementHelper.ChangeBit(ref hf, 0, isFakeNode);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override bool IsFakeNode { get { return LiteElementHelper.BitIsSet(hf, 0); } }

		public override ISourceFileCollection Files { get { return _File == null ? EmptyLiteElements.EmptyISourceFileCollection : new LiteSourceFileCollection { _File }; } }
		public override ISourceFile FirstFile { get { return _File; } }
		public override ITextRangeCollection NameRanges { get { return _NameRange.IsEmpty ? EmptyLiteElements.EmptyTextRangeCollection : new TextRangeCollection { _NameRange }; } }
		public override TextRange FirstNameRange { get { return _NameRange; } }
		/// <summary>
		/// No full range is kept, so Ranges is always empty and GetRangesInFile finds nothing for
		/// these elements.
		/// </summary>
		public override ITextRangeCollection Ranges { get { return EmptyLiteElements.EmptyTextRangeCollection; } }
		public override TextRange FirstRange { get { return TextRange.Empty; } }
	}
}
