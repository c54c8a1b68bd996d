using System.Collections.Generic;

namespace DevExpress.SolriNex.Patterns
{
    /// <summary>
    /// An object that its manager lends out and takes back: OnCreate runs once, when the manager
    /// makes it; Release hands it back, OnRelease clearing it for the next borrower.
    /// </summary>
    public abstract class SharedObject
    {
        SharedObjectManager _Manager;

        protected internal virtual void OnCreate(object[] args)
        {
        }

        protected internal virtual void OnRelease()
        {
        }

        protected void Release()
        {
            if (_Manager != null)
                _Manager.Release(this);
        }

        internal SharedObjectManager Manager
        {
            get { return _Manager; }
            set { _Manager = value; }
        }
    }

    /// <summary>
    /// A pool of shared objects: Allocate lends a released one when there is one, else a new one
    /// from CreateObject.
    /// </summary>
    public abstract class SharedObjectManager
    {
        readonly Stack<SharedObject> _Released = new Stack<SharedObject>();

        protected abstract SharedObject CreateObject();

        protected SharedObject Allocate(params object[] args)
        {
            lock (_Released)
            {
                if (_Released.Count > 0)
                    return _Released.Pop();
            }
            SharedObject result = CreateObject();
            result.Manager = this;
            result.OnCreate(args);
            return result;
        }

        internal void Release(SharedObject sharedObject)
        {
            sharedObject.OnRelease();
            lock (_Released)
            {
                if (!_Released.Contains(sharedObject))
                    _Released.Push(sharedObject);
            }
        }
    }
}
