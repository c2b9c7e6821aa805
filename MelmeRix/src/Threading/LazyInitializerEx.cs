/*
 * Initializes a reference-typed field on first use with double-checked locking. A lock-free null
 * check returns an existing value; otherwise a shared lock object is installed atomically, the
 * field is checked again under that lock, and only then is the value built and published. The
 * caller owns both the field and the lock-object slot and passes them by ref each time, and the
 * lock object is cleared once initialization is done. The overloads differ only in how the value
 * is produced: a parameterless constructor, or a factory called with up to four arguments.
 */
using System;
using System.Threading;

namespace MelmeRix.Threading
{
    /// <summary>
    ///     Provides lazy initialization routines, with a typesafe interface.
    /// </summary>
    /// <remarks>
    ///     These routines avoid boxing for struct target types.
    /// </remarks>
    public static class LazyInitializerEx
    {
        /// <summary>
        ///     Input the default constructor (new T()) to initialize a field
        ///     of type <typeparamref name="T" />
        /// </summary>
        /// <typeparam name="T">The type of the target.</typeparam>
        /// <param name="field">A reference to the target object that may not be initialized.</param>
        /// <param name="lockObject">
        ///     A reference to an object that can be initialized to an arbitrary object, to be used for
        ///     initialization locks.
        /// </param>
        /// <returns>The initialized value, either the original or the one created by the factory.</returns>
        /// <remarks>
        /// The type associated with <paramref name="field"/> must have a default constructor.
        /// </remarks>
        public static T EnsureInitialized<T>(ref T field, ref object lockObject)
            where T : class, new()
        {
            // Fast path: once the field is set, no lock object is created or taken.
            if (field == null)
            {
                // CompareExchange installs a new lock object only if the slot is still null, so
                // threads that arrive together end up locking the same object; a losing thread's
                // new object is simply discarded.
                var newLockObject = new object();
                lock (Interlocked.CompareExchange(ref lockObject, newLockObject, null) ?? newLockObject)
                {
                    // Checked again under the lock because another thread may have set the field
                    // while this one was waiting, which keeps the value from being built twice.
                    if (field == null)
                    {
                        // Volatile.Write publishes the fully constructed object, so a thread on
                        // the lock-free path that sees a non-null field also sees its constructed
                        // state.
                        Volatile.Write(ref field, new T());
                    }

                    // Clearing the lock-object slot lets the lock object be collected once the
                    // field is set; later calls never need it because they take the fast path. If
                    // construction throws, this line is skipped, the field stays null, and the
                    // next call tries again with the same lock object.
                    lockObject = null;
                }
            }

            // Example: on the first call with field null, a lock object is installed, new T() is
            // assigned and the slot is cleared; a second call finds field non-null and returns it
            // straight away.
            return field;
        }

        /// <summary>
        ///     Uses the factory to initialize a field of type <typeparamref name="T" />
        /// </summary>
        /// <typeparam name="T">The type of the target.</typeparam>
        /// <param name="field">A reference to the target object that may not be initialized.</param>
        /// <param name="lockObject">
        ///     A reference to an object that can be initialized to an arbitrary object, to be used for
        ///     initialization locks.
        /// </param>
        /// <param name="valueFactory">Function to create the initial value if the target field is <c>null</c>.</param>
        /// <returns>The initialized value, either the original or the one created by the factory.</returns>
        public static T EnsureInitialized<T>(ref T field, ref object lockObject, Func<T> valueFactory) where T : class
        {
            // Same steps as the parameterless overload, with valueFactory in place of new T().
            if (field == null)
            {
                var newLockObject = new object();
                lock (Interlocked.CompareExchange(ref lockObject, newLockObject, null) ?? newLockObject)
                {
                    if (field == null)
                    {
                        // The factory runs under the lock, at most once per successful
                        // initialization among threads sharing the lock object. If it returns
                        // null, the field stays null and the next call runs it again.
                        Volatile.Write(ref field, valueFactory());
                    }

                    lockObject = null;
                }
            }

            return field;
        }

        /// <summary>
        ///     Uses the factory to initialize a field of type <typeparamref name="T" />
        /// </summary>
        /// <typeparam name="T">The type of the target.</typeparam>
        /// <typeparam name="TArg1">The type of the first argument to the factory function.</typeparam>
        /// <param name="field">A reference to the target object that may not be initialized.</param>
        /// <param name="lockObject">
        ///     A reference to an object that can be initialized to an arbitrary object, to be used for
        ///     initialization locks.
        /// </param>
        /// <param name="valueFactory">Function to create the initial value if the target field is <c>null</c>.</param>
        /// <param name="arg1">The first argument to the factory function.</param>
        /// <returns>The initialized value, either the original or the one created by the factory.</returns>
        public static T EnsureInitialized<T, TArg1>(ref T field, ref object lockObject, Func<TArg1, T> valueFactory, TArg1 arg1)
            where T : class
        {
            // The argument is passed through to the factory, so the factory need not capture it in
            // a closure.
            if (field == null)
            {
                var newLockObject = new object();
                lock (Interlocked.CompareExchange(ref lockObject, newLockObject, null) ?? newLockObject)
                {
                    if (field == null)
                    {
                        // arg1 is evaluated by the caller before the call, even when the field is
                        // already set and the factory never runs.
                        Volatile.Write(ref field, valueFactory(arg1));
                    }

                    lockObject = null;
                }
            }

            return field;
        }

