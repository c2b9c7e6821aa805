using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using JetBrains.Annotations;
using MelmeRix.Validation;

namespace MelmeRix.Linq
{
    /// <summary>
    /// Contains extension methods for <see cref="IQueryable{T}"/>, <see cref="IEnumerable{T}"/>,
    /// and <see cref="IQueryable"/> types.
    /// </summary>
    public static class QueryableExtensions
    {
        /// <summary>
        /// Determines whether a sequence contains any elements from a specific sequence,
        /// using the default equality comparer to compare values.  Note: Using .net
        /// <see cref="ReferenceEquals(object,object)"/> for comparison is highly
        /// recommended where possible, else references to the database will not be
        /// equal, dispite being logically the same object and will cause problems forcing
        /// more and more additional calls to the database.</summary>
        /// <typeparam name="T">The type of value contained within the <paramref name="source"/>
        /// and <paramref name="search"/> collections</typeparam>
        /// <param name="source">The source collection.</param>
        /// <param name="search">The search collection.</param>
        /// <param name="comparer"> The comparer to use when comparing collection items.
        /// A null value results in the framework default comparer.</param>
        /// <returns>True if the source sequence contains any element in search</returns>
        /// <exception cref="ArgumentNullException">Source or search is null.</exception>
        [ContractAnnotation("source:null=>halt")]
        [ContractAnnotation("search:null=>halt")]
        public static bool ContainsAny<T>(this IQueryable<T> source, IQueryable<T> search, IEqualityComparer<T> comparer)
        {
            ArgumentValidation.VerifyNotNull(source, "source");
            ArgumentValidation.VerifyNotNull(search, "search");

            return search.Any(x => source.Contains(x, comparer));
        }

        /// <summary>
        /// Determines whether a sequence contains all elements from a specific sequence,
        /// using the default equality comparer to compare values.  Note: Using .net
        /// <see cref="ReferenceEquals(object,object)"/> for comparison is highly
        /// recommended where possible, else references to the database will not be
        /// equal, dispite being logically the same object and will cause problems forcing
        /// more and more additional calls to the database.</summary>
        /// <typeparam name="T">The type of value contained within the <paramref name="source"/>
        /// and <paramref name="search"/> collections</typeparam>
        /// <param name="source">The source collection.</param>
        /// <param name="search">The search collection.</param>
        /// <param name="comparer"> The comparer to use when comparing collection items.
        /// A null value results in the framework default comparer.</param>
        /// <returns>True if the source sequence contains all elements in search</returns>
        /// <exception cref="ArgumentNullException">Source or search is null.</exception>
        [ContractAnnotation("source:null=>halt")]
        [ContractAnnotation("search:null=>halt")]
        public static bool ContainsAll<T>(this IQueryable<T> source, IQueryable<T> search, IEqualityComparer<T> comparer)
        {
            ArgumentValidation.VerifyNotNull(source, "source");
            ArgumentValidation.VerifyNotNull(search, "search");

            return search.All(x => source.Contains(x, comparer));
        }
    }
}
