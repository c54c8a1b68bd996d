namespace CR_Embedding
{
    partial class EmbeddingsPlugIn
    {
        private System.ComponentModel.IContainer components;
        private DevExpress.SolriNex.Core.Action cmdEmbedParentheses;
        private DevExpress.SolriNex.Core.Action cmdEmbedBrackets;
        private DevExpress.SolriNex.Core.Action cmdEmbed;
        private DevExpress.SolriNex.PlugInCore.ActionHint actEmbed;
        private DevExpress.SolriNex.Core.Action cmdEmbedNotParentheses;
        private DevExpress.SolriNex.Core.Action actSelectionStripLeftRight;
        private DevExpress.SolriNex.Extensions.ContextProvider ctxSelectionLinesWrappedWith;
        private DevExpress.SolriNex.Extensions.ContextProvider ctxSelectionLinesStartWith;
        private DevExpress.SolriNex.Core.CodeProvider cpEmbed;
        private DevExpress.SolriNex.Extensions.ContextProvider ctxSelectionLinesEndWith;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EmbeddingsPlugIn));
            DevExpress.SolriNex.Core.Parameter blockNameParameter = new DevExpress.SolriNex.Core.Parameter(new DevExpress.SolriNex.Core.StringParameterType());
            DevExpress.SolriNex.Core.Parameter leftParameter = new DevExpress.SolriNex.Core.Parameter(new DevExpress.SolriNex.Core.StringParameterType());
            DevExpress.SolriNex.Core.Parameter rightParameter = new DevExpress.SolriNex.Core.Parameter(new DevExpress.SolriNex.Core.StringParameterType());
            DevExpress.SolriNex.Core.Parameter wrappedMatchLeftParameter = new DevExpress.SolriNex.Core.Parameter(new DevExpress.SolriNex.Core.StringParameterType());
            DevExpress.SolriNex.Core.Parameter wrappedMatchRightParameter = new DevExpress.SolriNex.Core.Parameter(new DevExpress.SolriNex.Core.StringParameterType());
            DevExpress.SolriNex.Core.Parameter startMatchLeftParameter = new DevExpress.SolriNex.Core.Parameter(new DevExpress.SolriNex.Core.StringParameterType());
            DevExpress.SolriNex.Core.Parameter endMatchLeftParameter = new DevExpress.SolriNex.Core.Parameter(new DevExpress.SolriNex.Core.StringParameterType());
            DevExpress.SolriNex.Core.Parameter endMatchRightParameter = new DevExpress.SolriNex.Core.Parameter(new DevExpress.SolriNex.Core.StringParameterType());
            this.cmdEmbed = new DevExpress.SolriNex.Core.Action(this.components);
            this.cmdEmbedParentheses = new DevExpress.SolriNex.Core.Action(this.components);
            this.cmdEmbedBrackets = new DevExpress.SolriNex.Core.Action(this.components);
            this.actEmbed = new DevExpress.SolriNex.PlugInCore.ActionHint(this.components);
            this.cmdEmbedNotParentheses = new DevExpress.SolriNex.Core.Action(this.components);
            this.actSelectionStripLeftRight = new DevExpress.SolriNex.Core.Action(this.components);
            this.ctxSelectionLinesWrappedWith = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxSelectionLinesStartWith = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.ctxSelectionLinesEndWith = new DevExpress.SolriNex.Extensions.ContextProvider(this.components);
            this.cpEmbed = new DevExpress.SolriNex.Core.CodeProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.cmdEmbed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmdEmbedParentheses)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmdEmbedBrackets)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actEmbed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmdEmbedNotParentheses)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actSelectionStripLeftRight)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxSelectionLinesWrappedWith)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxSelectionLinesStartWith)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxSelectionLinesEndWith)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpEmbed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // cmdEmbed
            // 
            this.cmdEmbed.ActionName = "Embed";
            this.cmdEmbed.ButtonText = "Embed...";
            this.cmdEmbed.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
            this.cmdEmbed.Description = "Embeds the selection inside the specified code block. ";
            this.cmdEmbed.Image = ((System.Drawing.Bitmap)(resources.GetObject("cmdEmbed.Image")));
            this.cmdEmbed.ImageBackColor = System.Drawing.Color.FromArgb(0, 0, 0, 0);
            blockNameParameter.DefaultValue = "";
            blockNameParameter.Description = "The name of the code block to embed. You can create custom code blocks in the Embedding options page.";
            blockNameParameter.Name = "BlockName";
            blockNameParameter.Optional = false;
            this.cmdEmbed.Parameters.Add(blockNameParameter);
            this.cmdEmbed.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.cmdEmbedding_Execute);
            this.cmdEmbed.UseFeatureUI = false;
            // 
            // cmdEmbedParentheses
            // 
            this.cmdEmbedParentheses.ActionName = "EmbedParentheses";
            this.cmdEmbedParentheses.ButtonText = "Embed (...)";
            this.cmdEmbedParentheses.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
            this.cmdEmbedParentheses.Description = "Embeds the selection inside parentheses";
            this.cmdEmbedParentheses.Image = ((System.Drawing.Bitmap)(resources.GetObject("cmdEmbedParentheses.Image")));
            this.cmdEmbedParentheses.ImageBackColor = System.Drawing.Color.FromArgb(0, 0, 0, 0);
            this.cmdEmbedParentheses.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.cmdEmbedParentheses_Execute);
            this.cmdEmbedParentheses.UseFeatureUI = false;
            // 
            // cmdEmbedBrackets
            // 
            this.cmdEmbedBrackets.ActionName = "EmbedBrackets";
            this.cmdEmbedBrackets.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
            this.cmdEmbedBrackets.Description = "Embeds the selection inside square brackets -- [...]";
            this.cmdEmbedBrackets.Image = ((System.Drawing.Bitmap)(resources.GetObject("cmdEmbedBrackets.Image")));
            this.cmdEmbedBrackets.ImageBackColor = System.Drawing.Color.FromArgb(0, 0, 0, 0);
            this.cmdEmbedBrackets.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.cmdEmbedBrackets_Execute);
            this.cmdEmbedBrackets.UseFeatureUI = false;
            // 
            // actEmbed
            // 
            this.actEmbed.Color = System.Drawing.Color.FromArgb(23, 0, 232);
            this.actEmbed.Feature = "Selection Tools";
            this.actEmbed.OptionsPath = null;
            this.actEmbed.ResetDisplayCountOnStartup = false;
            this.actEmbed.Text = "Embed";
            // 
            // cmdEmbedNotParentheses
            // 
            this.cmdEmbedNotParentheses.ActionName = "EmbedNotParentheses";
            this.cmdEmbedNotParentheses.ButtonText = "Embed !(...)";
            this.cmdEmbedNotParentheses.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
            this.cmdEmbedNotParentheses.Description = "Embeds the selection inside parens preceded by the NOT operator -- \"!(...)\".";
            this.cmdEmbedNotParentheses.Image = ((System.Drawing.Bitmap)(resources.GetObject("cmdEmbedNotParentheses.Image")));
            this.cmdEmbedNotParentheses.ImageBackColor = System.Drawing.Color.FromArgb(0, 0, 0, 0);
            this.cmdEmbedNotParentheses.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.cmdEmbedNotParentheses_Execute);
            this.cmdEmbedNotParentheses.UseFeatureUI = false;
            // 
            // actSelectionStripLeftRight
            // 
            this.actSelectionStripLeftRight.ActionName = "SelectionStripLeftRight";
            this.actSelectionStripLeftRight.CommonMenu = DevExpress.SolriNex.Menus.VsCommonBar.None;
            this.actSelectionStripLeftRight.Description = "Removes the specified text from the start and end of each line in the selection, ignoring white space.";
            this.actSelectionStripLeftRight.Image = ((System.Drawing.Bitmap)(resources.GetObject("actSelectionStripLeftRight.Image")));
            this.actSelectionStripLeftRight.ImageBackColor = System.Drawing.Color.FromArgb(0, 0, 0, 0);
            leftParameter.DefaultValue = "";
            leftParameter.Description = "The text to strip from the left side of each line in the selection.";
            leftParameter.Name = "left";
            leftParameter.Optional = false;
            rightParameter.DefaultValue = "";
            rightParameter.Description = "The text to strip from the right side of each line in the selection.";
            rightParameter.Name = "right";
            rightParameter.Optional = false;
            this.actSelectionStripLeftRight.Parameters.Add(leftParameter);
            this.actSelectionStripLeftRight.Parameters.Add(rightParameter);
            this.actSelectionStripLeftRight.Execute += new DevExpress.SolriNex.Core.CommandExecuteEventHandler(this.actSelectionStripLeftRight_Execute);
            // 
            // ctxSelectionLinesWrappedWith
            // 
            this.ctxSelectionLinesWrappedWith.Description = "Satisfied if each non-empty line in the selection starts and ends with the specified text.";
            wrappedMatchLeftParameter.DefaultValue = "";
            wrappedMatchLeftParameter.Description = "The text to match at the start of each line in the selection.";
            wrappedMatchLeftParameter.Name = "matchLeft";
            wrappedMatchLeftParameter.Optional = false;
            wrappedMatchRightParameter.DefaultValue = "";
            wrappedMatchRightParameter.Description = "The text to match at the start of each line in the selection.";
            wrappedMatchRightParameter.Name = "matchRight";
            wrappedMatchRightParameter.Optional = false;
            this.ctxSelectionLinesWrappedWith.Parameters.Add(wrappedMatchLeftParameter);
            this.ctxSelectionLinesWrappedWith.Parameters.Add(wrappedMatchRightParameter);
            this.ctxSelectionLinesWrappedWith.ProviderName = "Editor\\Selection\\Lines Wrapped With";
            this.ctxSelectionLinesWrappedWith.Register = true;
            this.ctxSelectionLinesWrappedWith.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxSelectionLinesWrappedWith_ContextSatisfied);
            // 
            // ctxSelectionLinesStartWith
            // 
            this.ctxSelectionLinesStartWith.Description = "Satisfied if each non-empty line in the selection starts with the specified text.";
            startMatchLeftParameter.DefaultValue = "";
            startMatchLeftParameter.Description = "The text to match at the start of each line in the selection.";
            startMatchLeftParameter.Name = "matchLeft";
            startMatchLeftParameter.Optional = false;
            this.ctxSelectionLinesStartWith.Parameters.Add(startMatchLeftParameter);
            this.ctxSelectionLinesStartWith.ProviderName = "Editor\\Selection\\Lines Start With";
            this.ctxSelectionLinesStartWith.Register = true;
            this.ctxSelectionLinesStartWith.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxSelectionLinesStartWith_ContextSatisfied);
            // 
            // ctxSelectionLinesEndWith
            // 
            this.ctxSelectionLinesEndWith.Description = "Satisfied if each non-empty line in the selection starts and ends with the specified text.";
            endMatchLeftParameter.DefaultValue = "";
            endMatchLeftParameter.Description = "The text to match at the start of each line in the selection.";
            endMatchLeftParameter.Name = "matchLeft";
            endMatchLeftParameter.Optional = false;
            endMatchRightParameter.DefaultValue = "";
            endMatchRightParameter.Description = "The text to match at the start of each line in the selection.";
            endMatchRightParameter.Name = "matchRight";
            endMatchRightParameter.Optional = false;
            this.ctxSelectionLinesEndWith.Parameters.Add(endMatchLeftParameter);
            this.ctxSelectionLinesEndWith.Parameters.Add(endMatchRightParameter);
            this.ctxSelectionLinesEndWith.ProviderName = "Editor\\Selection\\Lines End With";
            this.ctxSelectionLinesEndWith.Register = true;
            this.ctxSelectionLinesEndWith.ContextSatisfied += new DevExpress.SolriNex.Core.ContextSatisfiedEventHandler(this.ctxSelectionLinesEndWith_ContextSatisfied);
            // 
            // cpEmbed
            // 
            this.cpEmbed.ActionHintText = "Embed Selection";
            this.cpEmbed.AutoActivate = true;
            this.cpEmbed.AutoUndo = false;
            this.cpEmbed.Description = "Embeds the selection inside the specified code block.";
            this.cpEmbed.ProviderName = "Embed Selection";
            this.cpEmbed.Register = true;
            this.cpEmbed.SupportsAsyncMode = false;
            this.cpEmbed.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpEmbed_Apply);
            this.cpEmbed.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpEmbed_CheckAvailability);
            // 
            // EmbeddingsPlugIn
            // 
            this.DocumentLanguageChanged += new DevExpress.SolriNex.Core.DocumentLanguageChangedHandler(this.EmbeddingsPlugIn_DocumentLanguageChanged);
            ((System.ComponentModel.ISupportInitialize)(this.cmdEmbed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmdEmbedParentheses)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmdEmbedBrackets)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actEmbed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmdEmbedNotParentheses)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actSelectionStripLeftRight)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxSelectionLinesWrappedWith)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxSelectionLinesStartWith)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ctxSelectionLinesEndWith)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpEmbed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
    }
}
