/*
 * Lets a property grid pick a text encoding from a drop-down list. EditValue fills a borderless
 * ListBox with the display name of each encoding the runtime reports and marks the current one. It
 * shows the list through the editor service, then pumps messages until a selection sets
 * _ValueChanged or the list loses focus. The chosen name is mapped back to an Encoding by matching
 * EncodingName, and the flag is cleared for the next edit.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Text;

namespace CR_SpellChecker
{
    public class EncodingEditor : UITypeEditor
    {
        private IWindowsFormsEditorService _EditService;
        /// <summary>
        /// Set by the selection handler, then read and cleared by EditValue, so it carries state
        /// between the handler and the edit in progress.
        /// </summary>
        bool _ValueChanged;

        /// <summary>
        /// Returns the first encoding whose display name equals the selected text, or null when
        /// nothing is selected or no name matches.
        /// </summary>
        private object GetSelectedItem(ListBox listBox)
        {
            string value = listBox.SelectedItem as string;
            foreach (EncodingInfo item in Encoding.GetEncodings())
            {
                if (item.GetEncoding().EncodingName == value)
                    return item.GetEncoding();
            }

            return null;
        }
        private void listBox_SelectedValueChanged(object sender, EventArgs e)
        {
            if (_EditService != null)
            {
                _EditService.CloseDropDown();
                _ValueChanged = true;
            }
        }

        private void FillListBox(Encoding encoding, ListBox listBox)
        {
            foreach (EncodingInfo item in Encoding.GetEncodings())
            {
                listBox.Items.Add(item.GetEncoding().EncodingName);
                if (item.GetEncoding().EncodingName == encoding.EncodingName)
                    listBox.SelectedItem = item.GetEncoding().EncodingName;
            }
            // Sorting is switched on only after all names are added, so the list shows them
            // alphabetically.
            listBox.Sorted = true;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            _EditService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            if (_EditService == null || !(value is Encoding))
                return value;

            Encoding encoding = value as Encoding;
            ListBox listBox = new ListBox();
            listBox.SelectedValueChanged += new EventHandler(listBox_SelectedValueChanged);

            listBox.BorderStyle = BorderStyle.None;

            FillListBox(encoding, listBox);
            _EditService.DropDownControl(listBox);
            while (!_ValueChanged && listBox.Focused)
            {
                Application.DoEvents();
            }

            // When no selection was made, or its name matched no encoding, the base editor's
            // result is returned, which is the unchanged value.
            if (_ValueChanged)
            {
                _ValueChanged = false;
                object newValue = GetSelectedItem(listBox);
                if (newValue != null)
                    return newValue;
            }

            return base.EditValue(context, provider, value);
        }
    }
}
