using System;
using System.Collections.Generic;
using System.Text;
using Xunit;

namespace MelmeRix.Tests
{
	public class StringTests
	{
		public class Person { public string Name { get; set; } public int Age { get; set; } public List<string> Tags { get; set; } public Person Boss { get; set; } }

		[Fact]
		public void HexBase64Md5AndNamedFormatsWithFallbacks()
		{
			Assert.Equal("01ABFF", new byte[] { 1, 0xAB, 0xFF }.ToHexString());
			Assert.Equal(new byte[] { 1, 0xAB, 0xFF }, StringEx.HexStringToBytes("01abFF"));
			Assert.Equal("AQID", new byte[] { 1, 2, 3 }.ToBase64String());
			Assert.Equal("900150983CD24FB0D6963F7D28E17F72", StringEx.Md5HashAndGetHexString("abc", Encoding.UTF8));
			Assert.Equal("kAFQmDzST7DWlj99KOF_cg", StringEx.Md5HashAndGetFileSystemFriendlyBase64String("abc", Encoding.UTF8));

			var ali = new Person { Name = "Ali", Age = 5, Tags = new List<string> { "x", "y" }, Boss = new Person { Name = " " } };
			Assert.Equal("Ali is 05 [y], boss none, age 5", StringEx.NamedFormat("{Name} is {Age:00} [{Tags[1]}], boss {Boss.Name:??none}, age {Age:??unknown}", ali));
			Assert.Equal("1 - 2.5", StringEx.NamedFormatDictionary("{a} {b:??'-'} {c:??x}", new Dictionary<string, object> { { "a", 1 }, { "b", null }, { "c", 2.5 } }));
		}

		[Fact]
		public void CoalescingProviderFallsBackOnlyForMissingValues()
		{
			var provider = new CoalesceNullAndStringNullOrWhitespaceFormatProvider();
			Assert.Equal("7|N/A|N/A|2020", string.Format(provider, "{0:??N/A}|{1:??N/A}|{2:??'N/A'}|{3:yyyy}", 7, " ", null, new DateTime(2020, 1, 2)));
			Assert.Throws<ArgumentException>(() => StringEx.NamedFormat("{Missing}", new Person()));
		}

		[Fact]
		public void StringAndStringBuilderHelpersAndDistance()
		{
			Assert.Equal("Hello NASA World", "hello NASA world".ToTitleCase());
			Assert.Equal(new[] { "xabc", "abc.", "ef", "abcd", "cdef", "abcdef" },
				new[] { "abc".EnsureStartsWith("x"), "abc.".EnsureEndsWith("."), "abcdef".TakeFromEnd(2), "abcdef".StripFromEnd("ef"), "abcdef".StripFromStart("AB", StringComparison.OrdinalIgnoreCase), "abcdef".StripFromEnd("xx") });
			Assert.Equal(new[] { 0, 3, 6 }, "abcabca".IndicesOf("a"));
			Assert.True("someone@example.com".IsEmailAddress());
			Assert.False("someone@@example.com".IsEmailAddress());

			Assert.Equal("aababab   42x  ....", new StringBuilder().AppendIf(true, "a").AppendIf(false, "b").AppendIfNotNullNorWhiteSpace(" ")
				.Append("ab", 3).AppendAlignRight("42", 5).AppendAlignLeft("x", 3).Indent(2, "..").ToString());
			Assert.Throws<ArgumentOutOfRangeException>(() => new StringBuilder().Append("ab", -1));

			Assert.Equal(3, "kitten".DistanceFrom("sitting"));
			Assert.Equal(3, "kitten".DistanceFrom("sitting", true));
			Assert.Equal(3, "".DistanceFrom("abc"));
			Assert.True("abc".AlmostEquals("abd"));
			Assert.False("abc".AlmostEquals("xyz"));
		}
	}
}
