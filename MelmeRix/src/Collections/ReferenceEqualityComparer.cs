/*
 * Equality comparers, generic and non-generic, that treat two values as equal only when they are
 * the same object reference. Hash codes come from RuntimeHelpers.GetHashCode, which ignores any
 * GetHashCode override and so stays consistent with ReferenceEquals.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace MelmeRix.Collections
{
    public class ReferenceEqualityComparer<T> : EqualityComparer<T>
    {
        public override bool Equals(T x, T y)
        {
            return ReferenceEquals(x, y);
        }

        public override int GetHashCode(T obj)
        {
            return RuntimeHelpers.GetHashCode(obj);
        }

        /// <summary>
        /// One shared instance per T.
        /// </summary>
        public static ReferenceEqualityComparer<T> Default { get; } = new ReferenceEqualityComparer<T>();
    }

    public class ReferenceEqualityComparer : IEqualityComparer
    {
        public new bool Equals(object x, object y)
        {
            return ReferenceEquals(x, y);
        }

        public int GetHashCode(object obj)
        {
            return RuntimeHelpers.GetHashCode(obj);
        }

        public static ReferenceEqualityComparer Default { get; } = new ReferenceEqualityComparer();
    }
}
