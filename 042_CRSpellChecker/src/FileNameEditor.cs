/*
 * Edits a file path property through a modal open-file dialog that starts in the folder of the
 * current value, and returns the chosen file name, or the unchanged value on cancel.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

namespace CR_SpellChecker
{
    public class FileNameEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            String path = value as String;

            OpenFileDialog dialog = new OpenFileDialog();
            // An empty or non-string value becomes "\", which GetFullPath resolves to the root of
            // the current drive.
            if (String.IsNullOrEmpty(path))
                path = @"\";
            dialog.InitialDirectory = Path.GetDirectoryName(Path.GetFullPath(path));
            dialog.Filter = "All files|*.*";

            if (dialog.ShowDialog() == DialogResult.OK)
                return dialog.FileName;

            return base.EditValue(context, provider, value);
        }
    }
}
