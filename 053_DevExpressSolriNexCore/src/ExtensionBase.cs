/*
 * Base for named extensions: its constructors mirror the base's container and parameterless forms,
 * and ExtensionName reads and writes the inherited _Name field.
 */
using System.ComponentModel;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
    public class ExtensionBase : PlugInExtension
    {
        protected ExtensionBase(IContainer container)
            : base(container)
        {
        }
        protected ExtensionBase()
        {
        }

        [Category("SolriNex"), Description("Name of this Extension.")]
        public string ExtensionName
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
            }
        }
    }
}
