using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using MelmeRix.Localization;
using MelmeRix.Validation;

namespace MelmeRix.Validation
{
	public static class DataValidation
	{
		#region Always error

		public static DataValidationScope<T> ErrorIf<T>(this DataValidationScope<T> scope, Func<T, Boolean> condition, ITranslation<String> message, Boolean forceEvaluateEvenIfErrorsExist = false)
		{
			//Ignore everything if there are errors already. It's pointless to do further checks so we just return without comment.
			if (forceEvaluateEvenIfErrorsExist || !scope.HasErrors)
			{
				if (condition(scope.Value) == true)
				{
					scope.Error(message);
				}
			}

			return scope;
		}
		public static async Task<DataValidationScope<T>> ErrorIfAsync<T>(this DataValidationScope<T> scope, Func<T, Task<Boolean>> conditionAsync, ITranslation<String> message, Boolean forceEvaluateEvenIfErrorsExist = false)
		{
			//Ignore everything if there are errors already. It's pointless to do further checks so we just return without comment.
			if (forceEvaluateEvenIfErrorsExist || !scope.HasErrors)
			{
				Boolean conditionMet = await conditionAsync(scope.Value);

				if (conditionMet == true)
				{
					scope.Error(message);
				}
			}

			return scope;
		}

		public static DataValidationScope<T> ErrorIf<T>(this DataValidationScope<T> scope, Func<T, Boolean> condition, String message, Boolean forceEvaluateEvenIfErrorsExist = false)
		{
			//Ignore everything if there are errors already. It's pointless to do further checks so we just return without comment.
			if (forceEvaluateEvenIfErrorsExist || !scope.HasErrors)
			{
				if (condition(scope.Value) == true)
				{
					scope.Error(message);
				}
			}

			return scope;
		}
		public static async Task<DataValidationScope<T>> ErrorIfAsync<T>(this DataValidationScope<T> scope, Func<T, Task<Boolean>> conditionAsync, String message, Boolean forceEvaluateEvenIfErrorsExist = false)
		{
			//Ignore everything if there are errors already. It's pointless to do further checks so we just return without comment.
			if (forceEvaluateEvenIfErrorsExist || !scope.HasErrors)
			{
				Boolean conditionMet = await conditionAsync(scope.Value);

				if (conditionMet == true)
				{
					scope.Error(message);
				}
			}

			return scope;
		}
		#endregion

		#region Always warn

		public static DataValidationScope<T> WarnIf<T>(this DataValidationScope<T> scope, Func<T, Boolean> condition, ITranslation<String> message, Boolean forceEvaluateEvenIfWarningsExist = false)
		{
			//Ignore everything if there are warnings already. It's pointless to do further checks so we just return without comment.
			if (forceEvaluateEvenIfWarningsExist || !scope.HasWarnings)
			{
				if (condition(scope.Value) == true)
				{
					scope.Warning(message);
				}
			}

			return scope;
		}
		public static async Task<DataValidationScope<T>> WarnIfAsync<T>(this DataValidationScope<T> scope, Func<T, Task<Boolean>> conditionAsync, ITranslation<String> message, Boolean forceEvaluateEvenIfWarningsExist = false)
		{
			//Ignore everything if there are warnings already. It's pointless to do further checks so we just return without comment.
			if (forceEvaluateEvenIfWarningsExist || !scope.HasWarnings)
			{
				Boolean conditionMet = await conditionAsync(scope.Value);

				if (conditionMet == true)
				{
					scope.Warning(message);
				}
			}

			return scope;
		}

