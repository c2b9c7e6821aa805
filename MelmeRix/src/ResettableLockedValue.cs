/*
 * Lazily builds a value with a factory under a lock and lets Reset force the next read to call the
 * factory again.
 */
using System;
using MelmeRix.Validation;

namespace MelmeRix
{
	public class ResettableLockedValue<T>
	{
		public ResettableLockedValue(Func<T> factory)
		{
			factory.VerifyNotNull(nameof(factory));
			_Factory = factory;
		}

		public bool IsValueCreated { get; private set; }

		public T Value
		{
			get
			{
				if (!IsValueCreated)
				{
					lock (this)
					{
						if (!IsValueCreated)
						{
							_Value = _Factory();
							IsValueCreated = true;
						}
					}
				}
				return _Value;
			}
		}

		public void Reset()
		{
			lock (this)
			{
				// The old value stays in _Value until the next read replaces it.
				IsValueCreated = false;
			}
		}

		private readonly Func<T> _Factory;
		private T _Value;
	}
}
