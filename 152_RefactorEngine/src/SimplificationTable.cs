/*
 * Holds bit groups keyed by each group's GetGroupIndex value and merges them one pass at a time.
 * Glue walks the keys in ascending order and pairs each row with the row under the next key.
 * Groups that GlueBitGroups can merge go into a new table, and both source groups are marked
 * WasGlued. Glue returns null when no pair merges. GetRemainingBitGroups then collects the groups
 * in this table that were never merged, so it gives a meaningful answer only after Glue has run on
 * the same table.
 */
using System;
using System.Collections.Generic;

namespace Refactor_Engine
{
    public class SimplificationTable
    {
        /// <summary>
        /// Maps a boxed int group index to the BitGroupCollection of groups with that index.
        /// Entries are written only through RequestEntry.
        /// </summary>
        private System.Collections.Hashtable _Table;

        public SimplificationTable()
        {
            _Table = new System.Collections.Hashtable();
        }

        /// <summary>
        /// Get-or-create: returns the existing row, or stores and returns a new empty row under the
        /// index.
        /// </summary>
        private BitGroupCollection RequestEntry(int index)
        {
            if (_Table.Contains(index))
            {
                return (BitGroupCollection)_Table[index];
            }

            BitGroupCollection rows = new BitGroupCollection();
            _Table.Add(index, rows);

            return rows;
        }

        private void AddTruthBitGroup(int entryIndex, BitGroup group)
        {
            BitGroupCollection row = RequestEntry(entryIndex);
            row.Add(group);
        }

        /// <summary>
        /// Merges two groups into one whose Patterns mark the positions where they differ, or
        /// returns null if they cannot merge. Both groups must have the same Count. When the first
        /// has nonzero Patterns, the second must have identical Patterns; a first group with zero
        /// Patterns skips that test.
        /// </summary>
        private BitGroup GlueBitGroups(BitGroup firstGroup, BitGroup secondGroup)
        {
            if (firstGroup == null || secondGroup == null)
                return null;

            if (firstGroup.Count != secondGroup.Count)
                return null;

            if (firstGroup.Patterns != 0)
            {
                if (firstGroup.Patterns != secondGroup.Patterns)
                    return null;
            }

            long firstGroupBits = firstGroup.Bits;
            long firstGroupPatterns = firstGroup.Patterns;
            long secondGroupBits = secondGroup.Bits;
            long secondGroupPatterns = secondGroup.Patterns;
            // Pattern positions are masked out of Bits so that only fixed positions are compared.
            long uniquePatternsFirst = firstGroupBits & ~firstGroupPatterns;
            long uniquePatternsSecond = secondGroupBits & ~secondGroupPatterns;   

            // XOR sets exactly the positions where the two groups' fixed bits differ. For example,
            // Bits 0101 and 0111, both with Patterns 0, give 0010.
            long intermediateBits = uniquePatternsFirst ^ uniquePatternsSecond;

            // A merge goes ahead only if LongBitTable contains the differing bits.
            if (!(LongBitTable.Contains(intermediateBits)))
                return null;

            long newPatterns = firstGroupPatterns | intermediateBits;
            
            // The differing position is cleared from Bits and recorded in Patterns. Continuing the
            // example: Patterns 0 | 0010 gives 0010, and Bits 0101 & ~0010 stays 0101.
            long resultingBits = firstGroupBits & ~newPatterns;

            return new BitGroup(resultingBits, newPatterns, (byte)firstGroup.Count);
        }

        /// <summary>
        /// Tries every pair made of one group from each row, marks both members of any merged pair
        /// as WasGlued, and returns the distinct merged groups. A null row yields null.
        /// </summary>
        private BitGroupCollection GlueRows(BitGroupCollection firstRow, BitGroupCollection secondRow)
        {
            if (firstRow == null || secondRow == null)
            {
                return null;
            }

            // The filter is keyed by Bits and then by Patterns, so a merged group matching an
            // earlier one in both values is added only once. Different pairs can produce the same
            // merged group.
            System.Collections.Hashtable filter = new System.Collections.Hashtable();
            BitGroupCollection outputRow = new BitGroupCollection();
            System.Collections.Hashtable filteredLists = null;
            object filterListObject = null;

            // This is for checking 'adjacent' rows
            for (int indexFirstGroup = firstRow.Count - 1; indexFirstGroup >= 0; indexFirstGroup --)
            {
                BitGroup firstGroup = firstRow[indexFirstGroup];

                for (int indexSecondGroup = secondRow.Count - 1; indexSecondGroup >=0; indexSecondGroup--)
                {
                    BitGroup secondGroup = secondRow[indexSecondGroup];
                    BitGroup gluedGroup = GlueBitGroups(firstGroup, secondGroup);

                    if (gluedGroup != null)
                    {
                        // Both groups are marked even when the merged result turns out to be a
                        // duplicate and is not added.
                        firstGroup.WasGlued = true;
                        secondGroup.WasGlued = true;

                        long bits = gluedGroup.Bits;
                        long patterns = gluedGroup.Patterns;

                        filterListObject = filter[bits];

                        if (filterListObject == null)
                        {
                            outputRow.Add(gluedGroup);
                            filteredLists = new System.Collections.Hashtable();
                            filter.Add(bits, filteredLists);
                            filteredLists.Add(patterns, gluedGroup);
                        }
                        else
                        {
                            filteredLists = (System.Collections.Hashtable)filterListObject;
                            filterListObject = filteredLists[patterns];
                            if (filterListObject == null)
                            {
                                outputRow.Add(gluedGroup);
                                filteredLists.Add(patterns, gluedGroup);
                            }
                        }
                    }
                }
            }

            return outputRow;
        }

