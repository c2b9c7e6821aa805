/*
 * Holds weak references in insertion order so membership doesn't keep objects alive, and drops
 * references whose targets were collected as it walks the list. All list access happens under one
 * lock. Items copies the live targets into an array, so the lock is held only while that copy is
 * made. Add doesn't look for an existing equal item, so one object may appear twice, and Remove
 * takes only the first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelmeRix.Validation;

namespace MelmeRix.Collections.Specialized
{
	public class WeakSet<T> where T : class
	{
		private static readonly EqualityComparer<T> _EqualityComparer = EqualityComparer<T>.Default;

		private readonly bool _PurgeDuringAddAsWell;

		private readonly object _Lock = new object();
		private readonly LinkedList<WeakReference<T>> _Source = new LinkedList<WeakReference<T>>();

		public WeakSet(bool purgeDuringAddAsWell = false)
		{
			_PurgeDuringAddAsWell = purgeDuringAddAsWell;
		}

		public IEnumerable<T> Items => EnumerateLiveItems().ToArray();

		private IEnumerable<T> EnumerateLiveItems()
		{
			lock (_Lock)
			{
				var node = _Source.First;

				while (node != null)
				{
					// Next is captured before a possible removal, because a removed node's Next is
					// null and would end the walk early.
					var next = node.Next;

					T val;
					
					if (node.Value.TryGetTarget(out val))
						yield return val;
					else
						_Source.Remove(node);

					node = next;
				}
			}
		}

		public void Add(T item)
		{
			item.VerifyNotNull(nameof(item));

			lock (_Lock)
			{
				// Without this purge, dead entries are dropped only by enumeration or Remove.
				if (_PurgeDuringAddAsWell)
				{
					var node = _Source.First;

					while (node != null)
					{
						var next = node.Next;

						T val;

						if (!node.Value.TryGetTarget(out val))
							_Source.Remove(node);

						node = next;
					}
				}

				_Source.AddLast(new WeakReference<T>(item));
			}
		}

		public bool Remove(T item)
		{
			lock (_Lock)
			{
				var node = _Source.First;

				while (node != null)
				{
					var next = node.Next;

					T val;

					// Dead entries passed before the match are dropped along the way; the scan
					// stops at the first live item equal under the default comparer.
					if (!node.Value.TryGetTarget(out val))
						_Source.Remove(node);
					else if (_EqualityComparer.Equals(val, item))
					{
						_Source.Remove(node);
						return true;
					}

					node = next;
				}
			}

			return false;
		}
	}
}
