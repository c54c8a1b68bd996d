using System.IO;

namespace DevExpress.ZenmeRix.IO
{
  /// <summary>
  /// Whole-file reads and writes that leave the file open to others while they run.
  /// </summary>
  public static class FileUtilities
  {
    public static byte[] ReadFile(string fileName)
    {
      using (MemoryStream stream = new MemoryStream())
      {
        ReadFile(fileName, stream);
        return stream.ToArray();
      }
    }

    /// <summary>
    /// Copies the file into the stream and puts the stream back at its start.
    /// </summary>
    public static void ReadFile(string fileName, Stream stream)
    {
      using (FileStream file = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
        file.CopyTo(stream);
      stream.Position = 0;
    }

    /// <summary>
    /// Writes all of the stream, from its start, to the file.
    /// </summary>
    public static void WriteFile(string fileName, Stream stream)
    {
      stream.Position = 0;
      using (FileStream file = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.Read))
        stream.CopyTo(file);
    }

    public static void CreateDirectoryIfNecessary(string path)
    {
      // No path (a cache that keeps nothing on disk) asks for no directory.
      if (!string.IsNullOrEmpty(path) && !Directory.Exists(path))
        Directory.CreateDirectory(path);
    }
  }
}
