using DevExpress.SolriNex.Core;

namespace DorbeVia
{
  /// <summary>
  /// The scope that new members of each kind get, as an options page keeps it (section Scopes,
  /// one key a kind). Default is a new set: fields, constants, methods and nested types private,
  /// properties, events and types public.
  /// </summary>
  public class ScopeOptions
  {
    const string SECTION_Scopes = "Scopes";

    public MemberScope FieldScope { get; set; } = MemberScope.Private;
    public MemberScope ConstantScope { get; set; } = MemberScope.Private;
    public MemberScope MethodScope { get; set; } = MemberScope.Private;
    public MemberScope PropertyScope { get; set; } = MemberScope.Public;
    public MemberScope EventScope { get; set; } = MemberScope.Public;
    public MemberScope TypeScope { get; set; } = MemberScope.Public;
    public MemberScope NestedTypeScope { get; set; } = MemberScope.Private;

    public static ScopeOptions Default
    {
      get { return new ScopeOptions(); }
    }

    public static ScopeOptions LoadFrom(DecoupledStorage storage)
    {
      ScopeOptions options = Default;
      options.Load(storage);
      return options;
    }

    /// <summary>
    /// A kind the storage has no value for keeps the one it has.
    /// </summary>
    public void Load(DecoupledStorage storage)
    {
      FieldScope = storage.ReadEnum<MemberScope>(SECTION_Scopes, "Field", FieldScope);
      ConstantScope = storage.ReadEnum<MemberScope>(SECTION_Scopes, "Constant", ConstantScope);
      MethodScope = storage.ReadEnum<MemberScope>(SECTION_Scopes, "Method", MethodScope);
      PropertyScope = storage.ReadEnum<MemberScope>(SECTION_Scopes, "Property", PropertyScope);
      EventScope = storage.ReadEnum<MemberScope>(SECTION_Scopes, "Event", EventScope);
      TypeScope = storage.ReadEnum<MemberScope>(SECTION_Scopes, "Type", TypeScope);
      NestedTypeScope = storage.ReadEnum<MemberScope>(SECTION_Scopes, "NestedType", NestedTypeScope);
    }

    public void Save(DecoupledStorage storage)
    {
      storage.WriteEnum(SECTION_Scopes, "Field", FieldScope);
      storage.WriteEnum(SECTION_Scopes, "Constant", ConstantScope);
      storage.WriteEnum(SECTION_Scopes, "Method", MethodScope);
      storage.WriteEnum(SECTION_Scopes, "Property", PropertyScope);
      storage.WriteEnum(SECTION_Scopes, "Event", EventScope);
      storage.WriteEnum(SECTION_Scopes, "Type", TypeScope);
      storage.WriteEnum(SECTION_Scopes, "NestedType", NestedTypeScope);
    }
  }
}
