/*
 * Stores rows of up to 64 three-state bits (false, true, pattern) packed into two 64-bit masks,
 * plus a list type and a comparer for them. A BitGroup keeps _Bits for true positions and
 * _Patterns for pattern positions, and _Count says how many low-order positions are in use. The
 * text form writes the highest position first, so bit 0 is the last character. Groups are built
 * from strings of 0, 1 and *, from an integer, or bit by bit through Add and Insert.
 * BitGroupCollection parses and prints lists of groups joined by 'v', removes duplicates by mask
 * equality and sorts with BitGroupComparer.
 */
using System;
using System.Collections;
using System.Text;
using DevExpress.SolriNex.Core;

namespace Refactor_Engine {
	#region BitGroupComparer
	public class BitGroupComparer : IComparer {
		/// <summary>
		/// Shorter groups sort first. For equal lengths, the first differing position decides,
		/// scanning from the highest index (the leftmost character) down. Example: "10" against
		/// "1*" differs only at index 0, where y is a pattern, so the result is -1. Null or
		/// non-BitGroup arguments fall back to Comparer.Default, which puts null first.
		/// </summary>
		public int Compare(object x, object y) {
			if (x == null || y == null) {
				return Comparer.Default.Compare(x, y);
			}
			if (!(x is BitGroup) || !(y is BitGroup)) {
				return Comparer.Default.Compare(x, y);
			}
			BitGroup groupX = (BitGroup)x;
			BitGroup groupY = (BitGroup)y;
			if (groupX.Count < groupY.Count) {
				return -1;
			}
			else if (groupX.Count > groupY.Count) {
				return 1;
			}
			for (int i = groupX.Count - 1; i >= 0; i--) {
				if (groupX[i] != groupY[i]) {
					// A non-pattern bit at the differing position sorts before a pattern bit
					// there. Between two differing non-pattern bits, false sorts before true.
					if (BitUtils.IsPattern(groupY[i]) || (!BitUtils.IsPattern(groupX[i]) && !BitUtils.IsTrue(groupX[i]))) {
						return -1;
					}
					else {
						return 1;
					}
				}
			}
			return 0;
		}
	}
	#endregion
	//----------------------------------------------------------------
	public class BitGroup : ICloneable {
		#region Const
		/// <summary>
		/// Capacity of the two Int64 masks; Add and Insert throw once _Count reaches it, so _Count
		/// never goes past it.
		/// </summary>
		private const Int32 INT_MaxCount = 64;
		#endregion
		#region Private fields
		/// <summary>
		/// Kept only for callers through WasGlued; no method here uses it, and Clone does not carry
		/// it over.
		/// </summary>
		private Boolean _WasGlued = false;
		/// <summary>
		/// GetBit checks _Patterns before _Bits, so a set pattern bit hides whatever _Bits holds at
		/// that index.
		/// </summary>
		private Int64 _Bits = 0;
		private Int64 _Patterns = 0;
		private Byte _Count = 0;
		#endregion
		#region Private methods
		private BitGroup(String s) {
			LoadFromString(s);
		}
		#endregion

