/*
 * Builds HTML fragments that document shortcut bindings and shortcut folders, using the Html
 * helper for tables, rows and links. GetShortcutsDoc renders a sortable table of bindings; its
 * string overload works out the sort order from a parameter or from stored settings and keeps it
 * in _SortOrder, which later folder links carry along. GetShortcutDoc renders one binding's detail
 * page section by section. The folder methods walk a folder tree depth first, writing one indented
 * row per folder and skipping disabled subtrees. Links point at the CommandDoc,
 * ContextProviderDoc, ShortcutDoc and ShortcutsFolderDoc pages and pass their arguments as a
 * parenthesised parameter string.
 */
using System;
using System.Collections;
using System.Text;
using DevExpress.SolriNex.Core;

namespace DX_ShortcutEngine
{
    public class ShortcutsDoc
    {
        private const string STR_GradientLineImg = @"..\ZenmeRix\LightBlueGradientLine.gif";
        private const string STR_KeyboardShortcutImg = "HdrImg_KeyboardShortcut.gif";
        private const string STR_MouseShortcutImg = "HdrImg_MouseShortcut.gif";
        private const string STR_Section = "Doc";
        private const string STR_SortOrder = "SortOrder";
        private const string STR_SortOrderParam = "%SortOrder%";
        private const string STR_ActionDocHtm = "CommandDoc.htm";
        private const string STR_ContextProviderDoc = "ContextProviderDoc.htm";
        private const string STR_ShortcutsFolderDoc = "ShortcutsFolderDoc.htm";

        /// <summary>
        /// Set only by the string overload of GetShortcutsDoc; until then it holds ByName, the
        /// enum's zero value. GetFolderLink embeds it so folder links keep the current sort.
        /// </summary>
        private SortOrder _SortOrder;

        public ShortcutsDoc()
        {
        }

        /// <summary>
        /// Each level adds three Html.nbsp() outputs, so indent 2 yields six and indent 0 yields an
        /// empty string.
        /// </summary>
        private string GetIndent(int indent)
        {
            StringBuilder writer = new StringBuilder("");
            for (int i = 0; i < indent; i++)
            {
                writer.Append(Html.nbsp());
                writer.Append(Html.nbsp());
                writer.Append(Html.nbsp());
            }
            return writer.ToString();
        }

        /// <summary>
        /// A folder that holds bindings becomes a ShortcutsFolderDoc link with parameters like
        /// "(Folder=&lt;tree path&gt;, SortOrder=ByName)". A folder with no bindings is shown in
        /// bold and cannot be clicked.
        /// </summary>
        private string GetFolderLink(CommandKeyFolder folder)
        {
            string result = folder.Name;
            string param = folder.GetTreePath(true);
            string parameters = string.Format("(Folder={0}, SortOrder={1})", param, ToSortString(_SortOrder));
            if (folder.CommandBindings.Count > 0)
                result = Html.CommandLink(result, parameters, STR_ShortcutsFolderDoc, folder.Name);
            else
                result = Html.Bold(result);
            return result;
        }

        private void WriteFolderInfo(StringBuilder writer, ref int rowIndex, int indent, CommandKeyFolder folder)
        {
            if (writer == null || folder == null)
                return;
            string indentStr = GetIndent(indent);
            string folderLink = GetFolderLink(folder);
            string description = Html.GetDescription(folder.Description);
            // rowIndex is passed by ref, so any change Html.Row makes to it carries over to every
            // later row in the same recursive walk.
            writer.Append(Html.Row(ref rowIndex, string.Format("{0}{1}", indentStr, folderLink), description));
        }

        private void WriteFolderDoc(StringBuilder writer, ref int rowIndex, int indent, CommandKeyFolder folder)
        {
            if (writer == null || folder == null)
                return;
            // Depth first: the folder's own row comes first, then its subfolders one indent level
            // deeper.
            WriteFolderInfo(writer, ref rowIndex, indent, folder);
            indent += 1;
            WriteFoldersDoc(writer, ref rowIndex, indent, folder.Folders);
        }

