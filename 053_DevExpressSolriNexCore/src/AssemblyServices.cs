using System;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// The core's service for the assemblies of the core and its plug-ins (SolriNex.Assembly).
	/// </summary>
	public sealed class AssemblyServices : Service
	{
		internal AssemblyServices() : base()
		{
		}

		protected internal override string Name
		{
			get { return "Assembly"; }
		}
		/// <summary>
		/// The plug-in assemblies whose evaluation has expired, as the loader engine found them.
		/// </summary>
		public DevExpress.SolriNex.Common.IPlugInAssemblyCollection ExpiredAssemblies
		{
			get { return SolriNex.LoaderEngine == null ? null : SolriNex.LoaderEngine.ExpiredAssemblies; }
		}
		/// <summary>
		/// The plug-in assemblies loaded for evaluation, each with its expiration date.
		/// </summary>
		public DevExpress.SolriNex.Common.IPlugInAssemblyCollection EvaluationAssemblies
		{
			get { return SolriNex.LoaderEngine == null ? null : SolriNex.LoaderEngine.EvaluationAssemblies; }
		}
		/// <summary>
		/// The plug-in assemblies whose evaluation window has not begun yet.
		/// </summary>
		public DevExpress.SolriNex.Common.IPlugInAssemblyCollection FutureAssemblies
		{
			get { return SolriNex.LoaderEngine == null ? null : SolriNex.LoaderEngine.FutureAssemblies; }
		}
	}
}