        /// <summary>
        ///     Uses the factory to initialize a field of type <typeparamref name="T" />
        /// </summary>
        /// <typeparam name="T">The type of the target.</typeparam>
        /// <typeparam name="TArg1">The type of the first argument to the factory function.</typeparam>
        /// <typeparam name="TArg2">The type of the second argument to the factory function.</typeparam>
        /// <param name="field">A reference to the target object that may not be initialized.</param>
        /// <param name="lockObject">
        ///     A reference to an object that can be initialized to an arbitrary object, to be used for
        ///     initialization locks.
        /// </param>
        /// <param name="valueFactory">Function to create the initial value if the target field is <c>null</c>.</param>
        /// <param name="arg1">The first argument to the factory function.</param>
        /// <param name="arg2">The second argument to the factory function.</param>
        /// <returns>The initialized value, either the original or the one created by the factory.</returns>
        public static T EnsureInitialized<T, TArg1, TArg2>(ref T field, ref object lockObject, Func<TArg1, TArg2, T> valueFactory, TArg1 arg1, TArg2 arg2)
            where T : class
        {
            // Two arguments are handed to the factory in order; otherwise identical to the
            // single-argument overload.
            if (field == null)
            {
                var newLockObject = new object();
                lock (Interlocked.CompareExchange(ref lockObject, newLockObject, null) ?? newLockObject)
                {
                    if (field == null)
                    {
                        // An exception from valueFactory propagates to the caller after the lock
                        // is released, leaving field null and the lock-object slot set for the
                        // retry.
                        Volatile.Write(ref field, valueFactory(arg1, arg2));
                    }

                    lockObject = null;
                }
            }

            return field;
        }

        /// <summary>
        ///     Uses the factory to initialize a field of type <typeparamref name="T" />
        /// </summary>
        /// <typeparam name="T">The type of the target.</typeparam>
        /// <typeparam name="TArg1">The type of the first argument to the factory function.</typeparam>
        /// <typeparam name="TArg2">The type of the second argument to the factory function.</typeparam>
        /// <typeparam name="TArg3">The type of the third argument to the factory function.</typeparam>
        /// <param name="field">A reference to the target object that may not be initialized.</param>
        /// <param name="lockObject">
        ///     A reference to an object that can be initialized to an arbitrary object, to be used for
        ///     initialization locks.
        /// </param>
        /// <param name="valueFactory">Function to create the initial value if the target field is <c>null</c>.</param>
        /// <param name="arg1">The first argument to the factory function.</param>
        /// <param name="arg2">The second argument to the factory function.</param>
        /// <param name="arg3">The third argument to the factory function.</param>
        /// <returns>The initialized value, either the original or the one created by the factory.</returns>
        public static T EnsureInitialized<T, TArg1, TArg2, TArg3>(ref T field, ref object lockObject, Func<TArg1, TArg2, TArg3, T> valueFactory, TArg1 arg1, TArg2 arg2, TArg3 arg3)
            where T : class
        {
            // Three-argument form of the same pattern; arg1 to arg3 reach the factory unchanged
            // and in order.
            if (field == null)
            {
                var newLockObject = new object();
                lock (Interlocked.CompareExchange(ref lockObject, newLockObject, null) ?? newLockObject)
                {
                    if (field == null)
                    {
                        // The factory result is written only when the field was still null under
                        // the lock, so a value set by a racing thread is never overwritten.
                        Volatile.Write(ref field, valueFactory(arg1, arg2, arg3));
                    }

                    lockObject = null;
                }
            }

            return field;
        }

        /// <summary>
        ///     Uses the factory to initialize a field of type <typeparamref name="T" />
        /// </summary>
        /// <typeparam name="T">The type of the target.</typeparam>
        /// <typeparam name="TArg1">The type of the first argument to the factory function.</typeparam>
        /// <typeparam name="TArg2">The type of the second argument to the factory function.</typeparam>
        /// <typeparam name="TArg3">The type of the third argument to the factory function.</typeparam>
        /// <typeparam name="TArg4">The type of the fourth argument to the factory function.</typeparam>
        /// <param name="field">A reference to the target object that may not be initialized.</param>
        /// <param name="lockObject">
        ///     A reference to an object that can be initialized to an arbitrary object, to be used for
        ///     initialization locks.
        /// </param>
        /// <param name="valueFactory">Function to create the initial value if the target field is <c>null</c>.</param>
        /// <param name="arg1">The first argument to the factory function.</param>
        /// <param name="arg2">The second argument to the factory function.</param>
        /// <param name="arg3">The third argument to the factory function.</param>
        /// <param name="arg4">The fourth argument to the factory function.</param>
        /// <returns>The initialized value, either the original or the one created by the factory.</returns>
        public static T EnsureInitialized<T, TArg1, TArg2, TArg3, TArg4>(ref T field, ref object lockObject,
            Func<TArg1, TArg2, TArg3, TArg4, T> valueFactory, TArg1 arg1, TArg2 arg2, TArg3 arg3, TArg4 arg4)
            where T : class
        {
            // Four-argument form; the checks, the lock and the clearing of the lock-object slot
            // match the other overloads.
            if (field == null)
            {
                var newLockObject = new object();
                lock (Interlocked.CompareExchange(ref lockObject, newLockObject, null) ?? newLockObject)
                {
                    if (field == null)
                    {
                        Volatile.Write(ref field, valueFactory(arg1, arg2, arg3, arg4));
                    }

                    lockObject = null;
                }
            }

            // Returns whatever the field holds now, which is the value published by whichever
            // thread initialized it.
            return field;
        }
    }
}
