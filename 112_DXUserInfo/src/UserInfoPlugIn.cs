/*
 * Publishes the user's stored name attributes to the host as five registered string providers.
 * InitializeComponent creates the providers and wires each GetString event to a handler here.
 * InitializePlugIn then copies them into static fields read through the SP properties, and
 * FinalizePlugIn nulls those fields. Every handler reads the same UserAttrList, loaded lazily from
 * OptUserInfo.Storage on first use and reloaded when options change. Each handler sets an empty
 * string first, so a missing attribute yields "".
 */
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.SolriNex.Menus;



namespace DX_UserInfo
{
	/// <summary>
	/// Provides the user's stored details as string providers.
	/// </summary>
	public class UserInfoPlugIn : StandardPlugIn
	{

		private System.ComponentModel.IContainer components;
		private DevExpress.SolriNex.Extensions.StringProvider GetUserInfo;
		private DevExpress.SolriNex.Extensions.StringProvider GetUserFirstName;
		private DevExpress.SolriNex.Extensions.StringProvider GetUserLastName;
		private DevExpress.SolriNex.Extensions.StringProvider GetUserInitials;
		private DevExpress.SolriNex.Extensions.StringProvider GetUserMiddleName;


		private const string str_FirstName = "First Name";
		private const string str_LastName = "Last Name";
		private const string str_MiddleName = "Middle Name";

		/// <summary>
		/// Cached attributes; null until first read through _UserAttrList or until an options
		/// change.
		/// </summary>
		private UserAttrList _UsrAttr;

		/// <summary>
		/// Static copies of the providers, set in InitializePlugIn and nulled in FinalizePlugIn, so
		/// other code gets null outside that span.
		/// </summary>
		private static DevExpress.SolriNex.Extensions.StringProvider _GetUserInfo;
		private static DevExpress.SolriNex.Extensions.StringProvider _GetUserFirstName;
		private static DevExpress.SolriNex.Extensions.StringProvider _GetUserLastName;
		private static DevExpress.SolriNex.Extensions.StringProvider _GetUserInitials;
		private static DevExpress.SolriNex.Extensions.StringProvider _GetUserMiddleName;

		public static DevExpress.SolriNex.Extensions.StringProvider SPGetUserInfo
		{ 
			get
			{
				return _GetUserInfo;
			}
		}

		public static DevExpress.SolriNex.Extensions.StringProvider SPGetUserFirstName
		{ 
			get
			{
				return _GetUserFirstName;
			}
		}

		public static DevExpress.SolriNex.Extensions.StringProvider SPGetUserLastName
		{ 
			get
			{
				return _GetUserLastName;
			}
		}
		
		public static DevExpress.SolriNex.Extensions.StringProvider SPGetUserInitials
		{ 
			get
			{
				return _GetUserInitials;
			}
		}

		public static DevExpress.SolriNex.Extensions.StringProvider SPGetUserMiddleName
		{ 
			get
			{
				return _GetUserMiddleName;
			}
		}


		/// <summary>
		/// Loads the list from storage on first access and returns the same instance afterwards.
		/// </summary>
		private UserAttrList _UserAttrList
		{ 
			get
			{
				if(_UsrAttr == null)
				{
					_UsrAttr = new UserAttrList();
					_UsrAttr.LoadFrom(OptUserInfo.Storage);
				}

				return _UsrAttr;
			}
		}

		public override void InitializePlugIn()
		{
			base.InitializePlugIn ();
			_GetUserInfo = GetUserInfo;
			_GetUserFirstName = GetUserFirstName;
			_GetUserLastName = GetUserLastName;
			_GetUserInitials = GetUserInitials;
			_GetUserMiddleName = GetUserMiddleName;
		}

		public override void FinalizePlugIn()
		{
			_GetUserInfo = null;
			_GetUserFirstName = null;
			_GetUserLastName = null;
			_GetUserInitials = null;
			_GetUserMiddleName = null;
			base.FinalizePlugIn ();
		}

		private void GetUserInfo_GetString(DevExpress.SolriNex.Core.GetStringEventArgs ea)
		{
			ea.Value = "";
			// The required Key parameter can name any stored attribute; a null or empty key, or
			// one not in the list, leaves the value empty.
			string key = ea.Parameters["Key"].ValueAsStr;

			if(key == null || key == string.Empty)
				return;

			if(_UserAttrList.ContainsKey(key))
				ea.Value = (string)_UserAttrList.GetByIndex(_UserAttrList.IndexOfKey(key));
		}

		/// <summary>
		/// Re-reads storage into the existing list or a new one; LoadFrom clears first, so
		/// attributes removed in the options disappear.
		/// </summary>
		private void UserAttributesStrProviderPlugIn_OptionsChanged(DevExpress.SolriNex.Core.OptionsChangedEventArgs ea)
		{
			if(_UsrAttr == null)
			{
				_UsrAttr = new UserAttrList();
				_UsrAttr.LoadFrom(OptUserInfo.Storage);
			}
			else
				_UsrAttr.LoadFrom(OptUserInfo.Storage);
		}

		private void GetUserFirstName_GetString(DevExpress.SolriNex.Core.GetStringEventArgs ea)
		{
			ea.Value = "";
			if(_UserAttrList.ContainsKey(str_FirstName))
				ea.Value = (string)_UserAttrList.GetByIndex(_UserAttrList.IndexOfKey(str_FirstName));
		}

