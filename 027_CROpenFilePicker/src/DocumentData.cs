/*
 * Plain holder for a document's last modification time and count of modified lines; it has no
 * behavior of its own.
 */
using EnvDTE;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;
using System;
using DevExpress.SolriNex.Menus;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Common;
using System.Windows.Forms;

namespace CR_OpenFilePicker
{
    class DocumentData
    {
        public DateTime LastModify;
        public int NumModifiedLines;
    }
}
