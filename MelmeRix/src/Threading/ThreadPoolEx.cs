/*
 * Extends ThreadPool.QueueUserWorkItem, which passes work a single object state, to actions of one
 * to seven typed arguments. One argument travels as the state itself and is cast back to T inside
 * the callback. Two to seven arguments are packed into a Tuple in parameter order, cast back
 * inside the callback and handed to action.InvokeEx. Each overload returns the bool that
 * ThreadPool.QueueUserWorkItem gives back, unchanged.
 */
using System;
using System.Threading;
using JetBrains.Annotations;
using MelmeRix.Delegates;

// ReSharper disable once CheckNamespace
namespace MelmeRix.Threading
{
    [PublicAPI]
    public static class ThreadPoolEx
    {
        /// <summary>
        /// The fully qualified System.Threading.ThreadPool call keeps these overloads from
        /// resolving to this class's own QueueUserWorkItem.
        /// </summary>
        public static bool QueueUserWorkItem<T>([NotNull] Action<T> action, T param1)
        {
            // For a value-type T the argument is boxed into the state and unboxed by the cast when
            // the work item runs.
            return System.Threading.ThreadPool.QueueUserWorkItem(state => action((T)state), param1);
        }

        public static bool QueueUserWorkItem<T1, T2>([NotNull] Action<T1, T2> action, T1 param1, T2 param2)
        {
            // The Tuple is built on the calling thread, so the argument values are fixed at the
            // moment of queuing. Only the tuple object is shared with the pool thread.
            return System.Threading.ThreadPool.QueueUserWorkItem(state => action.InvokeEx((Tuple <T1, T2>) state), new Tuple<T1, T2>(param1, param2));
        }

        public static bool QueueUserWorkItem<T1, T2, T3>([NotNull] Action<T1, T2, T3> action, T1 param1, T2 param2, T3 param3)
        {
            return System.Threading.ThreadPool.QueueUserWorkItem(state => action.InvokeEx((Tuple<T1, T2, T3>)state), new Tuple<T1, T2, T3>(param1, param2, param3));
        }

        public static bool QueueUserWorkItem<T1, T2, T3, T4>([NotNull] Action<T1, T2, T3, T4> action, T1 param1, T2 param2, T3 param3, T4 param4)
        {
            return System.Threading.ThreadPool.QueueUserWorkItem(state => action.InvokeEx((Tuple<T1, T2, T3, T4>)state), new Tuple<T1, T2, T3, T4>(param1, param2, param3, param4));
        }

        public static bool QueueUserWorkItem<T1, T2, T3, T4, T5>([NotNull] Action<T1, T2, T3, T4, T5> action, T1 param1, T2 param2, T3 param3, T4 param4, T5 param5)
        {
            return System.Threading.ThreadPool.QueueUserWorkItem(state => action.InvokeEx((Tuple<T1, T2, T3, T4, T5>)state), new Tuple<T1, T2, T3, T4, T5>(param1, param2, param3, param4, param5));
        }

        public static bool QueueUserWorkItem<T1, T2, T3, T4, T5, T6>([NotNull] Action<T1, T2, T3, T4, T5, T6> action, T1 param1, T2 param2, T3 param3, T4 param4, T5 param5, T6 param6)
        {
            return System.Threading.ThreadPool.QueueUserWorkItem(state => action.InvokeEx((Tuple<T1, T2, T3, T4, T5, T6>)state), new Tuple<T1, T2, T3, T4, T5, T6>(param1, param2, param3, param4, param5, param6));
        }

        public static bool QueueUserWorkItem<T1, T2, T3, T4, T5, T6, T7>([NotNull] Action<T1, T2, T3, T4, T5, T6, T7> action, T1 param1, T2 param2, T3 param3, T4 param4, T5 param5, T6 param6, T7 param7)
        {
            // Seven arguments fill a Tuple without needing a nested TRest, which is the upper
            // limit of these overloads.
            return System.Threading.ThreadPool.QueueUserWorkItem(state => action.InvokeEx((Tuple<T1, T2, T3, T4, T5, T6, T7>)state), new Tuple<T1, T2, T3, T4, T5, T6, T7>(param1, param2, param3, param4, param5, param6, param7));
        }
    }
}