        private void WriteFoldersDoc(StringBuilder writer, ref int rowIndex, int indent, ArrayList folders)
        {
            if (writer == null || folders == null)
                return;
            for (int i = 0; i < folders.Count; i++)
            {
                // Items that are not CommandKeyFolder are skipped. A folder that is not completely
                // enabled is skipped together with its whole subtree, because recursion only
                // happens through WriteFolderDoc.
                if (folders[i] is CommandKeyFolder)
                {
                    CommandKeyFolder folder = (CommandKeyFolder)folders[i];
                    if (folder.IsCompletelyEnabled)
                        WriteFolderDoc(writer, ref rowIndex, indent, folder);
                }
            }
        }

        /// <summary>
        /// Parses case-insensitively, so "bycontext" gives ByContext. Any parse failure, such as
        /// null or an unknown name, falls back to ByName.
        /// </summary>
        private SortOrder ToSortOrder(string order)
        {
            SortOrder result = SortOrder.ByName;
            try
            {
                result = (SortOrder)Enum.Parse(typeof(SortOrder), order, true);
                return result;
            }
            catch (Exception)
            {
                return result;
            }
        }

        /// <summary>
        /// The literal "%SortOrder%" means no order was supplied, and the stored order is used. Any
        /// other string is parsed, and that result wins.
        /// </summary>
        private SortOrder GetSortOrder(string sortString)
        {
            SortOrder persistentOrder = LoadSortOrder();
            if (sortString != STR_SortOrderParam)
            {
                SortOrder order = ToSortOrder(sortString);
                // Writes to storage only when the requested order differs from the stored one, so
                // repeated page loads with the same order do no writes.
                if (persistentOrder != order)
                    SaveSortOrder(order);
                return order;
            }
            return persistentOrder;
        }

        private SortOrder LoadSortOrder()
        {
            // Stored as an integer under section "Doc" and key "SortOrder"; when nothing is stored
            // yet, ByName is returned.
            return (SortOrder)(OptShortcuts.Storage.ReadInt32(STR_Section, STR_SortOrder, (int)SortOrder.ByName));
        }

        private void SaveSortOrder(SortOrder order)
        {
            OptShortcuts.Storage.WriteInt32(STR_Section, STR_SortOrder, (int)order);
        }

        private string ToSortString(SortOrder order)
        {
            return order.ToString();
        }

        /// <summary>
        /// The column for the active order is plain text, and the other two are links that reload
        /// the folder page sorted by that column.
        /// </summary>
        private string HeaderLink(string folder, SortOrder mainOrder, SortOrder order)
        {
            string header = GetHeader(order);
            string parameters = string.Format("(Folder={0},SortOrder={1})", folder, ToSortString(order));
            string link = Html.CommandLink("", parameters, STR_ShortcutsFolderDoc, header);
            if (mainOrder == order)
                return header;
            else
                return link;
        }

        /// <summary>
        /// Column titles; any value outside the three known members falls through to "Shortcut".
        /// </summary>
        private string GetHeader(SortOrder order)
        {
            switch (order)
            {
                case SortOrder.ByCommand:
                    return "Command";
                case SortOrder.ByContext:
                    return "Context";
                case SortOrder.ByName:
                default:
                    return "Shortcut";
            }
        }

        private string GetActionLink(string target, string contents)
        {
            return Html.CommandLink(target, STR_ActionDocHtm, contents);
        }

        /// <summary>
        /// Passed to GetReadableContext as a ContextNameDecorator, so each context name in the
        /// readable context becomes a ContextProviderDoc link titled with the name.
        /// </summary>
        private string GetContextLink(string name, string path)
        {
            // When the name holds "(", both name and path are cut at their first "(". For example
            // "Editor (Code)" becomes "Editor ".
            int index = name.IndexOf("(");
            if (index != -1)
            {
                // Trim name and path
                name = name.Substring(0, index);
                index = path.IndexOf("(");
                path = path.Substring(0, index);
            }
            string parameters = "(DocTitle=" + name + ")";
            return Html.CommandLink(path, parameters, STR_ContextProviderDoc, name);

        }

