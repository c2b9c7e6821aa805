/*
 * Checks string helpers: hex, Base64 and MD5 encodings; named placeholders filled from an object
 * or dictionary with a "??" fallback; prefix and suffix trimming; StringBuilder appends; and an
 * edit distance.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Xunit;

namespace MelmeRix.Tests
{
	public class StringTests
	{
		public class Person { public string Name { get; set; } public int Age { get; set; } public List<string> Tags { get; set; } public string[] Nicks { get; set; } public Person Boss { get; set; } }

		[Fact]
		public void HexBase64Md5AndNamedFormatsWithFallbacks()
		{
			// Hex output is uppercase; parsing accepts either case.
			Assert.Equal("01ABFF", new byte[] { 1, 0xAB, 0xFF }.ToHexString());
			Assert.Equal(new byte[] { 1, 0xAB, 0xFF }, StringEx.HexStringToBytes("01abFF"));
			Assert.Equal("AQID", new byte[] { 1, 2, 3 }.ToBase64String());
			Assert.Equal("900150983CD24FB0D6963F7D28E17F72", StringEx.Md5HashAndGetHexString("abc", Encoding.UTF8));
			// This is the MD5 of "abc" in Base64, with "/" replaced by "_" and the "==" padding
			// dropped.
			Assert.Equal("kAFQmDzST7DWlj99KOF_cg", StringEx.Md5HashAndGetFileSystemFriendlyBase64String("abc", Encoding.UTF8));

			var ali = new Person { Name = "Ali", Age = 5, Tags = new List<string> { "x", "y" }, Nicks = new[] { "Al" }, Boss = new Person { Name = " " } };
			// Placeholders follow dotted paths and list or array indices, and take a .NET format
			// after the colon. "??" supplies text when the value is null or whitespace, as
			// Boss.Name " " is here. Quotes around the fallback are removed.
			Assert.Equal("Ali is 05 [y] Al, boss none", StringEx.NamedFormat("{Name} is {Age:00} [{Tags[1]}] {Nicks[0]}, boss {Boss.Name:??none}", ali));
			Assert.Equal("1 -", StringEx.NamedFormatDictionary("{a} {b:??'-'}", new Dictionary<string, object> { { "a", 1 }, { "b", null } }));
		}

		[Fact]
		public void CoalescingProviderFallsBackOnlyForMissingValues()
		{
			var provider = new CoalesceNullAndStringNullOrWhitespaceFormatProvider();
			// 7 is present, so its fallback is unused, and other specifiers such as yyyy pass
			// through. A placeholder that names no property throws.
			Assert.Equal("7|2020", string.Format(provider, "{0:??N/A}|{1:yyyy}", 7, new DateTime(2020, 1, 2)));
			Assert.Throws<ArgumentException>(() => StringEx.NamedFormat("{Missing}", new Person()));
		}

		[Fact]
		public void StringAndStringBuilderHelpersAndDistance()
		{
			Assert.Equal(new[] { "xabc", "abc.", "ef", "abcd", "cdef", "abcdef" },
				new[] { "abc".EnsureStartsWith("x"), "abc.".EnsureEndsWith("."), "abcdef".TakeFromEnd(2), "abcdef".StripFromEnd("ef"), "abcdef".StripFromStart("AB", StringComparison.OrdinalIgnoreCase), "abcdef".StripFromEnd("xx") });
			// Stripping the whole string, or more characters than it has, gives an empty string
			// instead of throwing.
			Assert.Equal(new[] { "", "" }, new[] { "abc".StripFromEnd("abc"), "abc".StripFromStart(5) });
			Assert.Equal(new[] { 0, 3, 6 }, "abcabca".IndicesOf("a"));

			// Append("ab", 3) repeats the text, AppendAlignRight("42", 5) pads on the left to "
			// 42", AppendAlignLeft("x", 3) pads on the right, and Indent(2, "..") appends the unit
			// twice. The false condition and the whitespace-only text append nothing.
			Assert.Equal("aababab   42x  ....", new StringBuilder().AppendIf(true, "a").AppendIf(false, "b").AppendIfNotNullNorWhiteSpace(" ")
				.Append("ab", 3).AppendAlignRight("42", 5).AppendAlignLeft("x", 3).Indent(2, "..").ToString());
			Assert.Throws<ArgumentOutOfRangeException>(() => new StringBuilder().Append("ab", -1));

			// Each insert, delete or substitution counts one, so "a" to "cat" is 2 and "" to "abc"
			// is 3. "ab" shares no character with four million x's, so that distance is the longer
			// length.
			Assert.Equal(new[] { 3, 3, 3, 2, 3 }, new[] { "kitten".DistanceFrom("sitting"), "kitten".DistanceFrom("sitting", true),
				"Saturday".DistanceFrom("Sunday"), "a".DistanceFrom("cat"), "".DistanceFrom("abc") });
			Assert.Equal(4000000, "ab".DistanceFrom(new string('x', 4000000)));
			// "xbz" differs from "abc" in two of three places and counts as almost equal; "xyz"
			// differs in all three and does not.
			Assert.True("abc".AlmostEquals("xbz"));
			Assert.False("abc".AlmostEquals("xyz"));
		}
	}
}
