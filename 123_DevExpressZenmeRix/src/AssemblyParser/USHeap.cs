/*
 * Holds no state: the constructor ignores its MetaData argument and CleanUp does nothing.
 */
using DevExpress.SolriNex.Common;

namespace DevExpress.ZenmeRix.AssemblyParser
{
    internal class USHeap
    {
        internal USHeap(MetaData metaData)
        {
        }

        public void CleanUp() { }

    }
}