		public static DataValidationScope<T> WarnIf<T>(this DataValidationScope<T> scope, Func<T, Boolean> condition, String message, Boolean forceEvaluateEvenIfWarningsExist = false)
		{
			//Ignore everything if there are warnings already. It's pointless to do further checks so we just return without comment.
			if (forceEvaluateEvenIfWarningsExist || !scope.HasWarnings)
			{
				if (condition(scope.Value) == true)
				{
					scope.Warning(message);
				}
			}

			return scope;
		}
		public static async Task<DataValidationScope<T>> WarnIfAsync<T>(this DataValidationScope<T> scope, Func<T, Task<Boolean>> conditionAsync, String message, Boolean forceEvaluateEvenIfWarningsExist = false)
		{
			//Ignore everything if there are warnings already. It's pointless to do further checks so we just return without comment.
			if (forceEvaluateEvenIfWarningsExist || !scope.HasWarnings)
			{
				Boolean conditionMet = await conditionAsync(scope.Value);

				if (conditionMet == true)
				{
					scope.Warning(message);
				}
			}

			return scope;
		}
		#endregion

		#region Null

		public static DataValidationScope<T> ErrorIfNull<T>(this DataValidationScope<T> scope, ITranslation<String> message = null, Boolean forceEvaluateEvenIfErrorsExist = false)
			where T : class
		{
			//Ignore everything if there are errors already. It's pointless to do further checks so we just return without comment.
			if (forceEvaluateEvenIfErrorsExist || !scope.HasErrors)
			{
				if (scope.Value == null)
				{
					scope.Error(message ?? _MessageNulls.Value);
				}
			}

			return scope;
		}

		public static DataValidationScope<T> WarnIfNull<T>(this DataValidationScope<T> scope, ITranslation<String> message, Boolean forceEvaluateEvenIfWarningsExist = false)
			where T : class
		{
			//Ignore everything if there are warnings already. It's pointless to do further checks so we just return without comment.
			if (forceEvaluateEvenIfWarningsExist || !scope.HasWarnings)
			{
				if (scope.Value == null)
				{
					scope.Warning(message ?? _MessageNulls.Value);
				}
			}

			return scope;
		}

		public static DataValidationScope<T?> ErrorIfNull<T>(this DataValidationScope<T?> scope, ITranslation<String> message, Boolean forceEvaluateEvenIfErrorsExist = false)
			where T : struct
		{
			//Ignore everything if there are errors already. It's pointless to do further checks so we just return without comment.
			if (forceEvaluateEvenIfErrorsExist || !scope.HasErrors)
			{
				if (scope.Value.HasValue == false)
				{
					scope.Error(message ?? _MessageNulls.Value);
				}
			}

			return scope;
		}

		public static DataValidationScope<T?> WarnIfNull<T>(this DataValidationScope<T?> scope, ITranslation<String> message, Boolean forceEvaluateEvenIfWarningsExist = false)
			where T : struct
		{
			//Ignore everything if there are warnings already. It's pointless to do further checks so we just return without comment.
			if (forceEvaluateEvenIfWarningsExist || !scope.HasWarnings)
			{
				if (scope.Value.HasValue == false)
				{
					scope.Warning(message ?? _MessageNulls.Value);
				}
			}

			return scope;
		}
		#endregion

		#region Empty

		public static DataValidationScope<String> ErrorIfNullOrEmpty(this DataValidationScope<String> scope, ITranslation<String> message = null, Boolean forceEvaluateEvenIfErrorsExist = false)
		{
			//Ignore everything if there are errors already. It's pointless to do further checks so we just return without comment.
			if (forceEvaluateEvenIfErrorsExist || !scope.HasErrors)
			{
				if (scope.Value.IsNullOrEmpty() == true)
				{
					scope.Error(message ?? _MessageNulls.Value);
				}
			}

			return scope;
		}

		public static DataValidationScope<String> WarnIfNullOrEmpty(this DataValidationScope<String> scope, ITranslation<String> message = null, Boolean forceEvaluateEvenIfWarningsExist = false)
		{
			//Ignore everything if there are warnings already. It's pointless to do further checks so we just return without comment.
			if (forceEvaluateEvenIfWarningsExist || !scope.HasWarnings)
			{
				if (scope.Value.IsNullOrEmpty() == true)
				{
					scope.Warning(message ?? _MessageNulls.Value);
				}
			}

			return scope;
		}
		#endregion