		private void GetUserLastName_GetString(DevExpress.SolriNex.Core.GetStringEventArgs ea)
		{
			ea.Value = "";
			if(_UserAttrList.ContainsKey(str_LastName))
				ea.Value = (string)_UserAttrList.GetByIndex(_UserAttrList.IndexOfKey(str_LastName));
		}
		
		private void GetUserMiddleName_GetString(DevExpress.SolriNex.Core.GetStringEventArgs ea)
		{
			ea.Value = "";
			if(_UserAttrList.ContainsKey(str_MiddleName))
				ea.Value = (string)_UserAttrList.GetByIndex(_UserAttrList.IndexOfKey(str_MiddleName));
		}

		private void GetUserInitials_GetString(DevExpress.SolriNex.Core.GetStringEventArgs ea)
		{
			ea.Value = "";

			// Builds up to two initials from the first and middle names, e.g. "John" and "Quincy"
			// give "J.Q.". A missing or empty first name gives "" even when a middle name is set,
			// and the last name is never used.
			if(!_UserAttrList.ContainsKey(str_FirstName))
				return;
			string key = (string)_UserAttrList.GetByIndex(_UserAttrList.IndexOfKey(str_FirstName));
			if(key.Length > 0)
				ea.Value += key[0] + ".";
			else
				return;

			if(!_UserAttrList.ContainsKey(str_MiddleName))
				return;
			key = (string)_UserAttrList.GetByIndex(_UserAttrList.IndexOfKey(str_MiddleName));
			if(key.Length > 0)
				ea.Value += key[0] + ".";

		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			DevExpress.SolriNex.Core.Parameter Parameter1 = new DevExpress.SolriNex.Core.Parameter(new DevExpress.SolriNex.Core.StringParameterType());
			this.GetUserInfo = new DevExpress.SolriNex.Extensions.StringProvider(this.components);
			this.GetUserFirstName = new DevExpress.SolriNex.Extensions.StringProvider(this.components);
			this.GetUserLastName = new DevExpress.SolriNex.Extensions.StringProvider(this.components);
			this.GetUserInitials = new DevExpress.SolriNex.Extensions.StringProvider(this.components);
			this.GetUserMiddleName = new DevExpress.SolriNex.Extensions.StringProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.GetUserInfo)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.GetUserFirstName)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.GetUserLastName)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.GetUserInitials)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.GetUserMiddleName)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// GetUserInfo
			// 
			this.GetUserInfo.Description = "";
			Parameter1.DefaultValue = "";
			Parameter1.Description = null;
			Parameter1.Name = "Key";
			Parameter1.Optional = false;
			this.GetUserInfo.Parameters.Add(Parameter1);
			this.GetUserInfo.ProviderName = "GetUserInfo";
			this.GetUserInfo.Register = true;
			this.GetUserInfo.GetString += new DevExpress.SolriNex.Core.GetStringEventHandler(this.GetUserInfo_GetString);
			// 
			// GetUserFirstName
			// 
			this.GetUserFirstName.Description = "";
			this.GetUserFirstName.ProviderName = "GetUserFirstName";
			this.GetUserFirstName.Register = true;
			this.GetUserFirstName.GetString += new DevExpress.SolriNex.Core.GetStringEventHandler(this.GetUserFirstName_GetString);
			// 
			// GetUserLastName
			// 
			this.GetUserLastName.Description = "";
			this.GetUserLastName.ProviderName = "GetUserLastName";
			this.GetUserLastName.Register = true;
			this.GetUserLastName.GetString += new DevExpress.SolriNex.Core.GetStringEventHandler(this.GetUserLastName_GetString);
			// 
			// GetUserInitials
			// 
			this.GetUserInitials.Description = "";
			this.GetUserInitials.ProviderName = "GetUserInitials";
			this.GetUserInitials.Register = true;
			this.GetUserInitials.GetString += new DevExpress.SolriNex.Core.GetStringEventHandler(this.GetUserInitials_GetString);
			// 
			// GetUserMiddleName
			// 
			this.GetUserMiddleName.Description = "";
			this.GetUserMiddleName.ProviderName = "GetUserMiddleName";
			this.GetUserMiddleName.Register = true;
			this.GetUserMiddleName.GetString += new DevExpress.SolriNex.Core.GetStringEventHandler(this.GetUserMiddleName_GetString);
			// 
			// UserInfoPlugIn
			// 
			this.OptionsChanged += new DevExpress.SolriNex.Core.OptionsChangedEventHandler(this.UserAttributesStrProviderPlugIn_OptionsChanged);
			((System.ComponentModel.ISupportInitialize)(this.GetUserInfo)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.GetUserFirstName)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.GetUserLastName)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.GetUserInitials)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.GetUserMiddleName)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion

		/// <summary>
		/// InitializeComponent creates the providers that InitializePlugIn later publishes, and
		/// subscribes the options handler.
		/// </summary>
		public UserInfoPlugIn()
		{
			//
			// Required for Windows.Forms Class Composition Designer support
			//
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Disposing the container also disposes the five providers created with it.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
	}

}
