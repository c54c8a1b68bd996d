/*
 * Source languages a test targets; picks templates, storage IDs and editor settings.
 */
namespace DevExpress.ZenmeRix.Testing {
  public enum Language {
    Unspecified = 0,
    CSharp = 1,
    Basic = 2,
    CPlusPlus = 3,
    ManagedCPlusPlus = 4,
    ASP = 5,
    XAML = 6
  }
}
