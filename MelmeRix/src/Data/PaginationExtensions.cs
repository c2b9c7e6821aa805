/*
 * Cuts one page out of a queryable, with TotalCount taken from the whole unpaged query.
 */
using System;
using System.Linq;

namespace MelmeRix.Data
{
  public static class PaginationExtensions
  {
    public static DataPage<T> Paginate<T>(
      this IQueryable<T> query,
      PageDescription page, bool materialize = false )
    {
      var paged = page.Length.HasValue
        ? query.Skip( page.StartOffset )
               .Take( page.Length.Value )
        : query.Skip( page.StartOffset );

      // Without materialize, Data stays a deferred query that runs only when enumerated.
      return materialize
        ? new DataPage<T>( query.Count(), paged.ToArray() )
        : new DataPage<T>( query.Count(), paged );
    }
  }
}
