using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Collections.Specialized;
using System.Reflection;

using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Diagnostics;
using DevExpress.SolriNex.Diagnostics.Core;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// Base class for options pages; hosts raise the On... methods, and handler exceptions are
	/// logged through HandleException instead of reaching the options dialog, except for
	/// CustomInitialization and GetTechSupportText, which let them propagate.
	/// </summary>
	[ToolboxItem(false)]
	[UserLevel(UserLevel.NewUser)]
	public class OptionsPage : UserControl, ISupportInitialize
	{
		// Event args and event handler prototypes

		/// <summary>
		/// Represents the method that will handle a CancelChanges event.
		/// </summary>
		/// <param name="sender">The event's sender.</param>
		/// <param name="ea">The event's data.</param>
		public delegate void CancelChangesEventHandler(object sender, OptionsPageStorageEventArgs ea);
		/// <summary>
		/// Represents the method that will handle a CommitChanges event.
		/// </summary>
		/// <param name="sender">The event's sender.</param>
		/// <param name="ea">The event's data.</param>
		public delegate void CommitChangesEventHandler(object sender, CommitChangesEventArgs ea);
		/// <summary>
		/// Represents the method that will handle a CustomInitialization event.
		/// </summary>
		/// <param name="sender">The event's sender.</param>
		/// <param name="ea">The event's data.</param>
		public delegate void CustomInitializationEventHandler(object sender, CustomInitializationEventArgs ea);
		/// <summary>
		/// Represents the method that will handle a GetTechSupportText event.
		/// </summary>
		/// <param name="sender">The event's sender.</param>
		/// <param name="ea">The event's data.</param>
		public delegate void GetTechSupportTextEventHandler(object sender, GetTechSupportTextEventArgs ea);
		/// <summary>
		/// Represents the method that will handle a LanguageChange event.
		/// </summary>
		/// <param name="sender">The event's sender.</param>
		/// <param name="ea">The event's data.</param>
		public delegate void LanguageChangeEventHandler(object sender, LanguageChangedEventArgs ea);
		/// <summary>
		/// Represents the method that will handle a PreparePage event.
		/// </summary>
		/// <param name="sender">The event's sender.</param>
		/// <param name="ea">The event's data.</param>
		public delegate void PreparePageEventHandler(object sender, OptionsPageStorageEventArgs ea);
		/// <summary>
		/// Represents the method that will handle a RestoreDefaults event.
		/// </summary>
		/// <param name="sender">The event's sender.</param>
		/// <param name="ea">The event's data.</param>
		public delegate void RestoreDefaultsEventHandler(object sender, OptionsPageEventArgs ea);
		/// <summary>
		/// Represents the method that will handle a ShowHints event.
		/// </summary>
		/// <param name="sender">The event's sender.</param>
		/// <param name="ea">The event's data.</param>
		public delegate void ShowHintsEventHandler(object sender, ShowHintsEventArgs ea);

		bool _Modified;
		/// <summary>
		/// Defaults to true so a viewed page is saved without the page setting Modified itself.
		/// </summary>
		bool _AutoModify = true;
		/// <summary>
		/// Empty until OnPreparePage or OnLanguageChange sets it.
		/// </summary>
		string _LanguageID = "";
		string _Title = "";

		/// <summary>
		/// Occurs when options should be stored.
		/// </summary>
		[Category("SolriNex"), Description("Occurs when options should be stored.")]
		public event CommitChangesEventHandler CommitChanges;
		/// <summary>
		/// Occurs when options should be loaded.
		/// </summary>
		[Category("SolriNex"), Description("Occurs when options should be loaded.")]
		public event PreparePageEventHandler PreparePage;
		/// <summary>
		/// Occurs when the cancel button on the Options dialog is clicked. Most options page plug-in will not need to handle this event.
		/// </summary>
		[Category("SolriNex"), Description("Occurs when the cancel button on the Options dialog is clicked. Most options page plug-in will not need to handle this event.")]
		public event CancelChangesEventHandler CancelChanges;
		/// <summary>
		/// Occurs when the Result Defaults button is clicked.
		/// </summary>
		[Category("SolriNex"), Description("Occurs when the Result Defaults button is clicked.")]
		public event RestoreDefaultsEventHandler RestoreDefaults;
		/// <summary>
		/// Occurs when Show Hints is checked or unchecked in the SolriNex options dialog.
		/// </summary>
		[Category("SolriNex"), Description("Occurs when Show Hints is checked or unchecked in the SolriNex options dialog.")]
		public event ShowHintsEventHandler ShowHints;
		/// <summary>
		/// Occurs when the user selects a different language to configure options for. If your options page will support settings for different programming languages (e.g., C#, VB, C++, etc.), you should handle this event.
		/// </summary>
		[Category("SolriNex"), Description("Occurs when the user selects a different language to configure options for. If your options page will support settings for different programming languages (e.g., C#, VB, C++, etc.), you should handle this event.")]
		public event LanguageChangeEventHandler LanguageChange;
		/// <summary>
		/// Occurs when a custom initialization string is sent to the options page (this is typically used with a link in the SolriNex Tutorial to bring up the options dialog and select a particular entry on your page).
		/// </summary>
		[Category("SolriNex"), Description("Occurs when a custom initialization string is sent to the options page (this is typically used with a link in the SolriNex Tutorial to bring up the options dialog and select a particular entry on your page).")]
		public event CustomInitializationEventHandler CustomInitialization;
		/// <summary>
		/// Occurs when tech support text is requsted for the page.
		/// </summary>
		[Category("SolriNex"), Description("Occurs when tech support text is requsted for the page.")]
		public event GetTechSupportTextEventHandler GetTechSupportText;

		/// <summary>
		/// Default CTOR.
		/// </summary>
		public OptionsPage()
		{
			InitializeComponent();
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// OptionsPage
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "OptionsPage";
			this.Size = new System.Drawing.Size(530, 480);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		///  Begins the initialization process. Do not override this method
		/// </summary>
		public virtual void BeginInit()
		{
		}

		/// <summary>
		/// Concludes the initialization process. Do not override this method.
		/// </summary>
		public virtual void EndInit()
		{
			// Runs subclass initialization once the designer-generated setup in ISupportInitialize
			// has finished.
			Initialize();
		}

		/// <summary>
		/// Handles the exceptions that occur when an event is raised.
		/// </summary>
		/// <param name="eventName">Specifies the name of an event, in which an exception was generated.</param>
		/// <param name="ex">Specifies a generated exception.</param>
		protected virtual void HandleException(string eventName, Exception ex)
		{
			// FullName calls the virtual Category and PageName, so overrides of those show up in
			// this log message.
			Log.SendException(String.Format("Exception thrown in a handler for the {0} event. OptionsPage: {1}.", eventName, FullName), ex);
		}

		/// <summary>
		/// Override this to do any additional initialization to your control
		/// </summary>
		protected virtual void Initialize()
		{
		}

		/// <summary>
		/// Returns raw access to self-maintaining DecoupledStorage
		/// </summary>
		/// <returns>DecoupledStorage representing raw access to the XML settings this page will store</returns>
		public DecoupledStorage GetStorage()
		{
			return SolriNex.Options.GetStorage(this);
		}

		/// <summary>
		/// Indicates whether a handler for the RestoreDefaults event is attached.
		/// </summary>
		[Browsable(false)]
		public bool CanRestoreDefaults
		{
			// Hosts can use this to enable the Restore Defaults button only when a page handles
			// it.
			get { return RestoreDefaults != null; }
		}

		/// <summary>
		/// Indicates whether your options page will be used to configure settings for multiple languages.
		/// </summary>
		[Browsable(false)]
		public bool HasMultipleLanguageSupport
		{
			// Subscribing to LanguageChange is what marks the page as per-language; there is no
			// separate flag.
			get { return LanguageChange != null; }
		}

		/// <summary>
		/// Used by SolriNex to get the UserLevel setting for a page.
		/// </summary>
		public static UserLevel GetLevel(Type page)
		{
			return SolriNex.Options.GetLevel(page);
		}

		/// <summary>
		/// If true, SolriNex marks this page as modified
		/// once it is viewed. If false, you are
		/// responsible for setting the Modified flag
		/// appropriately. Only pages with
		/// their Modified property set to true will
		/// have their settings saved.
		/// </summary>
		[Category("SolriNex"), Description(@"If true, SolriNex marks this page as modified once it is viewed. If false, you are responsible for setting the Modified flag appropriately. Only pages with their Modified property set to true will have their settings saved.")]
		public bool AutoModify
		{
			get { return _AutoModify; }
			set { _AutoModify = value; }
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("SolriNex"), Description("")]
		public bool Modified
		{
			get { return _Modified; }
			set { _Modified = value; }
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string LanguageID
		{
			get { return _LanguageID; }
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual string Category
		{
			get { return ""; }
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual string PageName
		{
			get { return ""; }
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual UserLevel Level
		{
			get { return UserLevel.NewUser; }
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string FullName
		{
			get
			{
				// Example: Category "Editor" and PageName "Navigation" give "Editor\Navigation";
				// an empty category gives just the page name.
				if (Category != "")
					return Category + "\\" + PageName;
				else
					return PageName;
			}
		}

		/// <summary>
		/// The title for your options page. The SolriNex options dialog
		/// will use the page name if this property is empty.
		/// </summary>
		[Category("SolriNex"), Description("The title for your options page. The SolriNex options dialog will use the page name if this property is empty.")]
		public string Title
		{
			get { return _Title; }
			set { _Title = value; }
		}

		/// <summary>
		/// Raises the CommitChanges event.
		/// Use this method to simplify event generation.
		/// </summary>
		/// <param name="closeAfterCommitChanges">true if a CommitChanges handler indicates the Options dialog should close after commit changes</param>
		public virtual void OnCommitChanges(ref bool closeAfterCommitChanges)
		{
			// The delegate is copied to a local so an unsubscribe between the null check and the
			// call cannot cause a null reference.
			CommitChangesEventHandler handler = CommitChanges;
			if (handler == null)
				return;
			CommitChangesEventArgs ea = new CommitChangesEventArgs(this);
			try
			{
				handler(this, ea);
			}
			catch (Exception ex)
			{
				HandleException("CommitChanges", ex);
			}
			finally
			{
				// Runs even when a handler throws, so storage changes made before the failure are
				// still written.
				ea.UpdateStorage();
				// A handler can only veto closing: a false input stays false, and a true input
				// takes the handler's value.
				if (closeAfterCommitChanges)
					closeAfterCommitChanges = ea.CloseAfterCommitChanges;
			}
		}

		/// <summary>
		/// Raises the PreparePage event.
		/// Use this method to simplify event generation.
		/// </summary>
		public virtual void OnPreparePage(string languageID)
		{
			// Stored before the handler check so LanguageID is right even for pages without
			// PreparePage handlers.
			_LanguageID = languageID;
			PreparePageEventHandler handler = PreparePage;
			if (handler == null)
				return;
			OptionsPageStorageEventArgs ea = new OptionsPageStorageEventArgs(this);
			try
			{
				handler(this, ea);
			}
			catch (Exception ex)
			{
				HandleException("PreparePage", ex);
			}
			finally
			{
				ea.UpdateStorage();
			}
		}

		/// <summary>
		/// Raises the CancelChanges event.
		/// Use this method to simplify event generation.
		/// </summary>
		public virtual void OnCancelChanges()
		{
			CancelChangesEventHandler handler = CancelChanges;
			if (handler == null)
				return;
			OptionsPageStorageEventArgs ea = new OptionsPageStorageEventArgs(this);
			try
			{
				handler(this, ea);
			}
			catch (Exception ex)
			{
				HandleException("CancelChanges", ex);
			}
			finally
			{
				// Storage is written back even after cancel, so handlers can restore values
				// through the args.
				ea.UpdateStorage();
			}
		}

		/// <summary>
		/// Raises the RestoreDefaults event.
		/// Use this method to simplify event generation.
		/// </summary>
		public virtual void OnRestoreDefaults()
		{
			RestoreDefaultsEventHandler handler = RestoreDefaults;
			if (handler == null)
				return;
			try
			{
				handler(this, new OptionsPageEventArgs(this));
			}
			catch (Exception ex)
			{
				HandleException("RestoreDefaults", ex);
			}
		}

		/// <summary>
		/// Raises the ShowHints event.
		/// Use this method to simplify event generation.
		/// </summary>
		/// <param name="aHintsEnabled">whether hints are enabled</param>
		public void OnShowHints(bool aHintsEnabled)
		{
			// Toggle visibility of bubble hints on any bubble hint controllers on this page
			foreach (FieldInfo field in GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
			{
				if (field.FieldType == typeof(BubbleHints.BubbleHintController))
				{
					BubbleHints.BubbleHintController controller = (BubbleHints.BubbleHintController)field.GetValue(this);
					// Unassigned controller fields are skipped.
					if (controller != null)
						controller.Enabled = aHintsEnabled;
				}
			}

			if (ShowHints != null)
			{
				try
				{
					ShowHintsEventArgs ea = new ShowHintsEventArgs(aHintsEnabled);
					ShowHints(this, ea);
				}
				catch (Exception ex)
				{
					HandleException("ShowHints", ex);
				}
			}
		}

		/// <summary>
		/// Raises the LanguageChange event.
		/// Use this method to simplify event generation.
		/// </summary>
		/// <param name="languageID">the ZenmeRix language GUID</param>
		public void OnLanguageChange(string languageID)
		{
			string oldLanguageID = _LanguageID;
			// The old ID is captured first so handlers receive both old and new values.
			_LanguageID = languageID;
			LanguageChangeEventHandler handler = LanguageChange;
			if (handler == null)
				return;
			try
			{
				handler(this, new LanguageChangedEventArgs(languageID, oldLanguageID));
			}
			catch (Exception ex)
			{
				HandleException("LanguageChange", ex);
			}
		}

		/// <summary>
		/// Raises the CustomInitialization event.
		/// Use this method to simplify event generation.
		/// </summary>
		/// <param name="initStr">a custom initialization string</param>
		public virtual void OnCustomInitialization(string initStr)
		{
			CustomInitializationEventHandler handler = CustomInitialization;
			if (handler == null)
				return;
			// Not wrapped in try/catch, unlike the other events, so handler exceptions reach the
			// caller.
			handler(this, new CustomInitializationEventArgs(initStr));
		}

		/// <summary>
		/// Raises the GetTechSupportText event.
		/// Use this method to simplify event generation.
		/// </summary>
		/// <returns>a StringCollection of steps detailing how to repeat the problem</returns>
		public virtual StringCollection OnGetTechSupportText()
		{
			// Args are created even with no handler, so the caller always gets the args' default
			// Steps.
			GetTechSupportTextEventArgs ea = new GetTechSupportTextEventArgs();
			GetTechSupportTextEventHandler handler = GetTechSupportText;
			if (handler != null)
				handler(this, ea);
			return ea.Steps;
		}
	}
}
