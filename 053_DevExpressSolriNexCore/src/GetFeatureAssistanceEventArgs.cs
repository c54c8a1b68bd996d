using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Raised when a language is asked for assistance with one of its features
	/// (GetFeatureAssistanceHandler).
	/// </summary>
	public class GetFeatureAssistanceEventArgs : EventArgs
	{
	}
}
