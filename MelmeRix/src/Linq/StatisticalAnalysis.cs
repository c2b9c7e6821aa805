using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using MelmeRix.Validation;

namespace MelmeRix.Linq
{
    /// <summary>
    /// Provides extensions for common statistical analysis operations on collections.
    /// </summary>
    public static class StatisticalAnalysis
    {
        /// <summary>Computes the median of a collection of <see cref="Decimal"/>
        /// values.</summary>
        /// <param name="source">The collection.</param>
        /// <returns>The median calculated from the <paramref name="source"/> collection.</returns>
        /// <exception cref="ArgumentNullException">When the <paramref name="source"/> is null.</exception>
        public static decimal Median(this IEnumerable<decimal> source)
        {
            ArgumentValidation.VerifyNotNull(source, "source");

            decimal[] values = source.OrderBy(x => x).ToArray();
            return values.Length % 2 != 0
                ? values[(values.Length / 2)]
                : (values[(values.Length / 2)] + values[(values.Length / 2) - 1]) / 2;
        }

        /// <summary>Computes the median of a collection of values.</summary>
        /// <param name="source">The collection.</param>
        /// <param name="selector">The lambda property selector.</param>
        /// <typeparam name="T">The type of value contained within the <paramref name="source"/> collection.</typeparam>
        /// <returns>The median calculated from the <paramref name="source"/> collection.</returns>
        /// <exception cref="ArgumentNullException">When the <paramref name="source"/> or <paramref name="selector"/>
        /// is null.</exception>
        public static decimal Median<T>(this IEnumerable<T> source, Func<T, decimal> selector)
        {
            ArgumentValidation.VerifyNotNull(source, "source");
            ArgumentValidation.VerifyNotNull(selector, "selector");

            return source.Select(selector).Median();
        }

        /// <summary>Computes the median of a collection of <see cref="Double"/> values.</summary>
        /// <param name="source">The collection.</param>
        /// <returns>The median calculated from the source collection.</returns>
        /// <exception cref="ArgumentNullException">When the <paramref name="source"/> is null.</exception>
        public static double Median(this IEnumerable<double> source)
        {
            ArgumentValidation.VerifyNotNull(source, "source");

            double[] values = source.OrderBy(x => x).ToArray();
            return values.Length % 2 != 0
                ? values[(values.Length / 2)]
                : (values[(values.Length / 2)] + values[(values.Length / 2) - 1]) / 2;
        }

        /// <summary>Computes the median of a collection of values.</summary>
        /// <param name="source">The collection.</param>
        /// <param name="selector">The lambda property selector.</param>
        /// <typeparam name="T">The type of value contained within the <paramref name="source"/> collection.</typeparam>
        /// <returns>The median calculated from the <paramref name="source"/> collection.</returns>
        /// <exception cref="ArgumentNullException">When the <paramref name="source"/> or <paramref name="selector"/>
        /// is null.</exception>
        public static double Median<T>(this IEnumerable<T> source, Func<T, double> selector)
        {
            ArgumentValidation.VerifyNotNull(source, "source");
            ArgumentValidation.VerifyNotNull(selector, "selector");

            return source.Select(selector).Median();
        }

        /// <summary>Computes the median of a collection of <see cref="Single"/> values.</summary>
        /// <param name="source">The collection.</param>
        /// <returns>The median calculated from the source collection.</returns>
        /// <exception cref="ArgumentNullException">When the <paramref name="source"/> is null.</exception>
        public static float Median(this IEnumerable<float> source)
        {
            ArgumentValidation.VerifyNotNull(source, "source");

            float[] values = source.OrderBy(x => x).ToArray();
            return values.Length % 2 != 0
                ? values[(values.Length / 2)]
                : (values[(values.Length / 2)] + values[(values.Length / 2) - 1]) / 2;
        }

