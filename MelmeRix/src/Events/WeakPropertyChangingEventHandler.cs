using System;
using System.ComponentModel;
using System.Reflection;
using MelmeRix.Validation;

namespace MelmeRix.Events
{
	/// <summary>
	/// A wrapper class for an event handler to ensure that it is subscribed to a weak instance event.
	/// </summary>
	public class WeakPropertyChangingEventHandler : IWeakEventHandler<PropertyChangingEventArgs>, IEquatable<WeakPropertyChangingEventHandler>
	{
		/// <summary>
		/// Creates a new instance of a weak event handler.
		/// </summary>
		/// <param name="handler">The strong event handler to convert to a weak event handler.</param>
		public WeakPropertyChangingEventHandler(PropertyChangingEventHandler handler)
		{
			ArgumentValidation.VerifyNotNull(handler, nameof(handler));
			_Target = new WeakReference(handler.Target);
			_Method = handler.Method;
		}

		/// <summary>
		/// Creates a new instance of a weak event handler.
		/// </summary>
		/// <param name="handler">The strong event handler to convert to a weak event handler.</param>
		/// <param name="unregisterAction">The action to remove the subscription</param>
		public WeakPropertyChangingEventHandler(PropertyChangingEventHandler handler, Action<WeakPropertyChangingEventHandler> unregisterAction)
		{
			ArgumentValidation.VerifyNotNull(handler, nameof(handler));
			_Target = new WeakReference(handler.Target);
			_Method = handler.Method;
			_ClosedUnregisterAction = unregisterAction;
		}

		/// <summary>
		/// Receives the event and forwards it to the actual handler if it has not been garbage collected.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="args">The arguments.</param>
		private void ReceiveEvent(object sender, PropertyChangingEventArgs args)
		{
			object target = _Target.Target;
			if (target != null || _Method.IsStatic)
			{
				_Method.Invoke(target, new[] { sender, args });
			}
			else
			{
				_ClosedUnregisterAction?.Invoke(this);
			}
		}

		/// <summary>
		/// Converts to a normal event handler.
		/// </summary>
		/// <param name="me">The identity itself.</param>
		/// <returns>The event handler necessary for the event "+=" syntax.</returns>
		public static implicit operator PropertyChangingEventHandler(WeakPropertyChangingEventHandler me)
		{
			return me.ReceiveEvent;
		}

		/// <summary>
		/// Converts from a normal event handler.
		/// </summary>
		/// <param name="handler">The normal event handler.</param>
		public static explicit operator WeakPropertyChangingEventHandler(PropertyChangingEventHandler handler)
		{
			return new WeakPropertyChangingEventHandler(handler);
		}

		#region IEquatable Members

		/// <summary>
		/// Tests whether this weak event handler represents the same method target pair as the other one.
		/// </summary>
		/// <param name="other">The weak event handler to test for equality.</param>
		public bool Equals(WeakPropertyChangingEventHandler other)
		{
			if (ReferenceEquals(other, null))
			{
				return false;
			}
			if (ReferenceEquals(this, other))
			{
				return true;
			}

			return Equals(_Target.Target, other._Target.Target) && Equals(_Method, other._Method);
		}
		#endregion

		#region Object Overrides
		/// <inheritdoc/>
		public override bool Equals(object obj)
		{
			if (ReferenceEquals(obj, null))
			{
				return false;
			}
			if (ReferenceEquals(this, obj))
			{
				return true;
			}
			var other = obj as WeakPropertyChangingEventHandler;
			return other != null && Equals(other);
		}

		/// <inheritdoc/>
		public override int GetHashCode()
		{
			unchecked
			{
				return _Method != null ? _Method.GetHashCode() : 0;
			}
		}

		/// <inheritdoc/>
		public static bool operator ==(WeakPropertyChangingEventHandler left, WeakPropertyChangingEventHandler right)
		{
			return Equals(left, right);
		}

		/// <inheritdoc/>
		public static bool operator !=(WeakPropertyChangingEventHandler left, WeakPropertyChangingEventHandler right)
		{
			return !Equals(left, right);
		}
		#endregion

