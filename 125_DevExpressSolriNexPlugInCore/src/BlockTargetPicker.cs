/*
 * Turns the target picker into a block picker when an iteration mode other than Default is set. In
 * that case it builds a BlockTargetPickerLocation limited by ConstraintRange and passes that
 * location's IterateElement notifications on to its own subscribers. Both properties are read only
 * inside InitializeLocation, which runs when the picker starts, so they must be set before Start.
 */
using System.ComponentModel;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.PlugInCore {
    [ToolboxItem(true)]
    public class BlockTargetPicker : TargetPicker {
        private IterationMode _IterationMode;
        private SourceRange _ConstraintRange;
		[Category("SolriNex")]
		public event IterateElementEventHandler IterateElement;
        
        public BlockTargetPicker() {
            InitializeFields();
        }

		public BlockTargetPicker(IContainer container)
			: base(container) {
            InitializeFields();
        }

        private void InitializeFields() {
            // Default mode makes InitializeLocation use the plain base location, and an empty
            // range puts no limit on a block location.
            _IterationMode = PlugInCore.IterationMode.Default;
            _ConstraintRange = SourceRange.Empty;
        }

        /// <summary>
        /// Each start builds a new block location and hooks its IterateElement here. The event is
        /// re-raised through Location_IterateElement, so subscribers get this picker as sender
        /// rather than the location.
        /// </summary>
        public override void InitializeLocation(LanguageElement start) {
            if (_IterationMode == IterationMode.Default) {
                base.InitializeLocation(start);
                return;
            }
            _Location = new BlockTargetPickerLocation(start, Options, _IterationMode, _ConstraintRange);
            (_Location as BlockTargetPickerLocation).IterateElement += new IterateElementEventHandler(Location_IterateElement);
        }

        protected void OnIterateElement(IterateElementEventArgs arg) {
            if(IterateElement != null)
                IterateElement(this, arg);
        }

        #region Properties
        public IterationMode IterationMode {
            get { return _IterationMode; }
            set { _IterationMode = value; }
        }
        [Browsable(false)]
        public SourceRange ConstraintRange {
            get { return _ConstraintRange; }
            set { _ConstraintRange = value; }
        }
        #endregion
        private void Location_IterateElement(object sender, IterateElementEventArgs ea) {
            OnIterateElement(ea);
        }
    }
}