		#region Whitespace

		public static DataValidationScope<String> ErrorIfNullOrWhiteSpace(this DataValidationScope<String> scope, ITranslation<String> message = null, Boolean forceEvaluateEvenIfErrorsExist = false)
		{
			//Ignore everything if there are errors already. It's pointless to do further checks so we just return without comment.
			if (forceEvaluateEvenIfErrorsExist || !scope.HasErrors)
			{
				if (scope.Value.IsNullOrWhiteSpace() == true)
				{
					scope.Error(message ?? _MessageNulls.Value);
				}
			}

			return scope;
		}

		public static DataValidationScope<String> WarnIfNullOrWhiteSpace(this DataValidationScope<String> scope, ITranslation<String> message = null, Boolean forceEvaluateEvenIfWarningsExist = false)
		{
			//Ignore everything if there are warnings already. It's pointless to do further checks so we just return without comment.
			if (forceEvaluateEvenIfWarningsExist || !scope.HasWarnings)
			{
				if (scope.Value.IsNullOrWhiteSpace() == true)
				{
					scope.Warning(message ?? _MessageNulls.Value);
				}
			}

			return scope;
		}
		#endregion

		#region Length

		private static ITranslation<String> GenerateMaxLengthMessage(Int32 maxLength)
		{
			if (maxLength <= 0)
			{
				return new ReadOnlyTranslation<String>(new Translation<String>()
					.WithValue(Language.BuiltIn.English, "Must be empty.")
					.WithValue(Language.BuiltIn.Arabic, "يجب أن يكون فارغاً."), false);
			}
			if (maxLength == 1)
			{
				return new ReadOnlyTranslation<String>(new Translation<String>()
					.WithValue(Language.BuiltIn.English, "Must be no longer than 1 character.")
					.WithValue(Language.BuiltIn.Arabic, "يجب أن لا يكون أطول من حرف واحد."), false);
			}

			return new ReadOnlyTranslation<String>(new Translation<String>()
				.WithValue(Language.BuiltIn.English, "Must be no longer than " + maxLength + " characters.")
				.WithValue(Language.BuiltIn.Arabic, "يجب أن لا يكون أطول من " + maxLength + " حرفاً."), false);
		}

		private static ITranslation<String> GetOrGenerateMaxLengthMessage(Int32 maxLength)
		{
	#pragma warning disable 665
			return _MessageMaxLength.GetOrAdd(maxLength, GenerateMaxLengthMessage);
	#pragma warning restore 665
		}

		public static DataValidationScope<String> ErrorIfLongerThan(this DataValidationScope<String> scope, Int32 maxLength, ITranslation<String> message = null, Boolean forceEvaluateEvenIfErrorsExist = false)
		{
			maxLength.VerifyGreaterThanOrEquals(0, nameof(maxLength));

			//Ignore everything if there are errors already. It's pointless to do further checks so we just return without comment.
			if (forceEvaluateEvenIfErrorsExist || !scope.HasErrors)
			{
				if (scope.Value != null && scope.Value.Length > maxLength)
				{
					scope.Error(message ?? GetOrGenerateMaxLengthMessage(maxLength));
				}
			}

			return scope;
		}

		public static DataValidationScope<String> WarnIfLongerThan(this DataValidationScope<String> scope, Int32 maxLength, ITranslation<String> message = null, Boolean forceEvaluateEvenIfWarningsExist = false)
		{
			maxLength.VerifyGreaterThanOrEquals(0, nameof(maxLength));

			//Ignore everything if there are warnings already. It's pointless to do further checks so we just return without comment.
			if (forceEvaluateEvenIfWarningsExist || !scope.HasWarnings)
			{
				if (scope.Value != null && scope.Value.Length > maxLength)
				{
					scope.Warning(message ?? GetOrGenerateMaxLengthMessage(maxLength));
				}
			}

			return scope;
		}

