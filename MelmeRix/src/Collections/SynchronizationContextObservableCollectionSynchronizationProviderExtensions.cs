namespace MelmeRix.Collections
{
    public static class SynchronizationContextObservableCollectionSynchronizationProviderExtensions
    {
        /// <summary>
        /// Raises collection events on the <see cref="System.Threading.SynchronizationContext"/> that is current when each collection is created.
        /// </summary>
        public static void UseSynchronizationContext(this ThreadAwareObservableCollectionSynchronization.ProviderInfo providerInfo)
        {
            providerInfo.Current = new SynchronizationContextObservableCollectionSynchronizationProvider();
        }
    }
}
