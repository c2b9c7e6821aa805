/*
 * Holds the process-wide default synchronization provider that ThreadAwareObservableCollection
 * uses when none is passed in. It starts as the SynchronizationContext provider. Because
 * ProviderInfo's constructor is internal, the static Provider is the only instance outside this
 * assembly.
 */
using MelmeRix.Validation;

namespace MelmeRix.Collections
{
    public static class ThreadAwareObservableCollectionSynchronization
    {
        public class ProviderInfo
        {
            private IObservableCollectionSynchronizationProvider _Current = new SynchronizationContextObservableCollectionSynchronizationProvider();

            internal ProviderInfo()
            {
            }

            public IObservableCollectionSynchronizationProvider Current
            {
                get { return _Current; }
                // Checked with VerifyNotNull. A new value applies only to collections created
                // afterwards, since each collection makes its synchronizer in its constructor.
                set
                {
                    value.VerifyNotNull(nameof(value));
                    _Current = value;
                }
            }
        }

        public static ProviderInfo Provider { get; } = new ProviderInfo();
    }
}
