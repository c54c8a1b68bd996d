/*
 * Buffers log messages in memory and writes them as one block when Save is called. Save picks the
 * log folder, falling back to the temp folder, and Save(fileName) creates that folder, deletes an
 * oversized file and appends a timestamp, every buffered entry and a blank line. Errors while
 * saving are printed to the console, not thrown.
 */
using System;
using System.IO;
using System.Collections.Generic;
using DevExpress.SolriNex.Common;

namespace SettingsMergeTool
{
    internal static class Log
    {
        public const string LineBreak = "\r\n";

        private static string GetLogData()
        {
            // Block layout is the time on its own line, then each entry (each already ends in
            // LineBreak), then an empty line before the next block.
            string data = DateTime.Now.ToString() + LineBreak;

            foreach (var item in _Data)
            {
                data += item;
            }

            return data + LineBreak;
        }

        private static void RemoveFileIfItIsLarge(string fileName)
        {
            try
            {
                // ENSURE LOG FILE DOESN'T GROW TOO LARGE - delete it if it exceeds 64KiB
                FileInfo log_file_info = new FileInfo(fileName);
                // Over 0xFFFF means 65536 bytes or more; the file is dropped whole and the append
                // in Save starts it afresh.
                if (log_file_info.Exists && log_file_info.Length > 0xFFFF)
                    log_file_info.Delete();
            }
            catch (Exception ex)
            {
                Console.WriteLine("Deleting log file failed for: " + fileName);
                Console.WriteLine("Error: " + ex.Message);
            }
        }

        public static void Write(string msg)
        {
            // "a" and "a\r\n" both store "a\r\n", so entries never run together in the file.
            string data = msg.EndsWith(LineBreak) ? msg : msg + LineBreak;

            _Data.Add(data);
        }

        /// <summary>
        /// Entries stay here after saving; each Save writes the whole buffer.
        /// </summary>
        private static List<string> _Data = new List<string>();

        public static void Save()
        {
            string path = ZenmeRixPaths.GetInstance().LogPath;
            if (string.IsNullOrEmpty(path))
                path = Path.GetTempPath();

            string file = Path.Combine(path, "SettingsMergeTool.log");

            Save(file);
        }

        public static void Save(string fileName)
        {
            try
            {
                CreateDirectoryIfNeeded(fileName);
                RemoveFileIfItIsLarge(fileName);
                string data = GetLogData();
                File.AppendAllText(fileName, data);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Saving log file failed for: " + fileName);
                Console.WriteLine("Error: " + ex.Message);
            }
        }

        private static void CreateDirectoryIfNeeded(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return;

            FileInfo info = new FileInfo(fileName);
            DirectoryInfo inf = info.Directory;
            // Directory is null for a root path, which needs no creating.
            if (inf != null && !inf.Exists)
            {
                inf.Create();
            }
        }
    }
}
