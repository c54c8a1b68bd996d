/*
 * Toolbox component that lets a user of the library react to a navigation command. Handlers
 * attached to Navigate are kept in a delegate field. When Execute is invoked, it wraps the
 * currently selected submenu item in a NavigationEventArgs and calls those handlers. Failures
 * inside handlers are logged with the provider's display name instead of escaping to the caller.
 */
using System;
using System.ComponentModel;
using Microsoft.VisualStudio.TextManager.Interop;
using DevExpress.Refactor.Core;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Diagnostics;

namespace DevExpress.SolriNex.Library
{
	[ToolboxItem(true)]
	public class NavigationProvider: NavigationProviderBase, IComparable
	{
		private System.ComponentModel.Container components = null;
        private NavigationEventHandler m_navigate;
        private NavigationEventHandler m_apply;

		public NavigationProvider()
		{
			InitializeComponent();
		}

		public NavigationProvider(System.ComponentModel.IContainer container)
		{
			// Registering with the container makes the container dispose this provider along with
			// its other components.
			container.Add(this);
			InitializeComponent();
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			components = new Container(); 
		}
		#endregion

		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Protected Properties
		protected internal override string ExtensionCategory { get { return "Navigation"; } }
		#endregion

		#region Public Methods
		public override void Execute() 
		{ 
			// With no Navigate handlers attached, Execute does nothing and no event arguments are
			// built.
			if (m_navigate != null)
			{
                try
				{
                    // Built inside the try so that an exception from reading the selected submenu
                    // item is logged too.
                    NavigationEventArgs e = new NavigationEventArgs(this.GetSelectedSubMenuItem());
					m_navigate(this, e);
				}
				catch(Exception exception)
				{
					string text = string.Format("Exception occured when executing {0} navigation provider", DisplayName);
					DevExpress.SolriNex.Diagnostics.General.Log.SendException(text, exception);
				}
			}
		}
		#endregion

		#region Events
		[Category("Navigation")]
		[Description("Occurs when this NavigationProviderBase is invoked. Handle this event to move the caret, activate a document, change the selection, change the view, or otherwise adjust perspective on the code.")]
        public event NavigationEventHandler Navigate
		{
			// Synchronized accessors lock on the instance, so concurrent subscribes and
			// unsubscribes do not lose each other's delegates.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
                m_navigate += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
                m_navigate -= value;
			}
		}
		[Browsable(false)]
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public event NavigationEventHandler Apply
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
                m_apply += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
                m_apply -= value;
			}
		}
		#endregion

	}
}
