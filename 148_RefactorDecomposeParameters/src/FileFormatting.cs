/*
 * Collects source ranges in one file and formats each of them later in that file's text buffer.
 * The constructor looks up a buffer that is already open for the path and opens the file only if
 * none is found. Each added range is kept as a FormatRange, whose position is read again when it
 * is formatted. Execute formats the ranges in the order they were added.
 */
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core;
using System;
using System.Collections;
using DevExpress.ZenmeRix.TextBuffers;

namespace Refactor_DecomposeParameters
{
    public class FileFormatting
    {
        ArrayList _FormatRanges;
        ITextBuffer _Buffer;

        public FileFormatting(string path)
        {
            // A null or empty path is rejected before any buffer lookup.
            if (SolriNex.StrUtil.IsNullOrEmpty(path))
                throw new ArgumentException("file path should be assigned", "path");

            _FormatRanges = new ArrayList();

            _Buffer = SolriNex.TextBuffers[path];

            // The file is opened only when the lookup returns null.
            if (_Buffer == null)
                _Buffer = SolriNex.TextBuffers.Open(path);
        }
            
        public void AddFormatRange(SourceRange range)
        {
            // If no buffer could be obtained, the range is dropped without error.
            if (_Buffer == null)
                return;

            _FormatRanges.Add(new FormatRange(_Buffer, range));
        }

        public void Execute()
        {
            if (_Buffer == null || _FormatRanges == null || _FormatRanges.Count == 0)
                return;

            for (int i = 0; i < _FormatRanges.Count; i++)
            {
                FormatRange range = (FormatRange)_FormatRanges[i];

                _Buffer.Format(range.Range);
            }
        }
    }
}
