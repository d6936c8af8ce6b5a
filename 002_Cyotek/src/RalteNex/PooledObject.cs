/*
 * Base of reference-counted objects kept in one pool per type T. AcquireInternal takes a pooled
 * instance (or makes one) at count 1 and hands it data through Initialize; Retain and Release move
 * the count, and at 0 Cleanup runs and the instance goes back to the pool for the next Acquire.
 * AutoRelease hands one reference to AutoReleaseManager, which releases it at its next Update.
 */
using System.Collections.Generic;

namespace RalteNex
{
    public abstract class PooledObject<T, TData> : IPooledObject where T : PooledObject<T, TData>, new()
    {
        static readonly Stack<T> _pool = new Stack<T>();

        int _retainCount;

        protected static T AcquireInternal(TData data)
        {
            var obj = _pool.Count > 0 ? _pool.Pop() : new T();
            obj._retainCount = 1;
            obj.Initialize(data);
            return obj;
        }

        protected virtual void Initialize(TData data)
        {
        }

        protected virtual void Cleanup()
        {
        }

        public T Retain()
        {
            _retainCount++;
            return (T)this;
        }

        void IPooledObject.Retain()
        {
            Retain();
        }

        public void Release()
        {
            if (--_retainCount != 0)
                return;
            Cleanup();
            _pool.Push((T)this);
        }

        public T AutoRelease()
        {
            AutoReleaseManager.current.Register(this);
            return (T)this;
        }
    }
}
