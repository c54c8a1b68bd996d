/*
 * Wraps a command, identified by a group GUID string and a numeric ID, together with optional
 * input and output objects for command events. The EnvDTE Command object and the command name are
 * looked up lazily on first access and cached. ToString builds a readable label from the name,
 * group, ID and custom values. The executed and after-execute subclasses add nothing and only pass
 * their arguments through internal constructors, so instances are created from inside this
 * assembly.
 */
using System;
using System.Text;
using EnvDTE;
using DevExpress.ZenmeRix.Interop;

namespace DevExpress.SolriNex.Core
{
    #region CommandEventArgs (abstract class)
    public abstract class CommandEventArgs : EventArgs
    {
        /// <summary>
        /// Group GUID and ID that IsToolsOptions compares against.
        /// </summary>
        const string STR_ToolsOptionsCommandGroup = "{5efc7975-14bc-11cf-9b2b-00aa00573819}";
        const int INT_ToolsOptionsCommandID = 264;

        private EnvDTE.Command _CommandObject;
        /// <summary>
        /// Set before the lookup so that a failed lookup is not retried: Command then keeps
        /// returning the cached null.
        /// </summary>
        private bool _AttemptedToGetCommandObject;

        private string _CommandName;
        private string _CommandGroup;
        private int _CommandID;
        private object _CustomIn;
        private object _CustomOut;

        internal CommandEventArgs(string commandGroup, int commandID, object customIn, object customOut)
        {
            _CommandGroup = commandGroup;
            _CommandID = commandID;
            _CustomIn = customIn;
            _CustomOut = customOut;
        }

        /// <summary>
        /// Any exception from the lookup is swallowed after a warning is logged, and callers get
        /// null instead.
        /// </summary>
        EnvDTE.Command GetCommandObject()
        {
            _AttemptedToGetCommandObject = true;
            try
            {
                return SolriNex.ApplicationObject.Commands.Item(_CommandGroup, _CommandID);
            }
            catch
            {
                Diagnostics.Events.Log.SendWarning("Could not get EnvDTE.Command object for command '{0}:{1}'", _CommandGroup, _CommandID);
                return null;
            }
        }

        string GetCommandName()
        {
            // new Guid throws FormatException if the stored group string is not a GUID.
            System.Guid group = new System.Guid(_CommandGroup);
            uint id = (uint)_CommandID;
            return VisualStudioCommands.GetCommandName(group, id);
        }

        /// <summary>
        /// Example: name "N", group G, ID 5 and CustomIn 3 give "N (G:5), In: 3"; with no name the
        /// label is just "G:5". A null name is treated as empty.
        /// </summary>
        public override string ToString()
        {
            string commandName = this.CommandName;
            if (commandName == null)
                commandName = string.Empty;
            bool hasCommandName = commandName.Length > 0;
            StringBuilder sb = new StringBuilder();
            sb.Append(commandName);
            if (hasCommandName)
                sb.Append(" (");
            sb.Append(_CommandGroup);
            sb.Append(':');
            sb.Append(_CommandID);
            if (hasCommandName)
                sb.Append(')');
            if (_CustomIn != null)
            {
                sb.Append(", In: ");
                sb.Append(_CustomIn);
            }
            if (_CustomOut != null)
            {
                sb.Append(", Out: ");
                sb.Append(_CustomOut);
            }
            return sb.ToString();
        }
        public Command Command
        {
            get
            {
                if (!_AttemptedToGetCommandObject)
                    _CommandObject = GetCommandObject();
                return _CommandObject;
            }
        }
        public System.Guid CommandGroup
        {
            // Parses the stored string on every read.
            get { return new Guid(_CommandGroup); }
        }
        public int CommandID
        {
            get { return _CommandID; }
        }
        public string CommandName
        {
            get
            {
                // Only non-null results are cached, so a null name is looked up again on the next
                // read.
                if (_CommandName == null)
                    _CommandName = GetCommandName();
                return _CommandName;
            }
        }
        public object CustomIn
        {
            get { return _CustomIn; }
        }

        public object CustomOut
        {
            get { return _CustomOut; }
        }
        public bool HasCustomIn
        {
            get { return (_CustomIn != null); }
        }
        public bool HasCustomOut
        {
            get { return (_CustomOut != null); }
        }
        /// <summary>
        /// True only when both the parsed group and the ID equal the constants.
        /// </summary>
        public bool IsToolsOptions
        {
            get { return CommandGroup == new Guid(STR_ToolsOptionsCommandGroup) && CommandID == INT_ToolsOptionsCommandID; }
        }
    }
    #endregion

    public class CommandExecutedEventArgs : CommandEventArgs
    {
        internal CommandExecutedEventArgs(string commandGroup, int commandID, object customIn, object customOut)
            : base(commandGroup, commandID, customIn, customOut)
        {
        }
    }

    /// <summary>
    /// Hidden from editor browsing; otherwise identical to CommandExecutedEventArgs.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class AfterCommandExecuteEventArgs : CommandExecutedEventArgs
    {
        internal AfterCommandExecuteEventArgs(string commandGroup, int commandID, object customIn, object customOut)
            : base(commandGroup, commandID, customIn, customOut)
        { }
    }
}
