using System;
using System.IO;
using DevExpress.SolriNex.Core;

namespace CR_CodeIssueUI {
    /// <summary>
    /// Progress hint window for showing indexing progress of solution. It derives
    /// from an existing code like a shortcuts help.
    /// </summary>   
    class CodeIssuesProgressHint : ShortcutsHint {
        delegate void UpdateEventHandler(UpdateProgressInfo info);

        String _ItemCount;
        String _ChangeCount;
        String _ActiveFile;

        /// <summary>
        /// Constructor.
        /// </summary>
        public CodeIssuesProgressHint() {            
        }

        /// <summary>
        /// This copies the counts into strings and the file name for drawing, then redraws the
        /// hint.
        /// </summary>
        void ehUpdate(UpdateProgressInfo info) {
            this._ItemCount = info.ItemCount.ToString();
            this._ChangeCount = info.ChangeCount.ToString();

            // A null file becomes an empty string, so Path.GetFileName gets a non-null argument
            // and returns an empty name.
            string file = info.File == null ? "" : info.File;
            _ActiveFile = Path.GetFileName(file);

            RefreshForm();
        }

        /// <summary>
        /// Helps calculate icon size.
        /// </summary>
        public override void OnCalcIconSize(CalcIconSizeEventArgs ea) {
            base.OnCalcIconSize(ea);
        }

        /// <summary>
        /// Helps calculate row size.
        /// </summary>
        public override void OnCalcRowSize(CalcRowSizeEventArgs ea) {
            base.OnCalcRowSize(ea);
        }

        /// <summary>
        /// Helps draw the menu (icon).
        /// </summary>
        public override void OnDrawIcon(DrawIconEventArgs ea) {
            base.OnDrawIcon(ea);
        }

        /// <summary>
        /// Overriden method (utility function).
        /// </summary>
        public override void OnDrawRow(DrawRowEventArgs ea) {
            base.OnDrawRow(ea);
        }

        /// <summary>
        /// Updates progress info.
        /// </summary>
        public void Update(UpdateProgressInfo info) {
        }
    }

    /// <summary>
    /// Progress info object to update the progress bar info.
    /// </summary>
    public class UpdateProgressInfo {
        /// <summary>
        /// This holds one snapshot of scan progress. All four fields are plain values with no range
        /// checks, so callers supply consistent counts.
        /// </summary>
        int _ItemCount;
        int _ChangeCount;
        string _File;
        int _Percent;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public UpdateProgressInfo() {            
        }

        /// <summary>
        /// Constructor initializes the values for instance.
        /// </summary>
        public UpdateProgressInfo(int itemCount, int changeCount, int percent, string file) {
            this._ItemCount = itemCount;
            this._ChangeCount = changeCount;
            this._Percent = percent;
            this._File = file;
        }

        /// <summary>
        /// Property - item count (total no. of files).
        /// </summary>
        public int ItemCount {
            get { return _ItemCount; }
            set { _ItemCount = value; }
        }

        /// <summary>
        /// Property - change count (no. of files changed).
        /// </summary>
        public int ChangeCount {
            get { return _ChangeCount; }
            set { _ChangeCount = value; }
        }

        /// <summary>
        /// Property - percentage of indexing completed.
        /// </summary>
        public int Percent {
            get { return _Percent; }
            set { _Percent = value; }
        }

        /// <summary>
        /// Property - file which is currently being indexed.
        /// </summary>
        public String File {
            get { return _File; }
            set { _File = value; }
        }
    }
}
