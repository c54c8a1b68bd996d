/*
 * Maps file names to integer indices kept in one process-wide list. IndexOf returns a name's
 * position, appending the name first if it is new. RenameFile swaps the name in place, so its
 * index stays the same. GetFileAt maps an index back to its name.
 */
using System;
using System.Collections.Specialized;

namespace DevExpress.SolriNex.Core
{
   internal sealed class FileIndexServices
   {
      private static StringCollection _KnownFiles;
      private FileIndexServices()
      { }
      static FileIndexServices()
      {
         _KnownFiles = new StringCollection();
      }
      public static int IndexOf(string aFileName)
      {
         // Matching is exact and case-sensitive, so names that differ only in case get separate
         // indices.
         int index = _KnownFiles.IndexOf(aFileName);
         if (index < 0)
            index = _KnownFiles.Add(aFileName);
         return index;
      }
      public static void RenameFile(string aOldFileName, string aNewFileName)
      {
         int index = _KnownFiles.IndexOf(aOldFileName);
         if (index >= 0)
            _KnownFiles[index] = aNewFileName;
      }
      public static string GetFileAt(int aIndex)
      {
         // An index outside the list yields an empty string instead of an exception.
         if ((aIndex < 0) || (aIndex >= _KnownFiles.Count))
            return "";
         return _KnownFiles[aIndex];
      }
   }
}
