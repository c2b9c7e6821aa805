/*
 * Resets the delay provider behind Delay to a new DefaultDelayProvider.
 */
namespace MelmeRix
{
	public static class DefaultDelayProviderExtensions
	{
		public static void UseDefault(this Delay.ProviderInfo providerInfo) { providerInfo.Current = new DefaultDelayProvider(); }
	}
}
