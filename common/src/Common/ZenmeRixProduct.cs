using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;

namespace DevExpress.SolriNex.Common
{
  /// <summary>
  /// A product as the engine lists it: its identity, its version and copyright (from the assembly
  /// that declares it) and its evaluation dates. A product without an expiration date never expires.
  /// </summary>
  public abstract class ZenmeRixProduct
  {
    public abstract Guid ID { get; }
    public abstract string Name { get; }
    public abstract string InternalName { get; }
    public abstract string Title { get; }
    public abstract string Description { get; }
    public abstract Image GetImage();

    public virtual Version Version
    {
      get
      {
        System.Version version = GetType().Assembly.GetName().Version;
        return new Version(version.Major, version.Minor, version.Build, version.Revision);
      }
    }

    /// <summary>
    /// The name of the product's documentation folder.
    /// </summary>
    public virtual string ProductDocumentation { get { return InternalName; } }

    public string Copyright1
    {
      get
      {
        AssemblyCopyrightAttribute attribute = Attribute.GetCustomAttribute(GetType().Assembly, typeof(AssemblyCopyrightAttribute)) as AssemblyCopyrightAttribute;
        return attribute == null ? String.Empty : attribute.Copyright;
      }
    }

    public string Copyright2
    {
      get
      {
        AssemblyCompanyAttribute attribute = Attribute.GetCustomAttribute(GetType().Assembly, typeof(AssemblyCompanyAttribute)) as AssemblyCompanyAttribute;
        return attribute == null ? String.Empty : attribute.Company;
      }
    }

    public virtual DateTime StartDate { get { return DateTime.MinValue; } }
    public virtual DateTime ExpirationDate { get { return DateTime.MinValue; } }
    public bool Expires { get { return ExpirationDate != DateTime.MinValue; } }
    public bool IsTrial { get { return Expires; } }

    public override string ToString()
    {
      return Title;
    }
  }

  /// <summary>
  /// Orders products as the engine lists them: the engine first, then the products by name.
  /// </summary>
  public class ZenmeRixProductComparer : IComparer<ZenmeRixProduct>
  {
    public int Compare(ZenmeRixProduct x, ZenmeRixProduct y)
    {
      bool xIsEngine = x.ID == ProductIds.ZenmeRix;
      bool yIsEngine = y.ID == ProductIds.ZenmeRix;
      if (xIsEngine != yIsEngine)
        return xIsEngine ? -1 : 1;
      return String.Compare(x.Name, y.Name, StringComparison.OrdinalIgnoreCase);
    }
  }
}
