/*
 * Tracks the reordering of one HTML element's attributes around a selected (active) attribute.
 * Construction snapshots the attributes, the source range they span and their text in a
 * SmartTextBuffer, and creates one ReorderingAttributeInfo per attribute; moves go through those
 * infos. The public constructor also finds sibling elements with the same tag name and attribute
 * names and gives each its own worker, so ReorderSibling can replay this element's order on them.
 * SetReordering and ApplyReordering write the buffer text back into the document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core;
using DevExpress.Refactor.Core;
using DevExpress.SolriNex.PlugInCore;

namespace Refactor_ReorderAttributes
{
    public class ReorderWorker
    {
        /// <summary>
        /// Index of the selected attribute within ReorderingAttributeInfos.
        /// </summary>
        private int _ActiveIndex = 0;
        private int _AttributesCount = 0;
        private HtmlElement _Element = null;
        private HtmlAttribute _StartAttribute = null;
        private DevExpress.SolriNex.PlugInCore.SelectorPosition _ActivePosition;

        /// <summary>
        /// Deep clone taken at construction; StartAttributesRange and sibling matching read it.
        /// </summary>
        private HtmlAttributeCollection _StartAttributesCollection = null;
        private List<ReorderingAttributeInfo> _ReorderingAttributeInfos = null;

        private TextDocument _Document = null;

        /// <summary>
        /// Siblings that can mirror the reordering, each with its own worker; filled only by the
        /// public constructor.
        /// </summary>
        private Dictionary<HtmlElement, ReorderWorker> _SiblingTags = null;
        private SmartTextBuffer _Buffer = null;
        /// <summary>
        /// Current span of the attribute text in the document; SetReordering replaces it with the
        /// range its write returns.
        /// </summary>
        private SourceRange _AttributesRange;
        private SourcePoint _Origin;

        /// <summary>
        /// _AttributesCount is set first because GetAttributesRange reads it. This constructor does
        /// not search for siblings, so the sibling workers built by SearchSiblingTags look for no
        /// siblings of their own.
        /// </summary>
        private ReorderWorker(TextDocument document, HtmlElement activeHtmlElement)
        {
            _AttributesCount = activeHtmlElement.Attributes.Count;
            _AttributesRange = GetAttributesRange(activeHtmlElement.Attributes);
            _Origin = _AttributesRange.Start;
            _Buffer = new SmartTextBuffer(document.GetText(_AttributesRange));

            _Document = document;
            _Element = activeHtmlElement;
            _StartAttributesCollection =
                activeHtmlElement.Attributes.DeepClone() as HtmlAttributeCollection;

            ProcessElement();

        }

        public ReorderWorker(TextDocument document, HtmlElement activeHtmlElement, HtmlAttribute startAttribute)
            : this(document, activeHtmlElement)
        {
            _StartAttribute = startAttribute;
            _ActiveIndex = _Element.Attributes.IndexOf(_StartAttribute);

            SearchSiblingTags();
        }


        /// <summary>
        /// Spans from the logical start of the first attribute to the logical end of the attribute
        /// at _AttributesCount - 1; the collection needs at least one attribute.
        /// </summary>
        private SourceRange GetAttributesRange(HtmlAttributeCollection attributes)
        {
            SourceRange firstRange = attributes[0].Range;

            return new SourceRange(
                firstRange.LogicalRange.Start,
                attributes[_AttributesCount - 1].Range.LogicalRange.End
            );            
        }


        private SourceRange SetReordering(SourceRange range)
        {
            return _Document.SetText(range, Buffer.Text);
        }


        /// <summary>
        /// A sibling qualifies if it is a different element with the same tag name, the same
        /// attribute count and every attribute name from the original snapshot.
        /// </summary>
        private bool IsValidSiblingElement(HtmlElement sibling)
        {
            if (_Element == sibling ||
                sibling.Name != _Element.Name ||
                sibling.Attributes.Count != _Element.Attributes.Count) return false;

            bool ret = true;

            foreach (HtmlAttribute attribute in _StartAttributesCollection)
            {
                if (sibling.Attributes[attribute.Name] == null) ret = false;
            }

            return ret;
        }


        private int GetIndexOffset(MoveDirection direction)
        {
            return GetIndexOffset(direction, false);
        }

        /// <summary>
        /// Right gives -1 (toward index 0) and Left gives +1. Past either end the offset is 0
        /// unless looped, in which case it wraps: with 4 attributes, Right at index 0 returns 3 and
        /// lands on index 3.
        /// </summary>
        private int GetIndexOffset(MoveDirection direction, bool looped)
        {
            int offset = direction == MoveDirection.Right ? -1 : 1;

            int newIndex = _ActiveIndex + offset;
            if (newIndex < 0)
                offset = looped ? _ReorderingAttributeInfos.Count - 1 : 0;
            if (newIndex >= _ReorderingAttributeInfos.Count) 
            {
                offset = looped ? -(_ReorderingAttributeInfos.Count - 1) : 0;
            }

            return offset;
        }

        /// <summary>
        /// Returns the Index of the first info whose name matches, or -1 when none does.
        /// </summary>
        private int GetIndexByName(string name)
        {
            foreach (ReorderingAttributeInfo item in ReorderingAttributeInfos)
            {
                if (item.AttributeName == name) return item.Index;
            }

            return -1;
        }

        private void SearchSiblingTags()
        {
            // The walk ends at the first sibling that is not an HtmlElement.
            HtmlElement htmlElement = _Element.FirstSibling as HtmlElement;

            while (htmlElement != null)
            {
                if (IsValidSiblingElement(htmlElement))
                    SiblingTags.Add(htmlElement, new ReorderWorker(Document, htmlElement));

                htmlElement = htmlElement.NextSibling as HtmlElement;
            }
        }

        private void ProcessElement()
        {
            for (int i = 0; i < _StartAttributesCollection.Count; i++)
            {
                ReorderingAttributeInfos.Add(
                    new ReorderingAttributeInfo(this, i, _StartAttributesCollection[i]));
            }
        }

        /// <summary>
        /// Swaps the active attribute with its neighbour by calling Reorder on the info at the
        /// higher of the two indexes, then moves the active index with it. At either end the
        /// unlooped offset is 0 and it returns false; the squared-difference test accepts only a
        /// move of one place.
        /// </summary>
        public bool Reorder(MoveDirection direction)
        {
            int indexOffset = GetIndexOffset(direction);
            int newIndex = _ActiveIndex + indexOffset;

            if (_ActiveIndex == newIndex) return false;

            if (Math.Pow(_ActiveIndex - newIndex, 2) != 1) return false;

            int max = Math.Max(_ActiveIndex, newIndex);
            ReorderingAttributeInfos[max].Reorder();
            _ActiveIndex = newIndex;

            return true;
        }

        public void Reorder()
        {
            // Moves the active attribute one place toward index 0.
            Reorder(MoveDirection.Right);
        }

        /// <summary>
        /// Changes only the selection, wrapping around at the ends; no attribute moves.
        /// </summary>
        public void MoveActiveIndex(MoveDirection direction)
        {
            _ActiveIndex += GetIndexOffset(direction, true);
        }

        /// <summary>
        /// Matches the sibling's order to this element's. For each position i, the sibling's
        /// attribute of that name is selected and moved toward index 0 once for each place it sits
        /// beyond i; a name at sibling index 3 for position 1 takes two moves. A missing name stops
        /// the loop, and a negative offset makes no moves. The sibling must be a key in
        /// SiblingTags, or the lookup throws KeyNotFoundException.
        /// </summary>
        public bool ReorderSibling(HtmlElement sibling)
        {
            ReorderWorker siblingWorker = SiblingTags[sibling];

            bool isModified = false;

            for (int i = 0; i < AttributesCount; i++)
            {
                string attributeName = ReorderingAttributeInfos[i].AttributeName;
                int currentIndex = siblingWorker.GetIndexByName(attributeName);
                siblingWorker._ActiveIndex = currentIndex;
                if (currentIndex < 0) break;

                int offset = currentIndex - i;
                if (offset != 0)
                {
                    isModified = true;
                    for (int j = 0; j < offset; j++)
                    {
                        siblingWorker.Reorder();
                    }
                }
            }

            return isModified;
        }

        /// <summary>
        /// Keeps the range returned by the write, so later calls write over the latest text.
        /// </summary>
        public void SetReordering()
        {
            _AttributesRange = SetReordering(_AttributesRange);
        }

        /// <summary>
        /// Writes over the range of the original snapshot and leaves AttributesRange unchanged.
        /// </summary>
        public void ApplyReordering()
        {
            SetReordering(StartAttributesRange);

        }


        /// <summary>
        /// Recomputed from the snapshot on every read.
        /// </summary>
        public SourceRange StartAttributesRange
        {
            get
            {
                return GetAttributesRange(_StartAttributesCollection);
            }
        }

        public int AttributesCount
        {
            get
            {
                return _AttributesCount;
            }
        }

        public SourceRange AttributesRange
        {
            get
            {
                return _AttributesRange;
            }
        }

        public SmartTextBuffer Buffer
        {
            get
            {
                return _Buffer;
            }
        }

        public TextDocument Document
        {
            get
            {
                return _Document;
            }
        }

        public SourcePoint Origin
        {
            get
            {
                return _Origin;
            }
        }

        public List<ReorderingAttributeInfo> ReorderingAttributeInfos
        {
            get
            {
                if (_ReorderingAttributeInfos == null)
                {
                    _ReorderingAttributeInfos = new List<ReorderingAttributeInfo>();
                }

                return _ReorderingAttributeInfos;
            }
        }

        public Dictionary<HtmlElement, ReorderWorker> SiblingTags
        {
            get
            {
                if (_SiblingTags == null)
                {
                    _SiblingTags =
                        new Dictionary<HtmlElement, ReorderWorker>();
                }

                return _SiblingTags;
            }
        }

        public int ActiveIndex
        {
            get
            {
                return _ActiveIndex;
            }
        }

        /// <summary>
        /// First for index 0, Last for the final index and Middle otherwise; with one attribute
        /// Last wins because it is checked second.
        /// </summary>
        public SelectorPosition ActivePosition
        {
            get
            {
                _ActivePosition = SelectorPosition.Middle;

                if (_ActiveIndex == 0)
                    _ActivePosition = SelectorPosition.First;

                if (_ActiveIndex == ReorderingAttributeInfos.Count - 1)
                    _ActivePosition = SelectorPosition.Last;

                return _ActivePosition;
            }
        }

        /// <summary>
        /// The list indexer throws if the active index is out of range.
        /// </summary>
        public ReorderingAttributeInfo ActiveAttribute
        {
            get
            {
                return ReorderingAttributeInfos[ActiveIndex];
            }
        }

    }
}
