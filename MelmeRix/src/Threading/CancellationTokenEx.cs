using System.Threading;

namespace MelmeRix.Threading
{
    /// <summary>
    ///     Auxilliary methods for <see cref="CancellationToken" />.
    /// </summary>
    public static class CancellationTokenEx
    {
        /// <summary>
        ///     An alias for <see cref="CancellationToken.None" />.
        /// </summary>
        public static readonly CancellationToken None = CancellationToken.None;

        /// <summary>
        ///     An immediately cancelled token.
        /// </summary>
        public static readonly CancellationToken Cancelled = new CancellationToken(true);
    }
}