		/// <summary>
		/// Starts empty, because LoadFromString returns at once for an empty string.
		/// </summary>
		public BitGroup() : this(String.Empty) { }
		/// <summary>
		/// The masks are stored as given; IsDuplicate compares them whole, including any bits at or
		/// above count.
		/// </summary>
		public BitGroup(Int64 bits, Int64 patterns, Byte count) {
			_Bits = bits;
			_Patterns = patterns;
			_Count = count;
		}
		#region ICloneable
		object ICloneable.Clone() {
			return Clone();
		}
		#endregion
		#region Private methods
		/// <summary>
		/// Each character is inserted at index i, which equals _Count at that point, so it lands at
		/// bit 0 and earlier characters move up. "10" ends with bit 1 true and bit 0 false, which
		/// is the order ToString writes back.
		/// </summary>
		private void LoadFromString(String s) {
			if (s == null || s.Length == 0) return;
			Int32 length = s.Length;
			for (Int32 i = 0; i < length; i++){
				Char ch = s[i];
				BitState bit = BitUtils.FromChar(ch);
				Insert(i, bit);
			}
		}
		private BitState GetBit(Byte index) {
			if (Logic.TestBit(_Patterns, index)) {
				return BitState.Pattern;
			}
			if (Logic.TestBit(_Bits, index)) {
				return BitState.True;
			}
			return BitState.False;
		}
		/// <summary>
		/// True and False only touch _Bits, and Pattern only touches _Patterns, so marking a
		/// position as a pattern leaves its _Bits value in place.
		/// </summary>
		private void SetBit(Byte bit, BitState state) {
			switch (state){
				case BitState.True:
					_Bits = Logic.SetBit(_Bits, bit);
					break;
				case BitState.False:
					_Bits = Logic.ClearBit(_Bits, bit);
					break;
				case BitState.Pattern:
					_Patterns = Logic.SetBit(_Patterns, bit);
					break;
			}
		}
		/// <summary>
		/// Turns a string position into a bit index: with _Count 3, position 0 is bit 2 and
		/// position 2 is bit 0.
		/// </summary>
		private Byte ReverseIndex(Byte index) {
			return (Byte)(_Count - index - 1);
		}
		/// <summary>
		/// Sets bits 0 through index inclusive; index 1 gives binary 11.
		/// </summary>
		private Int64 GetInsertMask(Byte index) {
			Int64 mask = 0;
			for (Byte i = 0; i <= index; i++) {
				mask = Logic.SetBit(mask, i);
			}
			return mask;
		}
		#endregion
		#region Public methods
		/// <summary>
		/// Appends at the next higher bit index, which is the front of the string form; FromLong
		/// relies on this to put bit i of the term at index i.
		/// </summary>
		public void Add(BitState bit) {
			if (_Count == INT_MaxCount) {
				throw new ArgumentException("Could not add bit to the bit group, because bit group is full.");
			}
			Insert(0, bit);
		}
		/// <summary>
		/// index is a position in the string form, leftmost first, and the new bit goes before the
		/// character now at that position. Index 0 writes bit _Count, above all others; index
		/// _Count shifts both masks left and writes bit 0.
		/// </summary>
		public void Insert(Int32 index, BitState bit) {
			// Insert or add bit into bit group
			if (_Count == INT_MaxCount) {
				throw new ArgumentException("Could not insert bit to the bit group, because bit group is full.");
			}
			if (_Count == 0) {
				SetBit(0, bit);
			}
			else if (index == 0) {
				SetBit(_Count, bit);
			}
			else if (index == _Count) {
				_Bits = (Int64)(_Bits << 1);
				_Patterns = (Int64)(_Patterns << 1);
				SetBit(0, bit);
			}
			else {
				// Bits 0 through reverseIndex stay, bits above move up one, and the freed bit
				// reverseIndex+1 takes the new value. Example: Insert(1, x) on "abc" gives
				// reverseIndex 1, so a moves from bit 2 to bit 3 and x goes to bit 2, giving
				// "axbc".
				Byte reverseIndex = ReverseIndex((Byte)index);
				Int64 insertMask = GetInsertMask(reverseIndex);
				Int64 clearMask = (Int64)~insertMask;

				Int64 clear_bits = _Bits & clearMask;
				Int64 insert_bits = _Bits & insertMask;

				Int64 clear_patterns = _Patterns & clearMask;
				Int64 insert_patterns = _Patterns & insertMask;

				clear_bits = (Int64)(clear_bits << 1);
				clear_patterns = (Int64)(clear_patterns << 1);

				_Bits = clear_bits | insert_bits;
				_Patterns = clear_patterns | insert_patterns;

				// The freed position is zero in both masks after the shift, so setting only one
				// mask here is enough.
				SetBit((Byte)(reverseIndex + 1), bit);
			}
			_Count++;
		}
		public void Clear() {
			_Count = 0;
			_Bits = 0;
			_Patterns = 0;
		}
		/// <summary>
		/// Number of pattern positions among the first _Count bits.
		/// </summary>
		public Int32 GetRank() {
			return BitUtils.Count(_Patterns, _Count, BitState.Pattern);
		}
		public Int32 GetGroupIndex() {
			return CountTrueBits();
		}
		public Int32 CountTrueBits() {
			return BitUtils.Count(_Bits, _Count, BitState.True);
		}
		/// <summary>
		/// Counts clear positions of _Bits only, without consulting _Patterns.
		/// </summary>
		public Int32 CountFalseBits() {
			return BitUtils.Count(_Bits, _Count, BitState.False);
		}
		public Int32 CountNonPatternBits() {
			return Count - GetRank();
		}
		public Boolean IsDuplicate(BitGroup group) {
			return IsDuplicate(this, group);
		}
		//---
		public Boolean Matches(BitGroup bits) {
			if (bits == null) {
				return false;
			}
			if (Count != bits.Count) {
				return false;
			}
			// Pattern bits in this group act as wildcards, but a pattern in the argument only
			// matches a pattern here, so a.Matches(b) can differ from b.Matches(a).
			for (int i = 0; i < Count; i++) {
				BitState thisBit = this[i];
				BitState bitsBit = bits[i];
				if (!BitUtils.Matches(thisBit, bitsBit)) {
					return false;
				}
			}
			return true;
		}
		//---
		public override String ToString() {
			// Bit 0 goes in first and each later bit is put in front of it, so the highest index
			// ends up leftmost.
			StringBuilder result = new StringBuilder();
			for (byte i = 0; i < _Count; i++) {
				BitState bit = GetBit(i);
				char ch = BitUtils.ToChar(bit);
				result.Insert(0, ch);
			}
			return result.ToString();
		}
		public bool[] ToBoolArray(){
			bool[] boolValues = new bool[Count];
			for (int i = 0; i < Count; i++){
				// Only True maps to true; pattern positions become false.
				boolValues[i] = BitUtils.ToBoolean(this[i]);
			}
			return boolValues;
		}
		public Int64 ToLong() {
			// An empty group returns -1; otherwise pattern positions add nothing, e.g. "1*1" gives
			// 1 + 4 = 5.
			Int64 value = -1;
			for (int i = 0; i < Count; i++) {
				if (value == -1) {
					value = 0;
				}
				if (BitUtils.IsTrue(this[i])) {
					value = value + (Int64)Math.Pow(2, i);
				}
			}
			return value;
		}
		public BitGroup Clone() {
			// Copies by printing and re-parsing, so the copy gets fresh masks and its WasGlued
			// starts false.
			return new BitGroup(Value);
		}
		#endregion Public methods
		#region Public Static Methods
		public static Boolean IsDuplicate(BitGroup first, BitGroup second) {
			if (first == null && second == null) { return true; }
			if (first == null || second == null) { return false; }
			if (first.Count != second.Count) { return false; }
			// Raw mask equality: positions must agree exactly, with pattern treated as a distinct
			// value rather than a wildcard.
			return first._Bits == second._Bits && first._Patterns == second._Patterns;
		}
		public static BitGroup FromString(String s) {
			// Trims surrounding whitespace. s must not be null, and any character inside it other
			// than 0, 1 or * loads as true.
			return new BitGroup(s.Trim());
		}
		public static BitGroup FromLong(Int64 term, Int64 length) {
			BitGroup result = new BitGroup();
			// Takes the low length bits of term, bit i to index i; a length above 64 makes Add
			// throw.
			for (int i = 0; i < length; i++){
				BitState bit = BitState.False;
				if (Logic.TestBit(term, (Byte)i)) {
					bit = BitState.True;
				}
				result.Add(bit);
			}
			return result;
		}
		#endregion Public Static Methods
		#region Public Properties
		public Int64 Bits	{ get { return _Bits; } }
		public Int64 Patterns { get { return _Patterns; } }
		public Int32 Count { get { return _Count; } }	
		/// <summary>
		/// Maps the index straight to a bit position, with index 0 being the last character of the
		/// string form; writing True or False leaves any pattern bit there set (see SetBit).
		/// </summary>
		public BitState this[int index] {
			get { return GetBit((Byte)index); }
			set { SetBit((Byte)index, value); }
		}
		public Boolean WasGlued {
			get { return _WasGlued; }
			set { _WasGlued = value; }
		}
		public String Value { get { return ToString(); } }
		#endregion Public Properties
	}
	//----------------------------------------------------------------
	public class BitGroupCollection : CollectionBase, ICloneable {
		public int Add(BitGroup aTruthBitGroup) {
			return List.Add(aTruthBitGroup);
		}
		public void AddRange(ICollection collection){
			InnerList.AddRange(collection);
		}
		/// <summary>
		/// IndexOf, Find and Contains compare references, while FindFirstDuplicate and
		/// ContainsDuplicate compare masks through IsDuplicate.
		/// </summary>
		public int IndexOf(BitGroup aTruthBitGroup) {
			for (int i = 0; i < List.Count; i++) {
				if (this[i] == aTruthBitGroup) {
					return i;
				}
			}
			return -1;
		}
		public void Insert(int index, BitGroup aTruthBitGroup) {
			List.Insert(index, aTruthBitGroup);
		}
		public void Remove(BitGroup aTruthBitGroup) {
			List.Remove(aTruthBitGroup);
		}
		public BitGroup Find(BitGroup aTruthBitGroup) {
			BitGroup result = null;
			foreach (BitGroup bits in this) {
				if (bits == aTruthBitGroup) {
					result = bits;
					break;
				}
			}
			return result;
		}
		public BitGroup FindFirstDuplicate(BitGroup aTruthBitGroup) {
			BitGroup result = null;
			foreach (BitGroup bits in this) {
				if (bits.IsDuplicate(aTruthBitGroup)) {
					result = bits;
					break;
				}
			}
			return result;
		}
		public Boolean Contains(BitGroup aTruthBitGroup) {
			return (Find(aTruthBitGroup) != null);
		}
		public Boolean ContainsDuplicate(BitGroup aTruthBitGroup) {
			return (FindFirstDuplicate(aTruthBitGroup) != null);
		}
		/// <summary>
		/// Reorders in place; passing a BitGroupComparer sorts by length, then by bit content.
		/// </summary>
		public void Sort(IComparer comparer) {
			InnerList.Sort(comparer);
		}
		/// <summary>
		/// Splits on each 'v' and trims every piece, so it reads the " v " separators that ToString
		/// writes. Example: "10 v 0*" gives "10" and "0*". A piece between two adjacent separators
		/// becomes an empty group. Returns null for an empty string or when no group results.
		/// </summary>
		public static BitGroupCollection FromString(String s) {
			if (s == String.Empty) { return null; }
			BitGroupCollection group = new BitGroupCollection();
			int start_index = 0;
			int end_index = s.IndexOf("v", start_index);
			String buffer = String.Empty;
			while (end_index >= 0) {
				buffer = s.Substring(start_index, end_index - start_index);
				BitGroup gr = BitGroup.FromString(buffer);
				if (gr != null) {
					group.Add(gr);
				}
				start_index = (Int32)(end_index + 1);
				end_index = s.IndexOf("v", start_index);
			}
			buffer = s.Substring(start_index);
			// A trailing separator leaves an empty last piece, which is skipped.
			if (buffer != String.Empty) {
				BitGroup gr = BitGroup.FromString(buffer);
				if (gr != null) {
					group.Add(gr);
				}
			}
			if (group.Count == 0) { return null; }
			return group;
		}
		public override String ToString() {
			StringBuilder sb = new StringBuilder(String.Empty);
			for (Int32 i = 0; i < Count; i++) {
				BitGroup gr = this[i];
				sb.Append(gr.ToString());
				if (i < Count - 1) {
					sb.Append(" v ");
				}
			}
			return sb.ToString();
		}
		public Int64[] ToLongArray() {
			Int64[] result = new Int64[Count];
			for (int i = 0; i < Count; i++) {
				// An empty group contributes -1 (see ToLong).
				result[i] = this[i].ToLong();
			}
			return result;
		}
		/// <summary>
		/// Keeps the first of each run of duplicates in the original order and skips null entries;
		/// the result shares the group instances with this collection.
		/// </summary>
		public BitGroupCollection EliminateDuplicates() {
			BitGroupCollection group = new BitGroupCollection();
			if (Count == 0) { return group; }
			for (Int32 i = 0; i < Count; i++) {
				BitGroup current = this[i];
				if (current != null && !group.ContainsDuplicate(current)) {
					group.Add(current);
				}
			}
			return group;
		}
		public BitGroup this[int index] {
			get {
				return ((BitGroup)List[index]);
			}
			set {
				List[index] = value;
			}
		}
		#region ICloneable
		object ICloneable.Clone() {
			return Clone();
		}
		#endregion
		public BitGroupCollection Clone() {
			// The shallow copy has its own list but shares the group instances with this collection.
			BitGroupCollection result = new BitGroupCollection();
			result.AddRange(InnerList);
			return result;
		}
	}
}