        /// <summary>Computes the median of a collection of values.</summary>
        /// <param name="source">The collection.</param>
        /// <param name="selector">The lambda property selector.</param>
        /// <typeparam name="T">The type of value contained within the <paramref name="source"/> collection.</typeparam>
        /// <returns>The median calculated from the <paramref name="source"/> collection.</returns>
        /// <exception cref="ArgumentNullException">When the <paramref name="source"/> or <paramref name="selector"/>
        /// is null.</exception>
        public static float Median<T>(this IEnumerable<T> source, Func<T, float> selector)
        {
            ArgumentValidation.VerifyNotNull(source, "source");
            ArgumentValidation.VerifyNotNull(selector, "selector");

            return source.Select(selector).Median();
        }

        /// <summary>Computes the median of a collection of <see cref="Int64"/> values.</summary>
        /// <param name="source">The collection.</param>
        /// <returns>The median calculated from the source collection.</returns>
        /// <exception cref="ArgumentNullException">When the <paramref name="source"/> is null.</exception>
        public static decimal Median(this IEnumerable<long> source)
        {
            ArgumentValidation.VerifyNotNull(source, "source");

            long[] values = source.OrderBy(x => x).ToArray();
            return values.Length % 2 != 0
                ? values[(values.Length / 2)]
                : ((decimal)values[(values.Length / 2)] + values[(values.Length / 2) - 1]) / 2;
        }

        /// <summary>Computes the median of a collection of values.</summary>
        /// <param name="source">The collection.</param>
        /// <param name="selector">The lambda property selector.</param>
        /// <typeparam name="T">The type of value contained within the <paramref name="source"/> collection.</typeparam>
        /// <returns>The median calculated from the <paramref name="source"/> collection.</returns>
        /// <exception cref="ArgumentNullException">When the <paramref name="source"/> or <paramref name="selector"/>
        /// is null.</exception>
        public static decimal Median<T>(this IEnumerable<T> source, Func<T, long> selector)
        {
            ArgumentValidation.VerifyNotNull(source, "source");
            ArgumentValidation.VerifyNotNull(selector, "selector");

            return source.Select(selector).Median();
        }

        /// <summary>Computes the median of a collection of <see cref="Int32"/> values.</summary>
        /// <param name="source">The collection.</param>
        /// <returns>The median calculated from the source collection.</returns>
        /// <exception cref="ArgumentNullException">When the <paramref name="source"/> is null.</exception>
        public static decimal Median(this IEnumerable<int> source)
        {
            ArgumentValidation.VerifyNotNull(source, "source");

            int[] values = source.OrderBy(x => x).ToArray();
            return values.Length % 2 != 0
                ? values[(values.Length / 2)]
                : ((decimal)values[(values.Length / 2)] + values[(values.Length / 2) - 1]) / 2;
        }

        /// <summary>Computes the median of a collection of values.</summary>
        /// <param name="source">The collection.</param>
        /// <param name="selector">The lambda property selector.</param>
        /// <typeparam name="T">The type of value contained within the <paramref name="source"/> collection.</typeparam>
        /// <returns>The median calculated from the <paramref name="source"/> collection.</returns>
        /// <exception cref="ArgumentNullException">When the <paramref name="source"/> or <paramref name="selector"/>
        /// is null.</exception>
        public static decimal Median<T>(this IEnumerable<T> source, Func<T, int> selector)
        {
            ArgumentValidation.VerifyNotNull(source, "source");
            ArgumentValidation.VerifyNotNull(selector, "selector");

            return source.Select(selector).Median();
        }

        /// <summary>
        /// Gets the mode (most frequently occurring) value of the collection. If the
        /// collection is empty, the default value is returned.
        /// </summary>
        /// <typeparam name="T">The type of value contained within the collection.</typeparam>
        /// <param name="source">The collection to compute the mode of.</param>
        /// <returns>The mode of the collection.</returns>
        /// <exception cref="ArgumentNullException">When the <paramref name="source"/> collection
        /// is null.</exception>
        [ContractAnnotation("source:null => halt")]
        public static T Mode<T>(this IEnumerable<T> source)
        {
            ArgumentValidation.VerifyNotNull(source, "source");

            return source
                .GroupBy(x => x)
                .OrderByDescending(g => g.Count())
                .Select(x => x.Key)
                .FirstOrDefault();
        }
    }
}
