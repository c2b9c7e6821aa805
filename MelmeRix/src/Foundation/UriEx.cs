#region

using System;
using System.Linq;

#endregion

namespace MelmeRix.Foundation
{
    /// <summary>
    ///     Extensions to the <see cref="Uri" /> class.
    /// </summary>
    public static class UriEx
    {
        /// <summary>
        ///     Retursn a <see cref="Uri" /> formed from the combination of many strings.
        /// </summary>
        /// <param name="baseUri"> The base uri. </param>
        /// <param name="parts"> The parts to combine into a uri. </param>
        /// <returns> A <see cref="Uri" />. </returns>
        public static Uri Create(Uri baseUri, params string[] parts)
            => parts.Aggregate(baseUri, (agg, part) => new Uri(agg, part));
    }
}
