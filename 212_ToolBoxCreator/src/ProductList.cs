/*
 * Describes products as trees of ProductItem, each holding a display name, an assembly, optional
 * component text and the IDE versions it targets. Platform groups product names under a toolbox
 * page name, and subproducts are looked up by exact name through GetSubProduct.
 */
namespace ToolBoxCreator
{
    public class ProductItem
    {
        string assembly;
        string appName;
        IDE ide;
        ProductItem[] subProducts;
        string components;

        /// <summary>
        /// No constructor sets this public field, so it stays null until assigned from outside.
        /// </summary>
        public string FullPath;

        /// <summary>
        /// All the convenience overloads end in the five-argument constructor; those without an ide
        /// argument pass IDE.All, and those without components pass null.
        /// </summary>
        public ProductItem(string appName, string assembly, params ProductItem[] subProducts)
            : this(appName, assembly, null, IDE.All, subProducts) { }
        public ProductItem(string appName, string assembly, string components, params ProductItem[] subProducts)
            : this(appName, assembly, components, IDE.All, subProducts) { }
        public ProductItem(string appName, string assembly, string components, IDE ide, params ProductItem[] subProducts)
        {
            this.appName = appName;
            this.assembly = assembly;
            this.ide = ide;
            this.subProducts = subProducts;
            // An empty subproduct array is stored as null, so callers must test SubProducts for
            // null rather than for length; the overloads that pass new ProductItem[0] depend on
            // this.
            if (this.subProducts != null && this.subProducts.Length == 0)
                this.subProducts = null;
            this.components = components;
        }
        public ProductItem(string appName, string assembly) : this(appName, assembly, new ProductItem[0]) { }
        public ProductItem(string appName, string assembly, string components) : this(appName, assembly, components, IDE.All) { }
        public ProductItem(string appName, string assembly, string components, IDE ide) : this(appName, assembly, components, ide, new ProductItem[0]) { }

        public string AppName { get { return appName; } }
        public IDE Ide { get { return ide; } }
        public string Assembly { get { return assembly; } }
        public string Components { get { return components; } }
        public ProductItem[] SubProducts
        {
            get { return subProducts; }
        }
        public ProductItem GetSubProduct(string name)
        {
            // Returns null both when there are no subproducts and when none matches; the ==
            // comparison is ordinal and case-sensitive.
            if (SubProducts == null)
                return null;
            foreach (ProductItem item in SubProducts)
                if (item.AppName == name)
                    return item;
            return null;
        }
    }
    public class Platform
    {
        string platformName;
        string toolBoxPageName;
        string[] productNames;
        bool isWeb;
        bool isWpf;

        /// <summary>
        /// The params overload always leaves both IsWeb and IsWpf false.
        /// </summary>
        public Platform(string platformName, string toolBoxPageName, params string[] productNames)
            : this(platformName, toolBoxPageName, productNames, false) { }
        public Platform(string platformName, string toolBoxPageName, string[] productNames, bool isWeb)
            : this(platformName, toolBoxPageName, productNames, isWeb, false) { }

        public Platform(string platformName, string toolBoxPageName, string[] productNames, bool isWeb, bool isWpf)
        {
            this.isWeb = isWeb;
            this.isWpf = isWpf;
            this.platformName = platformName;
            this.toolBoxPageName = toolBoxPageName;
            this.productNames = productNames;
        }

        public bool IsWeb { get { return isWeb; } }
        public bool IsWpf { get { return isWpf; } }
        public string PlatformName { get { return platformName; } }
        public string ToolBoxPageName { get { return toolBoxPageName; } }
        public string[] ProductNames { get { return productNames; } }
    }
    /// <summary>
    /// Each value is a single bit, so All equals 7, and membership such as VS2008 can be tested by
    /// a bitwise AND with Ide.
    /// </summary>
    public enum IDE
    {
        VS2005 = 1,
        VS2008 = 2,
        VS2010 = 4,

        All = VS2005 | VS2008 | VS2010,
    }
}
