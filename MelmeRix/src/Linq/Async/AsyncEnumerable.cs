/*
 * Implements asynchronous query operators as extension methods over IAsyncEnumerable<T>. The
 * terminal operators (Aggregate, Sum, Min, Max, Average, ForEach, ToList, ToEnumerable) drive the
 * source enumerator inside a using block and pass the caller's token into every MoveNext, so the
 * enumerator is disposed whether the loop completes or an exception escapes. The deferred
 * operators (Select, Where, Take, Skip, Concat, SelectMany and their variants) check their
 * arguments at once. They then return an AnonymousAsyncEnumerable whose factory builds a fresh
 * source enumerator and fresh per-enumeration state on each GetEnumerator call. That state lives
 * in captured locals shared by a step delegate and a current delegate, which
 * AnonymousAsyncEnumerator wraps, with the source enumerator handed over for disposal.
 * FlattenAsyncEnumerator and EmptyAsyncEnumerable are the two enumerators written out as full
 * classes.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MelmeRix.Threading;
using static MelmeRix.Validation.ArgumentValidation;

namespace MelmeRix.Linq.Async
{
  public static class AsyncEnumerable
  {

    #region Aggregate

    /// <summary>
    /// Folds left to right, seeding with the first item rather than a separate seed, so an empty
    /// source throws InvalidOperationException. Progress receives the first item and then every
    /// running result: for 1, 2, 3 with (a, b) =&gt; a + b it reports 1, 3, 6 and returns 6.
    /// Because the method is async, a null argument surfaces as a faulted task rather than as a
    /// synchronous throw.
    /// </summary>
    public static async Task<T> Aggregate<T>(this IAsyncEnumerable<T> source, Func<T, T, T> aggregator, CancellationToken cancellationToken = default(CancellationToken), IProgress<T> progress = null)
    {
      source.VerifyNotNull(nameof(source));
      aggregator.VerifyNotNull(nameof(aggregator));

      // The using block disposes the enumerator on every exit path: an empty source, an exception
      // from the aggregator or from MoveNext, or a normal finish.
      using (var enu = source.GetEnumerator())
      {
        if(! await enu.MoveNext(cancellationToken))
          throw new InvalidOperationException("The sequence contains no elements.");

        // The first item becomes the accumulator untouched and is reported before the aggregator
        // is ever called, so a one-item source never invokes it.
        var accu = enu.Current;
        progress?.Report(accu);
        while (await enu.MoveNext(cancellationToken))
        {
          accu = aggregator(accu, enu.Current);
          progress?.Report(accu);
        }
        return accu;
      }
    }

    /// <summary>
    /// Same fold as the synchronous overload, but each aggregator task is awaited before the next
    /// MoveNext. Steps therefore never overlap, and each report comes before the next item is
    /// fetched.
    /// </summary>
    public static async Task<T> Aggregate<T>(this IAsyncEnumerable<T> source, Func<T, T, Task<T>> aggregator, CancellationToken cancellationToken = default(CancellationToken), IProgress<T> progress = null)
    {
      source.VerifyNotNull(nameof(source));
      aggregator.VerifyNotNull(nameof(aggregator));

      using (var enu = source.GetEnumerator())
      {
        if (!await enu.MoveNext(cancellationToken))
          throw new InvalidOperationException("The sequence contains no elements.");

        var accu = enu.Current;
        progress?.Report(accu);
        while (await enu.MoveNext(cancellationToken))
        {
          accu = await aggregator(accu, enu.Current);
          progress?.Report(accu);
        }
        return accu;
      }
    }

    /// <summary>
    /// Seeded fold: the seed is reported before any item is fetched and is returned unchanged for
    /// an empty source, so this overload never throws for emptiness. For seed 10 and items 1, 2
    /// with (acc, x) =&gt; acc + x, the reports are 10, 11, 13.
    /// </summary>
    public static async Task<TAccumulate> Aggregate<TSource, TAccumulate>(this IAsyncEnumerable<TSource> source, TAccumulate seed, Func<TAccumulate, TSource, TAccumulate> aggregator, CancellationToken cancellationToken = default(CancellationToken), IProgress<TAccumulate> progress = null)
    {
      source.VerifyNotNull(nameof(source));
      aggregator.VerifyNotNull(nameof(aggregator));

      using (var enu = source.GetEnumerator())
      {
        var accu = seed;
        progress?.Report(accu);
        while (await enu.MoveNext(cancellationToken))
        {
          accu = aggregator(accu, enu.Current);
          progress?.Report(accu);
        }
        return accu;
      }
    }

    /// <summary>
    /// Awaited form of the seeded fold. The accumulator type may differ from the item type, and
    /// each step completes before the next item is requested.
    /// </summary>
    public static async Task<TAccumulate> Aggregate<TSource, TAccumulate>(this IAsyncEnumerable<TSource> source, TAccumulate seed, Func<TAccumulate, TSource, Task<TAccumulate>> aggregator, CancellationToken cancellationToken = default(CancellationToken), IProgress<TAccumulate> progress = null)
    {
      source.VerifyNotNull(nameof(source));
      aggregator.VerifyNotNull(nameof(aggregator));

      using (var enu = source.GetEnumerator())
      {
        var accu = seed;
        progress?.Report(accu);
        while (await enu.MoveNext(cancellationToken))
        {
          accu = await aggregator(accu, enu.Current);
          progress?.Report(accu);
        }
        return accu;
      }
    }

    #endregion

    #region Sum

    /// <summary>
    /// Sums by seeding with the first item instead of zero, which is why an empty source throws
    /// InvalidOperationException. Progress sees each running total.
    /// </summary>
    public static async Task<int> Sum(this IAsyncEnumerable<int> source, CancellationToken cancellationToken = default(CancellationToken), IProgress<int> progress = null)
    {
      source.VerifyNotNull(nameof(source));

      using (var enu = source.GetEnumerator())
      {
        if(! await enu.MoveNext(cancellationToken))
          throw new InvalidOperationException("The sequence contains no elements.");

        int accu = enu.Current;
        progress?.Report(accu);
        while (await enu.MoveNext(cancellationToken))
        {
          // The checked addition turns wrap-around into OverflowException: 2147483647 followed by
          // 1 throws instead of becoming negative. Totals reported before that item have already
          // gone out.
          accu = checked(accu + enu.Current);
          progress?.Report(accu);
        }
        return accu;
      }
    }

    /// <summary>
    /// Nulls count as defaultValue rather than being skipped: 2, null, 3 sums to 5 with the default
    /// of 0 and to 15 with 10. A source of three nulls and a default of 10 returns 30, while an
    /// empty source still throws.
    /// </summary>
    public static async Task<int> Sum(this IAsyncEnumerable<int?> source, int defaultValue = 0, CancellationToken cancellationToken = default(CancellationToken), IProgress<int> progress = null)
    {
      source.VerifyNotNull(nameof(source));

      using (var enu = source.GetEnumerator())
      {
        if(! await enu.MoveNext(cancellationToken))
          throw new InvalidOperationException("The sequence contains no elements.");

        int accu = enu.Current.GetValueOrDefault(defaultValue);
        progress?.Report(accu);
        while (await enu.MoveNext(cancellationToken))
        {
          accu = checked(accu + enu.Current.GetValueOrDefault(defaultValue));
          progress?.Report(accu);
        }
        return accu;
      }
    }

    /// <summary>
    /// Long form of the checked running sum. The OverflowException is raised at the item whose
    /// addition crosses the long range.
    /// </summary>
    public static async Task<long> Sum(this IAsyncEnumerable<long> source, CancellationToken cancellationToken = default(CancellationToken), IProgress<long> progress = null)
    {
      source.VerifyNotNull(nameof(source));

      using (var enu = source.GetEnumerator())
      {
        if(! await enu.MoveNext(cancellationToken))
          throw new InvalidOperationException("The sequence contains no elements.");

        long accu = enu.Current;
        progress?.Report(accu);
        while (await enu.MoveNext(cancellationToken))
        {
          accu = checked(accu + enu.Current);
          progress?.Report(accu);
        }
        return accu;
      }
    }

    /// <summary>
    /// Nulls are replaced by defaultValue before the checked addition, exactly as in the nullable
    /// int overload.
    /// </summary>
    public static async Task<long> Sum(this IAsyncEnumerable<long?> source, long defaultValue = 0, CancellationToken cancellationToken = default(CancellationToken), IProgress<long> progress = null)
    {
      source.VerifyNotNull(nameof(source));

      using (var enu = source.GetEnumerator())
      {
        if(! await enu.MoveNext(cancellationToken))
          throw new InvalidOperationException("The sequence contains no elements.");

        long accu = enu.Current.GetValueOrDefault(defaultValue);
        progress?.Report(accu);
        while (await enu.MoveNext(cancellationToken))
        {
          accu = checked(accu + enu.Current.GetValueOrDefault(defaultValue));
          progress?.Report(accu);
        }
        return accu;
      }
    }

    /// <summary>
    /// The float addition is not affected by checked arithmetic. A total beyond float.MaxValue
    /// becomes infinity, and a NaN item makes the total NaN from then on; only an empty source
    /// throws.
    /// </summary>
    public static async Task<float> Sum(this IAsyncEnumerable<float> source, CancellationToken cancellationToken = default(CancellationToken), IProgress<float> progress = null)
    {
      source.VerifyNotNull(nameof(source));

      using (var enu = source.GetEnumerator())
      {
        if(! await enu.MoveNext(cancellationToken))
          throw new InvalidOperationException("The sequence contains no elements.");

        float accu = enu.Current;
        progress?.Report(accu);
        while (await enu.MoveNext(cancellationToken))
        {
          accu += enu.Current;
          progress?.Report(accu);
        }
        return accu;
      }
    }

    /// <summary>
    /// Nulls become defaultValue before each addition, and the running total follows IEEE float
    /// arithmetic.
    /// </summary>
    public static async Task<float> Sum(this IAsyncEnumerable<float?> source, float defaultValue = 0.0F, CancellationToken cancellationToken = default(CancellationToken), IProgress<float> progress = null)
    {
      source.VerifyNotNull(nameof(source));

      using (var enu = source.GetEnumerator())
      {
        if(! await enu.MoveNext(cancellationToken))
          throw new InvalidOperationException("The sequence contains no elements.");

        float accu = enu.Current.GetValueOrDefault(defaultValue);
        progress?.Report(accu);
        while (await enu.MoveNext(cancellationToken))
        {
          accu += enu.Current.GetValueOrDefault(defaultValue);
          progress?.Report(accu);
        }
        return accu;
      }
    }

    /// <summary>
    /// Double form of the floating sum: totals saturate to infinity instead of throwing.
    /// </summary>
    public static async Task<double> Sum(this IAsyncEnumerable<double> source, CancellationToken cancellationToken = default(CancellationToken), IProgress<double> progress = null)
    {
      source.VerifyNotNull(nameof(source));

      using (var enu = source.GetEnumerator())
      {
        if(! await enu.MoveNext(cancellationToken))
          throw new InvalidOperationException("The sequence contains no elements.");

        double accu = enu.Current;
        progress?.Report(accu);
        while (await enu.MoveNext(cancellationToken))
        {
          accu += enu.Current;
          progress?.Report(accu);
        }
        return accu;
      }
    }

    /// <summary>
    /// Nulls are replaced by defaultValue, and the double total never throws on magnitude.
    /// </summary>
    public static async Task<double> Sum(this IAsyncEnumerable<double?> source, double defaultValue = 0.0, CancellationToken cancellationToken = default(CancellationToken), IProgress<double> progress = null)
    {
      source.VerifyNotNull(nameof(source));

      using (var enu = source.GetEnumerator())
      {
        if(! await enu.MoveNext(cancellationToken))
          throw new InvalidOperationException("The sequence contains no elements.");

        double accu = enu.Current.GetValueOrDefault(defaultValue);
        progress?.Report(accu);
        while (await enu.MoveNext(cancellationToken))
        {
          accu += enu.Current.GetValueOrDefault(defaultValue);
          progress?.Report(accu);
        }
        return accu;
      }
    }

    /// <summary>
    /// Decimal addition throws OverflowException by itself when the total leaves the decimal range,
    /// so no checked block is involved.
    /// </summary>
    public static async Task<decimal> Sum(this IAsyncEnumerable<decimal> source, CancellationToken cancellationToken = default(CancellationToken), IProgress<decimal> progress = null)
    {
      source.VerifyNotNull(nameof(source));

      using (var enu = source.GetEnumerator())
      {
        if(! await enu.MoveNext(cancellationToken))
          throw new InvalidOperationException("The sequence contains no elements.");

        decimal accu = enu.Current;
        progress?.Report(accu);
        while (await enu.MoveNext(cancellationToken))
        {
          accu += enu.Current;
          progress?.Report(accu);
        }
        return accu;
      }
    }

    /// <summary>
    /// Nulls become defaultValue, and decimal overflow throws as in the non-nullable decimal sum.
    /// </summary>
    public static async Task<decimal> Sum(this IAsyncEnumerable<decimal?> source, decimal defaultValue = 0m, CancellationToken cancellationToken = default(CancellationToken), IProgress<decimal> progress = null)
    {
      source.VerifyNotNull(nameof(source));

      using (var enu = source.GetEnumerator())
      {
        if(! await enu.MoveNext(cancellationToken))
          throw new InvalidOperationException("The sequence contains no elements.");

        decimal accu = enu.Current.GetValueOrDefault(defaultValue);
        progress?.Report(accu);
        while (await enu.MoveNext(cancellationToken))
        {
          accu += enu.Current.GetValueOrDefault(defaultValue);
          progress?.Report(accu);
        }
        return accu;
      }
    }

    #endregion

    #region Min

    /// <summary>
    /// The first item seeds the result, and each later item replaces it only when strictly smaller.
    /// An empty source throws InvalidOperationException.
    /// </summary>
    public static async Task<int> Min(this IAsyncEnumerable<int> source, CancellationToken cancellationToken = default(CancellationToken))
    {
      source.VerifyNotNull(nameof(source));

      using (var enu = source.GetEnumerator())
      {
        if(! await enu.MoveNext(cancellationToken))
          throw new InvalidOperationException("The sequence contains no elements.");

        int result = enu.Current;
        while (await enu.MoveNext(cancellationToken))
        {
          int candidate = enu.Current;
          if (candidate < result)
          {
            result = candidate;
          }
        }
        return result;
      }
    }

    /// <summary>
    /// A null result is replaced by the next candidate whatever it is, while a null candidate never
    /// wins against a held value, because a lifted comparison with null is false. So null, 4, null,
    /// 2 holds 4 after the second item and returns 2; the result is null only when every item is
    /// null.
    /// </summary>
    public static async Task<int?> Min(this IAsyncEnumerable<int?> source, CancellationToken cancellationToken = default(CancellationToken))
    {
      source.VerifyNotNull(nameof(source));

      using (var enu = source.GetEnumerator())
      {
        if(! await enu.MoveNext(cancellationToken))
          throw new InvalidOperationException("The sequence contains no elements.");

        int? result = enu.Current;
        while (await enu.MoveNext(cancellationToken))
        {
          int? candidate = enu.Current;
          if (result == null || (candidate < result))
          {
            result = candidate;
          }
        }
        return result;
      }
    }

    /// <summary>
    /// Same strict less-than scan as the int minimum, over long values.
    /// </summary>
    public static async Task<long> Min(this IAsyncEnumerable<long> source, CancellationToken cancellationToken = default(CancellationToken))
    {
      source.VerifyNotNull(nameof(source));

      using (var enu = source.GetEnumerator())
      {
        if(! await enu.MoveNext(cancellationToken))
          throw new InvalidOperationException("The sequence contains no elements.");

        long result = enu.Current;
        while (await enu.MoveNext(cancellationToken))
        {
          long candidate = enu.Current;
          if (candidate < result)
          {
            result = candidate;
          }
        }
        return result;
      }
    }

    /// <summary>
    /// Same null handling as the nullable int minimum: nulls are passed over once a value is held.
    /// </summary>
    public static async Task<long?> Min(this IAsyncEnumerable<long?> source, CancellationToken cancellationToken = default(CancellationToken))
    {
      source.VerifyNotNull(nameof(source));

      using (var enu = source.GetEnumerator())
      {
        if(! await enu.MoveNext(cancellationToken))
          throw new InvalidOperationException("The sequence contains no elements.");

        long? result = enu.Current;
        while (await enu.MoveNext(cancellationToken))
        {
          long? candidate = enu.Current;
          if (result == null || (candidate < result))
          {
            result = candidate;
          }
        }
        return result;
      }
    }

    /// <summary>
    /// A NaN candidate always replaces the result, and nothing compares less than NaN afterwards.
    /// Any NaN in the source therefore makes the minimum NaN: 3, NaN, 1 returns NaN, and a leading
    /// NaN also stays because 1 &lt; NaN is false.
    /// </summary>
    public static async Task<float> Min(this IAsyncEnumerable<float> source, CancellationToken cancellationToken = default(CancellationToken))
    {
      source.VerifyNotNull(nameof(source));

      using (var enu = source.GetEnumerator())
      {
        if(! await enu.MoveNext(cancellationToken))
          throw new InvalidOperationException("The sequence contains no elements.");

        float result = enu.Current;
        while (await enu.MoveNext(cancellationToken))
        {
          float candidate = enu.Current;
          if (candidate < result || float.IsNaN(candidate))
          {
            result = candidate;
          }
        }
        return result;
      }
    }

    /// <summary>
    /// Combines the nullable rule with the NaN rule. Nulls are passed over once a value is held,
    /// and a non-null NaN candidate always takes over.
    /// </summary>
    public static async Task<float?> Min(this IAsyncEnumerable<float?> source, CancellationToken cancellationToken = default(CancellationToken))
    {
      source.VerifyNotNull(nameof(source));

      using (var enu = source.GetEnumerator())
      {
        if(! await enu.MoveNext(cancellationToken))
          throw new InvalidOperationException("The sequence contains no elements.");

        float? result = enu.Current;
        while (await enu.MoveNext(cancellationToken))
        {
          float? candidate = enu.Current;
          if (result == null || (candidate < result || (candidate.HasValue && float.IsNaN(candidate.Value))))
          {
            result = candidate;
          }
        }
        return result;
      }
    }

    /// <summary>
    /// Double form of the float minimum: any NaN item makes the result NaN.
    /// </summary>
    public static async Task<double> Min(this IAsyncEnumerable<double> source, CancellationToken cancellationToken = default(CancellationToken))
    {
      source.VerifyNotNull(nameof(source));

      using (var enu = source.GetEnumerator())
      {
        if(! await enu.MoveNext(cancellationToken))
          throw new InvalidOperationException("The sequence contains no elements.");

        double result = enu.Current;
        while (await enu.MoveNext(cancellationToken))
        {
          double candidate = enu.Current;
          if (candidate < result || double.IsNaN(candidate))
          {
            result = candidate;
          }
        }
        return result;
      }
    }

    /// <summary>
    /// Nullable double minimum with the same null and NaN rules as the nullable float overload.
    /// </summary>
    public static async Task<double?> Min(this IAsyncEnumerable<double?> source, CancellationToken cancellationToken = default(CancellationToken))
    {
      source.VerifyNotNull(nameof(source));

      using (var enu = source.GetEnumerator())
      {
        if(! await enu.MoveNext(cancellationToken))
          throw new InvalidOperationException("The sequence contains no elements.");

        double? result = enu.Current;
        while (await enu.MoveNext(cancellationToken))
        {
          double? candidate = enu.Current;
          if (result == null || (candidate < result || (candidate.HasValue && double.IsNaN(candidate.Value))))
          {
            result = candidate;
          }
        }
        return result;
      }
    }

    /// <summary>
    /// Strict less-than scan over decimals, with no special values to consider.
    /// </summary>
    public static async Task<decimal> Min(this IAsyncEnumerable<decimal> source, CancellationToken cancellationToken = default(CancellationToken))
    {
      source.VerifyNotNull(nameof(source));

      using (var enu = source.GetEnumerator())
      {
        if(! await enu.MoveNext(cancellationToken))
          throw new InvalidOperationException("The sequence contains no elements.");

        decimal result = enu.Current;
        while (await enu.MoveNext(cancellationToken))
        {
          decimal candidate = enu.Current;
          if (candidate < result)
          {
            result = candidate;
          }
        }
        return result;
      }
    }

    /// <summary>
    /// Nullable decimal minimum: a null result yields to the next candidate, and null candidates
    /// never win.
    /// </summary>
    public static async Task<decimal?> Min(this IAsyncEnumerable<decimal?> source, CancellationToken cancellationToken = default(CancellationToken))
    {
      source.VerifyNotNull(nameof(source));

      using (var enu = source.GetEnumerator())
      {
        if(! await enu.MoveNext(cancellationToken))
          throw new InvalidOperationException("The sequence contains no elements.");

        decimal? result = enu.Current;
        while (await enu.MoveNext(cancellationToken))
        {
          decimal? candidate = enu.Current;
          if (result == null || (candidate < result))
          {
            result = candidate;
          }
        }
        return result;
      }
    }

    #endregion

    #region Max

    /// <summary>
    /// Mirror of the int minimum using strict greater-than, so the first item seeds the result and
    /// an empty source throws.
    /// </summary>
    public static async Task<int> Max(this IAsyncEnumerable<int> source, CancellationToken cancellationToken = default(CancellationToken))
    {
      source.VerifyNotNull(nameof(source));

      using (var enu = source.GetEnumerator())
      {
        if(! await enu.MoveNext(cancellationToken))
          throw new InvalidOperationException("The sequence contains no elements.");

        int result = enu.Current;
        while (await enu.MoveNext(cancellationToken))
        {
          int candidate = enu.Current;
          if (candidate > result)
          {
            result = candidate;
          }
        }
        return result;
      }
    }

    /// <summary>
    /// A null result is replaced by the next candidate, and null candidates lose every lifted
    /// comparison. For example, null, 3, null, 1 returns 3.
    /// </summary>
    public static async Task<int?> Max(this IAsyncEnumerable<int?> source, CancellationToken cancellationToken = default(CancellationToken))
    {
      source.VerifyNotNull(nameof(source));

      using (var enu = source.GetEnumerator())
      {
        if(! await enu.MoveNext(cancellationToken))
          throw new InvalidOperationException("The sequence contains no elements.");

        int? result = enu.Current;
        while (await enu.MoveNext(cancellationToken))
        {
          int? candidate = enu.Current;
          if (result == null || (candidate > result))
          {
            result = candidate;
          }
        }
        return result;
      }
    }

    /// <summary>
    /// Strict greater-than scan over long values.
    /// </summary>
    public static async Task<long> Max(this IAsyncEnumerable<long> source, CancellationToken cancellationToken = default(CancellationToken))
    {
      source.VerifyNotNull(nameof(source));

      using (var enu = source.GetEnumerator())
      {
        if(! await enu.MoveNext(cancellationToken))
          throw new InvalidOperationException("The sequence contains no elements.");

        long result = enu.Current;
        while (await enu.MoveNext(cancellationToken))
        {
          long candidate = enu.Current;
          if (candidate > result)
          {
            result = candidate;
          }
        }
        return result;
      }
    }

    /// <summary>
    /// Nullable long maximum with the same null rule as the nullable int overload.
    /// </summary>
    public static async Task<long?> Max(this IAsyncEnumerable<long?> source, CancellationToken cancellationToken = default(CancellationToken))
    {
      source.VerifyNotNull(nameof(source));

      using (var enu = source.GetEnumerator())
      {
        if(! await enu.MoveNext(cancellationToken))
          throw new InvalidOperationException("The sequence contains no elements.");

        long? result = enu.Current;
        while (await enu.MoveNext(cancellationToken))
        {
          long? candidate = enu.Current;
          if (result == null || (candidate > result))
          {
            result = candidate;
          }
        }
        return result;
      }
    }

    /// <summary>
    /// Here NaN loses rather than wins: a NaN result is replaced by whatever comes next, and a NaN
    /// candidate fails the greater-than test. So NaN, 2, 5 returns 5 and 2, NaN returns 2; the
    /// result is NaN only when every item is NaN.
    /// </summary>
    public static async Task<float> Max(this IAsyncEnumerable<float> source, CancellationToken cancellationToken = default(CancellationToken))
    {
      source.VerifyNotNull(nameof(source));

      using (var enu = source.GetEnumerator())
      {
        if(! await enu.MoveNext(cancellationToken))
          throw new InvalidOperationException("The sequence contains no elements.");

        float result = enu.Current;
        while (await enu.MoveNext(cancellationToken))
        {
          float candidate = enu.Current;
          if (candidate > result || float.IsNaN(result))
          {
            result = candidate;
          }
        }
        return result;
      }
    }

    /// <summary>
    /// Adds the nullable rule to the NaN rule. result.Value is read only after result == null has
    /// been ruled out by the short-circuit, so the read cannot throw.
    /// </summary>
    public static async Task<float?> Max(this IAsyncEnumerable<float?> source, CancellationToken cancellationToken = default(CancellationToken))
    {
      source.VerifyNotNull(nameof(source));

      using (var enu = source.GetEnumerator())
      {
        if(! await enu.MoveNext(cancellationToken))
          throw new InvalidOperationException("The sequence contains no elements.");

        float? result = enu.Current;
        while (await enu.MoveNext(cancellationToken))
        {
          float? candidate = enu.Current;
          if (result == null || (candidate > result || float.IsNaN(result.Value)))
          {
            result = candidate;
          }
        }
        return result;
      }
    }

    /// <summary>
    /// Double form of the float maximum: NaN is kept only when every item is NaN.
    /// </summary>
    public static async Task<double> Max(this IAsyncEnumerable<double> source, CancellationToken cancellationToken = default(CancellationToken))
    {
      source.VerifyNotNull(nameof(source));

      using (var enu = source.GetEnumerator())
      {
        if(! await enu.MoveNext(cancellationToken))
          throw new InvalidOperationException("The sequence contains no elements.");

        double result = enu.Current;
        while (await enu.MoveNext(cancellationToken))
        {
          double candidate = enu.Current;
          if (candidate > result || double.IsNaN(result))
          {
            result = candidate;
          }
        }
        return result;
      }
    }

    /// <summary>
    /// Nullable double maximum following the same null-first, then NaN, ordering as the float
    /// overload.
    /// </summary>
    public static async Task<double?> Max(this IAsyncEnumerable<double?> source, CancellationToken cancellationToken = default(CancellationToken))
    {
      source.VerifyNotNull(nameof(source));

      using (var enu = source.GetEnumerator())
      {
        if(! await enu.MoveNext(cancellationToken))
          throw new InvalidOperationException("The sequence contains no elements.");

        double? result = enu.Current;
        while (await enu.MoveNext(cancellationToken))
        {
          double? candidate = enu.Current;
          if (result == null || (candidate > result || double.IsNaN(result.Value)))
          {
            result = candidate;
          }
        }
        return result;
      }
    }

    /// <summary>
    /// Strict greater-than scan over decimals.
    /// </summary>
    public static async Task<decimal> Max(this IAsyncEnumerable<decimal> source, CancellationToken cancellationToken = default(CancellationToken))
    {
      source.VerifyNotNull(nameof(source));

      using (var enu = source.GetEnumerator())
      {
        if(! await enu.MoveNext(cancellationToken))
          throw new InvalidOperationException("The sequence contains no elements.");

        decimal result = enu.Current;
        while (await enu.MoveNext(cancellationToken))
        {
          decimal candidate = enu.Current;
          if (candidate > result)
          {
            result = candidate;
          }
        }
        return result;
      }
    }

    /// <summary>
    /// Nullable decimal maximum: nulls never replace a held value.
    /// </summary>
    public static async Task<decimal?> Max(this IAsyncEnumerable<decimal?> source, CancellationToken cancellationToken = default(CancellationToken))
    {
      source.VerifyNotNull(nameof(source));

      using (var enu = source.GetEnumerator())
      {
        if(! await enu.MoveNext(cancellationToken))
          throw new InvalidOperationException("The sequence contains no elements.");

        decimal? result = enu.Current;
        while (await enu.MoveNext(cancellationToken))
        {
          decimal? candidate = enu.Current;
          if (result == null || (candidate > result))
          {
            result = candidate;
          }
        }
        return result;
      }
    }

    #endregion

    #region Average

    /// <summary>
    /// Accumulates into a long with a separate count and divides in double, so 1, 2, 4 returns 7 /
    /// 3, about 2.333. Emptiness is detected from the count after the loop, because there is no
    /// up-front probe here.
    /// </summary>
    public static async Task<double> Average(this IAsyncEnumerable<int> source, CancellationToken cancellationToken = default(CancellationToken))
    {
      source.VerifyNotNull(nameof(source));

      using (var enu = source.GetEnumerator())
      {
        long sum = 0;
        long count = 0;
        while (await enu.MoveNext(cancellationToken))
        {
          checked
          {
            sum += enu.Current;
            count++;
          }
        }
        if (count == 0)
          throw new InvalidOperationException("The sequence contains no elements.");

        return (double)sum / count;
      }
    }

    /// <summary>
    /// Null items are skipped and not counted, unlike in Sum: 2, null, 4 averages to 3. A source
    /// holding only nulls throws the same InvalidOperationException as an empty one.
    /// </summary>
    public static async Task<double> Average(this IAsyncEnumerable<int?> source, CancellationToken cancellationToken = default(CancellationToken))
    {
      source.VerifyNotNull(nameof(source));

      using (var enu = source.GetEnumerator())
      {
        long sum = 0;
        long count = 0;
        while (await enu.MoveNext(cancellationToken))
        {
          int? candidate = enu.Current;
          if (candidate != null)
          {
            checked
            {
              sum += candidate.Value;
              count++;
            }
          }
        }
        if (count == 0)
          throw new InvalidOperationException("The sequence contains no elements.");

        return (double)sum / count;
      }
    }

    /// <summary>
    /// The checked long sum throws OverflowException once the items together pass long.MaxValue,
    /// even when their average would fit.
    /// </summary>
    public static async Task<double> Average(this IAsyncEnumerable<long> source, CancellationToken cancellationToken = default(CancellationToken))
    {
      source.VerifyNotNull(nameof(source));

      using (var enu = source.GetEnumerator())
      {
        long sum = 0;
        long count = 0;
        while (await enu.MoveNext(cancellationToken))
        {
          checked
          {
            sum += enu.Current;
            count++;
          }
        }
        if (count == 0)
          throw new InvalidOperationException("The sequence contains no elements.");

        return (double)sum / count;
      }
    }

    /// <summary>
    /// Nulls are neither added nor counted, and an all-null source throws as if it were empty.
    /// </summary>
    public static async Task<double> Average(this IAsyncEnumerable<long?> source, CancellationToken cancellationToken = default(CancellationToken))
    {
      source.VerifyNotNull(nameof(source));

      using (var enu = source.GetEnumerator())
      {
        long sum = 0;
        long count = 0;
        while (await enu.MoveNext(cancellationToken))
        {
          long? candidate = enu.Current;
          if (candidate != null)
          {
            checked
            {
              sum += candidate.Value;
              count++;
            }
          }
        }
        if (count == 0)
          throw new InvalidOperationException("The sequence contains no elements.");

        return (double)sum / count;
      }
    }

    /// <summary>
    /// Sums the floats in double to keep precision across many items and narrows to float only
    /// once, after the division: 1.5 and 2.5 give 4.0 / 2 = 2.0. The checked block affects only the
    /// long count, not the double addition.
    /// </summary>
    public static async Task<float> Average(this IAsyncEnumerable<float> source, CancellationToken cancellationToken = default(CancellationToken))
    {
      source.VerifyNotNull(nameof(source));

      using (var enu = source.GetEnumerator())
      {
        double sum = 0;
        long count = 0;
        while (await enu.MoveNext(cancellationToken))
        {
          checked
          {
            sum += enu.Current;
            count++;
          }
        }
        if (count == 0)
          throw new InvalidOperationException("The sequence contains no elements.");

        return (float)(sum / count);
      }
    }

    /// <summary>
    /// Nullable float average: nulls are skipped, the remaining values are summed in double, and
    /// the result is narrowed to float.
    /// </summary>
    public static async Task<float> Average(this IAsyncEnumerable<float?> source, CancellationToken cancellationToken = default(CancellationToken))
    {
      source.VerifyNotNull(nameof(source));

      using (var enu = source.GetEnumerator())
      {
        double sum = 0;
        long count = 0;
        while (await enu.MoveNext(cancellationToken))
        {
          if (enu.Current != null)
          {
            checked
            {
              sum += enu.Current.Value;
              count++;
            }
          }
        }
        if (count == 0)
          throw new InvalidOperationException("The sequence contains no elements.");

        return (float)(sum / count);
      }
    }

    /// <summary>
    /// Double sum divided by the count converted to double. Infinite or NaN items propagate into
    /// the result instead of throwing.
    /// </summary>
    public static async Task<double> Average(this IAsyncEnumerable<double> source, CancellationToken cancellationToken = default(CancellationToken))
    {
      source.VerifyNotNull(nameof(source));

      using (var enu = source.GetEnumerator())
      {
        double sum = 0;
        long count = 0;
        while (await enu.MoveNext(cancellationToken))
        {
          checked
          {
            sum += enu.Current;
            count++;
          }
        }
        if (count == 0)
          throw new InvalidOperationException("The sequence contains no elements.");

        return sum / count;
      }
    }

    /// <summary>
    /// Null items are skipped and not counted, and the division happens in double, so an infinite
    /// sum gives an infinite average rather than an exception.
    /// </summary>
    public static async Task<double> Average(this IAsyncEnumerable<double?> source, double defaultValue = 0.0, CancellationToken cancellationToken = default(CancellationToken))
    {
      source.VerifyNotNull(nameof(source));

      using (var enu = source.GetEnumerator())
      {
        double sum = 0;
        long count = 0;
        while (await enu.MoveNext(cancellationToken))
        {
          if (enu.Current != null)
          {
            checked
            {
              sum += enu.Current.Value;
              count++;
            }
          }
        }
        if (count == 0)
          throw new InvalidOperationException("The sequence contains no elements.");

        return sum / count;
      }
    }

    /// <summary>
    /// Decimal sum and decimal division. The long count converts to decimal implicitly, so 1, 2
    /// averages to exactly 1.5.
    /// </summary>
    public static async Task<decimal> Average(this IAsyncEnumerable<decimal> source, CancellationToken cancellationToken = default(CancellationToken))
    {
      source.VerifyNotNull(nameof(source));

      using (var enu = source.GetEnumerator())
      {
        decimal sum = 0;
        long count = 0;
        while (await enu.MoveNext(cancellationToken))
        {
          checked
          {
            sum += enu.Current;
            count++;
          }
        }
        if (count == 0)
          throw new InvalidOperationException("The sequence contains no elements.");

        return sum / count;
      }
    }

    /// <summary>
    /// Nullable decimal average: only non-null items contribute to the sum and the count.
    /// </summary>
    public static async Task<decimal> Average(this IAsyncEnumerable<decimal?> source, decimal defaultValue = 0m, CancellationToken cancellationToken = default(CancellationToken))
    {
      source.VerifyNotNull(nameof(source));

      using (var enu = source.GetEnumerator())
      {
        decimal sum = 0;
        long count = 0;
        while (await enu.MoveNext(cancellationToken))
        {
          if (enu.Current != null)
          {
            checked
            {
              sum += enu.Current.Value;
              count++;
            }
          }
        }
        if (count == 0)
          throw new InvalidOperationException("The sequence contains no elements.");

        return sum / count;
      }
    }

    #endregion

    /// <summary>
    /// Advances with CancellationToken.None for callers that have no token. The method is not
    /// async, so a null enumerator throws at the call rather than inside the returned task.
    /// </summary>
    public static Task<bool> MoveNext<T>(this IAsyncEnumerator<T> enumerator)
    {
      enumerator.VerifyNotNull(nameof(enumerator));
      return enumerator.MoveNext(CancellationToken.None);
    }

    /// <summary>
    /// These wrappers are not async, so null arguments throw synchronously at the call. The loop
    /// itself runs in ForEachActual.
    /// </summary>
    public static Task ForEach<T>(this IAsyncEnumerable<T> enumerable, Action<T> action)
    {
      enumerable.VerifyNotNull(nameof(enumerable));
      action.VerifyNotNull(nameof(action));

      return ForEachActual(enumerable, action, CancellationToken.None);
    }

    public static Task ForEach<T>(this IAsyncEnumerable<T> enumerable, Action<T> action, CancellationToken cancellationToken)
    {
      enumerable.VerifyNotNull(nameof(enumerable));
      action.VerifyNotNull(nameof(action));

      return ForEachActual(enumerable, action, cancellationToken);
    }

    /// <summary>
    /// Awaits each MoveNext before calling the action, so action calls run one at a time in source
    /// order. An exception from the action ends the loop, and the using block disposes the
    /// enumerator.
    /// </summary>
    private static async Task ForEachActual<T>(IAsyncEnumerable<T> enumerable, Action<T> action, CancellationToken cancellationToken)
    {
      using (var enu = enumerable.GetEnumerator())
      {
        while (await enu.MoveNext(cancellationToken))
        {
          action(enu.Current);
        }
      }
    }

    /// <summary>
    /// Returns one shared instance per item type instead of allocating on each call.
    /// </summary>
    public static IAsyncEnumerable<T> Empty<T>()
    {
      return EmptyAsyncEnumerable<T>.Default;
    }

    /// <summary>
    /// Buffers the whole source into a LinkedList before the task completes. The returned sequence
    /// no longer touches the asynchronous source and is a snapshot taken when enumeration finished.
    /// </summary>
    public static async Task<IEnumerable<T>> ToEnumerable<T>(this IAsyncEnumerable<T> source, CancellationToken cancellationToken = default(CancellationToken))
    {
      source.VerifyNotNull(nameof(source));

      var list = new LinkedList<T>();

      using (var enu = source.GetEnumerator())
      {
        while (await enu.MoveNext(cancellationToken))
          list.AddLast(enu.Current);
      }

      return list;
    }

    /// <summary>
    /// Same buffering into a List; an empty source gives an empty list rather than an exception.
    /// </summary>
    public static async Task<List<T>> ToList<T>(this IAsyncEnumerable<T> source, CancellationToken cancellationToken = default(CancellationToken))
    {
      source.VerifyNotNull(nameof(source));

      var list = new List<T>();

      using (var enu = source.GetEnumerator())
      {
        while (await enu.MoveNext(cancellationToken))
          list.Add(enu.Current);
      }

      return list;
    }

    /// <summary>
    /// Wraps a step delegate and a current delegate into an enumerator. When disposables are given,
    /// typically the source enumerators, a dispose action over them is passed to the enumerator as
    /// its onDispose; otherwise no dispose action is attached.
    /// </summary>
    private static IAsyncEnumerator<T> Create<T>(Func<CancellationToken, Task<bool>> stepFunction, Func<T> currentFunction, params IDisposable[] disposables)
    {
      stepFunction.VerifyNotNull(nameof(stepFunction));
      currentFunction.VerifyNotNull(nameof(currentFunction));

      if ((disposables != null) && (disposables.Length > 0))
      {
        // The lambda captures the array, so the entries are disposed in order through WhereNotNull
        // when the action runs, not when the enumerator is created.
        return new AnonymousAsyncEnumerator<T>(stepFunction, currentFunction, () => { foreach (var each in disposables.WhereNotNull()) { each.Dispose(); } });
      }
      else
      {
        return new AnonymousAsyncEnumerator<T>(stepFunction, currentFunction);
      }
    }

    /// <summary>
    /// Overload for callers that supply their own dispose action instead of a list of disposables.
    /// </summary>
    private static IAsyncEnumerator<T> Create<T>(Func<CancellationToken, Task<bool>> stepFunction, Func<T> currentFunction, Action onDispose)
    {
      stepFunction.VerifyNotNull(nameof(stepFunction));
      currentFunction.VerifyNotNull(nameof(currentFunction));

      return new AnonymousAsyncEnumerator<T>(stepFunction, currentFunction, onDispose);
    }

    /// <summary>
    /// Arguments are checked now. The enumerators for both inputs are created only when the
    /// concatenation itself is enumerated, and each enumeration gets its own pair.
    /// </summary>
    public static IAsyncEnumerable<T> Concat<T>(this IAsyncEnumerable<T> first, IAsyncEnumerable<T> second)
    {
      first.VerifyNotNull(nameof(first));
      second.VerifyNotNull(nameof(second));

      return Create(() =>
      {
        var enu1 = first.GetEnumerator();
        var enu2 = second.GetEnumerator();
        // The step tries the first enumerator and falls through to the second only when the first
        // reports no item. Both enumerators are passed as disposables, so disposing the composite
        // disposes both sources.
        return Create(async ct =>
        {
          if ((enu1 != null) && (await enu1.MoveNext(ct)))
            return true;
          enu1 = null;
          if ((enu2 != null) && (await enu2.MoveNext(ct)))
            return true;
          else
            return false;
        },
        () =>
        {
          if (enu1 != null)
            return enu1.Current;
          else if (enu2 != null)
            return enu2.Current;
          else
            return default(T);
        },
        enu1, enu2);
      });
    }

    /// <summary>
    /// Projects each item to an inner sequence and flattens the result. Inner sequences are read
    /// one after another in source order, each starting only after the previous one ends.
    /// </summary>
    public static IAsyncEnumerable<TResult> SelectMany<TSource, TResult>(this IAsyncEnumerable<TSource> source, Func<TSource, IAsyncEnumerable<TResult>> selector)
    {
      selector.VerifyNotNull(nameof(selector));
      return source.Select(selector).SelectMany<TResult>();
    }

    /// <summary>
    /// The indexed form goes through the indexed Select, so the selector receives each item's
    /// position, and the inner sequences are then flattened in the same way.
    /// </summary>
    public static IAsyncEnumerable<TResult> SelectMany<TSource, TResult>(this IAsyncEnumerable<TSource> source, Func<TSource, int, IAsyncEnumerable<TResult>> selector)
    {
      selector.VerifyNotNull(nameof(selector));
      return source.Select(selector).SelectMany<TResult>();
    }

    /// <summary>
    /// Every enumeration builds a new FlattenAsyncEnumerator. The source is checked for null in
    /// that constructor, that is, at GetEnumerator time rather than here.
    /// </summary>
    public static IAsyncEnumerable<T> SelectMany<T>(this IAsyncEnumerable<IAsyncEnumerable<T>> source)
    {
      return Create(() => new FlattenAsyncEnumerator<T>(source));
    }

    /// <summary>
    /// Stores the factory and runs it on each GetEnumerator. This is what gives every deferred
    /// operator in this class fresh state for each enumeration.
    /// </summary>
    private static IAsyncEnumerable<T> Create<T>(Func<IAsyncEnumerator<T>> enumeratorFactory)
    {
      enumeratorFactory.VerifyNotNull(nameof(enumeratorFactory));

      return new AnonymousAsyncEnumerable<T>(enumeratorFactory);
    }

    /// <summary>
    /// The selector is applied inside the current delegate, so it runs on every read of Current
    /// rather than once per item; reading Current twice calls it twice.
    /// </summary>
    public static IAsyncEnumerable<TResult> Select<TSource, TResult>(this IAsyncEnumerable<TSource> source, Func<TSource, TResult> selector)
    {
      source.VerifyNotNull(nameof(source));
      selector.VerifyNotNull(nameof(selector));

      return Create(() =>
      {
        var enu = source.GetEnumerator();
        return Create(ct =>
        {
          // An already-cancelled token throws OperationCanceledException here, before the source
          // enumerator is advanced.
          ct.ThrowIfCancellationRequested();
          return enu.MoveNext(ct);
        },
        () => selector(enu.Current),
        enu);
      });
    }

    /// <summary>
    /// The asynchronous projection runs inside the step, and its result is cached in current.
    /// Current is therefore a plain read, the selector runs once per item, and Current is
    /// default(TResult) before the first successful step.
    /// </summary>
    public static IAsyncEnumerable<TResult> Select<TSource, TResult>(this IAsyncEnumerable<TSource> source, Func<TSource, Task<TResult>> selector)
    {
      source.VerifyNotNull(nameof(source));
      selector.VerifyNotNull(nameof(selector));

      return Create(() =>
      {
        var enu = source.GetEnumerator();
        var current = default(TResult);
        return Create(async ct =>
        {
          ct.ThrowIfCancellationRequested();
          if (!await enu.MoveNext(ct))
            return false;
          current = await selector(enu.Current);
          return true;
        },
        () => current,
        enu);
      });
    }

    /// <summary>
    /// Index starts at -1 and is incremented before each step, so the first item sees 0 and the
    /// n-th item sees n - 1 when Current is read.
    /// </summary>
    public static IAsyncEnumerable<TResult> Select<TSource, TResult>(this IAsyncEnumerable<TSource> source, Func<TSource, int, TResult> selector)
    {
      source.VerifyNotNull(nameof(source));
      selector.VerifyNotNull(nameof(selector));

      return Create(() =>
      {
        var enu = source.GetEnumerator();
        int index = -1;
        return Create(ct =>
        {
          ct.ThrowIfCancellationRequested();
          index++;
          return enu.MoveNext(ct);
        },
        () => selector(enu.Current, index),
        enu);
      });
    }

    /// <summary>
    /// Combines the index counter with the cached-result pattern. The selector receives the index
    /// that was incremented in the same step that fetched the item.
    /// </summary>
    public static IAsyncEnumerable<TResult> Select<TSource, TResult>(this IAsyncEnumerable<TSource> source, Func<TSource, int, Task<TResult>> selector)
    {
      source.VerifyNotNull(nameof(source));
      selector.VerifyNotNull(nameof(selector));

      return Create(() =>
      {
        var enu = source.GetEnumerator();
        int index = -1;
        var current = default(TResult);
        return Create(async ct =>
        {
          ct.ThrowIfCancellationRequested();
          index++;
          if(! await enu.MoveNext(ct))
            return false;
          current = await selector(enu.Current, index);
          return true;
        },
        () => current,
        enu);
      });
    }

    /// <summary>
    /// One step may consume many source items: it keeps advancing until the predicate passes or the
    /// source ends. After a true result, Current is the source's current item, which is the
    /// accepted one.
    /// </summary>
    public static IAsyncEnumerable<T> Where<T>(this IAsyncEnumerable<T> source, Func<T, bool> predicate)
    {
      source.VerifyNotNull(nameof(source));
      predicate.VerifyNotNull(nameof(predicate));

      return Create(() =>
      {
        var enu = source.GetEnumerator();
        return Create(async ct =>
        {
          ct.ThrowIfCancellationRequested();
          while (await enu.MoveNext(ct))
          {
            if (predicate(enu.Current))
              return true;
          }
          return false;
        },
        () => enu.Current,
        enu);
      });
    }

    /// <summary>
    /// Awaits each predicate call before pulling the next item, so predicate calls never overlap.
    /// </summary>
    public static IAsyncEnumerable<T> Where<T>(this IAsyncEnumerable<T> source, Func<T, Task<bool>> predicate)
    {
      source.VerifyNotNull(nameof(source));
      predicate.VerifyNotNull(nameof(predicate));

      return Create(() =>
      {
        var enu = source.GetEnumerator();
        return Create(async ct =>
        {
          ct.ThrowIfCancellationRequested();
          while (await enu.MoveNext(ct))
          {
            if (await predicate(enu.Current))
              return true;
          }
          return false;
        },
        () => enu.Current,
        enu);
      });
    }

    /// <summary>
    /// Same filtering loop, with a counter passed to the predicate along with each item.
    /// </summary>
    public static IAsyncEnumerable<T> Where<T>(this IAsyncEnumerable<T> source, Func<T, int, bool> predicate)
    {
      source.VerifyNotNull(nameof(source));
      predicate.VerifyNotNull(nameof(predicate));

      return Create(() =>
      {
        var enu = source.GetEnumerator();
        int index = 0;
        return Create(async ct =>
        {
          ct.ThrowIfCancellationRequested();
          while (await enu.MoveNext(ct))
          {
            if (predicate(enu.Current, index++))
              return true;
          }
          return false;
        },
        () => enu.Current,
        enu);
      });
    }

    /// <summary>
    /// Asynchronous form of the counter-carrying filter; each predicate task completes before the
    /// next MoveNext.
    /// </summary>
    public static IAsyncEnumerable<T> Where<T>(this IAsyncEnumerable<T> source, Func<T, int, Task<bool>> predicate)
    {
      source.VerifyNotNull(nameof(source));
      predicate.VerifyNotNull(nameof(predicate));

      return Create(() =>
      {
        var enu = source.GetEnumerator();
        int index = 0;
        return Create(async ct =>
        {
          ct.ThrowIfCancellationRequested();
          while (await enu.MoveNext(ct))
          {
            if (await predicate(enu.Current, index++))
              return true;
          }
          return false;
        },
        () => enu.Current,
        enu);
      });
    }

    /// <summary>
    /// Each step advances the source first and then spends one unit of remaining. For a count of 2,
    /// the steps return true, true, then false, and that third step has already pulled one extra
    /// item from the source. The &amp;&amp; short-circuits, so once the source ends, remaining is
    /// left untouched.
    /// </summary>
    public static IAsyncEnumerable<T> Take<T>(this IAsyncEnumerable<T> source, int count)
    {
      source.VerifyNotNull(nameof(source));
      count.VerifyGreaterThan(0, nameof(count));

      return Create(() =>
      {
        var enu = source.GetEnumerator();
        // Remaining is a local of the factory, so each GetEnumerator call starts counting again
        // from count.
        int remaining = count;
        return Create(async ct =>
        {
          return (await enu.MoveNext(ct)) && (remaining-- > 0);
        },
        () => enu.Current,
        enu);
      });
    }

    /// <summary>
    /// A step succeeds only when the source advances and the new item passes the predicate, so the
    /// first failing item makes that step return false.
    /// </summary>
    public static IAsyncEnumerable<T> TakeWhile<T>(this IAsyncEnumerable<T> source, Func<T, bool> predicate)
    {
      source.VerifyNotNull(nameof(source));
      predicate.VerifyNotNull(nameof(predicate));

      return Create(() =>
      {
        var enu = source.GetEnumerator();
        return Create(async ct =>
        {
          return (await enu.MoveNext(ct)) && predicate(enu.Current);
        },
        () => enu.Current,
        enu);
      });
    }

    /// <summary>
    /// Same as the synchronous TakeWhile, with the predicate awaited after the source has advanced.
    /// </summary>
    public static IAsyncEnumerable<T> TakeWhile<T>(this IAsyncEnumerable<T> source, Func<T, Task<bool>> predicate)
    {
      source.VerifyNotNull(nameof(source));
      predicate.VerifyNotNull(nameof(predicate));

      return Create(() =>
      {
        var enu = source.GetEnumerator();
        return Create(async ct =>
        {
          return (await enu.MoveNext(ct)) && (await predicate(enu.Current));
        },
        () => enu.Current,
        enu);
      });
    }

    /// <summary>
    /// The first step advances past count items and then once more to land on the first kept item;
    /// later steps find remaining at 0 and simply advance. For a count of 2 over a, b, c, d, the
    /// first step yields c.
    /// </summary>
    public static IAsyncEnumerable<T> Skip<T>(this IAsyncEnumerable<T> source, int count)
    {
      source.VerifyNotNull(nameof(source));
      count.VerifyGreaterThan(0, nameof(count));

      return Create(() =>
      {
        var enu = source.GetEnumerator();
        int remaining = count;
        return Create(async ct =>
        {
          while ((remaining > 0) && (await enu.MoveNext(ct))) { remaining--; }
          return await enu.MoveNext(ct);
        },
        () => enu.Current,
        enu);
      });
    }

    /// <summary>
    /// Yielding turns on at the first item that fails the predicate. That item is returned from the
    /// same step, because the source already sits on it. After that, each step is a plain MoveNext,
    /// and the predicate is never called again.
    /// </summary>
    public static IAsyncEnumerable<T> SkipWhile<T>(this IAsyncEnumerable<T> source, Func<T, bool> predicate)
    {
      source.VerifyNotNull(nameof(source));
      predicate.VerifyNotNull(nameof(predicate));

      return Create(() =>
      {
        var enu = source.GetEnumerator();
        bool yielding = false;
        return Create(async ct =>
        {
          if (!yielding)
          {
            while (await enu.MoveNext(ct))
            {
              if (!predicate(enu.Current))
              {
                yielding = true;
                return true;
              }
            }
          }
          return await enu.MoveNext(ct);
        },
        () => enu.Current,
        enu);
      });
    }

    /// <summary>
    /// Asynchronous form of SkipWhile: the predicate is awaited only while yielding is still false.
    /// </summary>
    public static IAsyncEnumerable<T> SkipWhile<T>(this IAsyncEnumerable<T> source, Func<T, Task<bool>> predicate)
    {
      source.VerifyNotNull(nameof(source));
      predicate.VerifyNotNull(nameof(predicate));

      return Create(() =>
      {
        var enu = source.GetEnumerator();
        bool yielding = false;
        return Create(async ct =>
        {
          if (!yielding)
          {
            while (await enu.MoveNext(ct))
            {
              if (!await predicate(enu.Current))
              {
                yielding = true;
                return true;
              }
            }
          }
          return await enu.MoveNext(ct);
        },
        () => enu.Current,
        enu);
      });
    }

    #region class EmptyAsyncEnumerable

    /// <summary>
    /// Acts as both sequence and enumerator. GetEnumerator returns the same instance, Current is
    /// always default(T), every MoveNext returns TaskEx.False and Dispose does nothing, so one
    /// instance can serve every caller.
    /// </summary>
    private class EmptyAsyncEnumerable<T> : IAsyncEnumerable<T>, IAsyncEnumerator<T>
    {
      internal static readonly IAsyncEnumerable<T> Default = new EmptyAsyncEnumerable<T>();

      public IAsyncEnumerator<T> GetEnumerator()
      {
        return this;
      }

      public T Current { get { return default(T); } }

      public Task<bool> MoveNext(CancellationToken cancellationToken)
      {
        return TaskEx.False;
      }

      public void Dispose() { }
    }

    #endregion
    #region class AnonymousAsyncEnumerator

    /// <summary>
    /// Adapts the two delegates to AsyncEnumeratorBase: Current evaluates the current delegate on
    /// every read, MoveNextOverride forwards the token to the step delegate, and onDispose goes to
    /// the base constructor.
    /// </summary>
    private class AnonymousAsyncEnumerator<T> : AsyncEnumeratorBase<T>
    {
      private readonly Func<CancellationToken, Task<bool>> _StepFunction;
      private readonly Func<T> _CurrentFunction;

      public AnonymousAsyncEnumerator(Func<CancellationToken, Task<bool>> stepFunction, Func<T> currentFunction, Action onDispose = null)
        : base(onDispose)
      {
        _StepFunction = stepFunction;
        _CurrentFunction = currentFunction;
      }

      public override T Current
      {
        get
        {
          return _CurrentFunction();
        }
      }

      protected override Task<bool> MoveNextOverride(CancellationToken cancellationToken)
      {
        return _StepFunction(cancellationToken);
      }
    }

    #endregion
    #region class FlattenAsyncEnumerator

    /// <summary>
    /// Keeps one outer enumerator for its whole life and at most one inner enumerator at a time,
    /// disposing each inner enumerator as soon as it reports no more items.
    /// </summary>
    private class FlattenAsyncEnumerator<T> : IAsyncEnumerator<T>
    {
      private readonly IAsyncEnumerator<IAsyncEnumerable<T>> _OuterEnu;
      private IAsyncEnumerator<T> _InnerEnu;
      /// <summary>
      /// Makes Dispose run only once and makes any MoveNext after disposal return false without
      /// touching either enumerator.
      /// </summary>
      private bool _IsDisposed;

      public FlattenAsyncEnumerator(IAsyncEnumerable<IAsyncEnumerable<T>> source)
      {
        source.VerifyNotNull(nameof(source));
        _OuterEnu = source.GetEnumerator();
      }

      public void Dispose()
      {
        if (_IsDisposed)
          return;
        _IsDisposed = true;
        _OuterEnu.Dispose();
        // The inner enumerator is null before the first inner sequence and between inner
        // sequences, hence the null-conditional call.
        _InnerEnu?.Dispose();
      }

      /// <summary>
      /// Copied from the inner enumerator on each successful step, so the value stays readable
      /// after that inner enumerator has been disposed.
      /// </summary>
      public T Current { get; private set; }

      public async Task<bool> MoveNext(CancellationToken cancellationToken)
      {
        if (_IsDisposed)
          return false;

        // The current inner sequence is drained first. When it ends, it is disposed and the field
        // is cleared, so the outer sequence is consulted next.
        if (_InnerEnu != null)
        {
          if (await _InnerEnu.MoveNext(cancellationToken))
          {
            Current = _InnerEnu.Current;
            return true;
          }
          else
          {
            _InnerEnu.Dispose();
            _InnerEnu = null;
          }
        }

        if (!await _OuterEnu.MoveNext(cancellationToken))
          return false;

        // After the next inner enumerator is opened, the method calls itself to take the step. An
        // empty inner sequence is disposed and passed over on that call, so for inner sequences []
        // and [7] the first step returns 7.
        _InnerEnu = _OuterEnu.Current.GetEnumerator();
        return await MoveNext(cancellationToken);
      }
    }

    #endregion
    #region class AnonymousAsyncEnumerable

    /// <summary>
    /// Holds only the factory and no enumeration state of its own, so separate enumerations never
    /// share indexes, counters or source enumerators.
    /// </summary>
    private class AnonymousAsyncEnumerable<T> : IAsyncEnumerable<T>
    {
      private readonly Func<IAsyncEnumerator<T>> _EnumeratorFactory;

      public AnonymousAsyncEnumerable(Func<IAsyncEnumerator<T>> enumeratorFactory)
      {
        _EnumeratorFactory = enumeratorFactory;
      }

      public IAsyncEnumerator<T> GetEnumerator()
      {
        return _EnumeratorFactory();
      }
    }

    #endregion
  }
}
