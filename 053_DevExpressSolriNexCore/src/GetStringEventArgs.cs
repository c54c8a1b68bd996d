using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Asks a string provider for its string, with the parameters it was given.
	/// </summary>
	public class GetStringEventArgs : EventArgs
	{
		private readonly ParameterCollection _Parameters;
		private string _Value = string.Empty;

		public GetStringEventArgs(ParameterCollection parameters)
		{
			_Parameters = parameters != null ? parameters : new ParameterCollection();
		}

		public ParameterCollection Parameters
		{
			get { return _Parameters; }
		}
		public string Value
		{
			get { return _Value; }
			set { _Value = value != null ? value : string.Empty; }
		}
	}
}
