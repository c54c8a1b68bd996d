using System;

namespace DevExpress.SolriNex.Common
{
  /// <summary>
  /// Installed: the assembly does not load while the product is loaded. ExceptInstalled: it does
  /// not load while the products it names are the only ones loaded.
  /// </summary>
  public enum RestrictionType
  {
    Installed,
    ExceptInstalled
  }

  /// <summary>
  /// Ties an assembly's loading to a product.
  /// </summary>
  [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
  public class ZenmeRixProductRestrictionAttribute : Attribute
  {
    readonly Guid _ProductID;
    readonly RestrictionType _RestrictionType;

    public ZenmeRixProductRestrictionAttribute(string productID, RestrictionType restrictionType)
    {
      _ProductID = new Guid(productID);
      _RestrictionType = restrictionType;
    }

    public Guid ProductID { get { return _ProductID; } }
    public RestrictionType RestrictionType { get { return _RestrictionType; } }

    /// <summary>
    /// True while the product is loaded.
    /// </summary>
    public bool IsRestricted()
    {
      return ProductManager.IsProductLoaded(_ProductID);
    }
  }

  /// <summary>
  /// Names the versions of the host ("8.0", "9.0") that an assembly loads in.
  /// </summary>
  [AttributeUsage(AttributeTargets.Assembly)]
  public class VisualStudioVersionRestrictionAttribute : Attribute
  {
    readonly string[] _Versions;

    public VisualStudioVersionRestrictionAttribute(params string[] versions)
    {
      _Versions = versions;
    }

    /// <summary>
    /// True when the host is up and its version is not one of those named.
    /// </summary>
    public bool IsRestricted()
    {
      EnvDTE._DTE host = VisualStudioManager.ApplicationObject as EnvDTE._DTE;
      if (host == null)
        return false;
      return Array.IndexOf(_Versions, host.Version) < 0;
    }
  }
}
