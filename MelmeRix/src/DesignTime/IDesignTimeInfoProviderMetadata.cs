/*
 * Exposes a single read-only Platform string for design-time info providers.
 */
namespace MelmeRix.DesignTime
{
    public interface IDesignTimeInfoProviderMetadata
    {
        string Platform { get; }
    }
}
