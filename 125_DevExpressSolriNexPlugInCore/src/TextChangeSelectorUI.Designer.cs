namespace DevExpress.SolriNex.PlugInCore {
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Resources;
    using DevExpress.SolriNex.Common;
    using DevExpress.SolriNex.Core;
    using DevExpress.SolriNex.StructuralParser;
    using DevExpress.SolriNex.Diagnostics.General;
    using EnvDTE;
    
    public partial class TextChangeSelectorUI: Component {
        private ImageList imLongList;
        private ImageList imList;
        ShortcutsHint keyHntCallReplacement;
        private IContainer components = null;
        
        public TextChangeSelectorUI(IContainer container) {
            container.Add(this);
            InitializeComponent();
            LoadUserInterfaceText();
            InitializeVariables();
        }
        
        public TextChangeSelectorUI() {
            InitializeComponent();
            LoadUserInterfaceText();
            InitializeVariables();
        }
        
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            ResourceManager resources = new ResourceManager(typeof(TextChangeSelectorUI));
            this.imLongList = new System.Windows.Forms.ImageList(this.components);
            this.imList = new System.Windows.Forms.ImageList(this.components);
            this.keyHntCallReplacement = new DevExpress.SolriNex.Core.ShortcutsHint(this.components);
            // 
            // imLongList
            // 
            this.imLongList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imLongList.ImageSize = new System.Drawing.Size(21, 16);
            this.imLongList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imLongList.ImageStream")));
            this.imLongList.TransparentColor = System.Drawing.Color.Lime;
            // 
            // imList
            // 
            this.imList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imList.ImageSize = new System.Drawing.Size(16, 16);
            this.imList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imList.ImageStream")));
            this.imList.TransparentColor = System.Drawing.Color.Lime;
            // 
            // keyHntCallReplacement
            // 
            this.keyHntCallReplacement.AnimationSpeed = DevExpress.SolriNex.Core.AnimationSpeed.Normal;
            this.keyHntCallReplacement.Behavior = "Behavior";
            this.keyHntCallReplacement.FeatureDetail = null;
            this.keyHntCallReplacement.Key = "Key";
            this.keyHntCallReplacement.Title = "Replace this call";
            this.keyHntCallReplacement.UserGuidePage = null;
            this.keyHntCallReplacement.CalcIconSize += new DevExpress.SolriNex.Core.CalcIconSizeEventHandler(this.keyHntCallReplacement_CalcIconSize);
            this.keyHntCallReplacement.DrawIcon += new DevExpress.SolriNex.Core.DrawIconEventHandler(this.keyHntCallReplacement_DrawIcon);
        }
    }
}
