/*
 * Adapts delegates to IEqualityComparer<T>, so hashed collections can use ad-hoc equality and
 * hashing rules. Each constructor stores at least one delegate. Equals prefers the equality
 * delegate and falls back to comparing hash values, while GetHashCode prefers the hash delegate
 * and falls back to a constant.
 */
using System;
using System.Collections.Generic;
using MelmeRix.Validation;

namespace MelmeRix.Collections
{
	public class DelegateEqualityComparer<T> : IEqualityComparer<T>
	{
		public DelegateEqualityComparer(Func<T, T, bool> comparerDelegate)
		{
			comparerDelegate.VerifyNotNull(nameof(comparerDelegate));

			ComparerDelegate = comparerDelegate;
		}

		public DelegateEqualityComparer(Func<T, T, bool> comparerDelegate, Func<T, int> hashCodeDelegate)
		{
			comparerDelegate.VerifyNotNull(nameof(comparerDelegate));
			hashCodeDelegate.VerifyNotNull(nameof(hashCodeDelegate));

			ComparerDelegate = comparerDelegate;
			HashCodeDelegate = hashCodeDelegate;
		}

		public DelegateEqualityComparer(Func<T, int> hashCodeDelegate)
		{
			hashCodeDelegate.VerifyNotNull(nameof(hashCodeDelegate));

			HashCodeDelegate = hashCodeDelegate;
		}

		public Func<T, T, bool> ComparerDelegate { get; }
		public Func<T, int> HashCodeDelegate { get; }

		public bool Equals(T x, T y)
		{
			if (ComparerDelegate != null)
				return ComparerDelegate(x, y);
			// With only a hash delegate, two items count as equal exactly when their hashes match,
			// e.g. hashes 7 and 7 give true.
			return HashCodeDelegate(x) == HashCodeDelegate(y);
		}

		public int GetHashCode(T obj)
		{
			if (HashCodeDelegate != null)
				return HashCodeDelegate(obj);
			// An equality delegate alone gives no hash to match it, so all items share one.
			return 0;
		}
	}
}
