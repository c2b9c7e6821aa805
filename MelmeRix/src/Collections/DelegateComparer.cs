/*
 * Adapts a two-argument comparison delegate to IComparer<T>, either through the constructor, which
 * rejects a null delegate via VerifyNotNull, or through the ToComparer extension; Compare forwards
 * both arguments unchanged.
 */
using System;
using System.Collections.Generic;
using static MelmeRix.Validation.ArgumentValidation;

namespace MelmeRix.Collections
{
    public class DelegateComparer<T> : IComparer<T>
    {
        public DelegateComparer(Func<T, T, Int32> comparerDelegate)
        {
            comparerDelegate.VerifyNotNull(nameof(comparerDelegate));
            ComparerDelegate = comparerDelegate;
        }

        public Func<T, T, Int32> ComparerDelegate { get; }

        public Int32 Compare(T x, T y) => ComparerDelegate(x, y);
    }

    public static class DelegateComparerExtensions
    {
        public static DelegateComparer<T> ToComparer<T>(this Func<T, T, Int32> comparerDelegate) =>
            new DelegateComparer<T>(comparerDelegate);
    }
}
