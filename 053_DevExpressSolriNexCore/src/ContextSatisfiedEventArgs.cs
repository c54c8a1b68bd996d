using System;

using DevExpress.SolriNex.Diagnostics.Core;

namespace DevExpress.SolriNex.Core
{
	public delegate void ContextSatisfiedEventHandler(ContextSatisfiedEventArgs ea);

	/// <summary>
	/// Asks a context provider whether its context holds, with the parameters the user gave it.
	/// </summary>
	public class ContextSatisfiedEventArgs : EventArgs
	{
		private readonly ParameterCollection _Parameters;
		private bool _Satisfied;

		public ContextSatisfiedEventArgs(ParameterCollection parameters)
		{
			_Parameters = parameters != null ? parameters : new ParameterCollection();
		}

		/// <summary>
		/// The value of a parameter the context cannot do without; a missing one is logged with the
		/// context's name and read as empty.
		/// </summary>
		public string GetRequiredParameter(string contextName, string parameterName)
		{
			string value = _Parameters.GetString(parameterName);
			if (value.Length == 0)
				Log.SendWarning("The \"{0}\" context needs its \"{1}\" parameter.", contextName, parameterName);
			return value;
		}

		public ParameterCollection Parameters
		{
			get { return _Parameters; }
		}
		public bool Satisfied
		{
			get { return _Satisfied; }
			set { _Satisfied = value; }
		}
	}

	/// <summary>
	/// Asks an extension whether it supports a language; a handler sets Handled to say it does.
	/// </summary>
	public class LanguageSupportedEventArgs : EventArgs
	{
		private readonly string _LanguageID;
		private bool _Handled;

		public LanguageSupportedEventArgs(string languageID)
		{
			_LanguageID = languageID;
		}

		public string LanguageID
		{
			get { return _LanguageID; }
		}
		public bool Handled
		{
			get { return _Handled; }
			set { _Handled = value; }
		}
	}
}
