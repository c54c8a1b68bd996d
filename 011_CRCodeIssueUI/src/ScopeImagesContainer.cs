/*
 * Holds the scope and checker icons in one shared ImageList, loaded from the component's resources
 * with lime as the transparent colour. GetImage looks an icon up by casting a ScopeImageIndex
 * value to its position in that list.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CR_CodeIssueUI {
	public class ScopeImagesContainer : Component {
		/// <summary>
		/// Created once on first use of the type; every static accessor reads from this instance.
		/// </summary>
		private static readonly ScopeImagesContainer _Instance = new ScopeImagesContainer();

		private System.ComponentModel.IContainer components;
		private ImageList ilImages;

		private ScopeImagesContainer() {
			InitializeComponent();
		}
		private ScopeImagesContainer(System.ComponentModel.IContainer container) {
			container.Add(this);
			InitializeComponent();
		}
		public static Image GetImage(ScopeImageIndex index) {
			var images = Images;
			// The enum's numeric value is used as the position, so its values must follow the
			// order the twelve images are stored in.
			return images.Images[((int)index)];
		}

		public static ImageList Images { get { return _Instance.ilImages; } }

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScopeImagesContainer));
			this.ilImages = new System.Windows.Forms.ImageList(this.components);
			// 
			// ilImages
			// 
			this.ilImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilImages.ImageStream")));
			this.ilImages.TransparentColor = System.Drawing.Color.Lime;
			this.ilImages.Images.SetKeyName(0, "Solution.bmp");
			this.ilImages.Images.SetKeyName(1, "Project.bmp");
			this.ilImages.Images.SetKeyName(2, "ProjectCs.bmp");
			this.ilImages.Images.SetKeyName(3, "ProjectVb.bmp");
			this.ilImages.Images.SetKeyName(4, "FolderClosed.bmp");
			this.ilImages.Images.SetKeyName(5, "FolderOpened.bmp");
			this.ilImages.Images.SetKeyName(6, "File.bmp");
			this.ilImages.Images.SetKeyName(7, "FileCs.bmp");
			this.ilImages.Images.SetKeyName(8, "FileVb.bmp");
			this.ilImages.Images.SetKeyName(9, "Provider.bmp");
			this.ilImages.Images.SetKeyName(10, "ProviderIgnored.bmp");
			this.ilImages.Images.SetKeyName(11, "ProviderSuppressed.bmp");

		}

		#endregion
	}
}
