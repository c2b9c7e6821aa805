/*
 * Turns a PropertyInfo into compiled getter and setter delegates via expression trees, so repeated
 * access avoids reflection invocation once Compile has run.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace MelmeRix
{
	public static class PropertyInfoExtensions
	{
		public static Func<TObj, TProp> CreateGetterDelegate<TObj, TProp>(this PropertyInfo pi)
		{
			var targetParameter = Expression.Parameter(typeof(TObj));
			var property = Expression.Property(targetParameter, pi);
			// If TObj cannot supply the property's declaring type, or TProp does not fit the
			// property type, building the expression throws. Compile is costly, so callers should
			// cache the returned delegate.
			var lambdaExpression = Expression.Lambda<Func<TObj, TProp>>(property, targetParameter);
			return lambdaExpression.Compile();
		}

		public static Action<TObj, TProp> CreateSetterDelegate<TObj, TProp>(this PropertyInfo pi)
		{
			var targetParameter = Expression.Parameter(typeof(TObj));
			var valueParameter = Expression.Parameter(typeof(TProp));
			var property = Expression.Property(targetParameter, pi);
			// Expression.Assign needs a writable property; for a property without a setter it
			// throws ArgumentException.
			var assign = Expression.Assign(property, valueParameter);
			var lambdaExpression = Expression.Lambda<Action<TObj, TProp>>(assign, targetParameter, valueParameter);
			return lambdaExpression.Compile();
		}
	}
}
