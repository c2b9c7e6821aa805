/*
 * Exercises the fluent validation rules of DataValidationScope. Each rule chain runs against a
 * host that records results, and the test then inspects what was collected. Check builds a scope
 * named "Field" over a fresh Host, runs the chain and returns what the host stored, so every call
 * starts with no results.
 */
using System.Collections.Generic;
using System.Linq;
using MelmeRix.Localization;
using MelmeRix.Validation;
using Xunit;

namespace MelmeRix.Tests
{
	public class DataValidationTests
	{
		/// <summary>
		/// Records every result it is given. HasErrorsOn and HasWarningsOn look at all recorded
		/// results whatever property name is passed, which is enough when each test validates one
		/// field.
		/// </summary>
		private sealed class Host : IDataValidationHost
		{
			public readonly List<DataValidationResult> Results = new List<DataValidationResult>();
			/// <summary>
			/// A null result sequence is stored as nothing instead of being handed to AddRange.
			/// </summary>
			public void AddValidationOnProperty(string propertyName, IEnumerable<DataValidationResult> results) => Results.AddRange(results ?? Enumerable.Empty<DataValidationResult>());
			public bool HasErrorsOn(string propertyName) => Results.Any(x => x.IsError);
			public bool HasWarningsOn(string propertyName) => Results.Any(x => x.IsWarning);
		}

		private static List<DataValidationResult> Check(string value, System.Action<DataValidationScope<string>> rules)
		{
			var host = new Host();
			rules(new DataValidationScope<string>(host, value, "Field"));
			return host.Results;
		}

		[Fact]
		public void FluentRulesReportMessagesInEnglishAndArabic()
		{
			// "abcd" passes the blank check and fails only the length rule, so Single finds
			// exactly one error, and its message holds both an English and an Arabic text.
			var tooLong = Check("abcd", s => s.ErrorIfNullOrWhiteSpace().ErrorIfLongerThan(3)).Single();
			Assert.True(tooLong.IsError);
			Assert.Equal("Must be no longer than 3 characters.", tooLong.Message[Language.BuiltIn.English]);
			Assert.Equal("يجب أن لا يكون أطول من 3 حرفاً.", tooLong.Message[Language.BuiltIn.Arabic]);

			Assert.Empty(Check("someone@example.com", s => s.ErrorIfNotEmailAddress()));
			Assert.Equal("Valid email address required.", Check("someone@example", s => s.ErrorIfNotEmailAddress()).Single().ToString());
		}

		[Fact]
		public void RulesStopAtTheFirstErrorUnlessForcedAndPickTheirMessage()
		{
			// Whitespace fails the required rule, and the email rule is skipped because an error
			// already exists. Forcing the email rule yields both errors.
			Assert.Equal(new[] { "Required" }, Check(" ", s => s.ErrorIfNullOrWhiteSpace().ErrorIfNotEmailAddress()).Select(r => r.ToString()));
			Assert.Equal(2, Check(" ", s => s.ErrorIfNullOrWhiteSpace().ErrorIfNotEmailAddress(forceEvaluateEvenIfErrorsExist: true)).Count);

			// Six characters pass the error limit of 10 but break the 0 to 5 warning. With a lower
			// bound of 0 the message names only the upper limit, and the 2 to 3 warning adds no
			// second result.
			var warning = Check("abcdef", s => s.ErrorIfLongerThan(10).WarnIfLengthNotBetween(0, 5).WarnIfLengthNotBetween(2, 3)).Single();
			Assert.True(warning.IsWarning);
			Assert.Equal("Must be no longer than 5 characters.", warning.ToString());
			// With a lower bound above 0 the "between" wording is chosen instead.
			Assert.Equal("Must be between 2 and 3 characters in length.", Check("abcdef", s => s.ErrorIfLengthNotBetween(2, 3)).Single().ToString());

			var host = new Host();
			// The same rules work on a non-string scope; 11 lies outside 1 to 10.
			new DataValidationScope<int>(host, 11, "Age").ErrorIfNotBetween(1, 10);
			Assert.Equal("يجب أن تكون القيمة ما بين '1' و '10'.", host.Results.Single().Message[Language.BuiltIn.Arabic]);
			// A negative length limit throws instead of recording a result.
			Assert.Throws<System.ArgumentOutOfRangeException>(() => Check("a", s => s.ErrorIfLongerThan(-1)));
		}
	}
}
