/*
 * Helpers for binary cache files: a four-byte version header that is written and checked at the
 * stream's current position, and a short hex name built from the hash of a file name.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace DevExpress.SolriNex.StructuralParser
{
    public class CacheUtils
    {
        public const int INT_CacheVersion = 26;
        public const int INT_CacheVersionSize = sizeof(int);

        /// <summary>
        /// Writes each of the four bytes of fileName.GetHashCode(), in BitConverter order, as two
        /// hex digits, giving eight characters. On a little-endian machine a code of 1 becomes
        /// 01000000.
        /// </summary>
        static string ComputeHash(string fileName)
        {
            byte[] hashCode = null;
            int code = fileName.GetHashCode();
            hashCode = BitConverter.GetBytes(code);
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hashCode.Length; i++)
                sb.Append(hashCode[i].ToString("x2"));
            return sb.ToString();
        }
        public static void WriteCacheVersion(Stream cacheStream)
        {
            byte[] version = BitConverter.GetBytes(INT_CacheVersion);
            cacheStream.Write(version, 0, INT_CacheVersionSize);
            cacheStream.Flush();
        }
        public static bool CheckVersion(Stream cacheStream)
        {
            if (cacheStream.Length < INT_CacheVersionSize)
                return false;
            byte[] arrCacheVersion = new byte[INT_CacheVersionSize];
            // The read starts at the current position and moves it forward, so the stream must be
            // positioned at the header when this is called.
            cacheStream.Read(arrCacheVersion, 0, INT_CacheVersionSize);
            int cacheVersion = BitConverter.ToInt32(arrCacheVersion, 0);
            return cacheVersion == INT_CacheVersion;
        }

        public static string GetHashedFileName(String fileName)
        {
            return ComputeHash(fileName);
        }
    }
}
