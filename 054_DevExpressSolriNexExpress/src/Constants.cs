/*
 * Fixed string values for the package; Package returns OfficialName as its product name.
 */
namespace DevExpress.SolriNex.Express {
  static class Constants {
    public const string PackageId = "28782936-E99D-4ff4-866E-4FF06447D693";
    public const string OfficialName = "SolriNex Xpress";
    public const string ProductId = "1.0";
  }
}
