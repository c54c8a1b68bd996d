/*
 * Carries one asynchronous reference search: the target declaration, the scopes to search, the
 * listener to notify and an optional ISynchronizeInvoke used to marshal callbacks. Every property
 * is settable except Scopes, which is read-only and created on demand.
 */
using System.ComponentModel;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
    public class AsyncFarRequest
    {
        private IElement _Target;
        private IElementCollection _Scopes;
        private ISynchronizeInvoke _SyncObject;
        private IAsyncFarListener _Listener;

        public AsyncFarRequest()
        {
        }

        public AsyncFarRequest(IElement target, IElementCollection scopes)
        {
            _Target = target;
            _Scopes = scopes;
        }

        public IElement Target
        {
            get
            {
                return _Target;
            }
            set
            {
                _Target = value;
            }
        }

        public IElementCollection Scopes
        {
            get
            {
                // Scopes never returns null. When the parameterless constructor or a null argument
                // left the field unset, an empty collection is created on first read, and callers
                // add to that collection.
                if (_Scopes == null)
                    _Scopes = new IElementCollection();
                return _Scopes;
            }
        }

        public IAsyncFarListener Listener
        {
            get
            {
                return _Listener;
            }
            set
            {
                _Listener = value;
            }
        }
        public ISynchronizeInvoke SyncObject
        {
            get
            {
                return _SyncObject;
            }
            set
            {
                _SyncObject = value;
            }
        }
    }
}
