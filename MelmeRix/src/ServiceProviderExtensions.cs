/*
 * Typed GetService wrapper that returns default(T) when the provider returns null or an object not
 * of type T, instead of throwing on the cast.
 */
using System;

using MelmeRix.Validation;

namespace MelmeRix
{
	public static class ServiceProviderExtensions
	{
		public static T GetService<T>(this IServiceProvider serviceProvider)
		{
			ArgumentValidation.VerifyNotNull(serviceProvider, "serviceProvider");

			var result = serviceProvider.GetService(typeof(T));
			if (!(result is T))
				return default(T);
			return (T)result;
		}
	}
}
