/*
 * Base class that gives subclasses a Dispose(bool) hook, a disposed flag and a guard that throws
 * after disposal.
 */
using System;
using System.Runtime.CompilerServices;

namespace MelmeRix {
/// <summary>
/// Useful disposable base (A class, not a trite interface).
/// </summary>
public abstract class DisposableBase : IDisposable {
    ~DisposableBase() { Dispose(false); }
    public void Dispose() 
    {
        if(IsDisposed) return;

        lock (this) {
            if(IsDisposed) return;
            Dispose(true);

            // Set only after Dispose(true) returns, so if it throws, the flag stays false and the
            // finalizer stays registered.
            IsDisposed = true;
        }

        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool isDisposing) {}
    protected bool IsDisposed { get; private set; }

    protected void ThrowIfDisposed()
    {
        if (IsDisposed) throw new ObjectDisposedException(null);
    }

    protected DisposableBase() {}
}
}
