using System;
using System.Collections.Generic;
using System.IO;

namespace DevExpress.SolriNex.Common.Collections
{
  /// <summary>
  /// Named files kept inside one storage file: each write appends the file's bytes to the
  /// storage, and the index file (read when opened, written on Close) tells where each name's
  /// latest bytes are. A name written again takes its new bytes; the old ones stay unused.
  /// The parser's thread and the memory manager's write to one storage, one at a time.
  /// </summary>
  public class CacheFileSystem
  {
    readonly string _StorageFileName;
    readonly string _IndexFileName;
    readonly Dictionary<string, long[]> _Index = new Dictionary<string, long[]>();

    public CacheFileSystem(string storageFileName, string indexFileName)
    {
      _StorageFileName = storageFileName;
      _IndexFileName = indexFileName;
      if (!File.Exists(_IndexFileName) || !File.Exists(_StorageFileName))
      {
        // Without its index no bytes of the storage are found again: it starts anew rather than grow.
        if (File.Exists(_StorageFileName))
          File.Delete(_StorageFileName);
        return;
      }
      using (BinaryReader reader = new BinaryReader(File.OpenRead(_IndexFileName)))
      {
        int count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
          string name = reader.ReadString();
          long offset = reader.ReadInt64();
          long length = reader.ReadInt64();
          _Index[name] = new long[] { offset, length };
        }
      }
    }

    public bool FileExists(string name)
    {
      return _Index.ContainsKey(name);
    }

    /// <summary>
    /// Stores the stream's bytes from its position to its end under the name.
    /// </summary>
    public void Write(string name, Stream stream)
    {
      lock (_Index)
        using (FileStream storage = new FileStream(_StorageFileName, FileMode.Append, FileAccess.Write))
        {
          long offset = storage.Position;
          stream.CopyTo(storage);
          _Index[name] = new long[] { offset, storage.Position - offset };
        }
    }

    /// <summary>
    /// The bytes stored under the name, in a memory stream at its start; null when there are none.
    /// </summary>
    public Stream Read(string name)
    {
      lock (_Index)
      {
        long[] entry;
        if (!_Index.TryGetValue(name, out entry))
          return null;
        byte[] bytes = new byte[entry[1]];
        using (FileStream storage = File.OpenRead(_StorageFileName))
        {
          storage.Position = entry[0];
          int read = 0;
          while (read < bytes.Length)
          {
            int count = storage.Read(bytes, read, bytes.Length - read);
            if (count == 0)
              return null;
            read += count;
          }
        }
        return new MemoryStream(bytes);
      }
    }

    /// <summary>
    /// Writes the index, so that the files are found again when the storage is next opened.
    /// </summary>
    public void Close()
    {
      lock (_Index)
      using (BinaryWriter writer = new BinaryWriter(File.Create(_IndexFileName)))
      {
        writer.Write(_Index.Count);
        foreach (KeyValuePair<string, long[]> entry in _Index)
        {
          writer.Write(entry.Key);
          writer.Write(entry.Value[0]);
          writer.Write(entry.Value[1]);
        }
      }
    }
  }
}
