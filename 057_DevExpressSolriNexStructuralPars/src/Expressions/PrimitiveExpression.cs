/*
 * Keeps a literal's text (the inherited name), its parsed value and its primitive type in step.
 * Setting Literal parses the text in ReadLiteral, which tries the null, boolean, string, char and
 * date forms in turn and hands anything else to ReadNumber, then to SetReal or SetInteger. Setting
 * PrimitiveValue goes the other way: GetPrimitiveType derives the kind and GetLiteral writes the
 * text. Comparison, boolean evaluation and the kind tests all read the parsed kind and value, so
 * any path that changes the text must also run the parser.
 */
using System;
using System.Globalization;
using System.Text;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A literal. Its name is the literal as it is written; its value and primitive type are read
	/// from that text (C# and VB forms), or set directly.
	/// </summary>
	[Serializable]
	public class PrimitiveExpression : Expression, IPrimitiveExpression
	{
		PrimitiveType _PrimitiveType;
		/// <summary>
		/// Parsed value. It stays null for the null literal, and also when the text matched a form
		/// but TryParse rejected its contents, such as a bad date or real.
		/// </summary>
		object _PrimitiveValue;
		bool _IsVerbatimStringLiteral;

		public PrimitiveExpression()
		{
		}
		/// <summary>
		/// The literal written as literal ("1", "true", "\"text\"", "null"); null gives the null
		/// literal.
		/// </summary>
		public PrimitiveExpression(string literal)
		{
			Literal = literal;
		}
		public PrimitiveExpression(string literal, SourceRange range)
			: this(literal)
		{
			// One range serves as both the element range and the name range, since a literal's
			// name is its whole text.
			SetRange(range);
			NameRange = range;
		}
		/// <summary>
		/// The literal of value.
		/// </summary>
		public PrimitiveExpression(object value)
		{
			PrimitiveValue = value;
		}

		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			PrimitiveExpression primitive = source as PrimitiveExpression;
			if (primitive == null)
				return;
			_PrimitiveType = primitive._PrimitiveType;
			_PrimitiveValue = primitive._PrimitiveValue;
			_IsVerbatimStringLiteral = primitive._IsVerbatimStringLiteral;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			PrimitiveExpression result = new PrimitiveExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return resolver == null ? null : resolver.Resolve(this);
		}

		/// <summary>
		/// The literal as written; setting it reads the value and type from it.
		/// </summary>
		public string Literal
		{
			get
			{
				// A literal whose text is cleared (Name set to null) is written anew from its value, in its primitive type.
				Type type = _Name == null && _PrimitiveValue is IConvertible ? Type.GetType(PrimitiveTypeUtils.GetFullTypeName(_PrimitiveType) ?? String.Empty) : null;
				// With no type found, because text is present or the value is not IConvertible,
				// the stored text is returned; if the kind's name resolves to System.Int32, a long
				// 5 is converted to int and written "5" instead of "5L".
				return type == null ? _Name : GetLiteral(Convert.ChangeType(_PrimitiveValue, type, CultureInfo.InvariantCulture));
			}
			set
			{
				// A null text is kept as "null", so the name is never null after this setter and
				// reads as the null literal.
				_Name = value == null ? "null" : value;
				// Only the parsed copy is trimmed: " 1 " reads as Int32 1 while the name keeps its
				// spaces.
				ReadLiteral(_Name.Trim());
			}
		}
		public PrimitiveType PrimitiveType
		{
			get { return _PrimitiveType; }
			set { _PrimitiveType = value; }
		}
		/// <summary>
		/// A literal's type is the one its kind names.
		/// </summary>
		public override string ExpressionTypeName
		{
			get { return PrimitiveTypeUtils.GetFullTypeName(_PrimitiveType); }
		}
		/// <summary>
		/// The value of the literal; setting it sets the type and the text too.
		/// </summary>
		public object PrimitiveValue
		{
			get { return _PrimitiveValue; }
			set
			{
				_PrimitiveValue = value;
				_PrimitiveType = GetPrimitiveType(value);
				_IsVerbatimStringLiteral = false;
				// The text is always regenerated, so 16 set here is written "16" even if the
				// literal was spelled 0x10 before.
				_Name = GetLiteral(value);
			}
		}
		/// <summary>
		/// The value that comparisons and the lite model use.
		/// </summary>
		public object TestValue
		{
			get { return _PrimitiveValue; }
		}
		public bool IsBooleanLiteral
		{
			get { return _PrimitiveType == PrimitiveType.Boolean; }
		}
		public bool IsNullLiteral
		{
			get { return _PrimitiveType == PrimitiveType.Void; }
		}
		public bool IsStringLiteral
		{
			get { return _PrimitiveType == PrimitiveType.String; }
		}
		public bool IsCharLiteral
		{
			get { return _PrimitiveType == PrimitiveType.Char; }
		}
		public bool IsVerbatimStringLiteral
		{
			get { return _IsVerbatimStringLiteral; }
		}
		public bool IsNumberLiteral
		{
			get
			{
				switch (_PrimitiveType)
				{
					case PrimitiveType.Byte:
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
						return true;
				}
				return false;
			}
		}
		object IPrimitiveExpression.Value
		{
			get { return _PrimitiveValue; }
		}
		public override bool EvaluateAsBool()
		{
			return IsBooleanLiteral && _PrimitiveValue is bool && (bool)_PrimitiveValue;
		}
		public override bool IsIdenticalTo(Expression expression)
		{
			PrimitiveExpression primitive = expression as PrimitiveExpression;
			// Different kinds never match, even for equal numbers: 1 (Int32) and 1L (Int64) are
			// not identical.
			if (primitive == null || primitive._PrimitiveType != _PrimitiveType)
				return false;
			// With no parsed value on either side, the texts are compared ordinally, so null
			// literals spelled "null" and "Nothing" differ.
			if (_PrimitiveValue == null || primitive._PrimitiveValue == null)
				return String.Equals(Name, primitive.Name, StringComparison.Ordinal);
			// Otherwise the values decide: 0x10 and 16 are identical as Int32 16, and so are 1.0
			// and 1.00 as Double 1.
			return _PrimitiveValue.Equals(primitive._PrimitiveValue);
		}
		public override string ToString()
		{
			return Name;
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.PrimitiveExpression; }
		}

		#region Reading literals
		void ReadLiteral(string text)
		{
			_IsVerbatimStringLiteral = false;
			_PrimitiveValue = null;
			string lower = text.ToLowerInvariant();
			if (lower == "null" || lower == "nothing" || text.Length == 0)
			{
				_PrimitiveType = PrimitiveType.Void;
				return;
			}
			if (lower == "true" || lower == "false")
			{
				_PrimitiveType = PrimitiveType.Boolean;
				_PrimitiveValue = lower == "true";
				return;
			}
			// For @"a""b", length 7, the middle from index 2 with length 4 is a""b, and the
			// doubled quotes collapse to a"b.
			if (text.StartsWith("@\"") && text.EndsWith("\"") && text.Length >= 3)
			{
				_IsVerbatimStringLiteral = true;
				_PrimitiveType = PrimitiveType.String;
				_PrimitiveValue = text.Substring(2, text.Length - 3).Replace("\"\"", "\"");
				return;
			}
			if (text.StartsWith("\"") && text.Length >= 2)
			{
				// The last quote ends the content; when the only quote is the opening one, end is
				// 0 and all text after it is taken.
				int end = text.LastIndexOf('"');
				string content = end > 0 ? text.Substring(1, end - 1) : text.Substring(1);
				// For "a"c the length is 4 and the last quote sits at index 2, which is length
				// minus 2 and is followed by c, so the kind is Char.
				bool isVbChar = end == text.Length - 2 && (text[text.Length - 1] == 'c' || text[text.Length - 1] == 'C');
				_PrimitiveType = isVbChar ? PrimitiveType.Char : PrimitiveType.String;
				// Doubled quotes mark VB text and only those collapse; otherwise backslash escapes
				// are read, never both.
				content = content.Contains("\"\"") ? content.Replace("\"\"", "\"") : Unescape(content);
				_PrimitiveValue = isVbChar && content.Length > 0 ? (object)content[0] : content;
				return;
			}
			// At least one character must sit between the quotes; '\n' unescapes to a newline, and
			// only the first character is kept.
			if (text.StartsWith("'") && text.EndsWith("'") && text.Length >= 3)
			{
				string content = Unescape(text.Substring(1, text.Length - 2));
				_PrimitiveType = PrimitiveType.Char;
				_PrimitiveValue = content.Length > 0 ? content[0] : '\0';
				return;
			}
			if (text.StartsWith("#") && text.EndsWith("#") && text.Length >= 3)
			{
				DateTime date;
				_PrimitiveType = PrimitiveType.DateTime;
				if (DateTime.TryParse(text.Substring(1, text.Length - 2), CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
					_PrimitiveValue = date;
				return;
			}
			// Anything else, identifiers included, goes to the number reader; abc loses all its
			// letters to the suffix and then fails as Undefined.
			ReadNumber(text);
		}
		static string Unescape(string text)
		{
			if (text.IndexOf('\\') < 0)
				return text;
			StringBuilder result = new StringBuilder();
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				if (c != '\\' || i == text.Length - 1)
				{
					result.Append(c);
					continue;
				}
				c = text[++i];
				switch (c)
				{
					case 'n': result.Append('\n'); break;
					case 'r': result.Append('\r'); break;
					case 't': result.Append('\t'); break;
					case '0': result.Append('\0'); break;
					case 'a': result.Append('\a'); break;
					case 'b': result.Append('\b'); break;
					case 'f': result.Append('\f'); break;
					case 'v': result.Append('\v'); break;
					// Any other escaped character stands for itself, which covers \\, \' and \".
					default: result.Append(c); break;
				}
			}
			return result.ToString();
		}
		void ReadNumber(string text)
		{
			string number = text.Replace("_", String.Empty);
			bool isHex = false;
			if (number.StartsWith("0x", StringComparison.OrdinalIgnoreCase) || number.StartsWith("&H", StringComparison.OrdinalIgnoreCase))
			{
				number = number.Substring(2);
				isHex = true;
			}
			string suffix = String.Empty;
			// Trailing letters form an upper-case suffix; in hex, a hex-digit letter stops the
			// loop, so 0xFFUL gives FF with suffix UL and 0x1F keeps its F.
			while (number.Length > 0 && Char.IsLetter(number[number.Length - 1]) && !(isHex && Uri.IsHexDigit(number[number.Length - 1])))
			{
				suffix = Char.ToUpperInvariant(number[number.Length - 1]) + suffix;
				number = number.Substring(0, number.Length - 1);
			}
			if (isHex)
			{
				ulong hex;
				// AllowHexSpecifier takes digits without a prefix, hence the cut above; more than
				// 64 bits fails and gives Undefined.
				if (!UInt64.TryParse(number, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out hex))
				{
					_PrimitiveType = PrimitiveType.Undefined;
					return;
				}
				SetInteger(hex, suffix);
				return;
			}
			// The suffix picks a real kind even without a point: 2F is Single, 2D and VB's 2R are
			// Double, and 2M is Decimal.
			switch (suffix)
			{
				case "F":
					SetReal(number, PrimitiveType.Single);
					return;
				case "D":
				case "R":
					SetReal(number, PrimitiveType.Double);
					return;
				case "M":
					decimal money;
					_PrimitiveType = PrimitiveType.Decimal;
					if (Decimal.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out money))
						_PrimitiveValue = money;
					return;
			}
			// With no real suffix, a point or an exponent makes a Double, so 1.5 and 1e5 both read
			// as Double.
			if (number.IndexOfAny(new char[] { '.', 'e', 'E' }) >= 0)
			{
				SetReal(number, PrimitiveType.Double);
				return;
			}
			ulong value;
			// NumberStyles.None admits digits only, so a sign or a leftover character gives
			// Undefined; -1 is not read as a number here.
			if (!UInt64.TryParse(number, NumberStyles.None, CultureInfo.InvariantCulture, out value))
			{
				_PrimitiveType = PrimitiveType.Undefined;
				return;
			}
			SetInteger(value, suffix);
		}
		void SetReal(string number, PrimitiveType type)
		{
			double value;
			_PrimitiveType = type;
			if (!Double.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
				return;
			_PrimitiveValue = type == PrimitiveType.Single ? (object)(float)value : value;
		}
		void SetInteger(ulong value, string suffix)
		{
			bool unsigned = suffix.IndexOf('U') >= 0;
			bool isLong = suffix.IndexOf('L') >= 0;
			// Only the exact suffix S gives Int16, and only if the value fits; 40000S falls
			// through to Int32.
			if (suffix == "S" && value <= (ulong)Int16.MaxValue)
			{
				_PrimitiveType = PrimitiveType.Int16;
				_PrimitiveValue = (short)value;
			}
			else if (!unsigned && !isLong && value <= Int32.MaxValue)
			{
				// Without a suffix, the first of Int32 and Int64 that fits wins: 5 is Int32, while
				// 3000000000 is above Int32.MaxValue and becomes Int64.
				_PrimitiveType = PrimitiveType.Int32;
				_PrimitiveValue = (int)value;
			}
			else if (unsigned && !isLong && value <= UInt32.MaxValue)
			{
				_PrimitiveType = PrimitiveType.UInt32;
				_PrimitiveValue = (uint)value;
			}
			else if (!unsigned && value <= Int64.MaxValue)
			{
				_PrimitiveType = PrimitiveType.Int64;
				_PrimitiveValue = (long)value;
			}
			else
			{
				// Everything left ends here: any suffix with both U and L, U values above
				// UInt32.MaxValue, and other values above Int64.MaxValue such as
				// 0xFFFFFFFFFFFFFFFF.
				_PrimitiveType = PrimitiveType.UInt64;
				_PrimitiveValue = value;
			}
		}
		#endregion

		#region Writing literals
		/// <summary>
		/// The primitive type of a value of the framework's types; Void for null.
		/// </summary>
		public static PrimitiveType GetPrimitiveType(object value)
		{
			if (value == null)
				return PrimitiveType.Void;
			// The switch goes by TypeCode, so an enum value maps to the kind of its underlying
			// integer type.
			switch (Type.GetTypeCode(value.GetType()))
			{
				case TypeCode.Boolean: return PrimitiveType.Boolean;
				case TypeCode.Byte: return PrimitiveType.Byte;
				case TypeCode.SByte: return PrimitiveType.SByte;
				case TypeCode.Char: return PrimitiveType.Char;
				case TypeCode.DBNull: return PrimitiveType.DBNull;
				case TypeCode.Int16: return PrimitiveType.Int16;
				case TypeCode.Int32: return PrimitiveType.Int32;
				case TypeCode.Int64: return PrimitiveType.Int64;
				case TypeCode.UInt16: return PrimitiveType.UInt16;
				case TypeCode.UInt32: return PrimitiveType.UInt32;
				case TypeCode.UInt64: return PrimitiveType.UInt64;
				case TypeCode.Single: return PrimitiveType.Single;
				case TypeCode.Double: return PrimitiveType.Double;
				case TypeCode.Decimal: return PrimitiveType.Decimal;
				case TypeCode.DateTime: return PrimitiveType.DateTime;
				case TypeCode.String: return PrimitiveType.String;
			}
			return PrimitiveType.Object;
		}
		static string GetLiteral(object value)
		{
			if (value == null)
				return "null";
			if (value is bool)
				return (bool)value ? "true" : "false";
			// Backslashes are doubled first, so those added for quotes and control characters are
			// not doubled again; a"b becomes "a\"b".
			if (value is string)
				return "\"" + ((string)value).Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n").Replace("\r", "\\r").Replace("\t", "\\t") + "\"";
			if (value is char)
				return "'" + ((char)value == '\'' ? "\\'" : value.ToString()) + "'";
			// R is the round-trip format, so the text reads back as the same float; 0.1F is
			// written 0.1F.
			if (value is float)
				return ((float)value).ToString("R", CultureInfo.InvariantCulture) + "F";
			if (value is decimal)
				return ((decimal)value).ToString(CultureInfo.InvariantCulture) + "M";
			if (value is double)
				return ((double)value).ToString("R", CultureInfo.InvariantCulture);
			if (value is long)
				return value.ToString() + "L";
			if (value is uint)
				return value.ToString() + "U";
			if (value is ulong)
				return value.ToString() + "UL";
			IFormattable formattable = value as IFormattable;
			return formattable != null ? formattable.ToString(null, CultureInfo.InvariantCulture) : value.ToString();
		}
		#endregion
	}
}
