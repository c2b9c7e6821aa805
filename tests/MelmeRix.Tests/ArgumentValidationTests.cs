/*
 * Checks that the guard methods throw with the offending parameter's name as ParamName, and return
 * the value unchanged when the check passes.
 */
using System;
using MelmeRix.Validation;
using Xunit;

namespace MelmeRix.Tests
{
    public class ArgumentValidationTests
    {
        [Fact]
        public void GuardsThrowNamingTheParameter()
        {
            string name = null;
            var nullEx = Assert.Throws<ArgumentNullException>(() => name.VerifyNotNull(nameof(name)));
            Assert.Equal("name", nullEx.ParamName);

            // 5 is not greater than 10, so this throws. The next line shows that 11 passes and is
            // returned as the result.
            var rangeEx = Assert.Throws<ArgumentOutOfRangeException>(() => 5.VerifyGreaterThan(10, "count"));
            Assert.Equal("count", rangeEx.ParamName);
            Assert.Equal(11, 11.VerifyGreaterThan(10, "count"));
        }
    }
}
