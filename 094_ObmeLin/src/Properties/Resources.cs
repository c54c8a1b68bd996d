/*
 * Gives lazy access to the resource set named "ObmeLin.Properties.Resources" that is embedded in
 * this assembly. The first read of ResourceManager builds the manager and caches it in a static
 * field, and later reads return that same instance. Culture is a settable static value, null until
 * something assigns it.
 */
namespace ObmeLin.Properties
{
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    internal class Resources
    {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources()
        {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                // There is no lock here, so concurrent first reads may each build a manager; the
                // last write wins, and any of them reads the same resources.
                if (object.ReferenceEquals(resourceMan, null))
                {
                    // The assembly of this type is where the manager looks up the named resource
                    // set.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ObmeLin.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }
    }
}
