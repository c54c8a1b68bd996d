/*
 * Hooks an expression simplifier into the parser services for as long as the plug-in is loaded.
 * InitializePlugIn runs base initialization and then registers the simplifier. FinalizePlugIn runs
 * base finalization and then unregisters it. The simplifier is a MixedSimplifier, built lazily on
 * first access through the Simplifier property and cached, so registration always hands over the
 * same instance for the life of this object.
 */
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Common;

using Refactor_Engine;

namespace Refactor_Engine
{
    public class ExpressionSimplifierPlugIn : StandardPlugIn
    {
        System.ComponentModel.Container components = null;

        public ExpressionSimplifierPlugIn()
        {
            // This call is required by the Designer.
            InitializeComponent();
        }

        #region PlugInBase override members
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
            RegisterSimlifier();
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
            UnRegisterSimplifier();
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion

        #region private

        private IExpressionSimplifier CreateSimplifier()
        {
            return new MixedSimplifier();
        }

        private void RegisterSimlifier()
        {
            // CreateSimplifier as shown never yields null, so this guard only matters if that
            // factory is changed to return null.
            if (Simplifier != null)
            {
                ParserServices.RegisterExpressionSimplifier(Simplifier);
            }
        }

        private void UnRegisterSimplifier()
        {
            // Takes no argument, so it runs even when registration was skipped.
            ParserServices.UnregisterExpressionSimplifier();
        }

        #endregion

        private IExpressionSimplifier _Simplifier;
        private IExpressionSimplifier Simplifier
        {
            get
            {
                // Creates the simplifier on first read; later reads return the cached instance.
                if (_Simplifier == null)
                    _Simplifier = CreateSimplifier();
                return _Simplifier;
            }
        }
    }
}