		private static ITranslation<String> GenerateLengthBetweenMessage(Tuple<Int32, Int32> lengths)
		{
			return GenerateLengthBetweenMessage(lengths.Item1, lengths.Item2);
		}
		private static ITranslation<String> GenerateLengthBetweenMessage(Int32 minLength, Int32 maxLength)
		{
			if (maxLength <= 0)
			{
				return new Translation<String>()
					.WithValue(Language.BuiltIn.English, "Must be empty.")
					.WithValue(Language.BuiltIn.Arabic, "يجب أن يكون فارغاً.")
					.AsReadOnly();
			}

			if (maxLength == 1)
			{
				if (minLength == 1)
				{
					return new Translation<String>()
					.WithValue(Language.BuiltIn.English, "Must be exactly 1 character long.")
					.WithValue(Language.BuiltIn.Arabic, "يجب أن يكون طوله حرفاً واحداً فقط.")
					.AsReadOnly();
				}
		#pragma warning disable 665
				return _MessageMaxLength.GetOrAdd(maxLength, GenerateMaxLengthMessage);
		#pragma warning restore 665
			}

			if (minLength == maxLength)
			{
				return new Translation<String>()
					.WithValue(Language.BuiltIn.English, "Must be exactly " + maxLength  + " characters long.")
					.WithValue(Language.BuiltIn.Arabic, "يجب أن يكون طوله " + maxLength + " حرفاً فقط.")
					.AsReadOnly();
			}

			if (minLength == 0)
			{
				return GetOrGenerateMaxLengthMessage(maxLength);
			}

			return new Translation<String>()
				.WithValue(Language.BuiltIn.English, "Must be between " + minLength + " and " + maxLength + " characters in length.")
				.WithValue(Language.BuiltIn.Arabic, "يجب أن يكون طوله بين " + minLength + " و " + maxLength + " حرفاً.")
				.AsReadOnly();
		}

		private static ITranslation<String> GetOrGenerateLengthBetweenMessage(Tuple<Int32, Int32> lengths)
		{
	#pragma warning disable 665
			return _MessageLengthBetween.GetOrAdd(lengths, GenerateLengthBetweenMessage);
	#pragma warning restore 665
		}
		private static ITranslation<String> GetOrGenerateLengthBetweenMessage(Int32 minLength, Int32 maxLength)
		{
			return GenerateLengthBetweenMessage(new Tuple<Int32, Int32>(minLength, maxLength));
		}

		public static DataValidationScope<String> ErrorIfLengthNotBetween(this DataValidationScope<String> scope, Int32 minLength, Int32 maxLength, ITranslation<String> message = null, Boolean forceEvaluateEvenIfErrorsExist = false)
		{
			maxLength.VerifyGreaterThanOrEquals(0, nameof(maxLength));
			minLength.VerifyGreaterThanOrEquals(0, nameof(minLength));
			minLength.VerifyLessThanOrEquals(maxLength, nameof(minLength));

			//Ignore everything if there are errors already. It's pointless to do further checks so we just return without comment.
			if (forceEvaluateEvenIfErrorsExist || !scope.HasErrors)
			{
				if (scope.Value != null && (scope.Value.Length > maxLength || scope.Value.Length < minLength))
				{
					scope.Error(message ?? GetOrGenerateLengthBetweenMessage(minLength, maxLength));
				}
			}

			return scope;
		}

		public static DataValidationScope<String> WarnIfLengthNotBetween(this DataValidationScope<String> scope, Int32 minLength, Int32 maxLength, ITranslation<String> message = null, Boolean forceEvaluateEvenIfWarningsExist = false)
		{
			maxLength.VerifyGreaterThanOrEquals(0, nameof(maxLength));
			minLength.VerifyGreaterThanOrEquals(0, nameof(minLength));
			minLength.VerifyLessThanOrEquals(maxLength, nameof(minLength));

			//Ignore everything if there are warnings already. It's pointless to do further checks so we just return without comment.
			if (forceEvaluateEvenIfWarningsExist || !scope.HasWarnings)
			{
				if (scope.Value != null && (scope.Value.Length > maxLength || scope.Value.Length < minLength))
				{
					scope.Warning(message ?? GetOrGenerateLengthBetweenMessage(minLength, maxLength));
				}
			}

			return scope;
		}
		#endregion

