using System;
using System.Threading;
using System.Threading.Tasks;

namespace MelmeRix
{
    /// <summary>
    /// Provides an extension set for adding delays to a call.
    /// </summary>
    public static class DelayedExecutionExtensions
    {
        #region Invoke that Does Not Return a Value

        /// <summary>
        /// Performs a call/delay from an Action delegate.
        /// </summary>
        /// <param name="action">Method or lambda to call.</param>
        /// <param name="delay">Time to delay.</param>
        public static async Task InvokeAfter(this Action action, TimeSpan delay)
        {
            await Task.Delay(delay);
            action();
        }

        /// <summary>
        /// Performs a call/delay from an Action delegate while also accepting a <see cref="CancellationToken"/>.
        /// </summary>
        /// <param name="action">Method or lambda to call.</param>
        /// <param name="delay">Time to delay.</param>
        /// <param name="cancellationToken">The <see cref="CancellationToken"/> to cancel the delay.</param>
        public static async Task InvokeAfter(this Action action, TimeSpan delay, CancellationToken cancellationToken)
        {
            await Task.Delay(delay, cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            action();
        }

        /// <summary>
        /// Performs a call/delay from an Action delegate.
        /// </summary>
        /// <param name="action">Method or lambda to call.</param>
        /// <param name="targetMoment">Moment in time to invoke the given method/lambda.</param>
        public static Task InvokeOn(this Action action, DateTime targetMoment)
        {
            return InvokeAfter(action, (targetMoment - DateTime.Now).EnsureGreaterThanOrEquals(TimeSpan.Zero));
        }

        /// <summary>
        /// Performs a call/delay from an Action delegate while also accepting a <see cref="CancellationToken"/>.
        /// </summary>
        /// <param name="action">Method or lambda to call.</param>
        /// <param name="targetMoment">Moment in time to invoke the given method/lambda.</param>
        /// <param name="cancellationToken">The <see cref="CancellationToken"/> to cancel the delay.</param>
        public static Task InvokeOn(this Action action, DateTime targetMoment, CancellationToken cancellationToken)
        {
            return InvokeAfter(action, (targetMoment - DateTime.Now).EnsureGreaterThanOrEquals(TimeSpan.Zero), cancellationToken);
        }

        /// <summary>
        /// Performs a call/delay from an Action delegate.
        /// </summary>
        /// <typeparam name="T">Parameter type to the <paramref name="action"/>.</typeparam>
        /// <param name="action">Method or lambda to call.</param>
        /// <param name="delay">Time to delay.</param>
        /// <param name="param1">Parameter to pass to the given <paramref name="action"/>.</param>
        public static async Task InvokeAfter<T>(this Action<T> action, TimeSpan delay, T param1)
        {
            await Task.Delay(delay);
            action(param1);
        }

        /// <summary>
        /// Performs a call/delay from an Action delegate while also accepting a <see cref="CancellationToken"/>.
        /// </summary>
        /// <typeparam name="T">Parameter type to the <paramref name="action"/>.</typeparam>
        /// <param name="action">Method or lambda to call.</param>
        /// <param name="delay">Time to delay.</param>
        /// <param name="param1">Parameter to pass to the given <paramref name="action"/>.</param>
        /// <param name="cancellationToken">The <see cref="CancellationToken"/> to cancel the delay.</param>
        public static async Task InvokeAfter<T>(this Action<T> action, TimeSpan delay, T param1, CancellationToken cancellationToken)
        {
            await Task.Delay(delay, cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            action(param1);
        }

        /// <summary>
        /// Performs a call/delay from an Action delegate.
        /// </summary>
        /// <typeparam name="T">Parameter type to the <paramref name="action"/>.</typeparam>
        /// <param name="action">Method or lambda to call.</param>
        /// <param name="targetMoment">Moment in time to invoke the given method/lambda.</param>
        /// <param name="param1">Parameter to pass to the given <paramref name="action"/>.</param>
        public static Task InvokeOn<T>(this Action<T> action, DateTime targetMoment, T param1)
        {
            return InvokeAfter(action, (targetMoment - DateTime.Now).EnsureGreaterThanOrEquals(TimeSpan.Zero), param1);
        }

        /// <summary>
        /// Performs a call/delay from an Action delegate while also accepting a <see cref="CancellationToken"/>.
        /// </summary>
        /// <typeparam name="T">Parameter type to the <paramref name="action"/>.</typeparam>
        /// <param name="action">Method or lambda to call.</param>
        /// <param name="targetMoment">Moment in time to invoke the given method/lambda.</param>
        /// <param name="param1">Parameter to pass to the given <paramref name="action"/>.</param>
        /// <param name="cancellationToken">The <see cref="CancellationToken"/> to cancel the delay.</param>
        public static Task InvokeOn<T>(this Action<T> action, DateTime targetMoment, T param1, CancellationToken cancellationToken)
        {
            return InvokeAfter(action, (targetMoment - DateTime.Now).EnsureGreaterThanOrEquals(TimeSpan.Zero), param1, cancellationToken);
        }

        /// <summary>
        /// Performs a call/delay from an Action delegate.
        /// </summary>
        /// <typeparam name="T1">Parameter type 1 to the <paramref name="action"/>.</typeparam>
        /// <typeparam name="T2">Parameter type 2 to the <paramref name="action"/>.</typeparam>
        /// <param name="action">Method or lambda to call.</param>
        /// <param name="delay">Time to delay.</param>
        /// <param name="param1">Parameter 1 to pass to the given <paramref name="action"/>.</param>
        /// <param name="param2">Parameter 2 to pass to the given <paramref name="action"/>.</param>
        public static async Task InvokeAfter<T1, T2>(this Action<T1, T2> action, TimeSpan delay, T1 param1, T2 param2)
        {
            await Task.Delay(delay);
            action(param1, param2);
        }

        /// <summary>
        /// Performs a call/delay from an Action delegate while also accepting a <see cref="CancellationToken"/>.
        /// </summary>
        /// <typeparam name="T1">Parameter type 1 to the <paramref name="action"/>.</typeparam>
        /// <typeparam name="T2">Parameter type 2 to the <paramref name="action"/>.</typeparam>
        /// <param name="action">Method or lambda to call.</param>
        /// <param name="delay">Time to delay.</param>
        /// <param name="param1">Parameter 1 to pass to the given <paramref name="action"/>.</param>
        /// <param name="param2">Parameter 2 to pass to the given <paramref name="action"/>.</param>
        /// <param name="cancellationToken">The <see cref="CancellationToken"/> to cancel the delay.</param>
        public static async Task InvokeAfter<T1, T2>(this Action<T1, T2> action, TimeSpan delay, T1 param1, T2 param2, CancellationToken cancellationToken)
        {
            await Task.Delay(delay, cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            action(param1, param2);
        }

        /// <summary>
        /// Performs a call/delay from an Action delegate.
        /// </summary>
        /// <typeparam name="T1">Parameter type 1 to the <paramref name="action"/>.</typeparam>
        /// <typeparam name="T2">Parameter type 2 to the <paramref name="action"/>.</typeparam>
        /// <param name="action">Method or lambda to call.</param>
        /// <param name="targetMoment">Moment in time to invoke the given method/lambda.</param>
        /// <param name="param1">Parameter 1 to pass to the given <paramref name="action"/>.</param>
        /// <param name="param2">Parameter 2 to pass to the given <paramref name="action"/>.</param>
        public static Task InvokeOn<T1, T2>(this Action<T1, T2> action, DateTime targetMoment, T1 param1, T2 param2)
        {
            return InvokeAfter(action, (targetMoment - DateTime.Now).EnsureGreaterThanOrEquals(TimeSpan.Zero), param1, param2);
        }

        /// <summary>
        /// Performs a call/delay from an Action delegate while also accepting a <see cref="CancellationToken"/>.
        /// </summary>
        /// <typeparam name="T1">Parameter type 1 to the <paramref name="action"/>.</typeparam>
        /// <typeparam name="T2">Parameter type 2 to the <paramref name="action"/>.</typeparam>
        /// <param name="action">Method or lambda to call.</param>
        /// <param name="targetMoment">Moment in time to invoke the given method/lambda.</param>
        /// <param name="param1">Parameter 1 to pass to the given <paramref name="action"/>.</param>
        /// <param name="param2">Parameter 2 to pass to the given <paramref name="action"/>.</param>
        /// <param name="cancellationToken">The <see cref="CancellationToken"/> to cancel the delay.</param>
        public static Task InvokeOn<T1, T2>(this Action<T1, T2> action, DateTime targetMoment, T1 param1, T2 param2, CancellationToken cancellationToken)
        {
            return InvokeAfter(action, (targetMoment - DateTime.Now).EnsureGreaterThanOrEquals(TimeSpan.Zero), param1, param2, cancellationToken);
        }

        /// <summary>
        /// Performs a call/delay from an Action delegate.
        /// </summary>
        /// <param name="action">Method or lambda to call.</param>
        /// <param name="delay">Time to delay.</param>
        /// <param name="cancellationToken">The <see cref="CancellationToken"/> to cancel the delay.</param>
        public static async Task InvokeAfter(this Action<CancellationToken> action, TimeSpan delay, CancellationToken cancellationToken)
        {
            await Task.Delay(delay, cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            action(cancellationToken);
        }

        /// <summary>
        /// Performs a call/delay from an Action delegate.
        /// </summary>
        /// <param name="action">Method or lambda to call.</param>
        /// <param name="targetMoment">Moment in time to invoke the given method/lambda.</param>
        /// <param name="cancellationToken">The <see cref="CancellationToken"/> to cancel the delay.</param>
        public static Task InvokeOn(this Action<CancellationToken> action, DateTime targetMoment, CancellationToken cancellationToken)
        {
            return InvokeAfter(action, (targetMoment - DateTime.Now).EnsureGreaterThanOrEquals(TimeSpan.Zero), cancellationToken);
        }
        #endregion Actions that do not return values

        #region Invoke that Return Values

        /// <summary>
        /// Performs a call/delay from an Func delegate.
        /// </summary>
        /// <param name="action">Method or lambda to call.</param>
        /// <param name="delay">Time to delay.</param>
        /// <typeparam name="T">The type of object returned from <paramref name="action"/></typeparam>
        /// <returns>The value returned from <paramref name="action"/></returns>
        public static async Task<T> InvokeAfter<T>(this Func<T> action, TimeSpan delay)
        {
            await Task.Delay(delay);
            return action();
        }

        /// <summary>
        /// Performs a call/delay from an Func delegate while also accepting a <see cref="CancellationToken"/>.
        /// </summary>
        /// <param name="action">Method or lambda to call.</param>
        /// <param name="delay">Time to delay.</param>
        /// <param name="cancellationToken">The <see cref="CancellationToken"/> to cancel the delay.</param>
        /// <typeparam name="T">The type of object returned from <paramref name="action"/></typeparam>
        /// <returns>The value returned from <paramref name="action"/></returns>
        public static async Task<T> InvokeAfter<T>(this Func<T> action, TimeSpan delay, CancellationToken cancellationToken)
        {
            await Task.Delay(delay, cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            return action();
        }

        /// <summary>
        /// Performs a call/delay from an Func delegate.
        /// </summary>
        /// <param name="action">Method or lambda to call.</param>
        /// <param name="targetMoment">Moment in time to invoke the given method/lambda.</param>
        /// <typeparam name="T">The type of object returned from <paramref name="action"/></typeparam>
        /// <returns>The value returned from <paramref name="action"/></returns>
        public static Task<T> InvokeOn<T>(this Func<T> action, DateTime targetMoment)
        {
            return InvokeAfter(action, (targetMoment - DateTime.Now).EnsureGreaterThanOrEquals(TimeSpan.Zero));
        }

        /// <summary>
        /// Performs a call/delay from an Func delegate while also accepting a <see cref="CancellationToken"/>.
        /// </summary>
        /// <param name="action">Method or lambda to call.</param>
        /// <param name="targetMoment">Moment in time to invoke the given method/lambda.</param>
        /// <param name="cancellationToken">The <see cref="CancellationToken"/> to cancel the delay.</param>
        /// <typeparam name="T">The type of object returned from <paramref name="action"/></typeparam>
        /// <returns>The value returned from <paramref name="action"/></returns>
        public static Task<T> InvokeOn<T>(this Func<T> action, DateTime targetMoment, CancellationToken cancellationToken)
        {
            return InvokeAfter(action, (targetMoment - DateTime.Now).EnsureGreaterThanOrEquals(TimeSpan.Zero), cancellationToken);
        }

        /// <summary>
        /// Performs a call/delay from an Func delegate.
        /// </summary>
        /// <param name="action">Method or lambda to call.</param>
        /// <param name="delay">Time to delay.</param>
        /// <param name="param1">Parameter to pass to the given <paramref name="action"/>.</param>
        /// <typeparam name="T1">Parameter type 1 to the <paramref name="action"/>.</typeparam>
        /// <typeparam name="TResult">The type of object returned from <paramref name="action"/></typeparam>
        /// <returns>The value returned from <paramref name="action"/></returns>
        public static async Task<TResult> InvokeAfter<T1, TResult>(this Func<T1, TResult> action, TimeSpan delay, T1 param1)
        {
            await Task.Delay(delay);
            return action(param1);
        }

        /// <summary>
        /// Performs a call/delay from an Func delegate while also accepting a <see cref="CancellationToken"/>.
        /// </summary>
        /// <param name="action">Method or lambda to call.</param>
        /// <param name="delay">Time to delay.</param>
        /// <param name="param1">Parameter to pass to the given <paramref name="action"/>.</param>
        /// <param name="cancellationToken">The <see cref="CancellationToken"/> to cancel the delay.</param>
        /// <typeparam name="T1">Parameter type 1 to the <paramref name="action"/>.</typeparam>
        /// <typeparam name="TResult">The type of object returned from <paramref name="action"/></typeparam>
        /// <returns>The value returned from <paramref name="action"/></returns>
        public static async Task<TResult> InvokeAfter<T1, TResult>(this Func<T1, TResult> action, TimeSpan delay, T1 param1, CancellationToken cancellationToken)
        {
            await Task.Delay(delay, cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            return action(param1);
        }

        /// <summary>
        /// Performs a call/delay from an Func delegate.
        /// </summary>
        /// <param name="action">Method or lambda to call.</param>
        /// <param name="targetMoment">Moment in time to invoke the given method/lambda.</param>
        /// <param name="param1">Parameter to pass to the given <paramref name="action"/>.</param>
        /// <typeparam name="T1">Parameter type 1 to the <paramref name="action"/>.</typeparam>
        /// <typeparam name="TResult">The type of object returned from <paramref name="action"/></typeparam>
        /// <returns>The value returned from <paramref name="action"/></returns>
        public static Task<TResult> InvokeOn<T1, TResult>(this Func<T1, TResult> action, DateTime targetMoment, T1 param1)
        {
            return InvokeAfter(action, (targetMoment - DateTime.Now).EnsureGreaterThanOrEquals(TimeSpan.Zero), param1);
        }

        /// <summary>
        /// Performs a call/delay from an Func delegate while also accepting a <see cref="CancellationToken"/>.
        /// </summary>
        /// <param name="action">Method or lambda to call.</param>
        /// <param name="targetMoment">Moment in time to invoke the given method/lambda.</param>
        /// <param name="param1">Parameter to pass to the given <paramref name="action"/>.</param>
        /// <param name="cancellationToken">The <see cref="CancellationToken"/> to cancel the delay.</param>
        /// <typeparam name="T1">Parameter type 1 to the <paramref name="action"/>.</typeparam>
        /// <typeparam name="TResult">The type of object returned from <paramref name="action"/></typeparam>
        /// <returns>The value returned from <paramref name="action"/></returns>
        public static Task<TResult> InvokeOn<T1, TResult>(this Func<T1, TResult> action, DateTime targetMoment, T1 param1, CancellationToken cancellationToken)
        {
            return InvokeAfter(action, (targetMoment - DateTime.Now).EnsureGreaterThanOrEquals(TimeSpan.Zero), param1, cancellationToken);
        }

        /// <summary>
        /// Performs a call/delay from an Func delegate.
        /// </summary>
        /// <param name="action">Method or lambda to call.</param>
        /// <param name="delay">Time to delay.</param>
        /// <param name="param1">Parameter 1 to pass to the given <paramref name="action"/>.</param>
        /// <param name="param2">Parameter 2 to pass to the given <paramref name="action"/>.</param>
        /// <typeparam name="T1">Parameter type 1 to the <paramref name="action"/>.</typeparam>
        /// <typeparam name="T2">Parameter type 2 to the <paramref name="action"/>.</typeparam>
        /// <typeparam name="TResult">The type of object returned from <paramref name="action"/></typeparam>
        /// <returns>The value returned from <paramref name="action"/></returns>
        public static async Task<TResult> InvokeAfter<T1, T2, TResult>(this Func<T1, T2, TResult> action, TimeSpan delay, T1 param1, T2 param2)
        {
            await Task.Delay(delay);
            return action(param1, param2);
        }

        /// <summary>
        /// Performs a call/delay from an Func delegate while also accepting a <see cref="CancellationToken"/>.
        /// </summary>
        /// <param name="action">Method or lambda to call.</param>
        /// <param name="delay">Time to delay.</param>
        /// <param name="param1">Parameter 1 to pass to the given <paramref name="action"/>.</param>
        /// <param name="param2">Parameter 2 to pass to the given <paramref name="action"/>.</param>
        /// <param name="cancellationToken">The <see cref="CancellationToken"/> to cancel the delay.</param>
        /// <typeparam name="T1">Parameter type 1 to the <paramref name="action"/>.</typeparam>
        /// <typeparam name="T2">Parameter type 2 to the <paramref name="action"/>.</typeparam>
        /// <typeparam name="TResult">The type of object returned from <paramref name="action"/></typeparam>
        /// <returns>The value returned from <paramref name="action"/></returns>
        public static async Task<TResult> InvokeAfter<T1, T2, TResult>(this Func<T1, T2, TResult> action, TimeSpan delay, T1 param1, T2 param2, CancellationToken cancellationToken)
        {
            await Task.Delay(delay, cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();
            return action(param1, param2);
        }

        /// <summary>
        /// Performs a call/delay from an Func delegate.
        /// </summary>
        /// <param name="action">Method or lambda to call.</param>
        /// <param name="targetMoment">Moment in time to invoke the given method/lambda.</param>
        /// <param name="param1">Parameter 1 to pass to the given <paramref name="action"/>.</param>
        /// <param name="param2">Parameter 2 to pass to the given <paramref name="action"/>.</param>
        /// <typeparam name="T1">Parameter type 1 to the <paramref name="action"/>.</typeparam>
        /// <typeparam name="T2">Parameter type 2 to the <paramref name="action"/>.</typeparam>
        /// <typeparam name="TResult">The type of object returned from <paramref name="action"/></typeparam>
        /// <returns>The value returned from <paramref name="action"/></returns>
        public static Task<TResult> InvokeOn<T1, T2, TResult>(this Func<T1, T2, TResult> action, DateTime targetMoment, T1 param1, T2 param2)
        {
            return InvokeAfter(action, (targetMoment - DateTime.Now).EnsureGreaterThanOrEquals(TimeSpan.Zero), param1, param2);
        }

        /// <summary>
        /// Performs a call/delay from an Func delegate while also accepting a <see cref="CancellationToken"/>.
        /// </summary>
        /// <param name="action">Method or lambda to call.</param>
        /// <param name="targetMoment">Moment in time to invoke the given method/lambda.</param>
        /// <param name="param1">Parameter 1 to pass to the given <paramref name="action"/>.</param>
        /// <param name="param2">Parameter 2 to pass to the given <paramref name="action"/>.</param>
        /// <param name="cancellationToken">The <see cref="CancellationToken"/> to cancel the delay.</param>
        /// <typeparam name="T1">Parameter type 1 to the <paramref name="action"/>.</typeparam>
        /// <typeparam name="T2">Parameter type 2 to the <paramref name="action"/>.</typeparam>
        /// <typeparam name="TResult">The type of object returned from <paramref name="action"/></typeparam>
        /// <returns>The value returned from <paramref name="action"/></returns>
        public static Task<TResult> InvokeOn<T1, T2, TResult>(this Func<T1, T2, TResult> action, DateTime targetMoment, T1 param1, T2 param2, CancellationToken cancellationToken)
        {
            return InvokeAfter(action, (targetMoment - DateTime.Now).EnsureGreaterThanOrEquals(TimeSpan.Zero), param1, param2, cancellationToken);
        }

        /// <summary>
        /// Performs a call/delay from an Func delegate.
        /// </summary>
        /// <param name="action">Method or lambda to call.</param>
        /// <param name="delay">Time to delay.</param>
        /// <param name="cancellationToken">The <see cref="CancellationToken"/> to cancel the delay.</param>
        /// <typeparam name="TResult">The type of object returned from <paramref name="action"/></typeparam>
        /// <returns>The value returned from <paramref name="action"/></returns>
        public static async Task<TResult> InvokeAfter<TResult>(this Func<CancellationToken, TResult> action, TimeSpan delay, CancellationToken cancellationToken)
        {
            await Task.Delay(delay, cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            return action(cancellationToken);
        }

        /// <summary>
        /// Performs a call/delay from an Func delegate.
        /// </summary>
        /// <param name="action">Method or lambda to call.</param>
        /// <param name="targetMoment">Moment in time to invoke the given method/lambda.</param>
        /// <param name="cancellationToken">The <see cref="CancellationToken"/> to cancel the delay.</param>
        /// <typeparam name="TResult">The type of object returned from <paramref name="action"/></typeparam>
        /// <returns>The value returned from <paramref name="action"/></returns>
        public static Task<TResult> InvokeOn<TResult>(this Func<CancellationToken, TResult> action, DateTime targetMoment, CancellationToken cancellationToken)
        {
            return InvokeAfter(action, (targetMoment - DateTime.Now).EnsureGreaterThanOrEquals(TimeSpan.Zero), cancellationToken);
        }
        #endregion
    }
}
