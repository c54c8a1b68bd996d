using System.Windows.Forms;
using DevExpress.SolriNex.Core;

namespace DX_UserInfo
{
	/// <summary>
	/// Options page of the user's details (first, middle and last name, and any other field): one
	/// row a field, kept in the page's storage as UserAttrList writes it, which the user info
	/// string providers read.
	/// </summary>
	public class OptUserInfo : DevExpress.SolriNex.Core.OptionsPage
	{
		const string STR_Field = "Field";
		const string STR_Value = "Value";
		DataGridView grdFields;

		public OptUserInfo()
		{
			InitializeComponent();
		}

		public static string GetCategory()
		{
			return "Core";
		}

		public static string GetPageName()
		{
			return "User Info";
		}

		/// <summary>
		/// The page's storage, read by the plug-in without the page.
		/// </summary>
		public static DecoupledStorage Storage
		{
			get { return DevExpress.SolriNex.Core.SolriNex.Options.GetStorage(GetCategory(), GetPageName()); }
		}

		public override string Category
		{
			get { return GetCategory(); }
		}

		public override string PageName
		{
			get { return GetPageName(); }
		}

		void InitializeComponent()
		{
			grdFields = new DataGridView();
			((System.ComponentModel.ISupportInitialize)(grdFields)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			SuspendLayout();
			grdFields.Dock = DockStyle.Fill;
			grdFields.Name = "grdFields";
			grdFields.Columns.Add(STR_Field, STR_Field);
			grdFields.Columns.Add(STR_Value, STR_Value);
			Controls.Add(grdFields);
			Name = "OptUserInfo";
			Title = "User Info";
			PreparePage += new OptionsPage.PreparePageEventHandler(OptUserInfo_PreparePage);
			CommitChanges += new OptionsPage.CommitChangesEventHandler(OptUserInfo_CommitChanges);
			((System.ComponentModel.ISupportInitialize)(grdFields)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			ResumeLayout(false);
		}

		void OptUserInfo_PreparePage(object sender, OptionsPageStorageEventArgs e)
		{
			UserAttrList fields = new UserAttrList();
			fields.LoadFrom(e.Storage);
			grdFields.Rows.Clear();
			for (int i = 0; i < fields.Count; i++)
				grdFields.Rows.Add(fields.GetKey(i), fields.GetByIndex(i));
		}

		/// <summary>
		/// A row without a field name is left out; a field named twice keeps its last value.
		/// </summary>
		void OptUserInfo_CommitChanges(object sender, OptionsPageStorageEventArgs e)
		{
			UserAttrList fields = new UserAttrList();
			foreach (DataGridViewRow row in grdFields.Rows)
			{
				string field = row.Cells[0].Value as string;
				if (!string.IsNullOrEmpty(field))
					fields[field] = row.Cells[1].Value as string ?? string.Empty;
			}
			fields.SaveTo(e.Storage);
		}
	}
}
