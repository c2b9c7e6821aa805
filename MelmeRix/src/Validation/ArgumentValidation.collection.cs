/*
 * Index range checks that return the collection so a call can chain.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace MelmeRix.Validation
{
	public static partial class ArgumentValidation
	{
		public static ICollection<T> VerifyIndexWithinRange<T>(this ICollection<T> col, int index)
		{
			// Valid indexes run 0 to Count-1: with Count 3, indexes 0 to 2 pass while -1 and 3
			// throw; an empty collection rejects every index.
			if (index < 0 || index >= col.Count) { throw new ArgumentOutOfRangeException(); }
			return col;
		}

		public static ICollection<T> VerifyIndexWithinRange<T>(this ICollection<T> col, int index, [InvokerParameterName] string indexParamName)
		{
			if (index < 0 || index >= col.Count) { throw new ArgumentOutOfRangeException(indexParamName); }
			return col;
		}

		public static ICollection<T> VerifyIndexWithinRange<T>(this ICollection<T> col, int index, [InvokerParameterName] string indexParamName, string message)
		{
			if (index < 0 || index >= col.Count) { throw new ArgumentOutOfRangeException(indexParamName, message); }
			return col;
		}
	}
}
