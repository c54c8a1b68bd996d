/*
 * Base for elements that can be declared in several places. Each location is a source file, a full
 * text range and a name range, stored at the same index in three parallel lists. AddLocation
 * appends to all three lists, RemoveLocation and RemoveLocationAt remove by that shared index, and
 * the First* properties read index 0. The lists stay null until first used, and the public getters
 * return shared empty collections or TextRange.Empty instead of null. The fake-node flag is
 * copied, cloned and serialized along with the lists.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser {
	[Serializable]
	abstract class LitePartialElement : LiteElement {
		/// <summary>
		/// Excluded from runtime serialization, but WriteData and ReadData still store the files in
		/// the binary stream.
		/// </summary>
		[NonSerialized]
		private LiteSourceFileCollection _FileList;
		private TextRangeCollection _NameRangeList, _RangeList;
		private bool _IsFakeNode;

		public LitePartialElement() { }

		#region Overrides
		/// <summary>
		/// File references are added to a new collection rather than cloned, so the copy shares the
		/// same file objects. The range collections are deep-cloned.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if(source == null) return;
			base.CloneDataFrom(source, options);
			if(!(source is LitePartialElement)) return;
			LitePartialElement ple = (LitePartialElement)source;
			_IsFakeNode = ple._IsFakeNode;
			if(ple._FileList != null) {
				_FileList = new LiteSourceFileCollection();
				for(int i = 0; i < ple._FileList.Count; i++)
					_FileList.Add(ple._FileList[i]);
			}
			if(ple._NameRangeList != null) _NameRangeList = ple._NameRangeList.DeepClone(options) as TextRangeCollection;
			if(ple._RangeList != null) _RangeList = ple._RangeList.DeepClone(options) as TextRangeCollection;
		}

		/// <summary>
		/// An empty name range is replaced by the full range so the name list keeps one entry per
		/// file. For example, adding (f, 10..20, Empty) stores 10..20 in both range lists.
		/// </summary>
		public override void AddLocation(SourceFile file, TextRange range, TextRange nameRange) {
			if(file == null) return;
			FileList.Add(file);
			RangeList.Add(range);
			if(!nameRange.IsEmpty) NameRangeList.Add(nameRange);
			else NameRangeList.Add(range);
		}
		public override void RemoveLocation(SourceFile file) {
			if(file == null) return;
			int ind = FileList.IndexOf(file);
			if(ind < 0) return;
			RemoveLocationAt(ind);
		}
		/// <summary>
		/// An out-of-range index or a missing file or name list is ignored. The range list is
		/// trimmed only when it actually has that index.
		/// </summary>
		public override void RemoveLocationAt(int index) {
			if(_FileList == null || _NameRangeList == null) return;
			if(index < 0 || index >= _FileList.Count) return;
			_FileList.RemoveAt(index);
			_NameRangeList.RemoveAt(index);
			if(_RangeList != null && index < _RangeList.Count) _RangeList.RemoveAt(index);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void SetFakeFlag(bool isFakeNode) {
			_IsFakeNode = isFakeNode;
		}

		/// <summary>
		/// The field order here is the stream format: files, name ranges, ranges, then the flag.
		/// WriteData mirrors it, and both methods must change together.
		/// </summary>
		public override void ReadData(BinaryReader reader) {
			_FileList = ReadFiles(reader);
			_NameRangeList = ReadRanges(reader);
			_RangeList = ReadRanges(reader);
			_IsFakeNode = reader.ReadBoolean();
		}
		public override void WriteData(BinaryWriter writer) {
			WriteFiles(writer, _FileList);
			WriteRanges(writer, _NameRangeList);
			WriteRanges(writer, _RangeList);
			writer.Write(_IsFakeNode);
		}
		#endregion

		#region Properties
		private LiteSourceFileCollection FileList {
			get {
				if(_FileList == null) _FileList = new LiteSourceFileCollection();
				return _FileList;
			}
		}
		private TextRangeCollection RangeList {
			get {
				if(_RangeList == null) _RangeList = new TextRangeCollection();
				return _RangeList;
			}
		}
		private TextRangeCollection NameRangeList {
			get {
				if(_NameRangeList == null) _NameRangeList = new TextRangeCollection();
				return _NameRangeList;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override bool IsFakeNode { get { return _IsFakeNode; } }
		public override ISourceFileCollection Files {
			get {
				if(_FileList == null) return EmptyLiteElements.EmptyISourceFileCollection;
				return _FileList;
			}
		}
		public override ISourceFile FirstFile {
			get {
				if(_FileList == null || _FileList.Count == 0) return null;
				return _FileList[0] as ISourceFile;
			}
		}

		public override ITextRangeCollection NameRanges {
			get {
				if(_NameRangeList == null) return EmptyLiteElements.EmptyTextRangeCollection;
				return _NameRangeList;
			}
		}
		public override TextRange FirstNameRange {
			get {
				if(_NameRangeList == null || _NameRangeList.Count == 0) return TextRange.Empty;
				return (TextRange)_NameRangeList[0];
			}
		}

		public override ITextRangeCollection Ranges {
			get {
				if(_RangeList == null) return EmptyLiteElements.EmptyTextRangeCollection;
				return _RangeList;
			}
		}
		public override TextRange FirstRange {
			get {
				if(_RangeList == null || _RangeList.Count == 0) return TextRange.Empty;
				return (TextRange)_RangeList[0];
			}
		}
		#endregion
	}
}
