using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace MelmeRix.Globalization
{
    /// <summary>
    /// Some helpful extensions for <see cref="CultureInfo"/>.
    /// </summary>
    public static class CultureInfoExtensions
    {
        /// <summary>
        /// Прогулка по иерархии языков, от наследованного к базовому.
        /// Сначала идет фактический экземпляр языка, пройденный на данный момент (в повторах не будет),
        /// потом идут наследования, оканчивающиеся инвариантной культурой.
        /// </summary>
        public static IEnumerable<CultureInfo> EnumerateParents(this CultureInfo ci, bool skipPassedCultureInfo = false)
        {
            Validation.ArgumentValidation.VerifyNotNull(ci, "ci");

            CultureInfo walkingCulture = skipPassedCultureInfo ? ci.Parent : ci;

            while (!Equals(walkingCulture, walkingCulture.Parent))
            {
                yield return walkingCulture;
                walkingCulture = walkingCulture.Parent;
            }

            yield return CultureInfo.InvariantCulture;
        }

        /// <summary>
        /// Проверяет корень языка. Считается справедливым для инвариантной культуры.
        /// </summary>
        public static bool IsAParentOf(this CultureInfo expectedParent, CultureInfo expectedChild)
        {
            Validation.ArgumentValidation.VerifyNotNull(expectedParent, "expectedParent");
            Validation.ArgumentValidation.VerifyNotNull(expectedChild, "expectedChild");
            
            // инвариантная - корень любого языка
            if (Equals(expectedParent, CultureInfo.InvariantCulture)) {
                return true;
            }

            Func<CultureInfo, bool> isExpectedParentPredicate = c => Equals(c, expectedParent);
            return expectedChild.EnumerateParents().Any(isExpectedParentPredicate);
        }

        public static bool IsInvariantCulture(this CultureInfo ci) {
            return ci != null && Equals(ci, CultureInfo.InvariantCulture);
        }
    }
}
