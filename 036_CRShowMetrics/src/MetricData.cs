/*
 * Pairs a tile's rectangle with its text, both set by the constructor.
 */
using System.Drawing;

namespace CR_ShowMetrics
{
    internal class MetricData
    {
        public MetricData(Rectangle tileRect, string tileText)
        {
            TileRect = tileRect;
            TileText = tileText;
        }

        internal Rectangle TileRect;
        internal string TileText;
    }
}
