using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The primitive types by their full .NET names: which names are primitive, their default
	/// values, and the type that numeric operands are promoted to.
	/// </summary>
	public static class PrimitiveTypeUtils
	{
		static readonly Hashtable _TypesByName = CreateTypesByName();

		static Hashtable CreateTypesByName()
		{
			Hashtable result = new Hashtable();
			foreach (PrimitiveType type in Enum.GetValues(typeof(PrimitiveType)))
			{
				string name = GetFullTypeName(type);
				if (name != null)
					result[name] = type;
			}
			return result;
		}

		/// <summary>
		/// The full name of the type, such as "System.Int32"; null for a kind that no .NET type
		/// stands for.
		/// </summary>
		public static string GetFullTypeName(PrimitiveType type)
		{
			switch (type)
			{
				case PrimitiveType.Boolean: return "System.Boolean";
				case PrimitiveType.Byte: return "System.Byte";
				case PrimitiveType.SByte: return "System.SByte";
				case PrimitiveType.Char: return "System.Char";
				case PrimitiveType.DBNull: return "System.DBNull";
				case PrimitiveType.Int16: return "System.Int16";
				case PrimitiveType.Int32: return "System.Int32";
				case PrimitiveType.Int64: return "System.Int64";
				case PrimitiveType.UInt16: return "System.UInt16";
				case PrimitiveType.UInt32: return "System.UInt32";
				case PrimitiveType.UInt64: return "System.UInt64";
				case PrimitiveType.Single: return "System.Single";
				case PrimitiveType.Double: return "System.Double";
				case PrimitiveType.Decimal: return "System.Decimal";
				case PrimitiveType.DateTime: return "System.DateTime";
				case PrimitiveType.Object: return "System.Object";
				case PrimitiveType.String: return "System.String";
				case PrimitiveType.Void: return "System.Void";
				default: return null;
			}
		}
		public static PrimitiveType ToPrimitiveType(string fullName)
		{
			if (fullName == null)
				return PrimitiveType.Undefined;
			object type = _TypesByName[fullName];
			return type == null ? PrimitiveType.Undefined : (PrimitiveType)type;
		}
		public static PrimitiveType ToPrimitiveType(IElement type)
		{
			return type == null ? PrimitiveType.Undefined : ToPrimitiveType(type.FullName);
		}
		public static bool IsPrimitiveType(string fullName)
		{
			return ToPrimitiveType(fullName) != PrimitiveType.Undefined;
		}
		public static bool IsIntegerType(PrimitiveType type)
		{
			switch (type)
			{
				case PrimitiveType.Byte:
				case PrimitiveType.SByte:
				case PrimitiveType.Int16:
				case PrimitiveType.Int32:
				case PrimitiveType.Int64:
				case PrimitiveType.UInt16:
				case PrimitiveType.UInt32:
				case PrimitiveType.UInt64:
					return true;
				default:
					return false;
			}
		}
		static bool IsSignedInteger(PrimitiveType type)
		{
			return type == PrimitiveType.SByte || type == PrimitiveType.Int16 || type == PrimitiveType.Int32 || type == PrimitiveType.Int64;
		}
		static bool IsNumeric(PrimitiveType type)
		{
			return IsIntegerType(type) || type == PrimitiveType.Char || type == PrimitiveType.Single || type == PrimitiveType.Double || type == PrimitiveType.Decimal;
		}

		/// <summary>
		/// The type of a unary operation on a primitive operand: the small integers and char become
		/// Int32, the others stay as they are.
		/// </summary>
		public static PrimitiveType PromoteType(PrimitiveType type)
		{
			switch (type)
			{
				case PrimitiveType.Byte:
				case PrimitiveType.SByte:
				case PrimitiveType.Int16:
				case PrimitiveType.UInt16:
				case PrimitiveType.Char:
					return PrimitiveType.Int32;
				default:
					return type;
			}
		}
		public static PrimitiveType PromoteType(IElement type)
		{
			return PromoteType(ToPrimitiveType(type));
		}

		/// <summary>
		/// The type of a binary operation on two primitive operands, by the numeric promotion
		/// rules: decimal, double and float win in that order, then the 64-bit integers; UInt32 with
		/// a signed operand widens to Int64; every other pair of numbers gives Int32. A string
		/// operand gives String, two booleans Boolean, anything else Object.
		/// </summary>
		public static PrimitiveType PromoteTypes(PrimitiveType first, PrimitiveType second)
		{
			if (first == PrimitiveType.String || second == PrimitiveType.String)
				return PrimitiveType.String;
			if (!IsNumeric(first) || !IsNumeric(second))
			{
				if (first == second && first == PrimitiveType.Boolean)
					return PrimitiveType.Boolean;
				return PrimitiveType.Object;
			}
			if (first == PrimitiveType.Decimal || second == PrimitiveType.Decimal)
				return PrimitiveType.Decimal;
			if (first == PrimitiveType.Double || second == PrimitiveType.Double)
				return PrimitiveType.Double;
			if (first == PrimitiveType.Single || second == PrimitiveType.Single)
				return PrimitiveType.Single;
			if (first == PrimitiveType.UInt64 || second == PrimitiveType.UInt64)
				return PrimitiveType.UInt64;
			if (first == PrimitiveType.Int64 || second == PrimitiveType.Int64)
				return PrimitiveType.Int64;
			if (first == PrimitiveType.UInt32 || second == PrimitiveType.UInt32)
			{
				if (IsSignedInteger(first) || IsSignedInteger(second))
					return PrimitiveType.Int64;
				return PrimitiveType.UInt32;
			}
			return PrimitiveType.Int32;
		}
		public static PrimitiveType PromoteTypes(IElement first, IElement second)
		{
			return PromoteTypes(ToPrimitiveType(first), ToPrimitiveType(second));
		}

		/// <summary>
		/// The default value of a primitive value type (a zero of its own type, false, '\0'); null
		/// for the reference types and for names that are not primitive.
		/// </summary>
		public static object GetDefaultValue(string fullName)
		{
			switch (ToPrimitiveType(fullName))
			{
				case PrimitiveType.Boolean: return false;
				case PrimitiveType.Byte: return (byte)0;
				case PrimitiveType.SByte: return (sbyte)0;
				case PrimitiveType.Char: return '\0';
				case PrimitiveType.Int16: return (short)0;
				case PrimitiveType.Int32: return 0;
				case PrimitiveType.Int64: return 0L;
				case PrimitiveType.UInt16: return (ushort)0;
				case PrimitiveType.UInt32: return 0U;
				case PrimitiveType.UInt64: return 0UL;
				case PrimitiveType.Single: return 0F;
				case PrimitiveType.Double: return 0D;
				case PrimitiveType.Decimal: return 0M;
				default: return null;
			}
		}
	}
}
