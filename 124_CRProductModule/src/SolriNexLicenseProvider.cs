using DevExpress.ZenmeRix.LicenseUtils;

namespace CR_ProductModule
{
	/// <summary>
	/// Ties the license check named on SolriNexProductModule to the SolriNex product kind.
	/// </summary>
	public class SolriNexLicenseProvider : DXLicenseProvider
	{
		protected override ProductKind Kind { get { return ProductKind.SolriNex; } }
	}
}
