/*
 * Holds a feature's name, description and option page, fixed once by the constructor and exposed
 * read-only through the IFeature and IFeatureWithScope properties. Every instance reports the
 * scope "Embedings" and the SolriNex product, whatever strings it was given.
 */
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.ZenmeRix.Controls;
using DevExpress.ZenmeRix.Controls.XtraBars;
using System.Windows.Forms;

namespace CR_Embedding
{
    public class EmbedingFeature : IFeatureWithScope, IFeature
    {
        #region Constructor
        /// <summary>
        /// Stores the three arguments as given, without null checks, so a null argument comes back
        /// unchanged from its matching property.
        /// </summary>
        public EmbedingFeature(string name, string description, string optionPage)
        {
            _Name = name;
            _Description = description;
            _OptionPage = optionPage;
        }
        #endregion

        #region Private Fields
        string _Description;
        string _Name;
        string _OptionPage;
        #endregion

        #region IFeatureWithScope Support
        public string Scope { get { return "Embedings"; } }
        #endregion

        #region IFeature Members
        /// <summary>
        /// The getter always returns null and the setter discards its value, so assigning controls
        /// here has no effect.
        /// </summary>
        public IActionControls Controls
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        public string Description
        {
            get
            {
                {
                    return _Description;
                }
            }
        }

        public FeatureProduct FeatureProduct
        {
            get { return FeatureProduct.SolriNex; }
        }

        public string Name
        {
            get
            {
                {
                    return _Name;
                }
            }
        }

        /// <summary>
        /// Returns the constructor's optionPage argument.
        /// </summary>
        public string OptionsPage
        {
            get
            {
                {
                    return _OptionPage;
                }
            }
        }
        #endregion
    }
}
