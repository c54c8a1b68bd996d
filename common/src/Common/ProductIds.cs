using System;

namespace DevExpress.SolriNex.Common
{
  /// <summary>
  /// The IDs of the engine and of the products built on it.
  /// </summary>
  public static class ProductIds
  {
    public static readonly Guid ZenmeRix = new Guid("06816670-f12f-42ba-b0af-77c1193a05ab");
    public static readonly Guid SolriNex = new Guid("e5e0a959-2d42-4ac6-9d09-8602ff0934c8");
    public static readonly Guid Refactor = new Guid("1e55a455-96fb-4184-890a-982f0f0c09b4");
    public static readonly Guid RefactorForAsp = new Guid("27b675f2-c0f4-4bcc-aa0d-f938225a1ec3");
    public static readonly Guid RefactorForCPP = new Guid("b3720425-ca36-4e4e-8569-8752910d48de");
    public static readonly Guid RefactorForCSharp = new Guid("c56b6860-8751-4e91-90d3-6549d2a6475a");
    public static readonly Guid RefactorForVB = new Guid("7adb56ab-cbcd-4ea1-a2e7-576c14e27c1d");

    /// <summary>
    /// True for the products made for the whole IDE rather than for one language or one kind of
    /// project.
    /// </summary>
    public static bool IsIDEProductID(Guid id)
    {
      return id == SolriNex || id == Refactor;
    }
  }

  /// <summary>
  /// The kind of a product module.
  /// </summary>
  public enum ModuleTypes
  {
    SolriNex,
    DevelopmentTool,
    Optional,
    Dynamic,
    Commercial
  }
}
