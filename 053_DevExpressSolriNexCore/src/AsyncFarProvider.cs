/*
 * Runs an asynchronous reference search as a component and turns its progress into events.
 * FindReferencesAsync puts the scopes and declaration into a request, names this provider as the
 * request's Listener, and hands the request to the shared engine instance. The four explicit
 * IAsyncFarListener methods are the callbacks for start, found reference, stop and abort. Each one
 * copies its backing delegate and returns when nobody is subscribed. Otherwise it calls the
 * handlers directly, or passes them through the request's ISynchronizeInvoke so they run on that
 * object's thread. IsLanguageSupported lets a LanguageSupported subscriber limit the languages;
 * with no subscriber every language passes.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
    public class AsyncFarProvider : ProviderBase, IAsyncFarListener
    {
        /// <summary>
        /// These backing fields let the event accessors lock on add and remove, and let the
        /// listener callbacks invoke the handlers directly.
        /// </summary>
        private FarStartHandler m_StartDelegate;
        private FarStopHandler m_StopDelegate;
        private FarReferenceFoundHandler m_ReferenceFoundDelegate;
        private EventHandler m_AbortDelegate;
        private LanguageSupportedEventHandler m_LanguageSupported;

        public AsyncFarProvider()
        {
        }

        /// <summary>
        /// The container owns the component once it is added, so disposing the container disposes
        /// this provider too.
        /// </summary>
        public AsyncFarProvider(IContainer container)
        {
            container.Add(this);
        }

        protected internal override string ExtensionCategory
        {
            get { return "AsyncFar"; }
        }

        #region Events

        [Description("Fired when asynchronous search is started."), Category("ZenmeRix")]
        public event FarStartHandler Start
        {
            // Synchronized locks the instance around each add and remove, so two threads
            // subscribing at once cannot lose a combined delegate; every accessor below follows
            // the same pattern.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { m_StartDelegate += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { m_StartDelegate -= value; }
        }
        [Description("Fired when asynchronous search is stopped."), Category("ZenmeRix")]
        public event FarStopHandler Stop
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { m_StopDelegate += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { m_StopDelegate -= value; }
        }
        [Description("Fired when new reference is found."), Category("ZenmeRix")]
        public event FarReferenceFoundHandler ReferenceFound
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { m_ReferenceFoundDelegate += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { m_ReferenceFoundDelegate -= value; }
        }
        [Description("Fired when asynchronous search is aborted."), Category("ZenmeRix")]
        public event EventHandler Abort
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { m_AbortDelegate += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { m_AbortDelegate -= value; }
        }

        [Description("Handle this optional event if you want to restrict your string provider to one or more programming languages. If you do not handle this event, the ZenmeRix makes your string provider available in all programming languages."), Category("ZenmeRix")]
        public event LanguageSupportedEventHandler LanguageSupported
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { m_LanguageSupported += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { m_LanguageSupported -= value; }
        }

        #endregion

        void IAsyncFarListener.OnStart(ISynchronizeInvoke sync, IElement declaration)
        {
            // Copying to a local means an unsubscribe between the null check and the call cannot
            // leave a null delegate to invoke.
            FarStartHandler handler = m_StartDelegate;
            if (handler == null)
                return;

            // A null sync object runs the handlers on whatever thread called the listener;
            // otherwise Invoke runs them on the sync object's thread and blocks until they finish.
            if (sync == null)
            {
                handler(this, declaration);
                return;
            }
            sync.Invoke(handler, new object[] { this, declaration });
        }

        void IAsyncFarListener.OnReferenceFound(ISynchronizeInvoke sync, IElement reference)
        {
            FarReferenceFoundHandler handler = m_ReferenceFoundDelegate;
            if (handler == null)
                return;

            if (sync == null)
            {
                handler(this, reference);
                return;
            }
            sync.Invoke(handler, new object[] { this, reference });
        }

        void IAsyncFarListener.OnStop(ISynchronizeInvoke sync, IElementCollection references)
        {
            FarStopHandler handler = m_StopDelegate;
            if (handler == null)
                return;

            if (sync == null)
            {
                handler(this, references);
                return;
            }
            sync.Invoke(handler, new object[] { this, references });
        }

        void IAsyncFarListener.OnAbort(ISynchronizeInvoke sync)
        {
            EventHandler handler = m_AbortDelegate;
            if (handler == null)
                return;

            if (sync == null)
            {
                handler(this, EventArgs.Empty);
                return;
            }
            sync.Invoke(handler, new object[] { this, EventArgs.Empty });
        }

        public void FindReferencesAsync(ISynchronizeInvoke sync, IElement scope, IElement declaration)
        {
            // This overload wraps a single scope in a one-element collection and delegates to the
            // collection overload.
            IElementCollection scopes = new IElementCollection();
            scopes.Add(scope);
            FindReferencesAsync(sync, scopes, declaration);
        }

        public void FindReferencesAsync(ISynchronizeInvoke sync, IElementCollection scopes, IElement declaration)
        {
            // The SyncObject set here is the same value that comes back as the sync argument of
            // the listener callbacks above.
            AsyncFarRequest request = new AsyncFarRequest(declaration, scopes);
            request.Listener = this;
            request.SyncObject = sync;
            AsyncFarEngine.Instance.FindReferencesAsync(request);
        }

        public override bool IsLanguageSupported(string languageID)
        {
            // The default is true, so with no subscriber every language is accepted. Once someone
            // subscribes, the result is whatever args.Handled holds after the handlers return. For
            // example, a handler that sets Handled only for one language ID makes the provider
            // available in that language alone.
            bool Result = true;

            if (m_LanguageSupported != null)
            {
                LanguageSupportedEventArgs args = GetLanguageSupportedArgs(languageID);
                m_LanguageSupported(args);
                Result = args.Handled;
            }

            return Result;
        }

    }
}
