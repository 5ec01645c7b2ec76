/*
 * Ties the lifetime of other disposables to an owner. DisposableExtensions.AttachTo registers an
 * object through Attach. The owner's Dispose then runs DisposeManaged once and disposes the
 * attached objects in reverse order.
 */
using System;
using System.Collections.Generic;

namespace Lanvalor.SS2_Win.Common
{
    public abstract class DisposableBase : IDisposable
    {
        /// <summary>
        /// Guarded by its own lock, so Attach and Dispose can be called from different threads.
        /// </summary>
        readonly List<IDisposable> _attached = new List<IDisposable>();
        bool _disposed;

        internal void Attach(IDisposable disposable)
        {
            lock (_attached)
            {
                _attached.Add(disposable);
            }
        }

        protected virtual void DisposeManaged()
        { }

        public void Dispose()
        {
            IDisposable[] attached;
            lock (_attached)
            {
                // Makes Dispose idempotent: only the first call gets past this point.
                if (_disposed) return;
                _disposed = true;
                // The list is copied and cleared inside the lock, so the Dispose calls below run
                // outside it.
                attached = _attached.ToArray();
                _attached.Clear();
            }

            DisposeManaged();
            // Runs from last to first, so later attachments go before earlier ones; if one throws,
            // the ones before it are not disposed.
            for (int i = attached.Length - 1; i >= 0; i--)
            {
                attached[i].Dispose();
            }
        }
    }

    public static class DisposableExtensions
    {
        /// <summary>
        /// Ties the disposable to the owner's lifetime and returns it.
        /// </summary>
        public static T AttachTo<T>(this T disposable, DisposableBase owner) where T : IDisposable
        {
            owner.Attach(disposable);
            return disposable;
        }
    }
}