		#region Email

		public static DataValidationScope<String> ErrorIfNotEmailAddress(this DataValidationScope<String> scope, ITranslation<String> message = null, Boolean forceEvaluateEvenIfErrorsExist = false)
		{
			//Ignore everything if there are errors already. It's pointless to do further checks so we just return without comment.
			if (forceEvaluateEvenIfErrorsExist || !scope.HasErrors)
			{
				if (scope.Value != null && scope.Value.IsEmailAddress() == false)
				{
					scope.Error(message ?? _MessageEmail.Value);
				}
			}

			return scope;
		}

		public static DataValidationScope<String> WarnIfNotEmailAddress(this DataValidationScope<String> scope, ITranslation<String> message, Boolean forceEvaluateEvenIfWarningsExist = false)
		{
			//Ignore everything if there are warnings already. It's pointless to do further checks so we just return without comment.
			if (forceEvaluateEvenIfWarningsExist || !scope.HasWarnings)
			{
				if (scope.Value != null && scope.Value.IsEmailAddress() == false)
				{
					scope.Warning(message ?? _MessageEmail.Value);
				}
			}

			return scope;
		}
		#endregion

		#region Comparable

		public static DataValidationScope<T> ErrorIfNotGreaterThan<T>(this DataValidationScope<T> scope, T upperLimit, ITranslation<String> message = null, Boolean forceEvaluateEvenIfErrorsExist = false)
			where T : IComparable<T>
		{
			//Ignore everything if there are errors already. It's pointless to do further checks so we just return without comment.
			if (forceEvaluateEvenIfErrorsExist || !scope.HasErrors)
			{
				if (scope.Value != null && scope.Value.IsGreaterThan(upperLimit) == false)
				{
					scope.Error(message ?? new FormattableTranslation(new Object[] { upperLimit }, _MessageProviderGreaterThan));
				}
			}

			return scope;
		}
		public static DataValidationScope<T> WarnIfNotGreaterThan<T>(this DataValidationScope<T> scope, T upperLimit, ITranslation<String> message = null, Boolean forceEvaluateEvenIfWarningsExist = false)
			where T : IComparable<T>
		{
			//Ignore everything if there are warnings already. It's pointless to do further checks so we just return without comment.
			if (forceEvaluateEvenIfWarningsExist || !scope.HasWarnings)
			{
				if (scope.Value != null && scope.Value.IsGreaterThan(upperLimit) == false)
				{
					scope.Warning(message ?? new FormattableTranslation(new Object[] { upperLimit }, _MessageProviderGreaterThan));
				}
			}

			return scope;
		}

		public static DataValidationScope<T> ErrorIfNotGreaterThanOrEquals<T>(this DataValidationScope<T> scope, T upperLimit, ITranslation<String> message = null, Boolean forceEvaluateEvenIfErrorsExist = false)
			where T : IComparable<T>
		{
			//Ignore everything if there are errors already. It's pointless to do further checks so we just return without comment.
			if (forceEvaluateEvenIfErrorsExist || !scope.HasErrors)
			{
				if (scope.Value != null && scope.Value.IsGreaterThanOrEquals(upperLimit) == false)
				{
					scope.Error(message ?? new FormattableTranslation(new Object[] { upperLimit }, _MessageProviderGreaterThanOrEquals));
				}
			}

			return scope;
		}
		public static DataValidationScope<T> WarnIfNotGreaterThanOrEquals<T>(this DataValidationScope<T> scope, T upperLimit, ITranslation<String> message = null, Boolean forceEvaluateEvenIfWarningsExist = false)
			where T : IComparable<T>
		{
			//Ignore everything if there are warnings already. It's pointless to do further checks so we just return without comment.
			if (forceEvaluateEvenIfWarningsExist || !scope.HasWarnings)
			{
				if (scope.Value != null && scope.Value.IsGreaterThanOrEquals(upperLimit) == false)
				{
					scope.Warning(message ?? new FormattableTranslation(new Object[] { upperLimit }, _MessageProviderGreaterThanOrEquals));
				}
			}

			return scope;
		}