        /// <summary>
        /// Writes nothing for a null or empty name. Any binding type other than Keyboard gets the
        /// mouse header image.
        /// </summary>
        private void WriteShortcutTitle(StringBuilder writer, string name, CommandKeyBinding shortcut)
        {
            if (writer == null || name == null || name == string.Empty)
                return;
            if (shortcut.Binding == BindingType.Keyboard)
                writer.Append(Html.GetTitleTable(STR_KeyboardShortcutImg, name));
            else
                writer.Append(Html.GetTitleTable(STR_MouseShortcutImg, name));
        }

        private void WriteShortcutComments(StringBuilder writer, CommandKeyBinding shortcut)
        {
            if (shortcut.Comments != null && shortcut.Comments != string.Empty)
                writer.Append(Html.p(shortcut.Comments));
        }

        private void WriteShortcutActionLink(StringBuilder writer, CommandKeyBinding shortcut)
        {
            string command = shortcut.Command;
            writer.Append(Html.p(GetActionLink(command, shortcut.DisplayCommand)));
            // A disabled binding is still documented, with a note added under its command link.
            if (!shortcut.Enabled)
                writer.Append("This shortcut is disabled." + Html.br());
        }

        /// <summary>
        /// Key names are joined with ", " only when Key1 is assigned. Key1 "A" and Key2 "B" give
        /// "A, B", and Key2 alone gives just "B". If neither key is assigned, no line is written.
        /// </summary>
        private void WriteKeyboardBinding(StringBuilder writer, CommandKeyBinding shortcut)
        {
            string temp = string.Empty, separator = string.Empty;
            if (shortcut.Key1.Assigned)
            {
                temp += shortcut.Key1.DisplayName;
                separator = ", ";
            }
            if (shortcut.Key2.Assigned)
                temp += separator + shortcut.Key2.DisplayName;
            if (temp != string.Empty)
                writer.AppendFormat("{0} {1}{2}", Html.Bold("Keyboard Binding:"), Html.Bold(temp), Html.br());
        }

        /// <summary>
        /// Each modifier is padded with spaces on both sides. Ctrl plus Shift with LeftClick gives
        /// " Ctrl  Shift LeftClick".
        /// </summary>
        private void WriteMouseBinding(StringBuilder writer, CommandKeyBinding shortcut)
        {
            string temp = string.Empty;
            if (shortcut.CtrlKeyDown)
                temp += " Ctrl ";
            if (shortcut.AltKeyDown)
                temp += " Alt ";
            if (shortcut.ShiftKeyDown)
                temp += " Shift ";
            temp += shortcut.MouseAction.ToString();
            if (temp != string.Empty)
                writer.AppendFormat("{0} {1}{2}", Html.Bold("Mouse Binding:"), Html.Bold(temp), Html.br());
        }

        private void WriteContext(StringBuilder writer, CommandKeyBinding shortcut)
        {
            writer.Append(Html.h4("Context"));
            // A non-empty readable context is rendered through GetContextLink; otherwise a fixed
            // message takes its place.
            if (shortcut.ReadableContext != null && shortcut.ReadableContext != "")
                writer.Append(Html.p(shortcut.GetReadableContext(new ContextNameDecorator(GetContextLink))));
            else
                writer.Append(Html.p("A binding context has not been specified for this item."));
        }

