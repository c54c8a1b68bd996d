/*
 * Decodes signature blobs value by value. One parser holds a blob and a read position, and each
 * element class is handed the parser so it reads its own part and moves the shared position on.
 * ReadType and ReadMemberRefSig only peek at the next value to choose which class to build.
 * Instances come from a static pool guarded by a lock, so New should be paired with Release, and a
 * released parser has no blob left to read.
 */
using System.Collections.Generic;
using DevExpress.ZenmeRix.MetaData.Interop;

namespace DevExpress.ZenmeRix.MetaData.Internal.Signatures {
	/// <summary>
	/// Reads a signature blob (ECMA-335 Partition II, 23.2): compressed integers, type tokens, and
	/// the elements they make up. Parsers are pooled: take one with New, give it back with Release.
	/// </summary>
	internal class SignatureParser {
		public const uint ELEMENT_TYPE_END = 0x00;
		public const uint ELEMENT_TYPE_VOID = 0x01;
		public const uint ELEMENT_TYPE_BOOLEAN = 0x02;
		public const uint ELEMENT_TYPE_CHAR = 0x03;
		public const uint ELEMENT_TYPE_I1 = 0x04;
		public const uint ELEMENT_TYPE_U1 = 0x05;
		public const uint ELEMENT_TYPE_I2 = 0x06;
		public const uint ELEMENT_TYPE_U2 = 0x07;
		public const uint ELEMENT_TYPE_I4 = 0x08;
		public const uint ELEMENT_TYPE_U4 = 0x09;
		public const uint ELEMENT_TYPE_I8 = 0x0a;
		public const uint ELEMENT_TYPE_U8 = 0x0b;
		public const uint ELEMENT_TYPE_R4 = 0x0c;
		public const uint ELEMENT_TYPE_R8 = 0x0d;
		public const uint ELEMENT_TYPE_STRING = 0x0e;
		public const uint ELEMENT_TYPE_PTR = 0x0f;
		public const uint ELEMENT_TYPE_BYREF = 0x10;
		public const uint ELEMENT_TYPE_VALUETYPE = 0x11;
		public const uint ELEMENT_TYPE_CLASS = 0x12;
		public const uint ELEMENT_TYPE_VAR = 0x13;
		public const uint ELEMENT_TYPE_ARRAY = 0x14;
		public const uint ELEMENT_TYPE_GENERICINST = 0x15;
		public const uint ELEMENT_TYPE_TYPEDBYREF = 0x16;
		public const uint ELEMENT_TYPE_I = 0x18;
		public const uint ELEMENT_TYPE_U = 0x19;
		public const uint ELEMENT_TYPE_FNPTR = 0x1b;
		public const uint ELEMENT_TYPE_OBJECT = 0x1c;
		public const uint ELEMENT_TYPE_SZARRAY = 0x1d;
		public const uint ELEMENT_TYPE_MVAR = 0x1e;
		public const uint ELEMENT_TYPE_CMOD_REQD = 0x1f;
		public const uint ELEMENT_TYPE_CMOD_OPT = 0x20;
		public const uint ELEMENT_TYPE_SENTINEL = 0x41;
		public const uint ELEMENT_TYPE_PINNED = 0x45;
		/// <summary>
		/// The first byte of a field signature.
		/// </summary>
		public const uint FIELD = 0x06;

		/// <summary>
		/// Shared across threads, so every Push and Pop locks on the stack itself.
		/// </summary>
		static readonly Stack<SignatureParser> g_Pool = new Stack<SignatureParser>();
		byte[] m_Blob;
		/// <summary>
		/// Index of the next unread byte of m_Blob; every read moves it past what it consumed.
		/// </summary>
		int m_Position;

		public static SignatureParser New(byte[] blob) {
			SignatureParser parser = null;
			lock(g_Pool) {
				if(g_Pool.Count > 0)
					parser = g_Pool.Pop();
			}
			// An empty pool means a new parser. Either way the blob and position are set afresh,
			// so nothing from an earlier use carries over.
			if(parser == null)
				parser = new SignatureParser();
			parser.m_Blob = blob;
			parser.m_Position = 0;
			return parser;
		}
		public static void Release(SignatureParser parser) {
			// Clearing the blob lets it be collected while the parser waits in the pool. The
			// position is left as it is and reset by the next New.
			parser.m_Blob = null;
			lock(g_Pool)
				g_Pool.Push(parser);
		}

