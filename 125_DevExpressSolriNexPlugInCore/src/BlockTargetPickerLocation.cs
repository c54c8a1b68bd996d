using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.PlugInCore {
    /// <summary>
    /// The location of a block target picker: in None mode it keeps to where it started; in the
    /// other modes it moves as a target picker's location does, but steps back when the new target
    /// lies outside the constraint range (when there is one) or no IterateElement handler lets it
    /// move there.
    /// </summary>
    public class BlockTargetPickerLocation : TargetPickerLocation {
        private readonly IterationMode _IterationMode;
        private readonly SourceRange _ConstraintRange;

        public event IterateElementEventHandler IterateElement;

        public BlockTargetPickerLocation(LanguageElement startElement, TargetPickerOptions options, IterationMode iterationMode, SourceRange constraintRange)
            : base(startElement, options) {
            // The base constructor places the location with the plain moves: the mode is still
            // Default while it runs.
            _IterationMode = iterationMode;
            _ConstraintRange = constraintRange;
        }

        public override void MoveUp() {
            if (_IterationMode == IterationMode.None)
                return;
            base.MoveUp();
            if (!CanIterate())
                base.MoveDown();
        }

        public override void MoveDown() {
            if (_IterationMode == IterationMode.None)
                return;
            base.MoveDown();
            if (!CanIterate())
                base.MoveUp();
        }

        private bool CanIterate() {
            if (_IterationMode == IterationMode.Default)
                return true;
            if (!_ConstraintRange.IsEmpty && !_ConstraintRange.Contains(InsertionPoint))
                return false;
            IterateElementEventArgs ea = new IterateElementEventArgs();
            if (IterateElement != null)
                IterateElement(this, ea);
            return ea.CanIterate;
        }
    }
}
