/*
 * Extension methods over IEnumerable<T> for running actions per element, picking elements with
 * caller-supplied defaults, testing size and membership, joining strings, ordering by
 * DistanceFrom, filtering nulls, chunking, repeating and caching. Most public methods check their
 * arguments through ArgumentValidation first. Those returning sequences either return a deferred
 * LINQ query or hand off to a private iterator, so the checks run at call time while elements are
 * read only when the result is enumerated. Methods returning bool, int, T or string enumerate at
 * once, and several stop as soon as the answer is known. SplitToChunksOfSize and Cache share one
 * enumerator between cooperating iterators, so the order in which they advance it matters.
 */
namespace MelmeRix.Linq
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using JetBrains.Annotations;
    using MelmeRix.Validation;

    public static class EnumerableExtensions
    {
        #region Apply

        /// <summary>
        /// Runs action on each element in enumeration order, reading the source once, right at the
        /// call; both arguments are checked before any element is read.
        /// </summary>
        [ContractAnnotation("source:null => halt; action:null => halt")]
        public static void Apply<T>([NotNull, InstantHandle]
                                    this IEnumerable<T> source, [NotNull] Action<T> action)
        {
            ArgumentValidation.VerifyNotNull(source, nameof(source));
            ArgumentValidation.VerifyNotNull(action, nameof(action));

            foreach (var item in source)
            {
                action(item);
            }
        }

        /// <summary>
        /// Passes a zero-based position counted across every element, e.g. for ["a","b"] the calls
        /// are action("a",0) then action("b",1).
        /// </summary>
        [ContractAnnotation("source:null => halt; action:null => halt")]
        public static void Apply<T>([NotNull, InstantHandle]
                                    this IEnumerable<T> source,
                                    [NotNull] Action<T, int> action)
        {
            ArgumentValidation.VerifyNotNull(source, nameof(source));
            ArgumentValidation.VerifyNotNull(action, nameof(action));

            var index = 0;
            foreach (var item in source)
            {
                action(item, index);
                ++index;
            }
        }

        /// <summary>
        /// Awaits each task before starting the next, so no two calls overlap. Cancellation is
        /// checked before each element, so an action already started is not interrupted by this
        /// method; progress may be null.
        /// </summary>
        [ContractAnnotation("source:null => halt; action:null => halt")]
        public static async Task ApplySequentialAsync<T>([NotNull, InstantHandle]
                                                         this IEnumerable<T> source,
                                                         [NotNull] Func<T, Task> action,
                                                         CancellationToken cancellationToken,
                                                         IProgress<int> progress)
        {
            ArgumentValidation.VerifyNotNull(source, nameof(source));
            ArgumentValidation.VerifyNotNull(action, nameof(action));

            var count = 0;
            foreach (var item in source)
            {
                cancellationToken.ThrowIfCancellationRequested();
                await action(item);
                // Pre-increment makes the first report 1, not 0, so three elements report 1, 2, 3
                // and an empty source reports nothing.
                progress?.Report(++count);
            }
        }

        #endregion

        #region FirstOrDefault, LastOrDefault, SingleOrDefault

        /// <summary>
        /// DefaultIfEmpty inserts defaultValue only when the source yields nothing, so First never
        /// throws here; a non-empty source returns its first element even if that element equals
        /// default(T).
        /// </summary>
        [ContractAnnotation("source:null => halt")]
        public static T FirstOrDefault<T>([NotNull, InstantHandle] this IEnumerable<T> source,
                                          T defaultValue)
        {
            ArgumentValidation.VerifyNotNull(source, nameof(source));

            return source.DefaultIfEmpty(defaultValue).First();
        }

        /// <summary>
        /// Filtering runs before DefaultIfEmpty, so defaultValue comes back whenever no element
        /// matches, not only for an empty source: [1,2,3] with x =&gt; x &gt; 5 and default 0 gives
        /// 0.
        /// </summary>
        [ContractAnnotation("source:null => halt; predicate:null => halt")]
        public static T FirstOrDefault<T>([NotNull, InstantHandle]
                                          this IEnumerable<T> source,
                                          [NotNull, InstantHandle]
                                          Func<T, bool> predicate,
                                          T defaultValue)
        {
            ArgumentValidation.VerifyNotNull(source, nameof(source));
            ArgumentValidation.VerifyNotNull(predicate, nameof(predicate));

            return source.Where(predicate).DefaultIfEmpty(defaultValue).First();
        }

        /// <summary>
        /// Returns the final element, or defaultValue only when the source is empty.
        /// </summary>
        [ContractAnnotation("source:null => halt")]
        public static T LastOrDefault<T>([NotNull, InstantHandle] this IEnumerable<T> source,
                                         T defaultValue)
        {
            ArgumentValidation.VerifyNotNull(source, nameof(source));

            return source.DefaultIfEmpty(defaultValue).Last();
        }

        [ContractAnnotation("source:null => halt; predicate:null => halt")]
        public static T LastOrDefault<T>([NotNull, InstantHandle]
                                         this IEnumerable<T> source,
                                         [NotNull, InstantHandle]
                                         Func<T, bool> predicate,
                                         T defaultValue)
        {
            ArgumentValidation.VerifyNotNull(source, nameof(source));
            ArgumentValidation.VerifyNotNull(predicate, nameof(predicate));

            return source.Where(predicate).DefaultIfEmpty(defaultValue).Last();
        }

        /// <summary>
        /// Single still throws InvalidOperationException when the source has two or more elements;
        /// only the empty case is replaced by defaultValue.
        /// </summary>
        [ContractAnnotation("source:null => halt")]
        public static T SingleOrDefault<T>([NotNull, InstantHandle] this IEnumerable<T> source,
                                           T defaultValue)
        {
            ArgumentValidation.VerifyNotNull(source, nameof(source));

            return source.DefaultIfEmpty(defaultValue).Single();
        }

        /// <summary>
        /// Only matching elements count: [1,2,3] with x =&gt; x &gt; 2 gives 3, with x =&gt; x &gt;
        /// 5 gives defaultValue, and with x =&gt; x &gt; 1 throws because two match.
        /// </summary>
        [ContractAnnotation("source:null => halt; predicate:null => halt")]
        public static T SingleOrDefault<T>([NotNull, InstantHandle]
                                           this IEnumerable<T> source,
                                           [NotNull, InstantHandle]
                                           Func<T, bool> predicate,
                                           T defaultValue)
        {
            ArgumentValidation.VerifyNotNull(source, nameof(source));
            ArgumentValidation.VerifyNotNull(predicate, nameof(predicate));

            return source.Where(predicate).DefaultIfEmpty(defaultValue).Single();
        }

        #endregion

        #region ToObservableCollection

        /// <summary>
        /// Copies the elements into a new collection at call time; later changes to the source are
        /// not reflected.
        /// </summary>
        [ContractAnnotation("source:null => halt")]
        public static ObservableCollection<T> ToObservableCollection<T>
            ([NotNull, InstantHandle]
             this IEnumerable<T> source)
        {
            ArgumentValidation.VerifyNotNull(source, nameof(source));

            return new ObservableCollection<T>(source);
        }

        #endregion

        #region EmptyIfNull

        /// <summary>
        /// Returns the source reference itself when it is not null, without enumerating it, so
        /// callers can foreach over a possibly null sequence.
        /// </summary>
        [ContractAnnotation("=> notnull")]
        [NotNull]
        public static IEnumerable<T> EmptyIfNull<T>([NoEnumeration, CanBeNull]
                                                    this IEnumerable<T> source)
        {
            return source ?? Enumerable.Empty<T>();
        }

        #endregion

        #region None

        /// <summary>
        /// True when no element satisfies predicate, including for an empty source; All stops at
        /// the first element for which predicate returns true.
        /// </summary>
        [ContractAnnotation("source:null => halt; predicate:null => halt")]
        public static bool None<T>([NotNull, InstantHandle]
                                   this IEnumerable<T> source,
                                   [NotNull]
                                   Func<T, bool> predicate)
        {
            ArgumentValidation.VerifyNotNull(source, nameof(source));
            ArgumentValidation.VerifyNotNull(predicate, nameof(predicate));

            return source.All(x => !predicate(x));
        }

        #endregion

        #region Except

        /// <summary>
        /// Enumerable.Except is set-based, so duplicates in source are dropped too: [1,1,2,3]
        /// except 3 gives [1,2]. Nothing is read until the result is enumerated.
        /// </summary>
        [ContractAnnotation("source:null => halt; exceptions:null => halt")]
        public static IEnumerable<T> Except<T>([NotNull, InstantHandle]
                                               this IEnumerable<T> source,
                                               [NotNull] params T[] exceptions)
        {
            ArgumentValidation.VerifyNotNull(source, nameof(source));
            ArgumentValidation.VerifyNotNull(exceptions, nameof(exceptions));

            // The static call form is needed: an extension-style source.Except(exceptions) with a
            // T[] argument would bind to this overload first, because this namespace is searched
            // before System.Linq, and would call itself.
            return Enumerable.Except(source, exceptions);
        }

        /// <summary>
        /// A null comparer makes Except use the default equality comparer for T. The comparer comes
        /// before the params array so the exceptions can still be listed inline.
        /// </summary>
        [ContractAnnotation("source:null => halt; exceptions:null => halt")]
        public static IEnumerable<T> Except<T>([NotNull, InstantHandle]
                                               this IEnumerable<T> source,
                                               [CanBeNull]
                                               IEqualityComparer<T> comparer,
                                               [NotNull] params T[] exceptions)
        {
            ArgumentValidation.VerifyNotNull(source, nameof(source));
            ArgumentValidation.VerifyNotNull(exceptions, nameof(exceptions));

            return source.Except(exceptions, comparer);
        }

        #endregion

        #region IsNullOrEmpty

        /// <summary>
        /// Any stops after the first element, so at most one element is read; a null source counts
        /// as empty.
        /// </summary>
        [ContractAnnotation("source:null => false; source:notnull => true")]
        public static bool IsNullOrEmpty<T>([CanBeNull, InstantHandle]
                                            this IEnumerable<T> source)
        {
            return source == null || !source.Any();
        }

        #endregion

        #region IndexOf

        /// <summary>
        /// Equality uses the static object.Equals, so null matches null and otherwise
        /// item.Equals(current) decides; returns -1 when nothing matches. E.g. ["a","b"] with "b"
        /// gives 1.
        /// </summary>
        [ContractAnnotation("source:null => halt")]
        public static int IndexOf<T>([NotNull, InstantHandle]
                                     this IEnumerable<T> source,
                                     T item)
        {
            ArgumentValidation.VerifyNotNull(source, nameof(source));

            var index = 0;
            foreach (var current in source)
            {
                if (Equals(item, current))
                {
                    return index;
                }

                ++index;
            }

            return -1;
        }

        /// <summary>
        /// Returns the zero-based position of the first element satisfying predicate, stopping
        /// there; -1 when none does or the source is empty.
        /// </summary>
        [ContractAnnotation("source:null => halt")]
        public static int IndexOf<T>([NotNull, InstantHandle]
                                     this IEnumerable<T> source,
                                     [NotNull]
                                     Func<T, bool> predicate)
        {
            ArgumentValidation.VerifyNotNull(source, nameof(source));
            ArgumentValidation.VerifyNotNull(predicate, nameof(predicate));

            var index = 0;
            foreach (var current in source)
            {
                if (predicate(current))
                {
                    return index;
                }

                ++index;
            }

            return -1;
        }

        #endregion

        #region SplitToChunksOfSize

        /// <summary>
        /// Checks run here, at call time, because the iterator below does not execute until
        /// enumerated; chunkSize must be above 0.
        /// </summary>
        [ContractAnnotation("source:null => halt")]
        public static IEnumerable<IEnumerable<T>> SplitToChunksOfSize<T>
            ([NotNull, InstantHandle]
             this IEnumerable<T> source,
             int chunkSize)
        {
            ArgumentValidation.VerifyNotNull(source, nameof(source));
            ArgumentValidation.VerifyGreaterThan(chunkSize, 0);

            return SplitToChunksOfSizeImpl(source, chunkSize);
        }

        /// <summary>
        /// One enumerator is shared between this loop and GetChunkImpl: each MoveNext here puts it
        /// on the first element of the next chunk, and the chunk helper advances it from there.
        /// </summary>
        private static IEnumerable<IEnumerable<T>> SplitToChunksOfSizeImpl<T>(this IEnumerable<T> source, int chunkSize)
        {
            using (var enumerator = source.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    // ToList reads the whole chunk before the outer loop calls MoveNext again;
                    // with a lazy chunk the outer loop would move the shared enumerator first and
                    // chunks would misalign. For [1,2,3,4,5] and size 2 the chunks are [1,2],
                    // [3,4], [5].
                    yield return GetChunkImpl(enumerator, chunkSize).ToList();
                }
            }
        }

        /// <summary>
        /// Expects the enumerator already on a valid element; yields it, then advances at most
        /// chunkSize - 1 more times.
        /// </summary>
        private static IEnumerable<T> GetChunkImpl<T>(IEnumerator<T> enumerator, int chunkSize)
        {
            var count = 0;
            // The count test comes first so that MoveNext is not called once chunkSize elements
            // are yielded; calling it would skip the element that starts the next chunk. With size
            // 2: after yielding 1, count becomes 1 and MoveNext lands on 2; after yielding 2,
            // count becomes 2 and the loop ends with the enumerator still on 2.
            do
            {
                yield return enumerator.Current;
            }
            while (++count < chunkSize && enumerator.MoveNext());
        }

        #endregion

        #region Concat

        /// <summary>
        /// Appends one element after all of source, deferred; item is captured now even if source
        /// is enumerated later.
        /// </summary>
        [ContractAnnotation("source:null => halt; source:notnull => notnull")]
        [NotNull]
        public static IEnumerable<T> Concat<T>([NoEnumeration, NotNull]
                                               this IEnumerable<T> source, T item)
        {
            ArgumentValidation.VerifyNotNull(source, nameof(source));

            return source.Concat(new[] { item });
        }

        #endregion

        #region HasMoreThanOne

        /// <summary>
        /// An ICollection&lt;T&gt; answers from Count without enumerating; otherwise enumeration
        /// stops at the second element, so at most two elements are read.
        /// </summary>
        [ContractAnnotation("source:null => halt")]
        public static bool HasMoreThanOne<T>([NotNull, InstantHandle]
                                             this IEnumerable<T> source)
        {
            ArgumentValidation.VerifyNotNull(source, nameof(source));

            var collection = source as ICollection<T>;
            if (collection != null)
            {
                return collection.Count > 1;
            }

            var pastFirst = false;
            foreach (var item in source)
            {
                if (pastFirst)
                {
                    return true;
                }

                pastFirst = true;
            }

            return false;
        }

        #endregion

        #region HasMoreThan

        /// <summary>
        /// count must be zero or more. Count is used when available; otherwise at most count + 1
        /// elements are read, e.g. count 2 returns true on reaching the third element and false if
        /// the source ends first.
        /// </summary>
        [ContractAnnotation("source:null => halt")]
        public static bool HasMoreThan<T>([NotNull, InstantHandle]
                                          this IEnumerable<T> source,
                                          int count)
        {
            ArgumentValidation.VerifyNotNull(source, nameof(source));
            ArgumentValidation.VerifyGreaterThanOrEquals(count, 0);

            var collection = source as ICollection<T>;
            if (collection != null)
            {
                return collection.Count > count;
            }

            var i = 0;
            foreach (var item in source)
            {
                ++i;
                if (i > count)
                {
                    return true;
                }
            }

            return false;
        }

        #endregion

        #region ContainsAny

        /// <summary>
        /// Scans source once per search element until a match, so source is enumerated repeatedly
        /// and the cost grows with both lengths; an empty search gives false. A null comparer means
        /// the default equality comparer.
        /// </summary>
        [ContractAnnotation("source:null => halt; search:null => halt")]
        public static bool ContainsAny<T>([NotNull, InstantHandle]
                                          this IEnumerable<T> source,
                                          [NotNull, InstantHandle]
                                          IEnumerable<T> search,
                                          [CanBeNull]
                                          IEqualityComparer<T> comparer)
        {
            ArgumentValidation.VerifyNotNull(source, nameof(source));
            ArgumentValidation.VerifyNotNull(search, nameof(search));

            return search.Any(x => source.Contains(x, comparer));
        }

        #endregion

        #region ContainsAll

        /// <summary>
        /// True only when every search element occurs somewhere in source; an empty search gives
        /// true. Counts are not compared: [1] contains all of [1,1].
        /// </summary>
        [ContractAnnotation("source:null => halt; search:null => halt")]
        public static bool ContainsAll<T>([NotNull, InstantHandle]
                                          this IEnumerable<T> source,
                                          [NotNull, InstantHandle]
                                          IEnumerable<T> search,
                                          IEqualityComparer<T> comparer)
        {
            ArgumentValidation.VerifyNotNull(source, nameof(source));
            ArgumentValidation.VerifyNotNull(search, nameof(search));

            return search.All(x => source.Contains(x, comparer));
        }

        #endregion

        #region ConcatString

        /// <summary>
        /// A null or empty delimiter becomes the empty string, so elements are joined with nothing
        /// between them; string.Join writes null elements as empty. E.g. ["a","b"] with "," gives
        /// "a,b".
        /// </summary>
        [ContractAnnotation("source:null => halt; source:notnull => notnull")]
        [NotNull]
        public static string ConcatString([InstantHandle, NotNull]
                                          this IEnumerable<string> source,
                                          string delimiter = null)
        {
            ArgumentValidation.VerifyNotNull(source, nameof(source));

            if (string.IsNullOrEmpty(delimiter))
            {
                delimiter = string.Empty;
            }

            return string.Join(delimiter, source);
        }

        /// <summary>
        /// Projects each element through selector before joining; string.Join enumerates the source
        /// once.
        /// </summary>
        [ContractAnnotation("source:null => halt; selector:null => halt; => notnull")]
        [NotNull]
        public static string ConcatString<T>([InstantHandle, NotNull]
                                             this IEnumerable<T> source,
                                             Func<T, string> selector,
                                             string delimiter = null)
        {
            ArgumentValidation.VerifyNotNull(source, nameof(source));
            ArgumentValidation.VerifyNotNull(selector, nameof(selector));

            if (string.IsNullOrEmpty(delimiter))
            {
                delimiter = string.Empty;
            }

            return string.Join(delimiter, source.Select(selector));
        }

        #endregion

        #region OrderByStringDistance, OrderByStringDistanceDescending

        /// <summary>
        /// Sorts by the number DistanceFrom returns for each element against comparand, smallest
        /// first; OrderBy is stable, so ties keep source order, and sorting waits until the result
        /// is enumerated.
        /// </summary>
        [ContractAnnotation("source:null => halt; source:notnull => notnull; " +
                            "comparand:null => halt; comparand:notnull => notnull")]
        [NotNull]
        public static IEnumerable<string> OrderByStringDistance([NoEnumeration, NotNull]
                                                                this IEnumerable<string> source,
                                                                string comparand)
        {
            ArgumentValidation.VerifyNotNull(source, nameof(source));
            ArgumentValidation.VerifyNotNull(comparand, nameof(comparand));

            return source.OrderBy(x => x.DistanceFrom(comparand));
        }

        /// <summary>
        /// Same ordering, but the key string comes from stringExtractor, so any element type can be
        /// ranked.
        /// </summary>
        [ContractAnnotation("source:null => halt; source:notnull => notnull; " +
                            "stringExtractor:null => halt; stringExtractor:notnull => notnull; " +
                            "comparand:null => halt; comparand:notnull => notnull")]
        [NotNull]
        public static IEnumerable<T> OrderByStringDistance<T>([NoEnumeration] this IEnumerable<T> source,
                                                              [NotNull] Func<T, string> stringExtractor,
                                                              [NotNull] string comparand)
        {
            ArgumentValidation.VerifyNotNull(source, nameof(source));
            ArgumentValidation.VerifyNotNull(stringExtractor, nameof(stringExtractor));
            ArgumentValidation.VerifyNotNull(comparand, nameof(comparand));

            return source.OrderBy(x => stringExtractor(x).DistanceFrom(comparand));
        }

        /// <summary>
        /// Largest DistanceFrom value first; ties keep their source order.
        /// </summary>
        [ContractAnnotation("source:null => halt; source:notnull => notnull; " +
                            "comparand:null => halt; comparand:notnull => notnull")]
        [NotNull]
        public static IEnumerable<string> OrderByStringDistanceDescending
            ([NoEnumeration, NotNull]
             this IEnumerable<string> source,
             [NotNull]
             string comparand)
        {
            ArgumentValidation.VerifyNotNull(source, nameof(source));
            ArgumentValidation.VerifyNotNull(comparand, nameof(comparand));

            return source.OrderByDescending(x => x.DistanceFrom(comparand));
        }

        /// <summary>
        /// Descending counterpart that takes its key string from stringExtractor.
        /// </summary>
        [ContractAnnotation("source:null => halt; source:notnull => notnull; " +
                            "stringExtractor:null => halt; stringExtractor:notnull => notnull; " +
                            "comparand:null => halt; comparand:notnull => notnull")]
        [NotNull]
        public static IEnumerable<T> OrderByStringDistanceDescending
            <T>([NoEnumeration, NotNull]
                this IEnumerable<T> source,
                [NotNull]
                Func<T, string> stringExtractor,
                [NotNull]
                string comparand)
        {
            ArgumentValidation.VerifyNotNull(source, nameof(source));
            ArgumentValidation.VerifyNotNull(stringExtractor, nameof(stringExtractor));
            ArgumentValidation.VerifyNotNull(comparand, nameof(comparand));

            return source.OrderByDescending(x => stringExtractor(x).DistanceFrom(comparand));
        }

        #endregion

        #region WhereNotNull

        /// <summary>
        /// Deferred filter that keeps only non-null references, in source order.
        /// </summary>
        [ContractAnnotation("source:null => halt; source:notnull => notnull")]
        [NotNull]
        public static IEnumerable<T> WhereNotNull<T>([NoEnumeration, NotNull]
                                                     this IEnumerable<T> source)
            where T : class
        {
            ArgumentValidation.VerifyNotNull(source, nameof(source));

            return source.Where(x => x != null);
        }

        /// <summary>
        /// Drops nulls and unwraps the rest, so the result has the non-nullable element type:
        /// [1,null,3] gives [1,3].
        /// </summary>
        [ContractAnnotation("source:null => halt; source:notnull => notnull")]
        [NotNull]
        public static IEnumerable<T> WhereNotNull<T>([NoEnumeration, NotNull]
                                                     this IEnumerable<T?> source)
            where T : struct
        {
            ArgumentValidation.VerifyNotNull(source, nameof(source));

            return source.Where(x => x != null).Select(x => x.Value);
        }

        #endregion

        #region Coalesce

        /// <summary>
        /// Keeps every position and replaces nulls with defaultValue: for int, [1,null,3] with the
        /// default default(T) gives [1,0,3].
        /// </summary>
        [ContractAnnotation("source:null => halt; source:notnull => notnull")]
        [NotNull]
        public static IEnumerable<T> Coalesce<T>([NoEnumeration, NotNull]
                                                 this IEnumerable<T?> source,
                                                 T defaultValue = default(T))
            where T : struct
        {
            ArgumentValidation.VerifyNotNull(source, nameof(source));

            return source.Select(x => x ?? defaultValue);
        }

        #endregion

        #region WhereNotNullOrEmpty

        /// <summary>
        /// Keeps whitespace-only strings such as " ", which WhereNotNullOrWhiteSpace below drops.
        /// </summary>
        [ContractAnnotation("source:null => halt; source:notnull => notnull")]
        [NotNull]
        public static IEnumerable<string> WhereNotNullOrEmpty([NoEnumeration, NotNull]
                                                              this IEnumerable<string> source)
        {
            ArgumentValidation.VerifyNotNull(source, nameof(source));

            return source.Where(x => !string.IsNullOrEmpty(x));
        }

        [ContractAnnotation("source:null => halt; source:notnull => notnull")]
        [NotNull]
        public static IEnumerable<string> WhereNotNullOrWhiteSpace([NoEnumeration, NotNull]
                                                                   this IEnumerable<string> source)
        {
            ArgumentValidation.VerifyNotNull(source, nameof(source));

            return source.Where(x => !string.IsNullOrWhiteSpace(x));
        }

        #endregion

        #region Repeat

        /// <summary>
        /// repetitions must be above 0. Without caching, source is enumerated once per repetition,
        /// so a source yielding different items each time repeats those differences; with
        /// attemptToCacheElements, Cache reads it once and replays the stored elements.
        /// </summary>
        [ContractAnnotation("source:null => halt; source:notnull => notnull")]
        [NotNull]
        public static IEnumerable<T> Repeat<T>([NoEnumeration, NotNull]
                                               this IEnumerable<T> source,
                                               int repetitions,
                                               bool attemptToCacheElements = false)
        {
            ArgumentValidation.VerifyNotNull(source, nameof(source));
            ArgumentValidation.VerifyGreaterThan(repetitions, 0, nameof(repetitions));

            return RepeatIterator(attemptToCacheElements ? source.Cache() : source, repetitions);
        }

        /// <summary>
        /// Each pass starts a fresh foreach over source; e.g. [1,2] with 3 repetitions yields
        /// 1,2,1,2,1,2.
        /// </summary>
        private static IEnumerable<T> RepeatIterator<T>(IEnumerable<T> source, int repetitions)
        {
            var i = 0;
            while (i < repetitions)
            {
                foreach (var item in source)
                {
                    yield return item;
                }

                ++i;
            }
        }

        /// <summary>
        /// The result is endless, so callers must bound it, e.g. with Take; caching works as in
        /// Repeat.
        /// </summary>
        [ContractAnnotation("source:null => halt; source:notnull => notnull")]
        [NotNull]
        public static IEnumerable<T> RepeatForever<T>([NoEnumeration, NotNull]
                                                      this IEnumerable<T> source,
                                                      bool attemptToCacheElements = false)
        {
            ArgumentValidation.VerifyNotNull(source, nameof(source));

            return RepeatForeverIterator(attemptToCacheElements ? source.Cache() : source);
        }

        private static IEnumerable<T> RepeatForeverIterator<T>(IEnumerable<T> source)
        {
            while (true)
            {
                foreach (var item in source)
                {
                    yield return item;
                }
            }
        }

        #region Cache

        /// <summary>
        /// Builds a lazily grown linked chain: elements are pulled from the source only as the
        /// result is enumerated, each one is stored once read, and later enumerations replay stored
        /// elements, pulling new ones only when they go further. GetEnumerator is called here, at
        /// call time.
        /// </summary>
        public static IEnumerable<T> Cache<T>([NoEnumeration, NotNull]
                                              this IEnumerable<T> source)
        {
            ArgumentValidation.VerifyNotNull(source, nameof(source));

            return CacheHelper(source.GetEnumerator());
        }

        /// <summary>
        /// Builds one node around the shared enumerator: isEmpty advances it once, head reads the
        /// element it landed on, tail builds the next node. Lazy caches each value, so a node's
        /// MoveNext and Current calls happen once however often it is enumerated.
        /// </summary>
        private static IEnumerable<T> CacheHelper<T>(IEnumerator<T> source)
        {
            var isEmpty = new Lazy<bool>(() => !source.MoveNext());
            var head = new Lazy<T>(() => source.Current);
            var tail = new Lazy<IEnumerable<T>>(() => CacheHelper(source));

            return CacheHelper(isEmpty, head, tail);
        }

        private static IEnumerable<T> CacheHelper<T>(Lazy<bool> isEmpty,
                                                     Lazy<T> head,
                                                     Lazy<IEnumerable<T>> tail)
        {
            // Order matters: isEmpty is forced before head so Current is read after the matching
            // MoveNext, and head is forced before tail is enumerated so the next node's MoveNext
            // cannot move the enumerator before this element is captured.
            if (isEmpty.Value)
            {
                yield break;
            }

            yield return head.Value;

            // ReSharper disable once ForeachCanBePartlyConvertedToQueryUsingAnotherGetEnumerator
            foreach (var item in tail.Value)
            {
                yield return item;
            }
        }

        #endregion Cache

        #endregion Repeat
    }
}