        /// <summary>
        /// Sections appear in this order: title, comments, command link, keyboard or mouse binding
        /// line, context, then a gradient line image. A null binding yields a red "Could not be
        /// found." message instead.
        /// </summary>
        public string GetShortcutDoc(string lName, CommandKeyBinding lShortcut)
        {
            if (lShortcut == null)
                return Html.RedText("Could not be found.");
            StringBuilder writer = new StringBuilder("");
            if (lShortcut.ParentFolder != null)
                lShortcut.ParentFolder.GetTreePath(false);
            WriteShortcutTitle(writer, lName, lShortcut);
            WriteShortcutComments(writer, lShortcut);
            WriteShortcutActionLink(writer, lShortcut);
            if (lShortcut.Binding == BindingType.Keyboard)
                WriteKeyboardBinding(writer, lShortcut);
            else if (lShortcut.Binding == BindingType.Mouse)
                WriteMouseBinding(writer, lShortcut);
            WriteContext(writer, lShortcut);
            writer.Append(Html.img(STR_GradientLineImg) + Html.br());
            return writer.ToString();
        }

        /// <summary>
        /// Unlike the SortOrder overload, this one also updates _SortOrder and may persist it.
        /// </summary>
        public string GetShortcutsDoc(string folder, CommandKeyBindingCollection shortcuts, string sortString)
        {
            _SortOrder = GetSortOrder(sortString);
            return GetShortcutsDoc(folder, shortcuts, _SortOrder);
        }

        public string GetShortcutsDoc(string folder, CommandKeyBindingCollection shortcuts, SortOrder sortOrder)
        {
            string result = "";
            SortOrder order = sortOrder;
            result += string.Format("Table is sorted by {0} -- click a column header to sort by a different column.", GetHeader(order));
            result += Html.TableStart();
            result += Html.HeaderRow(
                HeaderLink(folder, order, SortOrder.ByName),
                HeaderLink(folder, order, SortOrder.ByCommand),
                HeaderLink(folder, order, SortOrder.ByContext));
            int rowIndex = 0;
            string shortcutLink = "", actionLink = "", contextName = "";

            // Rows are written in the order produced by the comparer for the chosen column.
            shortcuts.Sort(CommandKeyBindingCollection.GetComparer(order));
            foreach (CommandKeyBinding shortcut in shortcuts)
            {
                // Bindings that are not completely enabled get no row.
                if (shortcut.IsCompletelyEnabled)
                {
                    // The shortcut cell links to ShortcutDoc.htm with "(Shortcut=<display
                    // shortcut>)", while the context cell is plain text rather than a link.
                    string parameters = "(Shortcut=" + shortcut.DisplayShortcut + ")";
                    shortcutLink = Html.CommandLink(shortcut.DisplayShortcut, parameters, "ShortcutDoc.htm", shortcut.DisplayShortcut);
                    actionLink = Html.CommandLink(shortcut.Command, STR_ActionDocHtm, shortcut.DisplayCommand);
                    contextName = shortcut.ReadableContext;
                    result += Html.Row(ref rowIndex, shortcutLink, actionLink, contextName);
                }
            }
            result += Html.TableEnd();
            return result;
        }

        /// <summary>
        /// Lists the folders from indent level 0. A null list gives an empty string, not an empty
        /// table.
        /// </summary>
        public string GetShortcutFoldersDoc(ArrayList folders)
        {
            if (folders == null)
                return "";
            StringBuilder writer = new StringBuilder("");
            int rowIndex = 0;
            writer.Append("The table below lists all currently registered shortcut folders:");
            writer.Append(Html.TableStart());
            writer.Append(Html.HeaderRow("Folder", "Description"));
            WriteFoldersDoc(writer, ref rowIndex, 0, folders);
            writer.Append(Html.TableEnd());
            return writer.ToString();
        }

        public string GetShortcutRootFolderDoc(CommandKeyFolder folder)
        {
            if (folder == null)
                return "";
            StringBuilder writer = new StringBuilder("");
            int rowIndex = 0;
            writer.Append("The table below lists all currently registered shortcut folders:");
            writer.Append(Html.TableStart());
            writer.Append(Html.HeaderRow("Folder", "Description"));
            // The root row is written whether or not the root is enabled, and its children start
            // at indent level 1.
            WriteFolderInfo(writer, ref rowIndex, 0, folder);
            WriteFoldersDoc(writer, ref rowIndex, 1, folder.Folders);
            writer.Append(Html.TableEnd());
            return writer.ToString();
        }
    }
}
