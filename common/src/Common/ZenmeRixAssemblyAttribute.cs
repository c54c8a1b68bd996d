using System;

namespace DevExpress.SolriNex.Common
{
  /// <summary>
  /// Marks an assembly as a plug-in assembly for the loader: its name, its kind, where its updates
  /// are, its evaluation dates (none by default), how it loads by default and whether it may load.
  /// </summary>
  [AttributeUsage(AttributeTargets.Assembly)]
  public class ZenmeRixAssemblyAttribute : Attribute
  {
    readonly string _Name;
    ZenmeRixAssemblyType _Type = ZenmeRixAssemblyType.ProPlugIn;
    string _UpdateLinkText = String.Empty;
    string _UpdateURL = String.Empty;
    DateTime _StartDate = DateTime.MinValue;
    DateTime _ExpirationDate = DateTime.MinValue;
    PlugInLoadType _DefaultLoadType = PlugInLoadType.Annoying;
    LoadAbilityType _LoadAbility = LoadAbilityType.Normal;

    public ZenmeRixAssemblyAttribute(string name)
    {
      _Name = name;
    }

    public string Name { get { return _Name; } }
    public ZenmeRixAssemblyType Type { get { return _Type; } set { _Type = value; } }
    public string UpdateLinkText { get { return _UpdateLinkText; } set { _UpdateLinkText = value; } }
    public string UpdateURL { get { return _UpdateURL; } set { _UpdateURL = value; } }
    public DateTime StartDate { get { return _StartDate; } set { _StartDate = value; } }
    public DateTime ExpirationDate { get { return _ExpirationDate; } set { _ExpirationDate = value; } }
    public PlugInLoadType DefaultLoadType { get { return _DefaultLoadType; } set { _DefaultLoadType = value; } }
    public LoadAbilityType LoadAbility { get { return _LoadAbility; } set { _LoadAbility = value; } }
  }

  /// <summary>
  /// The older mark of a plug-in assembly: name, kind, updates and evaluation dates.
  /// </summary>
  [AttributeUsage(AttributeTargets.Assembly)]
  public class SolriNexAssemblyAttribute : Attribute
  {
    readonly string _Name;
    ZenmeRixAssemblyType _AssemblyType = ZenmeRixAssemblyType.ProPlugIn;
    string _UpdateLinkText = String.Empty;
    string _UpdateURL = String.Empty;
    DateTime _StartDate = DateTime.MinValue;
    DateTime _ExpirationDate = DateTime.MinValue;

    public SolriNexAssemblyAttribute(string name)
    {
      _Name = name;
    }

    public string Name { get { return _Name; } }
    public ZenmeRixAssemblyType AssemblyType { get { return _AssemblyType; } set { _AssemblyType = value; } }
    public string UpdateLinkText { get { return _UpdateLinkText; } set { _UpdateLinkText = value; } }
    public string UpdateURL { get { return _UpdateURL; } set { _UpdateURL = value; } }
    public DateTime StartDate { get { return _StartDate; } set { _StartDate = value; } }
    public DateTime ExpirationDate { get { return _ExpirationDate; } set { _ExpirationDate = value; } }
  }

  public enum LoadAuthorization
  {
    NotAuthorized,
    Authorized
  }

  /// <summary>
  /// Says whether an assembly may load while the loader loads only the maker's plug-ins.
  /// </summary>
  [AttributeUsage(AttributeTargets.Assembly)]
  public class ZenmeRixAuthorizedAssemblyAttribute : Attribute
  {
    readonly LoadAuthorization _Authorization;

    public ZenmeRixAuthorizedAssemblyAttribute(LoadAuthorization authorization)
    {
      _Authorization = authorization;
    }

    public LoadAuthorization Authorization { get { return _Authorization; } }
  }
}