		public static DataValidationScope<T> ErrorIfNotLessThan<T>(this DataValidationScope<T> scope, T lowerLimit, ITranslation<String> message = null, Boolean forceEvaluateEvenIfErrorsExist = false)
			where T : IComparable<T>
		{
			//Ignore everything if there are errors already. It's pointless to do further checks so we just return without comment.
			if (forceEvaluateEvenIfErrorsExist || !scope.HasErrors)
			{
				if (scope.Value != null && scope.Value.IsLessThan(lowerLimit) == false)
				{
					scope.Error(message ?? new FormattableTranslation(new Object[] { lowerLimit }, _MessageProviderLessThan));
				}
			}

			return scope;
		}
		public static DataValidationScope<T> WarnIfNotLessThan<T>(this DataValidationScope<T> scope, T lowerLimit, ITranslation<String> message = null, Boolean forceEvaluateEvenIfWarningsExist = false)
			where T : IComparable<T>
		{
			//Ignore everything if there are warnings already. It's pointless to do further checks so we just return without comment.
			if (forceEvaluateEvenIfWarningsExist || !scope.HasWarnings)
			{
				if (scope.Value != null && scope.Value.IsLessThan(lowerLimit) == false)
				{
					scope.Warning(message ?? new FormattableTranslation(new Object[] { lowerLimit }, _MessageProviderLessThan));
				}
			}

			return scope;
		}

		public static DataValidationScope<T> ErrorIfNotLessThanOrEquals<T>(this DataValidationScope<T> scope, T lowerLimit, ITranslation<String> message = null, Boolean forceEvaluateEvenIfErrorsExist = false)
			where T : IComparable<T>
		{
			//Ignore everything if there are errors already. It's pointless to do further checks so we just return without comment.
			if (forceEvaluateEvenIfErrorsExist || !scope.HasErrors)
			{
				if (scope.Value != null && scope.Value.IsLessThanOrEquals(lowerLimit) == false)
				{
					scope.Error(message ?? new FormattableTranslation(new Object[] { lowerLimit }, _MessageProviderLessThanOrEquals));
				}
			}

			return scope;
		}
		public static DataValidationScope<T> WarnIfNotLessThanOrEquals<T>(this DataValidationScope<T> scope, T lowerLimit, ITranslation<String> message = null, Boolean forceEvaluateEvenIfWarningsExist = false)
			where T : IComparable<T>
		{
			//Ignore everything if there are warnings already. It's pointless to do further checks so we just return without comment.
			if (forceEvaluateEvenIfWarningsExist || !scope.HasWarnings)
			{
				if (scope.Value != null && scope.Value.IsLessThanOrEquals(lowerLimit) == false)
				{
					scope.Warning(message ?? new FormattableTranslation(new Object[] { lowerLimit }, _MessageProviderLessThanOrEquals));
				}
			}

			return scope;
		}

