/*
 * Acts as a one-way latch: Seal changes IsSealed from false to true, raising Sealing before the
 * change and Sealed after it. After that, Verify lets guarded mutators throw
 * InstanceSealedException.
 */
using System;

namespace MelmeRix.ComponentModel
{
    public sealed class MutabilitySeal : ObservableObject
    {
        private bool _IsSealed;

        public bool IsSealed
        {
            get { return _IsSealed; }
            private set { Set(ref _IsSealed, value); }
        }

        public event EventHandler<EventArgs> Sealing;
        public event EventHandler<EventArgs> Sealed;

        public void Seal()
        {
            // Repeat calls return here, so the two events fire once per instance.
            if (IsSealed)
                return;

            Sealing?.Invoke(this, EventArgs.Empty);
            IsSealed = true;
            Sealed?.Invoke(this, EventArgs.Empty);
        }

        public void Verify()
        {
            if (IsSealed)
                throw new InstanceSealedException();
        }
    }
}
