/*
 * Holds a literal value with a PrimitiveType tag that decides how the value is persisted.
 * WriteData writes the tag byte and then WriteValue, which emits a null flag and, for listed tags,
 * the value in a tag-specific form. ReadData reads the tag first so that ReadValue can pick the
 * matching reader. All numeric tags travel as decimal, so a value read back is a boxed decimal
 * whatever numeric type was stored. Cloning copies the tag and the value reference.
 */
using System;
using System.IO;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser {
	[Serializable]
	class LitePrimitiveExpression : LitePrimitiveExpressionBase {
		object _Value;
		PrimitiveType _PrimitiveType;

		public LitePrimitiveExpression() {
		}

		public LitePrimitiveExpression(PrimitiveType primitiveType) 
			: base() {
			_PrimitiveType = primitiveType;
		}

		/// <summary>
		/// A value given this way keeps PrimitiveType.Undefined, so WriteValue writes only the
		/// non-null flag and no value.
		/// </summary>
		public LitePrimitiveExpression(object value) 
			: this(PrimitiveType.Undefined) {
			Value = value;
		}

		/// <summary>
		/// The leading bool is true for null, and when it is true nothing else follows.
		/// </summary>
		void WriteValue(BinaryWriter writer) {
			if (_Value == null) {
				writer.Write(true);
				return;
			}
			writer.Write(false);
			// The casts assume the runtime type of Value matches the tag; for example, a Boolean
			// tag needs a boxed bool. A tag with no case here writes nothing after the false flag.
			switch (_PrimitiveType) {
				case PrimitiveType.Boolean:
					writer.Write((bool)_Value);
					break;
				case PrimitiveType.Char:
					// Char tags take either a string or a char, and an extra bool records which
					// one follows.
					if (_Value is string) {
						writer.Write(true);
						writer.Write((string)_Value);
					}
					else {
						writer.Write(false);
						writer.Write((char)_Value);
					}
					break;
				case PrimitiveType.Byte:
					// Byte is converted to decimal, so any boxed numeric form of Value is accepted.
					writer.Write(Convert.ToDecimal(_Value));
					break;
				case PrimitiveType.SByte:
				case PrimitiveType.Int16:
				case PrimitiveType.Int32:
				case PrimitiveType.Int64:
				case PrimitiveType.UInt16:
				case PrimitiveType.UInt32:
				case PrimitiveType.UInt64:
				case PrimitiveType.Single:
				case PrimitiveType.Double:
				case PrimitiveType.Decimal:
					// Example: an Int32 tag with value 42 writes 42m as 16 bytes. Single and
					// Double also go through Convert.ToDecimal, which throws OverflowException for
					// values outside decimal's range.
					writer.Write(Convert.ToDecimal(_Value));
					break;
				case PrimitiveType.String:
					writer.Write((string)_Value);
					break;
				case PrimitiveType.DateTime:
					// Only Ticks are stored, so ReadValue rebuilds the DateTime with
					// DateTimeKind.Unspecified.
					writer.Write(((DateTime)_Value).Ticks);
					break;
			}
		}

		object ReadValue(BinaryReader reader) {
			// Mirrors WriteValue: the null flag comes first, then the tag already read by ReadData
			// chooses the reader.
			bool isEmpty = reader.ReadBoolean();
			if (isEmpty)
				return null;
			switch (_PrimitiveType) {
				case PrimitiveType.Boolean:
					return reader.ReadBoolean();
				case PrimitiveType.Char:
					bool isString = reader.ReadBoolean();
					if (isString)
						return reader.ReadString();
					else
						return reader.ReadChar();
				case PrimitiveType.Byte:
					// A value written as byte 7 comes back as 7m, a decimal and not a byte.
					return reader.ReadDecimal();
				case PrimitiveType.SByte:
				case PrimitiveType.Int16:
				case PrimitiveType.Int32:
				case PrimitiveType.Int64:
					return reader.ReadDecimal();
				case PrimitiveType.UInt16:
				case PrimitiveType.UInt32:
				case PrimitiveType.UInt64:
				case PrimitiveType.Single:
				case PrimitiveType.Double:
				case PrimitiveType.Decimal:
					return reader.ReadDecimal();
				case PrimitiveType.String:
					return reader.ReadString();
				case PrimitiveType.DateTime:
					long ticks = reader.ReadInt64();
					return new DateTime(ticks);
			}
			// Reached for tags without a case, such as Undefined, where only the false flag was
			// written, so such a value reads back as null.
			return null;
		}
		
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LitePrimitiveExpression))
				return;
			LitePrimitiveExpression original = (LitePrimitiveExpression)source;
			_PrimitiveType = original._PrimitiveType;
			// The value object itself is shared with the source, not duplicated.
			_Value = original._Value;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LitePrimitiveExpression clone = new LitePrimitiveExpression();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			// The tag must be written before the value because ReadValue depends on _PrimitiveType
			// already being read.
			writer.Write((byte)_PrimitiveType);
			WriteValue(writer);
		}

		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			_PrimitiveType = (PrimitiveType)reader.ReadByte();
			_Value = ReadValue(reader);
		}

		public override object Value {
			get { return _Value; }
			set { _Value = value; }
		}

		public override PrimitiveType PrimitiveType {
			get { return _PrimitiveType;  }
		}
	}
}
