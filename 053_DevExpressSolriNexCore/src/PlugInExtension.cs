using System;
using System.Collections.Specialized;
using System.ComponentModel;

namespace DevExpress.SolriNex.Core
{
	/// <summary>
	/// A plug-in: the loader creates it, and it is finalized when the add-in unloads.
	/// </summary>
	public interface IPlugIn
	{
		void InitializePlugIn();
		void FinalizePlugIn();
	}

	/// <summary>
	/// A component a plug-in drops on its designer to extend the core (a provider, an extension).
	/// Once the designer has set it up it registers itself with the core under its category, if
	/// Register is set, and it leaves when it is disposed or unregistered.
	/// </summary>
	[ToolboxItem(false)]
	public abstract class PlugInExtension : Component, ISupportInitialize
	{
		protected string _Name = string.Empty;
		private string _DisplayName = string.Empty;
		private string _Description = string.Empty;
		private bool _Register = true;
		private bool _Registered;
		private readonly StringDictionary _Properties = new StringDictionary();

		protected PlugInExtension()
		{
		}

		protected PlugInExtension(IContainer container)
		{
			container.Add(this);
		}

		void ISupportInitialize.BeginInit()
		{
			BeginInit();
		}
		void ISupportInitialize.EndInit()
		{
			EndInit();
		}

		protected virtual void BeginInit()
		{
		}

		/// <summary>
		/// Registers the extension once its properties are set.
		/// </summary>
		protected virtual void EndInit()
		{
			if (_Register)
				RegisterExtension();
		}

		public void RegisterExtension()
		{
			if (_Registered)
				return;
			SolriNex.PlugInExtensions.Register(this);
			_Registered = true;
			if (SolriNex.LoaderEngine != null)
				SolriNex.LoaderEngine.RegisterPlugInExtension(this);
		}

		public void UnregisterExtension()
		{
			if (!_Registered)
				return;
			SolriNex.PlugInExtensions.Unregister(this);
			_Registered = false;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				UnregisterExtension();
			base.Dispose(disposing);
		}

		protected virtual void SetDisplayName(string value)
		{
			_DisplayName = value;
		}

		protected virtual void SetDescription(string value)
		{
			_Description = value;
		}

		/// <summary>
		/// The kind of extension, under which the core files and finds it ("Content", "Refactoring",
		/// "CodeMod", "Context" ...); plain extensions are filed as "Extension".
		/// </summary>
		protected internal virtual string ExtensionCategory
		{
			get { return "Extension"; }
		}

		[Browsable(false)]
		public string Category
		{
			get { return ExtensionCategory; }
		}

		[Browsable(false)]
		public string Name
		{
			get { return _Name; }
		}

		/// <summary>
		/// The category and name, as the loader's log shows the extension.
		/// </summary>
		[Browsable(false)]
		public string FullName
		{
			get { return ExtensionCategory + "." + _Name; }
		}

		/// <summary>
		/// The extension's properties by name (keys without case), as the core finds it by them.
		/// </summary>
		[Browsable(false)]
		public StringDictionary Properties
		{
			get { return _Properties; }
		}

		[Browsable(false)]
		public bool Registered
		{
			get { return _Registered; }
		}

		[Category("SolriNex"), Description("The name shown for this extension; its ProviderName while none is set.")]
		public string DisplayName
		{
			get { return _DisplayName.Length > 0 ? _DisplayName : _Name; }
			set { SetDisplayName(value); }
		}

		[Category("SolriNex"), Description("What this extension does.")]
		public string Description
		{
			get { return _Description; }
			set { SetDescription(value); }
		}

		[Category("SolriNex"), Description("If true, this extension registers itself with the core when it is initialized."), DefaultValue(true)]
		public bool Register
		{
			get { return _Register; }
			set { _Register = value; }
		}
	}

	/// <summary>
	/// An extension that provides something under a name (a refactoring, a context, a metric ...);
	/// its ProviderName is its name in the core. It may restrict itself to languages.
	/// </summary>
	public abstract class ProviderBase : PlugInExtension
	{
		private bool _Enabled = true;

		protected ProviderBase()
		{
		}

		protected ProviderBase(IContainer container)
			: base(container)
		{
		}

		/// <summary>
		/// Every language, unless a subclass says otherwise.
		/// </summary>
		public virtual bool IsLanguageSupported(string languageID)
		{
			return true;
		}

		protected LanguageSupportedEventArgs GetLanguageSupportedArgs(string languageID)
		{
			return new LanguageSupportedEventArgs(languageID);
		}

		[Category("SolriNex"), Description("The name this provider is known by; used to find it and to refer to it in options.")]
		public string ProviderName
		{
			get { return _Name; }
			set { _Name = value != null ? value : string.Empty; }
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Enabled
		{
			get { return _Enabled; }
			set { _Enabled = value; }
		}
	}

	/// <summary>
	/// A provider of a context: a state of the editor that bindings and features can depend on.
	/// </summary>
	public abstract class ContextProviderBase : ProviderBase, IContextProvider
	{
		protected ContextProviderBase()
		{
		}

		/// <summary>
		/// The path the context is shown under and found by: its provider name ("Editor\Code\InMethod").
		/// </summary>
		public string DisplayPath
		{
			get { return ProviderName; }
		}

		public string ContextPath
		{
			get { return ProviderName; }
		}

		public abstract bool IsContextSatisfied(string parameters);

		protected ContextSatisfiedEventArgs GetContextSatisfiedArgs(ParameterCollection parameters)
		{
			return new ContextSatisfiedEventArgs(parameters);
		}
	}
}
