using System;
using System.ComponentModel;

namespace DevExpress.ZenmeRix.LicenseUtils
{
  /// <summary>
  /// A product's kind, as a licence names it.
  /// </summary>
  public sealed class ProductKind
  {
    readonly string _Name;

    public ProductKind(string name)
    {
      _Name = name;
    }

    public static readonly ProductKind SolriNex = new ProductKind("SolriNex");

    public override string ToString()
    {
      return _Name;
    }
  }

  public static class PredefinedProductKinds
  {
    public static readonly ProductKind Refactor = new ProductKind("Refactor");
  }

  /// <summary>
  /// The licence check of a product module. No licence key is made or accepted here: the check
  /// grants no licence, so LicenseManager.Validate on a product refuses it.
  /// </summary>
  public abstract class DXLicenseProvider : LicenseProvider
  {
    protected abstract ProductKind Kind { get; }

    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
    {
      if (allowExceptions)
        throw new LicenseException(type, instance, String.Format("No licence for {0} was found.", Kind));
      return null;
    }
  }
}
