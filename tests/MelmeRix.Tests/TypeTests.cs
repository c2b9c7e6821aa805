/*
 * Checks the enum and type helpers against a small private enum and framework types:
 * case-insensitive parsing with fallbacks, defined values, item listing, description attributes,
 * default values, nullability, inheritance distance and namespace scans.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Xunit;

namespace MelmeRix.Tests
{
	public class TypeTests
	{
		private enum Kind { [Description("first one")] First, SecondLonger }

		[Fact]
		public void EnumsAndTypes()
		{
			Assert.Equal(Kind.SecondLonger, EnumEx.ParseOrDefault<Kind>("secondlonger", true));
			Assert.Equal(Kind.SecondLonger, EnumEx.ParseOrDefault("zzz", false, Kind.SecondLonger));
			Assert.False(EnumEx.IsDefinedValue((Kind)7));
			Assert.Equal(new[] { "First", "SecondLonger" }, EnumEx.GetEnumItems<Kind>().Select(i => i.Name));
			// 12 is the length of "SecondLonger", the longer of the two names ("First" has 5).
			Assert.Equal(12, EnumEx.GetLongestItemTextLength(typeof(Kind)));
			Assert.Equal("first one", Kind.First.GetDescription());
			Assert.Null(Kind.SecondLonger.GetDescription());
			Assert.Throws<InvalidOperationException>(() => Kind.SecondLonger.GetDescription(true));

			Assert.Equal(0, typeof(int).CreateDefaultValue());
			Assert.Null(typeof(string).CreateDefaultValue());
			Assert.True(typeof(int?).IsValueNullable());
			Assert.False(typeof(int).IsValueNullable());
			// ArgumentNullException derives from ArgumentException, then SystemException, then
			// Exception, which makes three steps. string never reaches Exception, so that call
			// throws.
			Assert.Equal(3, typeof(ArgumentNullException).DistanceToBaseType(typeof(Exception)));
			Assert.Throws<ArgumentException>(() => typeof(string).DistanceToBaseType(typeof(Exception)));
			// Geometry.Area is found when scanning under "MelmeRix" but not under "MelmeRix.Geo",
			// even though the latter is a text prefix of the type's namespace path.
			Assert.Contains(typeof(Geometry.Area), TypeEx.GetAllTypesInNamespace("MelmeRix", new[] { typeof(Geometry.Area).Assembly }));
			Assert.DoesNotContain(typeof(Geometry.Area), TypeEx.GetAllTypesInNamespace("MelmeRix.Geo", new[] { typeof(Geometry.Area).Assembly }));
		}
	}
}
