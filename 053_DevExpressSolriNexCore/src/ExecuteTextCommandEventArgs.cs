namespace DevExpress.SolriNex.Core
{
	public delegate void BeforeTextExpansionEventHandler(BeforeTextExpansionEventArgs ea);
	public delegate void AfterTextExpansionEventHandler(AfterTextExpansionEventArgs ea);

	/// <summary>
	/// A text command running within an expansion: the parameters written with it and the
	/// expansion's insertion point, document and view.
	/// </summary>
	public class ExecuteTextCommandEventArgs : BaseTextExpansionEventArgs
	{
		private string[] _Parameters;

		public ExecuteTextCommandEventArgs(TextExpansionHelper helper, string[] parameters)
			: base(helper)
		{
			_Parameters = parameters != null ? parameters : new string[0];
		}

		public string[] Parameters
		{
			get { return _Parameters; }
		}
	}

	/// <summary>
	/// Raised before text is expanded; setting Cancel stops the expansion.
	/// </summary>
	public class BeforeTextExpansionEventArgs : TextExpansionEventArgs
	{
		private bool _Cancel;

		public override void ClearValues()
		{
			base.ClearValues();
			_Cancel = false;
		}

		public bool Cancel
		{
			get { return _Cancel; }
			set { _Cancel = value; }
		}
	}
}
