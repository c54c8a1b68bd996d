/*
 * Turns metadata type names into source-style names by stripping the by-ref "&" marker and
 * replacing the nested-type '+' with '.'.
 */
using DevExpress.ZenmeRix.MetaData;

namespace DevExpress.SolriNex.StructuralParser
{
   public class MetaDataUtils
   {
      public const string ByRefSuffix = "&";
      public const char NameSeparator = '.';
      public const char NestedTypeSeparator = '+';

      /// <summary>
      /// Removes every "&amp;" in the name, not only a trailing one; "Int32&amp;" becomes "Int32",
      /// and null or empty input gives an empty string.
      /// </summary>
      public static string RemoveByRefSuffix(string typeName)
      {
         if (typeName == null || typeName.Length == 0)
            return string.Empty;

         return typeName.Replace(ByRefSuffix, string.Empty);
      }

      public static bool IsByRefType(ITypeInfo typeInfo)
      {
         if (typeInfo == null)
            return false;

         return typeInfo.HasElementType && typeInfo.IsByRef;
      }

      /// <summary>
      /// Only by-ref element types are stripped; array or pointer types keep their full name
      /// unchanged.
      /// </summary>
      public static string GetUnderlyingTypeName(ITypeInfo typeInfo)
      {
         if (typeInfo == null)
            return string.Empty;

         string fullName = typeInfo.FullName;
         if (!typeInfo.HasElementType)
            return fullName;

         if (typeInfo.IsByRef)
            fullName = RemoveByRefSuffix(fullName);

         return fullName;
      }

      /// <summary>
      /// Only nested types are rewritten, e.g. "Outer+Inner" becomes "Outer.Inner".
      /// </summary>
      public static string GetFullTypeName(ITypeInfo typeInfo)
      {
         if (typeInfo == null)
            return string.Empty;

         string fullName = typeInfo.FullName;
         if (!typeInfo.IsNested)
            return fullName;

         return fullName.Replace(NestedTypeSeparator, NameSeparator);
      }
   }
}
