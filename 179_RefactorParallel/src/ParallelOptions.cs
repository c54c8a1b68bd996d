/*
 * Holds the setting for when the wait target picker is shown; it defaults to
 * NotShowWhenOneLocation and is stored as an enum under the General section with the
 * ShowWaitCallPicker key.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;

namespace Refactor_Parallel
{
    public class ParallelOptions
    {
        private const string STR_ShowWaitCallPicker = "ShowWaitCallPicker";

        private const ShowWaitTargetPicker DefaultShowPickerMode =
                            ShowWaitTargetPicker.NotShowWhenOneLocation;

        private ShowWaitTargetPicker _ShowPickerMode;

        public ParallelOptions()
        {
            _ShowPickerMode = DefaultShowPickerMode;
        }

        /// <summary>
        /// A null storage leaves the current value unchanged, and the default is passed as the
        /// fallback for the read.
        /// </summary>
        public void Load(DecoupledStorage storage)
        {
            if (storage == null)
                return;

            _ShowPickerMode = (ShowWaitTargetPicker)storage.ReadEnum("General",
                              STR_ShowWaitCallPicker, typeof(ShowWaitTargetPicker),
                              DefaultShowPickerMode);
        }

        public void Save(DecoupledStorage storage)
        {
            if (storage == null)
                return;

            storage.WriteEnum("General", STR_ShowWaitCallPicker, _ShowPickerMode);
        }

        /// <summary>
        /// Each access returns a new instance with the default mode, so changes made to one are not
        /// shared.
        /// </summary>
        public static ParallelOptions Default
        {
            get
            {
                return new ParallelOptions();
            }
        }

        public ShowWaitTargetPicker ShowTargetPickerMode
        {
            get { return _ShowPickerMode; }
            set { _ShowPickerMode = value; }
        }
    }
}