		internal int Position {
			get { return m_Position; }
			set { m_Position = value; }
		}
		/// <summary>
		/// A compressed unsigned integer: one byte below 0x80, two bytes 10xxxxxx below 0x4000,
		/// else four bytes 110xxxxx. For example 0x81 0x02 is 0x102.
		/// </summary>
		public uint ReadValue() {
			// Trace of the four-byte form: 0xC0 0x00 0x40 0x00 has first & 0xC0 not equal to 0x80,
			// so it gives 0x4000. A blob that ends early throws IndexOutOfRangeException from the
			// array access.
			byte first = m_Blob[m_Position++];
			if((first & 0x80) == 0)
				return first;
			if((first & 0xC0) == 0x80)
				return ((uint)(first & 0x3F) << 8) | m_Blob[m_Position++];
			uint result = ((uint)(first & 0x1F) << 24) | ((uint)m_Blob[m_Position] << 16) | ((uint)m_Blob[m_Position + 1] << 8) | m_Blob[m_Position + 2];
			m_Position += 3;
			return result;
		}
		public uint PeekValue() {
			// Saves and restores the position, so a peek costs a full decode but consumes nothing.
			int position = m_Position;
			uint result = ReadValue();
			m_Position = position;
			return result;
		}
		/// <summary>
		/// A TypeDefOrRefOrSpecEncoded value: the row id shifted left by two, the table in the
		/// low bits (TypeDef, TypeRef, TypeSpec).
		/// </summary>
		public uint ReadToken() {
			// For example, the value 0x09 has low bits 01 and row 2, so it names the second
			// TypeRef row.
			return MetaDataToken.FromCodedIndex(ReadValue(), MetaDataToken.TypeDefOrRef);
		}

		public TypeElement ReadType(IMetaDataScopeItem owner) {
			// Only peeks, leaving the element-type value in the blob for the element class that
			// gets built.
			uint elementType = PeekValue();
			switch(elementType) {
				case ELEMENT_TYPE_VOID:
					return ReadVoid(owner);
				case ELEMENT_TYPE_BOOLEAN:
				case ELEMENT_TYPE_CHAR:
				case ELEMENT_TYPE_I1:
				case ELEMENT_TYPE_U1:
				case ELEMENT_TYPE_I2:
				case ELEMENT_TYPE_U2:
				case ELEMENT_TYPE_I4:
				case ELEMENT_TYPE_U4:
				case ELEMENT_TYPE_I8:
				case ELEMENT_TYPE_U8:
				case ELEMENT_TYPE_R4:
				case ELEMENT_TYPE_R8:
				case ELEMENT_TYPE_I:
				case ELEMENT_TYPE_U:
					return new PrimitiveTypeElement(owner, this);
				case ELEMENT_TYPE_STRING:
					return new StringTypeElement(owner, this);
				case ELEMENT_TYPE_OBJECT:
					return new ObjectTypeElement(owner, this);
				case ELEMENT_TYPE_TYPEDBYREF:
					return new TypedByRefElement(owner, this);
				case ELEMENT_TYPE_PTR:
					return new PtrTypeElement(owner, this);
				case ELEMENT_TYPE_BYREF:
					return ReadByRefType(owner);
				case ELEMENT_TYPE_VALUETYPE:
					return new ValueTypeElement(owner, this);
				case ELEMENT_TYPE_CLASS:
					return new ClassTypeElement(owner, this);
				case ELEMENT_TYPE_VAR:
					return new GenericVarTypeElement(owner, this);
				case ELEMENT_TYPE_MVAR:
					return new GenericMVarTypeElement(owner, this);
				case ELEMENT_TYPE_ARRAY:
					return new ArrayTypeElement(owner, this);
				case ELEMENT_TYPE_SZARRAY:
					return new SZArrayTypeElement(owner, this);
				case ELEMENT_TYPE_GENERICINST:
					return new GenericInstanceTypeElement(owner, this);
				case ELEMENT_TYPE_FNPTR:
					return new FunctionPtrTypeElement(owner, this);
			}
			// Values with no case, such as END, SENTINEL, PINNED or a custom modifier, stop
			// parsing here, with the value in hex; 0x45 is reported as 45.
			throw new MetaDataException("Unknown element type 0x{0} in signature.", elementType.ToString("x2"));
		}
		public TypeElement ReadByRefType(IMetaDataScopeItem owner) {
			return new ByRefType(owner, this);
		}
		public TypeElement ReadVoid(IMetaDataScopeItem owner) {
			return new VoidElement(owner, this);
		}
		public CustomModifierInfo[] ReadCustomMods(IMetaDataScopeItem owner) {
			List<CustomModifierInfo> modifiers = new List<CustomModifierInfo>();
			// Relies on each CustomModifierInfo reading its own entry so that the next peek moves
			// on. With no modifiers the result is an empty array, not null.
			while(PeekValue() == ELEMENT_TYPE_CMOD_REQD || PeekValue() == ELEMENT_TYPE_CMOD_OPT)
				modifiers.Add(new CustomModifierInfo(owner, this));
			return modifiers.ToArray();
		}
		public FieldSig ReadFieldSig(IMetaDataScopeItem owner) {
			return new FieldSig(owner, this);
		}
		public MethodSig ReadMethodSig(IMetaDataScopeItem owner) {
			return new MethodSig(owner, this);
		}
		public PropertySig ReadPropertySig(IMetaDataScopeItem owner) {
			return new PropertySig(owner, this);
		}
		/// <summary>
		/// A member reference names a field or a method; a field signature starts with FIELD.
		/// </summary>
		public SignatureElement ReadMemberRefSig(IMetaDataScopeItem owner) {
			// Peeks so the chosen signature class still sees the leading value. Anything other
			// than FIELD is read as a method signature.
			if(PeekValue() == FIELD)
				return ReadFieldSig(owner);
			return ReadMethodSig(owner);
		}
	}
}
