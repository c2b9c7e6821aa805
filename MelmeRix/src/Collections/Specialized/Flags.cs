/*
 * Stores boolean flags keyed by T in a dictionary that the indexer writes and ResetAll empties. It
 * exposes them through a read-only wrapper that forwards each lookup to the source.
 */
using System.Collections.Generic;
using MelmeRix.Linq;
using MelmeRix.Validation;

namespace MelmeRix.Collections.Specialized
{
	public class Flags<T> : IFlags<T>
	{
		private readonly Dictionary<T, bool> _Dict = new Dictionary<T, bool>();
		private ReadOnlyFlags<T> _DefaultReadOnly;

		public bool this[T flag]
		{
			get { return _Dict.GetValueOrDefault(flag); }
			set { _Dict[flag] = value; }
		}

		public void ResetAll()
		{
			_Dict.Clear();
		}

		/// <summary>
		/// The view is created once and then reused; it reads through to this instance, so later
		/// sets and ResetAll show in it.
		/// </summary>
		public IReadOnlyFlags<T> AsReadOnly()
		{
			// the make ReadOnlyCollection cached approach:

			return _DefaultReadOnly ?? (_DefaultReadOnly = new ReadOnlyFlags<T>(this));
		}
	}

	public class ReadOnlyFlags<T> : IReadOnlyFlags<T>
	{
		private readonly IFlags<T> _Source;

		public ReadOnlyFlags(IFlags<T> source)
		{
			source.VerifyNotNull(nameof(source));

			_Source = source;
		}

		public bool this[T flag] => _Source[flag];
	}
}
