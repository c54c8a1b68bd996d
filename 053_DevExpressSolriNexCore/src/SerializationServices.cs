using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the serialization of settings (SolriNex.Serialization).
	/// </summary>
	public sealed class SerializationServices : Service
	{
		internal SerializationServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "Serialization"; }
		}
	}
}
