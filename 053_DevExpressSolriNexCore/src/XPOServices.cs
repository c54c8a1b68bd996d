using System;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Diagnostics.Core;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.ZenmeRix.XPO
{
	/// <summary>
	/// What the persistent-object support tells of a type.
	/// </summary>
	public interface IXPOServices
	{
		bool IsPersistent(TypeDeclaration type);
	}

	/// <summary>
	/// The core's persistent-object service: it forwards to the engine that the support plug-in
	/// registers, demanding the plug-in's load the first time it is asked.
	/// </summary>
	public sealed class XPOServices : Service, IXPOServices
	{
		static IXPOServices _Engine;

		protected internal override string Name
		{
			get { return "XPO"; }
		}

		/// <summary>
		/// Null while the support plug-in is not loaded; a failed demand is logged.
		/// </summary>
		internal static IXPOServices Engine
		{
			get
			{
				if (_Engine == null)
				{
					DemandResult result = DevExpress.SolriNex.Core.SolriNex.LoaderEngine.DemandService("XPO");
					if ((result & DemandResult.ErrorOccured) == DemandResult.ErrorOccured)
						Log.SendErrorWithStackTrace("Attempt to demand XPOServices has failed.");
				}
				return _Engine;
			}
			set
			{
				if (_Engine != null && value != null)
					throw new InvalidOperationException("XPOServices.Engine is already set.");
				_Engine = value;
			}
		}

		/// <summary>
		/// False when no support plug-in is there to say otherwise.
		/// </summary>
		public bool IsPersistent(TypeDeclaration type)
		{
			IXPOServices engine = Engine;
			return engine != null && engine.IsPersistent(type);
		}
	}
}
