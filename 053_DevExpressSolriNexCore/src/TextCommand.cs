using System;
using System.ComponentModel;

namespace DevExpress.SolriNex.Core
{
	public delegate void ExecuteEventHandler(ExecuteTextCommandEventArgs ea);

	/// <summary>
	/// A command that a text expansion (a template) holds by name, written
	/// «CommandName(parameters)»: expanding the text runs it at the insertion point. A form's
	/// EndInit registers it with SolriNex.TextCommands; BeforeExpand and AfterExpand are raised
	/// around each expansion that holds it.
	/// </summary>
	[DefaultEvent("Execute")]
	public class TextCommand : Component, ISupportInitialize
	{
		private string _CommandName = string.Empty;
		private string _Description = string.Empty;
		private string _CommandArgs = string.Empty;
		private bool _Visible = true;
		private bool _Registered;
		private readonly ParameterCollection _Parameters = new ParameterCollection();

		public event ExecuteEventHandler Execute;
		public event BeforeTextExpansionEventHandler BeforeExpand;
		public event AfterTextExpansionEventHandler AfterExpand;

		public TextCommand()
		{
		}
		public TextCommand(IContainer container)
		{
			if (container != null)
				container.Add(this);
		}
		/// <summary>
		/// A command made for one expansion, that carries the text it was made from.
		/// </summary>
		public TextCommand(string commandArgs)
		{
			_CommandArgs = commandArgs != null ? commandArgs : string.Empty;
		}

		void ISupportInitialize.BeginInit()
		{
		}
		void ISupportInitialize.EndInit()
		{
			Register();
		}
		private void Register()
		{
			if (_Registered || _CommandName.Length == 0 || SolriNex.TextCommands == null)
				return;
			SolriNex.TextCommands.Register(this);
			_Registered = true;
			if (SolriNex.LoaderEngine != null)
				SolriNex.LoaderEngine.RegisterTextCommand(this);
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing && _Registered)
			{
				SolriNex.TextCommands.Unregister(this);
				_Registered = false;
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Runs the command: its parameters take the values the expansion gave, then Execute is
		/// raised.
		/// </summary>
		public virtual void OnExecute(ExecuteTextCommandEventArgs e)
		{
			_Parameters.AssignValues(e.Parameters == null ? string.Empty : String.Join(",", e.Parameters));
			if (Execute != null)
				Execute(e);
		}
		protected internal virtual void OnBeforeExpand(BeforeTextExpansionEventArgs e)
		{
			if (BeforeExpand != null)
				BeforeExpand(e);
		}
		protected internal virtual void OnAfterExpand(AfterTextExpansionEventArgs e)
		{
			if (AfterExpand != null)
				AfterExpand(e);
		}

		public string CommandName
		{
			get { return _CommandName; }
			set { _CommandName = value != null ? value : string.Empty; }
		}
		public string Description
		{
			get { return _Description; }
			set { _Description = value; }
		}
		[Browsable(false)]
		public string CommandArgs
		{
			get { return _CommandArgs; }
		}
		/// <summary>
		/// Whether the command is listed for the user.
		/// </summary>
		[DefaultValue(true)]
		public bool Visible
		{
			get { return _Visible; }
			set { _Visible = value; }
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ParameterCollection Parameters
		{
			get { return _Parameters; }
		}
	}
}
