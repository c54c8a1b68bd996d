/*
 * Finishes a template expansion by replacing each leftover tagged data item through
 * range-preserving replacement. Each handler's collected "tag.content" text is written once, and
 * every other tagged item is replaced with an empty string.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;

namespace CR_Templates
{
    public partial class PlugIn1 : StandardPlugIn, ITaggedDataItemHandler
    {
        /// <summary>
        /// Replaces each unvisited expansion data item that has a tag handler with the handler's
        /// collected content, or clears it when no content is written, so tagged regions collapse after expansion.
        /// </summary>
        private void applyPendingAppendDataItems(TemplateContext aContext,
                                               DataItemCollection aTemplateLocalDataItems, 
                                               DataItemCollection aTemplateInsertedDataItems, 
                                               DataItemCollection aContextLocalDataItems, 
                                               DataItemCollection aContextInsertedDataItems)

        {
            // The four collection parameters are used only in this sum, as an early exit when
            // everything is empty. The loop below walks only the expansion context's own items.
            int totalItemCount = aContextLocalDataItems.Count +
                                 aContextInsertedDataItems.Count +
                                 aTemplateLocalDataItems.Count + 
                                 aTemplateInsertedDataItems.Count +
                                 aContext.ExpansionContext.DataItems.Count;
            if (totalItemCount == 0)
                return;
            foreach (DataItem dataItem in aContext.ExpansionContext.DataItems)
            {
                // Visited items were already handled during expansion and are left untouched. So
                // is any unvisited item for which no tag handler is found in the template's
                // language.
                if (!dataItem.Visited)
                {
                    TagHandler tagHandler = findTaggedDataItem(aContext.Template.LanguageId, dataItem);
                    if (tagHandler != null)
                    {
                        bool contentWritten = false;
                        // ContentProcessed makes a handler's content land only once. For example,
                        // if two unvisited items map to the same handler, the first gets the
                        // "tag.content" text and the second is blanked.
                        if (!tagHandler.ContentProcessed)
                        {
                            string contentValue = tagHandler.LocalDataItems.GetValue("tag.content");
                            // A handler with no "tag.content" value still gets marked processed,
                            // and its item falls through to the empty replacement below.
                            if (contentValue != null)
                            {
                                RangePreservingReplaceData data = new RangePreservingReplaceData();
                                data.Entry = dataItem;
                                data.Replacement = contentValue;
                                DevExpress.SolriNex.Core.SolriNex.PreserveRanges.ReplaceData(data, false);
                                contentWritten = true;
                            }
                            tagHandler.ContentProcessed = true;
                        }
                        // The entry is replaced with an empty string when no content was
                        // written above.
                        if (!contentWritten)
                        {
                            RangePreservingReplaceData dataToReplace = new RangePreservingReplaceData();
                            dataToReplace.Entry = dataItem;
                            dataToReplace.Replacement = "";
                            DevExpress.SolriNex.Core.SolriNex.PreserveRanges.ReplaceData(dataToReplace, false);
                        }
                    }
                }
            }
        }
    }
}