		public static DataValidationScope<T> ErrorIfNotBetween<T>(this DataValidationScope<T> scope, T lowerLimit, T upperLimit, Boolean lowerLimitInclusive = true, Boolean upperLimitInclusive = true, ITranslation<String> message = null, Boolean forceEvaluateEvenIfErrorsExist = false)
			where T : IComparable<T>
		{
			//Ignore everything if there are errors already. It's pointless to do further checks so we just return without comment.
			if (forceEvaluateEvenIfErrorsExist || !scope.HasErrors)
			{
				if (scope.Value != null && scope.Value.IsBetween(lowerLimit, upperLimit, lowerLimitInclusive, upperLimitInclusive) == false)
				{
					scope.Error(message ?? new FormattableTranslation(new Object[] { lowerLimit, upperLimit }, _MessageProviderBetween));
				}
			}

			return scope;
		}
		public static DataValidationScope<T> WarnIfNotBetween<T>(this DataValidationScope<T> scope, T lowerLimit, T upperLimit, Boolean lowerLimitInclusive = true, Boolean upperLimitInclusive = true, ITranslation<String> message = null, Boolean forceEvaluateEvenIfWarningsExist = false)
			where T : IComparable<T>
		{
			//Ignore everything if there are warnings already. It's pointless to do further checks so we just return without comment.
			if (forceEvaluateEvenIfWarningsExist || !scope.HasWarnings)
			{
				if (scope.Value != null && scope.Value.IsBetween(lowerLimit, upperLimit, lowerLimitInclusive, upperLimitInclusive) == false)
				{
					scope.Warning(message ?? new FormattableTranslation(new Object[] { lowerLimit, upperLimit }, _MessageProviderBetween));
				}
			}

			return scope;
		}

		#region Caching

		#region Null, empty, or white space

		private static readonly Lazy<ITranslation<String>> _MessageNulls = new Lazy<ITranslation<String>>(() =>
		{
			return new ReadOnlyTranslation<String>(new Translation<String>()
				.WithValue(Language.BuiltIn.English, "Required")
				.WithValue(Language.BuiltIn.Arabic, "مطلوب"), false);
		});
		#endregion

		#region Length

		private static readonly ConcurrentDictionary<Int32, ITranslation<String>> _MessageMaxLength = new ConcurrentDictionary<Int32, ITranslation<String>>();
		private static readonly ConcurrentDictionary<Tuple<Int32, Int32>, ITranslation<String>> _MessageLengthBetween = new ConcurrentDictionary<Tuple<Int32, Int32>, ITranslation<String>>();

		#endregion

		#region Email

		private static readonly Lazy<ITranslation<String>> _MessageEmail = new Lazy<ITranslation<String>>(() =>
		{
			return new ReadOnlyTranslation<String>(new Translation<String>()
				.WithValue(Language.BuiltIn.English, "Valid email address required.")
				.WithValue(Language.BuiltIn.Arabic, "مطلوب بريد إلكتروني صحيح."), false);
		});

		#endregion

		#region Comparable

		private static readonly ITranslationProvider<String> _MessageProviderGreaterThan = new TranslationProvider<String>()
			.WithValue(Language.BuiltIn.English, "Must be a value greater than '{0}'.")
			.WithValue(Language.BuiltIn.Arabic, "يجب أن تكون القيمة أكبر من '{0}'.");

		private static readonly ITranslationProvider<String> _MessageProviderGreaterThanOrEquals = new TranslationProvider<String>()
			.WithValue(Language.BuiltIn.English, "Must be value greater than or equal to '{0}'.")
			.WithValue(Language.BuiltIn.Arabic, "يجب أن تكون القيمة أكبر من أو تساوي '{0}'.");

		private static readonly ITranslationProvider<String> _MessageProviderLessThan = new TranslationProvider<String>()
			.WithValue(Language.BuiltIn.English, "Must be a value less than '{0}'.")
			.WithValue(Language.BuiltIn.Arabic, "يجب أن تكون القيمة أصغر من '{0}'.");

		private static readonly ITranslationProvider<String> _MessageProviderLessThanOrEquals = new TranslationProvider<String>()
			.WithValue(Language.BuiltIn.English, "Must be value less than or equal to '{0}'.")
			.WithValue(Language.BuiltIn.Arabic, "يجب أن تكون القيمة أصغر من أو تساوي '{0}'.");

		private static readonly ITranslationProvider<String> _MessageProviderBetween = new TranslationProvider<String>()
			.WithValue(Language.BuiltIn.English, "Must be a value between '{0}' and '{1}'.")
			.WithValue(Language.BuiltIn.Arabic, "يجب أن تكون القيمة ما بين '{0}' و '{1}'.");
		#endregion

		#endregion
		#endregion
	}
}
