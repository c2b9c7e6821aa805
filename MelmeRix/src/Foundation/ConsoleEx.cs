#region

using System;

#endregion

namespace MelmeRix.Foundation
{
    /// <summary>
    ///     Extensions to the <see cref="Console" /> class.
    /// </summary>
    public static class ConsoleEx
    {
        /// <summary>
        ///     A managed block of changed console text color that reset to its original color when disposed.
        /// </summary>
        /// <param name="foreground">The foreground.</param>
        /// <param name="background">The background.</param>
        /// <returns>An <see cref="IDisposable" />.</returns>
        public static IDisposable Color(ConsoleColor foreground, ConsoleColor? background = null)
            => new ConsoleColorScope(foreground, background);

        /// <summary>
        ///     A managed block of changed <see cref="Console" /> color.
        /// </summary>
        public class ConsoleColorScope : IDisposable
        {
            /// <summary>
            ///     Initializes a new instance of the <see cref="ConsoleColorScope" /> class.
            /// </summary>
            /// <param name="foreground">The foreground.</param>
            /// <param name="background">The background.</param>
            public ConsoleColorScope(ConsoleColor foreground, ConsoleColor? background)
            {
                _OriginalForeground = Console.ForegroundColor;
                Console.ForegroundColor = foreground;

                if (background != null)
                {
                    _OriginalBackground = Console.BackgroundColor;
                    Console.BackgroundColor = background.Value;
                }
            }

            public void Dispose()
            {
                Console.ForegroundColor = _OriginalForeground;
                if (_OriginalBackground != null)
                    Console.BackgroundColor = _OriginalBackground.Value;
            }

            /// <summary>
            ///     The original foreground
            /// </summary>
            private readonly ConsoleColor _OriginalForeground;

            /// <summary>
            ///     The original background
            /// </summary>
            private readonly ConsoleColor? _OriginalBackground;
        }
    }
}
