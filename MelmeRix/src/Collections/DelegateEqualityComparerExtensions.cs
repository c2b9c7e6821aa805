/*
 * Extension methods that wrap a Func<T, T, bool> equality delegate, alone or with a hash code
 * delegate, in a DelegateEqualityComparer<T>, so a lambda can be used where an equality comparer
 * is expected.
 */
using System;

namespace MelmeRix.Collections
{
    public static class DelegateEqualityComparerExtensions
    {
        public static DelegateEqualityComparer<T> ToEqualityComparer<T>(this Func<T, T, bool> comparerDelegate)
        {
            return new DelegateEqualityComparer<T>(comparerDelegate);
        }

        public static DelegateEqualityComparer<T> ToEqualityComparer<T>(this Func<T, T, bool> comparerDelegate, Func<T, int> hashCodeDelegate)
        {
            return new DelegateEqualityComparer<T>(comparerDelegate, hashCodeDelegate);
        }
    }
}
