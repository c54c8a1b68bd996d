/*
 * Collects every key binding of every Visual Studio command from DTE into VsBinding entries. The
 * list is filled lazily: _NeedReloadFromVs starts true, LoadFromVs clears it, and the handler for
 * executed commands sets it again after the Tools Options command runs. GetConflicts reloads when
 * the flag is set, then returns a new, non-listening list of available bindings that match a
 * shortcut pair, with duplicates dropped by VsBinding.Equals. HasFirstKey reports whether a given
 * key starts an available two-chord binding.
 */
namespace ObmeLin
{
    using System;
    using System.Collections.Generic;
    using DevExpress.SolriNex.Core;
    using System.Text;
    using DevExpress.SolriNex.Diagnostics.Core;

    internal class VsBindingList : List<VsBinding>
    {
        private const string STR_VSOptionsCommand = "Tools.Options";

        /// <summary>
        /// True means the contents may be stale and must be read again from Visual Studio before
        /// the next conflict search.
        /// </summary>
        private bool _NeedReloadFromVs;

        public VsBindingList()
            : this(true)
        {
        }

        private VsBindingList(bool listenForChanges)
        {
            _NeedReloadFromVs = true;
            // The handler is attached for the lifetime of the list; the temporary lists
            // returned by GetConflicts do not attach it.
            if (listenForChanges)
                EventNexus.CommandExecuted += new CommandExecutedEventHandler(EventNexus_CommandExecuted);
        }

        private void LoadBindings(string commandName, object[] bindings)
        {
            // Entries that are not strings are skipped. A command with several binding strings
            // adds one VsBinding for each.
            if (bindings == null || bindings.Length == 0)
                return;

            foreach (object binding in bindings)
            {
                string bindingString = binding as string;
                if (bindingString != null)
                {
                    VsBinding vsBinding = new VsBinding(bindingString, commandName);
                    this.Add(vsBinding);
                }
            }
        }

        private bool CanGetCommandBindings(EnvDTE.Command command)
        {
            return (command != null && !string.IsNullOrEmpty(command.Name));
        }

        private void LoadFromVs()
        {
            // The list is cleared first, so a reload replaces the entries instead of appending to
            // them.
            this.Clear();

            var vsDTE = SolriNex.ApplicationObject;

            foreach (EnvDTE.Command command in vsDTE.Commands)
            {
                // The try block covers one command at a time, so a command that throws is logged
                // and the rest still load.
                try
                {
                    if (!CanGetCommandBindings(command))
                        continue;

                    object[] bindings = command.Bindings as object[];
                    if (bindings == null)
                        continue;

                    LoadBindings(command.Name, bindings);
                }
                catch (Exception ex)
                {
                    Log.SendException(ex);
                }
            }

            // The flag is cleared even when some commands failed to load.
            _NeedReloadFromVs = false;
        }

        /// <summary>
        /// This is a linear scan using VsBinding.Equals, which treats missing keys loosely, so a
        /// single-chord and a two-chord binding of one command collapse into one entry.
        /// </summary>
        private void AddIfNeeded(VsBinding binding)
        {
            foreach (VsBinding item in this)
            {
                if (item.Equals(binding))
                    return;
            }
            Add(binding);
        }

        public static VsBindingList LoadFromVisualStudio()
        {
            // The public constructor is used, so this list listens for the Tools Options command;
            // it is also filled right away instead of waiting for a search.
            VsBindingList items = new VsBindingList();
            items.LoadFromVs();
            return items;
        }

        public VsBindingList GetConflicts(ShortcutBase firstKey, ShortcutBase secondKey)
        {
            if (_NeedReloadFromVs)
                LoadFromVs();

            // The result starts with its reload flag set, so calling GetConflicts on it would
            // refill it from Visual Studio.
            VsBindingList items = new VsBindingList(false);
            foreach (VsBinding item in this)
            {
                // The string match runs first, so the DTE availability query is made only for
                // bindings that match.
                if (item.HasConflicts(firstKey, secondKey))
                    if (item.IsAvailable)
                        items.AddIfNeeded(item);
            }
            return items;
        }

        /// <summary>
        /// This does not reload; it uses whatever the list holds now. Example: with "Ctrl+K,
        /// Ctrl+C" loaded and its command available, Ctrl+K gives true, while a single-chord
        /// "Ctrl+K" binding alone gives false.
        /// </summary>
        public bool HasFirstKey(ShortcutBase firstKey)
        {
            if (firstKey == null)
                return false;

            foreach (VsBinding item in this)
            {
                if (item.FirstKey != null && item.FirstKey.Conflicts(firstKey))
                    if (item.SecondKey != null && item.IsAvailable)
                        return true;
            }

            return false;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            foreach (VsBinding item in this)
            {
                // Each line reads "Command : Ctrl+K, Ctrl+C", or has no second part for
                // single-chord bindings, and ends with CRLF.
                sb.AppendFormat("{0} : {1}", item.CommandName, item.FirstKey);
                if (item.SecondKey != null)
                    sb.AppendFormat(", {0}", item.SecondKey);

                sb.Append("\r\n");
            }
            return sb.ToString();
        }

        /// <summary>
        /// The reload is only flagged here; it happens on the next GetConflicts call.
        /// </summary>
        private void EventNexus_CommandExecuted(CommandExecutedEventArgs ea)
        {
            if (!ea.IsToolsOptions)
                return;

            _NeedReloadFromVs = true;
        }
    }
}
