using System;
using System.Text;

namespace DevExpress.ZenmeRix.MetaData.Internal {
	/// <summary>
	/// Shared empty arrays, and one reusable StringBuilder a thread for building names.
	/// </summary>
	internal static class MemoryHelper {
		public static readonly IEventInfo[] EmptyEventArray = new IEventInfo[0];
		public static readonly IFieldInfo[] EmptyFieldArray = new IFieldInfo[0];
		public static readonly IMethodInfo[] EmptyMethodArray = new IMethodInfo[0];
		public static readonly IPropertyInfo[] EmptyPropertyArray = new IPropertyInfo[0];
		public static readonly ICustomAttributeInfo[] EmptyCustomAttributeArray = new ICustomAttributeInfo[0];
		public static readonly ITypeInfo[] EmptyTypeArray = new ITypeInfo[0];

		[ThreadStatic]
		static StringBuilder t_Builder;

		/// <summary>
		/// Hands out the cached builder, emptied, or a new one while the cached one is in use (a
		/// name built inside another name's building).
		/// </summary>
		public static StringBuilder RequestStringBuilder() {
			StringBuilder builder = t_Builder;
			if(builder == null)
				return new StringBuilder();
			t_Builder = null;
			builder.Length = 0;
			return builder;
		}
		public static void ReleaseStringBuilder(StringBuilder builder) {
			t_Builder = builder;
		}
	}
}
