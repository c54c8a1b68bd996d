/*
 * Decodes binary data from a window of a byte array and keeps a cursor, which Position reports
 * relative to the window start. Sequential reads move the cursor forward and throw when they would
 * pass the window end. ReadString, ReadGuid and ReadBlob instead take offsets from the window
 * start and leave the cursor where it is, which suits lookups into heaps. The remaining readers
 * choose a 2- or 4-byte width for heap and table indexes from heap-size flags and table row
 * counts. Each Get...Size method reports the same width its Read counterpart would consume, so
 * callers can work out row sizes without reading.
 */
using System;
using DevExpress.ZenmeRix.Common;
namespace DevExpress.ZenmeRix.AssemblyParser {
	internal class ByteReader {
		byte[] m_Data;
		/// <summary>
		/// m_Start and m_End bound the window as absolute array indexes; m_Position is absolute too
		/// and stays between them whenever it is moved through SetPosition.
		/// </summary>
		int m_Start;
		int m_End;
		int m_Position;
		const int CONST_TwoBytes = 0xFFFF;
		/// <summary>
		/// Builds a reader over data[start, start+length) with the cursor at start.
		/// </summary>
		internal ByteReader(byte[] data, int start, int length) {
			if(data == null) 
				throw new ArgumentNullException("data");
			m_Data = data;
			m_Start = start;
			m_End = start + length;
			m_Position = m_Start;
		}
		internal ByteReader(byte[] data) {
			if(data == null) 
				throw new ArgumentNullException("data");
			m_Data = data;
			m_Start = 0;
			m_End = data.Length;
			m_Position = 0;
		}
		void AdjustPosition(int adjustment) {
			SetPosition(m_Position + adjustment);
		}
		/// <summary>
		/// Clamps the cursor into the window: with start 10 and end 20, setting 25 leaves it at 20
		/// and setting 5 leaves it at 10.
		/// </summary>
		void SetPosition(int value) {
			m_Position = value;
			if(m_Position < m_Start) m_Position = m_Start;
			else if(m_Position > m_End) m_Position = m_End;
		}
		/// <summary>
		/// A count of zero or less, or one that reaches past the window end, throws; a count
		/// landing exactly on the end is allowed.
		/// </summary>
		internal void Skip(int count) {
			if(count <= 0 || m_Position + count > m_End) 
				throw new ArgumentOutOfRangeException("count");
			AdjustPosition(count);
		}
		/// <summary>
		/// Copies count bytes from the cursor and moves past them, under the same bounds rule as
		/// Skip.
		/// </summary>
		internal byte[] Read(int count) {
			if(count <= 0 || m_Position + count > m_End) 
				throw new ArgumentOutOfRangeException("count");
			byte[] result = ArrayEx.Copy(m_Data, m_Position, count);
			AdjustPosition(count);
			return result;
		}
		/// <summary>
		/// Collects bytes from the cursor up to the first one the predicate rejects; that byte is
		/// neither returned nor consumed, so the cursor stops on it.
		/// </summary>
		internal byte[] ReadWhile(Predicate<byte> predicate) {
			if(AtEndOfStream)
				throw new InvalidOperationException("Can't read past end of stream.");
			int count = 0;
			for(int position = m_Position; position < m_End; position++) {
				if(!predicate(m_Data[position])) {
					count = position-m_Position;
					break;
				}
			}
			byte[] result = ArrayEx.Copy(m_Data, m_Position, count);
			AdjustPosition(count);
			return result;
		}
		/// <summary>
		/// Scans for a zero terminator starting offset bytes past the window start and copies the
		/// string with its terminator, which Bytes.ToString trims. Returns null when no zero byte
		/// occurs before the window end; the cursor does not move.
		/// </summary>
		internal string ReadString(int offset) {
			offset += m_Start;
			for(int i=offset; i<m_End; i++) {
				byte value = m_Data[i];
				if(value == 0)  {
					byte[] values = ArrayEx.Copy(m_Data, offset, i-offset+1);
					return Bytes.ToString(values);
				}
			}
			return null;
		}
		/// <summary>
		/// Builds a Guid from the 16 bytes at offset from the window start, in the byte order the
		/// Guid(byte[]) constructor expects; the cursor does not move.
		/// </summary>
		internal Guid ReadGuid(int offset) {
			offset += m_Start;
			byte[] buffer = ArrayEx.Copy(m_Data, offset, 16);
			return new Guid(buffer);
		}
		/// <summary>
		/// Reads a length-prefixed blob at offset from the window start. DecodeLenghtByte moves
		/// offset past the prefix, so the copy starts at the payload. A decoded length of 0 yields
		/// a one-byte array holding the prefix byte instead of an empty array.
		/// </summary>
		internal byte[] ReadBlob(int offset) {
			offset += m_Start;
			byte val = m_Data[offset++];
			int len = DecodeLenghtByte(val, ref offset);
			if(len == 0) { 
				byte[] res = new byte[1];
				res[0] = val;
				return res;
			}
			return ArrayEx.Copy(m_Data, offset, len);
		}
		/// <summary>
		/// Decodes a compressed length whose first byte the caller has already taken. A clear top
		/// bit means the byte itself is the value (0-127). Top bits 10 give 14 bits spread over
		/// this byte and one more. Any other pattern gives 30 bits over this byte and three more.
		/// Example: 0x81 then 0x23 gives (0x01 &lt;&lt; 8) | 0x23 = 291. The finally block adds the
		/// extra byte count to offset only after the return value is computed, so the reads above
		/// still use the old offset.
		/// </summary>
		internal int DecodeLenghtByte(byte encodedByte, ref int offset) {
			int skip = 0;
			try {
				if((encodedByte & 0x80) == 0) {
					return encodedByte;
				}
				else if((encodedByte & 0xC0) == 0x80) {
					skip = 1;
					return ((encodedByte & 0x3F) << 8) | m_Data[offset];
				}
				skip = 3;
				return ((encodedByte & 0x3F) << 24) | 
					(m_Data[offset] << 16) | 
					(m_Data[offset+1] << 8) | 
					(m_Data[offset+2]);
			} finally {
				offset = offset + skip;
			}
		}
		/// <summary>
		/// Reads a zero-terminated name, then skips padding so that the cursor moves by a multiple
		/// of 4 from where the name began. A name of 3 bytes including the terminator advances 4;
		/// one of 9 bytes advances 12.
		/// </summary>
		internal string ReadHeaderName() {
			if(AtEndOfStream) 
				throw new InvalidOperationException("Can't read past end of stream.");
			byte val;
			int count = 0;
			do {
				val = m_Data[m_Position + count];
				count++;
			} while(val!=0);
			byte[] bytes = ArrayEx.Copy(m_Data, m_Position, count);
			string s = Bytes.ToString(bytes);
			int padding = GetPaddingBytes(count);
			count += padding;
			AdjustPosition(count);
			return s;
		}
		/// <summary>
		/// Returns how many bytes round bytesCount up to a multiple of 4, e.g. 5 gives 3 and 8
		/// gives 0.
		/// </summary>
		int GetPaddingBytes(int bytesCount) {
			if(bytesCount == 0)
				return 0;
			int remaining = bytesCount % 4;
			if(remaining == 0) 
				return 0;
			return 4-remaining;
		}
		internal byte ReadByte() {
			if(AtEndOfStream) 
				throw new InvalidOperationException("Can't read past end of stream.");
			byte value = m_Data[m_Position];
			m_Position++;
			return value;	 
		}
		/// <summary>
		/// Returns null for a count of zero or less. Because it reads byte by byte, running out
		/// part way through throws from ReadByte after the earlier bytes have already been
		/// consumed.
		/// </summary>
		internal byte[] ReadBytes(int bytesNumber) {
			if(bytesNumber <= 0)
				return null;
			byte[] res = new byte[bytesNumber];
			for(int i=0; i<bytesNumber; i++) 
				res[i] = ReadByte();
			return res;
		}
		/// <summary>
		/// Each fixed-width reader checks that enough bytes remain before the window end, decodes
		/// with BitConverter in the platform's byte order, and moves the cursor forward directly
		/// rather than through SetPosition.
		/// </summary>
		internal short ReadInt16() {
			if(m_Position > m_End-2)
				throw new InvalidOperationException("Can't read past end of stream.");
			short value = BitConverter.ToInt16(m_Data, m_Position);
			m_Position += 2;
			return value;
		}
		internal ushort ReadUInt16() {
			if(m_Position > m_End-2)
				throw new InvalidOperationException("Can't read past end of stream.");
			ushort value = BitConverter.ToUInt16(m_Data, m_Position);
			m_Position += 2;
			return value;
		}
		internal int ReadInt32() {
			if(m_Position > m_End-4)
				throw new InvalidOperationException("Can't read past end of stream.");
			int value = BitConverter.ToInt32(m_Data, m_Position);
			m_Position += 4;
			return value;
		}
		internal uint ReadUInt32() {
			if(m_Position > m_End-4)
				throw new InvalidOperationException("Can't read past end of stream.");
			uint value = BitConverter.ToUInt32(m_Data, m_Position);
			m_Position += 4;
			return value;
		}
		internal long ReadInt64() {
			if(m_Position > m_End-8)
				throw new InvalidOperationException("Can't read past end of stream.");
			long value = BitConverter.ToInt64(m_Data, m_Position);
			m_Position += 8;
			return value;
		}
		internal ulong ReadUInt64() {
			if(m_Position > m_End-8)
				throw new InvalidOperationException("Can't read past end of stream.");
			ulong value = BitConverter.ToUInt64(m_Data, m_Position);
			m_Position += 8;
			return value;
		}
		/// <summary>
		/// Uses the same compressed-length decoding as the instance overload, but the extra bytes
		/// come from the reader's cursor, which each ReadByte call moves forward. Operands are
		/// evaluated left to right, so the high byte is read first.
		/// </summary>
		internal static int DecodeLenghtByte(ByteReader reader, byte encodedByte) {
			if((encodedByte & 0x80) == 0) 
				return encodedByte;
			else if((encodedByte & 0xC0) == 0x80) 
				return ((encodedByte & 0x3F) << 8) | reader.ReadByte();
			return ((encodedByte & 0x3F) << 24) | 
				(reader.ReadByte() << 16) | 
				(reader.ReadByte() << 8) | 
				(reader.ReadByte());
		}
		/// <summary>
		/// Gets and sets the cursor relative to the window start; the setter clamps values outside
		/// the window to the nearest edge.
		/// </summary>
		internal int Position { 
			get { 
				return m_Position-m_Start; 
			} 
			set { 
				SetPosition(m_Start + value);
			} 
		}
		internal bool AtStartOfStream { 
			get { 
				return m_Position == 0; 
			} 
		}
		internal bool AtEndOfStream { 
			get { 
				return m_Position == m_End; 
			} 
		}
		/// <summary>
		/// Loads the whole stream into memory and builds a reader over all of it.
		/// </summary>
		internal static ByteReader FromStream(System.IO.Stream stream) {
			if(stream == null)
				throw new ArgumentNullException("stream");
			return new ByteReader(Bytes.FromStream(stream));
		}
		/// <summary>
		/// Bits 0x01, 0x02 and 0x04 of the heap-size flags select 4-byte indexes into the string,
		/// GUID and blob heaps respectively; a clear bit means 2 bytes. Example: flags 0x05 give
		/// 4-byte string and blob indexes but 2-byte GUID indexes.
		/// </summary>
		internal static ReadMode GetModeByIndexSizeForStringHeap(byte heapSize) {
			return (heapSize&1) == 0? ReadMode.UInt16: ReadMode.UInt32;
		}
		internal static ReadMode GetModeByIndexSizeForGuidHeap(byte heapSize) {
			return (heapSize&2) == 0? ReadMode.UInt16: ReadMode.UInt32;
		}
		public static ReadMode GetModeByIndexSizeForBlobHeap(byte heapSize) {
			return (heapSize&4) == 0? ReadMode.UInt16: ReadMode.UInt32;
		}
		internal uint GetIndexForStringHeapSize(byte heapSize) {
			ReadMode mode = GetModeByIndexSizeForStringHeap(heapSize);
			return GetByModeSize(mode);
		}
		internal uint ReadIndexForStringHeap(byte heapSize) {
			ReadMode mode = GetModeByIndexSizeForStringHeap(heapSize);
			return this.ReadByMode(mode);
		}
		internal void SkipIndexForGuidHeap(byte heapSize) {
			ReadMode mode = GetModeByIndexSizeForGuidHeap(heapSize);
			SkipByMode(mode);
		}
		internal uint ReadIndexForGuidHeap(byte heapSize) {
			ReadMode mode = GetModeByIndexSizeForGuidHeap(heapSize);
			return this.ReadByMode(mode);
		}
		internal uint GetIndexForBlobHeapSize(byte heapSize) {
			ReadMode mode = GetModeByIndexSizeForBlobHeap(heapSize);
			return GetByModeSize(mode);
		}
		internal uint ReadIndexForBlobHeap(byte heapSize) {
			ReadMode mode = GetModeByIndexSizeForBlobHeap(heapSize);
			return ReadByMode(mode);
		}
		/// <summary>
		/// Coded-index methods pass the tables the index may point into. Only how many tables there
		/// are, which fixes the tag bits, and their largest row count affect the width. A
		/// Get...Size method and its Read counterpart must therefore list the same tables to agree.
		/// </summary>
		internal uint ReadHasSemantic(TableRowsInfo rowsNumbers) {
			ReadMode mode = this.GetReadCodeTokenMode(rowsNumbers, TableType.Event, TableType.Property);
			return ReadByMode(mode);
		}
		internal uint GetMethodDefOrRefSize(TableRowsInfo rowsNumbers) {
			ReadMode mode = this.GetReadCodeTokenMode(rowsNumbers, TableType.MethodDef, TableType.MemberRef);
			return GetByModeSize(mode);
		}
		internal uint ReadMethodDefOrRef(TableRowsInfo rowsNumbers) {
			ReadMode mode = this.GetReadCodeTokenMode(rowsNumbers, TableType.MethodDef, TableType.MemberRef);
			return ReadByMode(mode);
		}
		internal uint ReadImplementation(TableRowsInfo rowsNumbers) {
			ReadMode mode = this.GetReadCodeTokenMode(rowsNumbers, TableType.File, TableType.AssemblyRef, TableType.ExportedType);
			return ReadByMode(mode);
		}
		internal uint ReadMethodDeclaration(TableRowsInfo rowsNumbers) {
			ReadMode mode = this.GetReadCodeTokenMode(rowsNumbers, TableType.MethodDef, TableType.MemberRef);
			return ReadByMode(mode);
		}
		internal uint ReadResolutionScope(TableRowsInfo rowsNumbers) {
			ReadMode mode = this.GetReadCodeTokenMode(rowsNumbers, TableType.Module, TableType.ModuleRef, 
				TableType.AssemblyRef, TableType.TypeRef);
			return ReadByMode(mode);
		}
		internal uint GetMemberForwarderSize(TableRowsInfo rowsNumbers) {
			ReadMode mode = this.GetReadCodeTokenMode(rowsNumbers, TableType.Field, TableType.MethodDef);
			return GetByModeSize(mode);
		}
		internal uint ReadMemberForwarder(TableRowsInfo rowsNumbers) {
			ReadMode mode = this.GetReadCodeTokenMode(rowsNumbers, TableType.Field, TableType.MethodDef);
			return ReadByMode(mode);
		}
		internal uint GetTypeDefOrRefSize(TableRowsInfo rowsNumbers) {
			ReadMode mode = this.GetReadCodeTokenMode(rowsNumbers, TableType.TypeDef, TableType.TypeRef, TableType.TypeSpec);
			return GetByModeSize(mode);
		}
		internal uint ReadTypeDefOrRef(TableRowsInfo rowsNumbers) {
			ReadMode mode = this.GetReadCodeTokenMode(rowsNumbers, TableType.TypeDef, TableType.TypeRef, TableType.TypeSpec);
			return this.ReadByMode(mode);
		}
		internal uint ReadMemberRefParent(TableRowsInfo rowsNumbers) {
			ReadMode mode = this.GetReadCodeTokenMode(rowsNumbers, TableType.TypeDef, TableType.TypeRef, TableType.ModuleRef, 
				TableType.MethodDef, TableType.TypeSpec);
			return this.ReadByMode(mode);
		}
		internal uint GetHasConstantSize(TableRowsInfo rowsNumbers) {
			ReadMode mode = this.GetReadCodeTokenMode(rowsNumbers, TableType.Param, TableType.Field, TableType.Property);
			return this.GetByModeSize(mode);
		}
		internal uint ReadHasConstant(TableRowsInfo rowsNumbers) {
			ReadMode mode = this.GetReadCodeTokenMode(rowsNumbers, TableType.Param, TableType.Field, TableType.Property);
			return ReadByMode(mode);
		}
		internal uint ReadHasCustomAttribute(TableRowsInfo rowsNumbers) {
			ReadMode mode = this.GetReadCodeTokenMode(rowsNumbers, TableType.MethodDef, TableType.Field, TableType.TypeRef, TableType.TypeDef, TableType.Param, TableType.InterfaceImpl, 
				TableType.MemberRef, TableType.Module, TableType.DeclSecurity, TableType.Property, TableType.Event, TableType.StandAloneSig, TableType.ModuleRef, TableType.TypeSpec, 
				TableType.Assembly, TableType.AssemblyRef, TableType.File, TableType.ExportedType, TableType.ManifestResource);
			return this.ReadByMode(mode);
		}
		/// <summary>
		/// TableType.None fills a fifth slot: it raises the tag width to 3 bits without adding a
		/// row count.
		/// </summary>
		internal uint ReadCustomAttributeType(TableRowsInfo rowsNumbers) {
			ReadMode mode = this.GetReadCodeTokenMode(rowsNumbers, TableType.TypeRef, TableType.TypeDef, TableType.MethodDef, TableType.MemberRef, TableType.None);
			return this.ReadByMode(mode);
		}
		internal void SkipDeclSecurity(TableRowsInfo rowsNumbers) {
			ReadMode mode = this.GetReadCodeTokenMode(rowsNumbers, TableType.TypeDef, TableType.MethodDef, TableType.Assembly);
			this.SkipByMode(mode);
		}
		internal uint HasDeclSecurity(TableRowsInfo rowsNumbers) {
			ReadMode mode = this.GetReadCodeTokenMode(rowsNumbers, TableType.TypeDef, TableType.MethodDef, TableType.Assembly);
			return this.ReadByMode(mode);
		}
		internal uint GetHasFieldMarshalSize(TableRowsInfo rowsNumbers) {
			ReadMode mode = this.GetReadCodeTokenMode(rowsNumbers, TableType.Field, TableType.Param);
			return GetByModeSize(mode);
		}
		internal uint ReadHasFieldMarshal(TableRowsInfo rowsNumbers) {
			ReadMode mode = this.GetReadCodeTokenMode(rowsNumbers, TableType.Field, TableType.Param);
			return this.ReadByMode(mode);
		}
		internal uint ReadTypeOrMethodDef(TableRowsInfo rowsNumbers) {
			ReadMode mode = this.GetReadCodeTokenMode(rowsNumbers, TableType.TypeDef, TableType.MethodDef);
			return this.ReadByMode(mode);
		}
		/// <summary>
		/// Looks up the tag-bit count for a number of candidate tables; counts beyond the lookup
		/// array give 0.
		/// </summary>
		int GetBitOffset(int tablesNumber) {
			if(CodedTokenBits.Length <= tablesNumber) return 0;
			return CodedTokenBits[tablesNumber];
		}
		/// <summary>
		/// A plain table index is 4 bytes when the target table has more than 0xFFFF rows, and 2
		/// bytes otherwise.
		/// </summary>
		internal uint GetTableIndexSize(TableType type, TableRowsInfo rowsNumbers) {
			ReadMode mode = ReadMode.UInt16;
			TableInfo tableInfo = rowsNumbers[type];
			uint maxRows = tableInfo.RowsCount;
			if(maxRows > CONST_TwoBytes)
				mode =  ReadMode.UInt32;
			return GetByModeSize(mode);
		}
		internal uint ReadTableIndex(TableType type, TableRowsInfo rowsNumbers) {
			ReadMode mode = ReadMode.UInt16;
			TableInfo tableInfo = rowsNumbers[type];
			uint maxRows = tableInfo.RowsCount;
			if(maxRows > CONST_TwoBytes)
				mode =  ReadMode.UInt32;
			return ReadByMode(mode);
		}