        /// <summary>
        /// A null group throws; otherwise the group goes into the row given by its own
        /// GetGroupIndex.
        /// </summary>
        public void AddTruthBitGroup(BitGroup group)
        {
            if (group == null)
                throw new ArgumentNullException("group");

            AddTruthBitGroup(group.GetGroupIndex(), @group);
        }

        /// <summary>
        /// A null row is ignored rather than rejected.
        /// </summary>
        public void AddTruthBitRow(BitGroupCollection row)
        {
            if (row == null)
            {
                return;
            }

            for (int counter = 0; counter < row.Count; counter++)
            {
                AddTruthBitGroup(row[counter]);
            }
        }

        /// <summary>
        /// Returns null, not an empty row, for an index that has no entry.
        /// </summary>
        public BitGroupCollection GetTruthBitRow(int index)
        {
            if (_Table.ContainsKey(index))
            {
                return (BitGroupCollection)_Table[index];
            }

            return null;
        }

        /// <summary>
        /// Returns the keys in ascending order so that Glue can pair each index with the next one
        /// present. Comparer.Default orders the boxed ints numerically.
        /// </summary>
        public int[] GetTableIndices()
        {
            System.Collections.ICollection keys = _Table.Keys;
            System.Collections.ArrayList list = new System.Collections.ArrayList();

            foreach(object obj in keys)
            {
                list.Add(obj);
            }

            list.Sort(System.Collections.Comparer.Default);

            int[] indices = new int[list.Count];

            list.CopyTo(indices, 0);

            return indices;
        }

        public SimplificationTable Glue()
        {
            SimplificationTable table = new SimplificationTable();

            bool glued = false;
            int[] tableIndices = GetTableIndices();

            // Pairs consecutive keys that are present, not consecutive numbers. For example, keys
            // 0, 1 and 3 give the pairs (0,1) and (1,3).
            for (int indexCounter = 0; indexCounter < tableIndices.Length - 1; indexCounter++)
            {
                BitGroupCollection firstRow = this._Table[tableIndices[indexCounter]] as BitGroupCollection;
                BitGroupCollection secondRow = this._Table[tableIndices[indexCounter + 1]] as BitGroupCollection;

                // RequestEntry stores only BitGroupCollection rows, so this null return depends on
                // the table never holding anything else.
                if (firstRow == null || secondRow == null)
                {
                    return null;
                }

                BitGroupCollection glue = GlueRows(firstRow, secondRow);

                // AddTruthBitRow files each merged group again under its own GetGroupIndex in the
                // new table.
                if (glue != null && glue.Count > 0)
                {
                    glued = true;
                    table.AddTruthBitRow(glue);
                }
            }

            // Returning null rather than an empty table tells the caller that nothing merged in
            // this pass.
            if (glued)
                return table;
            
            return null;
        }

        /// <summary>
        /// WasGlued is set only by GlueRows, so if Glue has not run, every group is returned.
        /// </summary>
        public BitGroupCollection GetRemainingBitGroups()
        {
            BitGroupCollection result = new BitGroupCollection();

            int[] tableIndices = GetTableIndices();

            for (int indexCounter = 0; indexCounter < tableIndices.Length; indexCounter++ )
            {
                BitGroupCollection row = _Table[tableIndices[indexCounter]] as BitGroupCollection;
                
                // Rows come only from RequestEntry, so each key maps to a non-null collection.
                for (int counter = 0; counter < row.Count; counter++)
                {
                    BitGroup group = row[counter];
                    if (!(group.WasGlued))
                    {
                        result.Add(group);
                    }
                }
            }

            return result;
        }
    }
}
