using System;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The kind number each compact element class is written with: kind X is the class LiteX of
	/// this namespace (NamespaceElement is LiteNamespaceElement), so a stream is read back into
	/// the same classes.
	/// </summary>
	internal static class LiteElementRegistry
	{
		static readonly Dictionary<Type, LiteElementType> _Kinds = new Dictionary<Type, LiteElementType>();
		static readonly Dictionary<LiteElementType, Type> _Classes = new Dictionary<LiteElementType, Type>();

		static LiteElementRegistry()
		{
			string prefix = typeof(LiteElement).Namespace + ".Lite";
			foreach (LiteElementType kind in Enum.GetValues(typeof(LiteElementType)))
			{
				if (kind == LiteElementType.None)
					continue;
				Type type = typeof(LiteElement).Assembly.GetType(prefix + kind.ToString());
				if (type == null || type.IsAbstract || !typeof(LiteElement).IsAssignableFrom(type))
					continue;
				_Kinds[type] = kind;
				_Classes[kind] = type;
			}
		}
		public static LiteElementType GetElementType(LiteElement element)
		{
			LiteElementType kind;
			if (element == null || !_Kinds.TryGetValue(element.GetType(), out kind))
				return LiteElementType.None;
			return kind;
		}
		public static LiteElement CreateInstance(LiteElementType kind)
		{
			Type type;
			if (!_Classes.TryGetValue(kind, out type))
				return null;
			return (LiteElement)Activator.CreateInstance(type, true);
		}
	}
}
