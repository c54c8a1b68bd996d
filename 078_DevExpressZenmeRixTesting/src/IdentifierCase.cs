/*
 * Identifier casing; TestHelper stores its integer value as the style setting.
 */
namespace DevExpress.ZenmeRix.Testing {
  public enum IdentifierCase {
    Camel = 0,
    Pascal = 1
  }
}
