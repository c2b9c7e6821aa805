/*
 * Lets a one- to seven-argument action be marshalled through a SynchronizationContext, whose Send
 * and Post take only a single object state. For one argument the value itself becomes the state
 * and the lambda casts it back to T. For two to seven arguments they are packed into a Tuple in
 * parameter order, and the lambda casts the state back and hands the tuple to action.InvokeEx. The
 * Send overloads pass the work to context.Send and the Post overloads to context.Post, so callers
 * keep that method's blocking or queuing behaviour unchanged.
 */
using System;
using System.Threading;
using JetBrains.Annotations;
using MelmeRix.Delegates;

namespace MelmeRix.Threading
{
    public static class SynchronizationContextExtensions
    {
        /// <summary>
        /// No tuple is allocated here. For a value-type T, param1 is boxed as the state and unboxed
        /// by the (T) cast. For a reference type a null param1 passes through unchanged.
        /// </summary>
        public static void SendEx<T>([NotNull] this SynchronizationContext context, [NotNull] Action<T> action, T param1)
        {
            // The lambda captures action, so only the argument travels through the state object.
            context.Send(state => action((T)state), param1);
        }

        public static void SendEx<T1, T2>([NotNull] this SynchronizationContext context, [NotNull] Action<T1, T2> action, T1 param1, T2 param2)
        {
            // A new Tuple is built for every call, so the argument values are fixed when SendEx is
            // called. For reference-type arguments, changes to the objects themselves are still
            // seen by the action.
            context.Send(state => action.InvokeEx((Tuple <T1, T2>) state), new Tuple<T1, T2>(param1, param2));
        }

        public static void SendEx<T1, T2, T3>([NotNull] this SynchronizationContext context, [NotNull] Action<T1, T2, T3> action, T1 param1, T2 param2, T3 param3)
        {
            context.Send(state => action.InvokeEx((Tuple<T1, T2, T3>)state), new Tuple<T1, T2, T3>(param1, param2, param3));
        }

        public static void SendEx<T1, T2, T3, T4>([NotNull] this SynchronizationContext context, [NotNull] Action<T1, T2, T3, T4> action, T1 param1, T2 param2, T3 param3, T4 param4)
        {
            context.Send(state => action.InvokeEx((Tuple<T1, T2, T3, T4>)state), new Tuple<T1, T2, T3, T4>(param1, param2, param3, param4));
        }

        public static void SendEx<T1, T2, T3, T4, T5>([NotNull] this SynchronizationContext context, [NotNull] Action<T1, T2, T3, T4, T5> action, T1 param1, T2 param2, T3 param3, T4 param4, T5 param5)
        {
            context.Send(state => action.InvokeEx((Tuple<T1, T2, T3, T4, T5>)state), new Tuple<T1, T2, T3, T4, T5>(param1, param2, param3, param4, param5));
        }

        public static void SendEx<T1, T2, T3, T4, T5, T6>([NotNull] this SynchronizationContext context, [NotNull] Action<T1, T2, T3, T4, T5, T6> action, T1 param1, T2 param2, T3 param3, T4 param4, T5 param5, T6 param6)
        {
            context.Send(state => action.InvokeEx((Tuple<T1, T2, T3, T4, T5, T6>)state), new Tuple<T1, T2, T3, T4, T5, T6>(param1, param2, param3, param4, param5, param6));
        }

        /// <summary>
        /// Seven is the largest arity a Tuple holds without a nested TRest element, which is why
        /// the overloads stop here.
        /// </summary>
        public static void SendEx<T1, T2, T3, T4, T5, T6, T7>([NotNull] this SynchronizationContext context, [NotNull] Action<T1, T2, T3, T4, T5, T6, T7> action, T1 param1, T2 param2, T3 param3, T4 param4, T5 param5, T6 param6, T7 param7)
        {
            context.Send(state => action.InvokeEx((Tuple<T1, T2, T3, T4, T5, T6, T7>)state), new Tuple<T1, T2, T3, T4, T5, T6, T7>(param1, param2, param3, param4, param5, param6, param7));
        }

        /// <summary>
        /// Post gives nothing back, so the caller gets neither a result nor an exception from the
        /// action. Any argument state the action needs must already be in param1.
        /// </summary>
        public static void PostEx<T>([NotNull] this SynchronizationContext context, [NotNull] Action<T> action, T param1)
        {
            context.Post(state => action((T)state), param1);
        }

        /// <summary>
        /// Same packing as the SendEx overload with two arguments, but the work is queued with Post
        /// rather than run through Send.
        /// </summary>
        public static void PostEx<T1, T2>([NotNull] this SynchronizationContext context, [NotNull] Action<T1, T2> action, T1 param1, T2 param2)
        {
            context.Post(state => action.InvokeEx((Tuple <T1, T2>) state), new Tuple<T1, T2>(param1, param2));
        }

        public static void PostEx<T1, T2, T3>([NotNull] this SynchronizationContext context, [NotNull] Action<T1, T2, T3> action, T1 param1, T2 param2, T3 param3)
        {
            context.Post(state => action.InvokeEx((Tuple<T1, T2, T3>)state), new Tuple<T1, T2, T3>(param1, param2, param3));
        }

        public static void PostEx<T1, T2, T3, T4>([NotNull] this SynchronizationContext context, [NotNull] Action<T1, T2, T3, T4> action, T1 param1, T2 param2, T3 param3, T4 param4)
        {
            context.Post(state => action.InvokeEx((Tuple<T1, T2, T3, T4>)state), new Tuple<T1, T2, T3, T4>(param1, param2, param3, param4));
        }

        public static void PostEx<T1, T2, T3, T4, T5>([NotNull] this SynchronizationContext context, [NotNull] Action<T1, T2, T3, T4, T5> action, T1 param1, T2 param2, T3 param3, T4 param4, T5 param5)
        {
            context.Post(state => action.InvokeEx((Tuple<T1, T2, T3, T4, T5>)state), new Tuple<T1, T2, T3, T4, T5>(param1, param2, param3, param4, param5));
        }

        public static void PostEx<T1, T2, T3, T4, T5, T6>([NotNull] this SynchronizationContext context, [NotNull] Action<T1, T2, T3, T4, T5, T6> action, T1 param1, T2 param2, T3 param3, T4 param4, T5 param5, T6 param6)
        {
            context.Post(state => action.InvokeEx((Tuple<T1, T2, T3, T4, T5, T6>)state), new Tuple<T1, T2, T3, T4, T5, T6>(param1, param2, param3, param4, param5, param6));
        }

        /// <summary>
        /// The Tuple is created before Post returns, so later reassignment of the caller's
        /// variables does not affect what the queued action receives.
        /// </summary>
        public static void PostEx<T1, T2, T3, T4, T5, T6, T7>([NotNull] this SynchronizationContext context, [NotNull] Action<T1, T2, T3, T4, T5, T6, T7> action, T1 param1, T2 param2, T3 param3, T4 param4, T5 param5, T6 param6, T7 param7)
        {
            context.Post(state => action.InvokeEx((Tuple<T1, T2, T3, T4, T5, T6, T7>)state), new Tuple<T1, T2, T3, T4, T5, T6, T7>(param1, param2, param3, param4, param5, param6, param7));
        }
    }
}