		#region Implementation
		private readonly WeakReference _Target;
		private readonly MethodInfo _Method;
		private readonly Action<WeakPropertyChangingEventHandler> _ClosedUnregisterAction;
		#endregion
	}
	/// <summary>
	/// A wrapper class for an event handler to ensure that it is subscribed to a weak instance event.
	/// </summary>
	/// <typeparam name="TInstance">The type of the event sender.</typeparam>
	public class WeakPropertyChangingEventHandler<TInstance> : IWeakEventHandler<PropertyChangingEventArgs>, IEquatable<WeakPropertyChangingEventHandler<TInstance>>
		where TInstance : class
	{
		/// <summary>
		/// Creates a new instance of a weak event handler.
		/// </summary>
		/// <param name="instance">The target of the delegated event.</param>
		/// <param name="handlerAction">The delegated event.</param>
		public WeakPropertyChangingEventHandler(TInstance instance, Action<TInstance, object, PropertyChangingEventArgs> handlerAction)
		{
			ArgumentValidation.VerifyNotNull(instance, nameof(instance));
			ArgumentValidation.VerifyNotNull(handlerAction, nameof(handlerAction));
			_Instance = new WeakReference<TInstance>(instance);
			_HandlerAction = handlerAction;
		}

		/// <summary>
		/// Creates a new instance of a weak event handler.
		/// </summary>
		/// <param name="instance">The target of the delegated event.</param>
		/// <param name="handlerAction">The delegated event.</param>
		/// <param name="unregisterAction">The action to remove the subscription</param>
		public WeakPropertyChangingEventHandler(TInstance instance, Action<TInstance, object, PropertyChangingEventArgs> handlerAction, Action<WeakPropertyChangingEventHandler<TInstance>> unregisterAction)
		{
			ArgumentValidation.VerifyNotNull(instance, nameof(instance));
			ArgumentValidation.VerifyNotNull(handlerAction, nameof(handlerAction));
			_Instance = new WeakReference<TInstance>(instance);
			_HandlerAction = handlerAction;
			_ClosedUnregisterAction = unregisterAction;
		}

		/// <summary>
		/// Receives the events and delegates it to the target if it has not been garbage collected.
		/// </summary>
		/// <param name="sender">The event sender.</param>
		/// <param name="args">The event arguments.</param>
		private void ReceiveEvent(object sender, PropertyChangingEventArgs args)
		{
			if (_Instance.TryGetTarget(out var target))
			{
				_HandlerAction(target, sender, args);
			}
			else
			{
				_ClosedUnregisterAction?.Invoke(this);
			}
		}

		/// <summary>
		/// Converts the weak event handler to a normal event handler.
		/// </summary>
		/// <param name="me">The weak event handler.</param>
		/// <returns>The equivalent normal event handler.</returns>
		public static implicit operator PropertyChangingEventHandler(WeakPropertyChangingEventHandler<TInstance> me)
		{
			return me.ReceiveEvent;
		}

		#region IEquatable Members

		/// <summary>
		/// Tests whether this weak event handler represents the same method target pair as the other one.
		/// </summary>
		/// <param name="other">The weak event handler to test for equality.</param>
		public bool Equals(WeakPropertyChangingEventHandler<TInstance> other)
		{
			if (ReferenceEquals(other, null))
			{
				return false;
			}
			if (ReferenceEquals(this, other))
			{
				return true;
			}

			return Equals(_Instance.GetTargetOrDefault(), other._Instance.GetTargetOrDefault()) && Equals(_HandlerAction, other._HandlerAction);
		}
		#endregion

		#region Object Overrides
		/// <inheritdoc/>
		public override bool Equals(object obj)
		{
			if (ReferenceEquals(obj, null))
			{
				return false;
			}
			if (ReferenceEquals(this, obj))
			{
				return true;
			}
			var other = obj as WeakPropertyChangingEventHandler<TInstance>;
			return other != null && Equals(other);
		}

		/// <inheritdoc/>
		public override int GetHashCode()
		{
			unchecked
			{
				return _HandlerAction != null ? _HandlerAction.GetHashCode() : 0;
			}
		}

		/// <inheritdoc/>
		public static bool operator ==(WeakPropertyChangingEventHandler<TInstance> left, WeakPropertyChangingEventHandler<TInstance> right)
		{
			return Equals(left, right);
		}

		/// <inheritdoc/>
		public static bool operator !=(WeakPropertyChangingEventHandler<TInstance> left, WeakPropertyChangingEventHandler<TInstance> right)
		{
			return !Equals(left, right);
		}
		#endregion

		#region Implementation
		private readonly WeakReference<TInstance> _Instance;
		private readonly Action<TInstance, object, PropertyChangingEventArgs> _HandlerAction;
		private readonly Action<WeakPropertyChangingEventHandler<TInstance>> _ClosedUnregisterAction;
		#endregion
	}
}