		/// <summary>
		/// Works out the width of a coded index: the largest row count among the candidate tables,
		/// shifted left by the tag bits, must fit in 16 bits for a 2-byte read. Example with three
		/// tables (2 tag bits): 16000 rows gives 64000, so 2 bytes; 20000 rows gives 80000, so 4
		/// bytes. Null arguments fall back to 2 bytes.
		/// </summary>
		ReadMode GetReadCodeTokenMode(TableRowsInfo rowsNumbers, params TableType[] types) {
			if(rowsNumbers == null || types == null)
				return ReadMode.UInt16;
			uint maxRows = 0;
			int bitOffset = this.GetBitOffset(types.Length);
			foreach(TableType type in types) {
				if(type != TableType.None) {
					TableInfo tableInfo = rowsNumbers[type];
					uint temp = tableInfo.RowsCount;
					if(temp > maxRows)
						maxRows = temp;
				}
			}
			uint trueMax = maxRows << bitOffset;
			if(trueMax > CONST_TwoBytes)
				return ReadMode.UInt32;
			return ReadMode.UInt16;
		}

		/// <summary>
		/// For modes other than the three listed, this returns 0, SkipByMode does nothing and
		/// ReadByMode reads 4 bytes.
		/// </summary>
		uint GetByModeSize(ReadMode mode) {
			switch(mode) {
				case ReadMode.UInt16:
					return 2;
				case ReadMode.UInt32:
				case ReadMode.Int32:
					return 4;
			}
			return 0;
		}
		void SkipByMode(ReadMode mode) {
			switch(mode) {
				case ReadMode.UInt16:
					Skip(2);
					break;
				case ReadMode.UInt32:
				case ReadMode.Int32:
					Skip(4);
					break;
			}
		}
		/// <summary>
		/// Int32 is read as signed and reinterpreted as unsigned, which gives the same bits as a
		/// UInt32 read.
		/// </summary>
		uint ReadByMode(ReadMode mode) {
			switch(mode) {
				case ReadMode.UInt16:
					return ReadUInt16();
				case ReadMode.UInt32:
					return ReadUInt32();
				case ReadMode.Int32:
					return (uint)ReadInt32();
			}
			return ReadUInt32();
		}


		/// <summary>
		/// Indexed by how many tables a coded index may refer to, giving its tag-bit count. From 2
		/// tables on, this is the number of bits needed to number them: 3 gives 2, 5 gives 3, 19
		/// gives 5.
		/// </summary>
		static int[] CodedTokenBits = new int[] {
			0, // 0
			1, // 1
			1, // 2
			2, // 3
			2, // 4
			3, // 5
			3, // 6
			3, // 7
			3, // 8
			4, // 9
			4, // 10
			4, // 11
			4, // 12
			4, // 13
			4, // 14
			4, // 15
			4, // 16
			5, // 17
			5, // 18
			5, // 19
			5, // 20
			5, // 21
			5, // 22
			5, // 23
			5, // 24
			5, // 25
			5, // 26
			5, // 27
			5, // 28
			5, // 29
			5, // 30
			5, // 31
			5  // 32
		};
	}
}
