/*
 * Provides a string-keyed property bag usable both as a dictionary and through dynamic member
 * access, raising PropertyChanged after edits. Bag.With starts a fresh DynamicBag and returns it
 * for chained With calls. Dynamic reads and writes go through the indexer, so obj.Name reads or
 * writes key "Name" and a dynamic write notifies like an indexer write.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;
using MelmeRix.Linq;
using MelmeRix.Validation;

namespace MelmeRix.Collections.Specialized
{
	public static class Bag
	{
		public static DynamicBag With(string key, object value)
		{
			return new DynamicBag().With(key, value);
		}
	}

	public class DynamicBag : DynamicObject, IDictionary<string, object>, INotifyPropertyChanged
	{
		private readonly IDictionary<string, object> _Bag = new Dictionary<string, object>();

		/// <summary>
		/// Writes the dictionary directly, so unlike the indexer setter no PropertyChanged is
		/// raised; an existing key is overwritten rather than rejected as Add would.
		/// </summary>
		public DynamicBag With(string key, object value)
		{
			_Bag[key] = value;
			return this;
		}

		public override IEnumerable<string> GetDynamicMemberNames()
		{
			return Keys;
		}

		public override bool TryGetMember(GetMemberBinder binder, out object result)
		{
			// Always reports success, so reading a member never set yields the indexer's result
			// for a missing key instead of a binder error.
			result = this[binder.Name];

			return true;
		}

		public override bool TrySetMember(SetMemberBinder binder, object value)
		{
			this[binder.Name] = value;

			return true;
		}

		public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
		{
			return _Bag.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// An empty property name is the INotifyPropertyChanged convention for every property
		/// having changed, which fits Clear dropping all keys at once; one shared instance is
		/// reused.
		/// </summary>
		private static readonly PropertyChangedEventArgs __AllPropertiesChangedEventArgs = new PropertyChangedEventArgs("");

		public void Add(KeyValuePair<string, object> item)
		{
			_Bag.Add(item);
			PropertyChanged.Raise(this, item.Key);
		}

		public void Clear()
		{
			_Bag.Clear();
			PropertyChanged?.Invoke(this, __AllPropertiesChangedEventArgs);
		}

		public bool Contains(KeyValuePair<string, object> item)
		{
			return _Bag.Contains(item);
		}

		public void CopyTo(KeyValuePair<string, object>[] array, int arrayIndex)
		{
			_Bag.CopyTo(array, arrayIndex);
		}

		/// <summary>
		/// Notification is sent only when an entry was actually removed.
		/// </summary>
		public bool Remove(KeyValuePair<string, object> item)
		{
			if (_Bag.Remove(item))
			{
				PropertyChanged.Raise(this, item.Key);
				return true;
			}

			return false;
		}

		public int Count => _Bag.Count;
		public bool IsReadOnly => _Bag.IsReadOnly;
		public event PropertyChangedEventHandler PropertyChanged;

		public bool ContainsKey(string key)
		{
			return _Bag.ContainsKey(key);
		}

		public void Add(string key, object value)
		{
			_Bag.Add(key, value);
			PropertyChanged.Raise(this, key);
		}

		public bool Remove(string key)
		{
			if (_Bag.Remove(key))
			{
				PropertyChanged.Raise(this, key);
				return true;
			}
			
			return false;
		}

		public bool TryGetValue(string key, out object value)
		{
			return _Bag.TryGetValue(key, out value);
		}

		public object this[string key]
		{
			get { return _Bag.GetValueOrDefault(key); }
			set
			{
				_Bag[key] = value;
				PropertyChanged.Raise(this, key);
			}
		}

		public ICollection<string> Keys => _Bag.Keys;
		public ICollection<object> Values => _Bag.Values;
	}
}
