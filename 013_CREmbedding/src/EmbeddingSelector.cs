/*
 * Declares the caret positions an embedding can use and the handler signature for change events,
 * which receive both the previous and the new Embedding.
 */
using System.Drawing.Text;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraBars;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using Constants=DevExpress.ZenmeRix.Constants;

namespace CR_Embedding
{
    internal enum EmbeddingCaretPosition
    {
        Default,
        Start,
        End
    }
    
    public delegate void EmbeddingChangedHandler(object sender, Embedding oldEmbedding, Embedding newEmbedding);
} // namespace CR_Embedding
