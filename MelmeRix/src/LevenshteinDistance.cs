/*
 * Computes the Levenshtein edit distance between two strings in two ways. The first is a two-row
 * dynamic program over the full matrix. The second, pointer-based, strips shared prefix and
 * suffix, handles a one-character remainder directly, and otherwise fills a single pinned heap
 * row, as a stack row would overflow the stack for long strings. Its string overloads pin both
 * strings and map a substitution cost of 1 or 2 to the extra cost 0 or 1 the core routine takes.
 */
#region

using System.Runtime.InteropServices;
using MelmeRix.Validation;

#endregion

namespace MelmeRix
{
  internal static class LevenshteinDistance
  {
    #region Public

    /// <summary>
    /// Calculates the differences between two strings.
    /// </summary>
    /// <param name="source">The source.</param>
    /// <param name="target">The target.</param>
    /// <returns></returns>
    /// <remarks>
    /// This implementation uses the vector approach that only really requires
    /// two vectors of length m and n (instead of using an [n+1 x m+1] matrix).
    /// </remarks>
    public static int VectorLevenshtein(string source, string target)
    {
      // Null and empty strings both count as length 0, so the distance is then the other string's
      // length.
      int n = string.IsNullOrEmpty(source) ? 0 : source.Length;
      int m = string.IsNullOrEmpty(target) ? 0 : target.Length;

      // Step 1.
      if (n == 0)
        return m;

      if (m == 0)
        return n;

      // Rows run along source (n + 1 cells) and one row is built per target character, so memory
      // grows with source length only.
      int[] p = new int[n + 1]; // 'previous' cost array, horizontally
      int[] d = new int[n + 1]; // cost array, horizontally

      // initialize p(for the previous row of cost) (indexed from 0)
      for (int i = 1; i <= n; i++)
        p[i] = i;

      // Step 3.
      for (int i = 1; i <= m; i++)
      {
        var t_j = target[i - 1]; // jth target. -1 since string is 0 based.

        d[0] = i;

        // Step 4
        for (int j = 1; j <= n; j++)
        {
          // Step 5
          var cost = (source[j - 1] == t_j) ? 0 : 1; // subtract 1 to convert to 0 based string

          // Step 6.
          var mn = p[j] + 1;
          // mn starts as the cell above plus one, v2 is the cell to the left plus one, and v3 is
          // the diagonal plus 0 or 1; the smallest of the three wins.
          var v2 = d[j - 1] + 1;
          var v3 = p[j - 1] + cost;

          if (v2 < mn)
            mn = v2;

          if (v3 < mn)
            mn = v3;

          // Example with source ab and target b: row p = [0,1,2]; for b, d[1] = min(2, 2, 1) = 1
          // and d[2] = min(3, 2, 1) = 1, giving distance 1.
          d[j] = mn;
        } // Step 7.

        // Flip d(current row) and p(previous row) for iteration
        var swap = p;
        // After the swap p holds the finished row; the old row in d is overwritten cell by cell
        // before any cell is read again.
        p = d;
        d = swap;
      }

      // Step 8.
      return p[n];
    }

    /// <summary>
    /// Calculates the differences between two strings.
    /// </summary>
    /// <param name="s1">The first string.</param>
    /// <param name="s2">The second string.</param>
    /// <returns></returns>
    /// <remarks>
    /// PerformanceIt is basically java.util.lcs.LevenshteinDistance
    /// implementation, but with a dynamic algoritm decision and lower
    /// memory consumption. It could be compared with the second remark
    /// because one 1d array is used instead of 2 one dimentional arrays
    /// in java.util.lcs implementation. A number of if() operators
    /// are reduced. The main algorithm loop is heavy.
    /// </remarks>
    public static unsafe int YetiLevenshtein(string s1, string s2)
    {
      fixed (char* p1 = s1)
      {
        fixed (char* p2 = s2)
        {
          return YetiLevenshtein(p1, s1.Length, p2, s2.Length, 0);
        }
      }
    }

    /// <summary>
    /// Calculates the differences between two strings.
    /// </summary>
    /// <param name="s1">The first string.</param>
    /// <param name="s2">The second string.</param>
    /// <param name="substitionCost">The cost of substitutions (1 or 2). A substition is equivalent to a delete and an add. Therefore, a 2 cost would be the same as a delete and an add.</param>
    /// <returns></returns>
    /// <exception cref="System.ArgumentException"></exception>
    /// <remarks>
    /// PerformanceIt is basically java.util.lcs.LevenshteinDistance
    /// implementation, but with a dynamic algoritm decision and lower
    /// memory consumption. It could be compared with the second remark
    /// because one 1d array is used instead of 2 one dimentional arrays
    /// in java.util.lcs implementation. A number of if() operators
    /// are reduced. The main algorithm loop is heavy.
    /// </remarks>
    public static unsafe int YetiLevenshtein(string s1, string s2, int substitionCost)
    {
      // A cost of 1 maps to xcost 0 and a cost of 2 maps to xcost 1; anything else throws
      // ArgumentException.
      int xcost = substitionCost - 1;
      if (xcost < 0 || xcost > 1)
        throw new System.ArgumentException("", nameof(substitionCost));

      fixed (char* p1 = s1)
      {
        // s1 is the RECORD to be compared, SHORTEST OF TWO, shortest is more effective.
        // s2 is the DISK (FILE) measured
        fixed (char* p2 = s2)
        {
          return YetiLevenshtein(p1, s1.Length, p2, s2.Length, xcost);
        }
      }
    }

    /// <summary>
    /// Calculates the differences between two strings.
    /// </summary>
    /// <param name="s1">The first string.</param>
    /// <param name="l1">The length of the first string.</param>
    /// <param name="s2">The second string.</param>
    /// <param name="l2">The length of the second string.</param>
    /// <param name="xcost">The additional cost of substitutions (0 or 1).</param>
    /// <returns></returns>
    /// <remarks>
    /// PerformanceIt is basically java.util.lcs.LevenshteinDistance
    /// implementation, but with a dynamic algoritm decision and lower
    /// memory consumption. It could be compared with the second remark
    /// because one 1d array is used instead of 2 one dimentional arrays
    /// in java.util.lcs implementation. A number of if() operators
    /// are reduced. The main algorithm loop is heavy.
    /// </remarks>
    public static unsafe int YetiLevenshtein(char* s1, int l1, char* s2, int l2, int xcost)
    {
      // cut off the similar ends
      while (l1 > 0 && l2 > 0 && (*s1 == *s2))
      {
        l1--;
        l2--;
        s1++;
        s2++;
      }
      while (l1 > 0 && l2 > 0 && s1[l1 - 1] == s2[l2 - 1])
      {
        l1--;
        l2--;
      }
      if (l1 == 0)
        return l2;
      if (l2 == 0)
        return l1;

      // Swapping makes s1 the shorter string, which the one-character shortcut and the band below
      // depend on.
      var qdis = 0;
      if (l1 > l2)
      {
        int ct = l1;
        char* cht = s1;
        l1 = l2;
        l2 = ct;
        s1 = s2;
        s2 = cht;
      }
      // One character against l2 characters. With substitution cost 1 the distance is l2, minus 1
      // if the character occurs in s2. With cost 2 it is l2 + 1, minus 2 if it occurs. For c
      // against d that gives 1 and 2.
      if (l1 == 1)
      {
        // after cut of common sections s1 is the single character: insert/delete test
        // single character can only be inserted or deleted or substituted! Best of cases!
        // THIS IS THE EXIT
        if (xcost <= 0)
          return l2 - MemchrRplc(s2, *s1, l2);

        return (l2 + 1) - (2 * MemchrRplc(s2, *s1, l2));
      }

      // Lengths grow by one to count the empty-prefix row and column; vla holds one row of l2
      // cells, and v0 points at its last cell, whose value is returned.
      l1++;
      l2++;
      var h = l1 >> 1;
      var vlaHandle = GCHandle.Alloc(new int[l2], GCHandleType.Pinned);
      int* vla = (int*) vlaHandle.AddrOfPinnedObject();
      var q = 0;
      var p = 0;
      int* v0;

      if (l2 < 0)
        return -1;

      v0 = vla + l2 - 1;

      var len = l2 - (xcost > 0 ? 0 : h);
      for (q = 0; q < len; q++)
        vla[q] = q;

      // With substitution cost 2 every cell of every row is computed: a match takes the diagonal,
      // and a mismatch only the left or upper neighbour plus one, so no substitution step exists.
      if (xcost > 0)
      {
        for (q = 1; q < l1; q++)
        {
          var t = vla + 1;
          var cs1 = s1[q - 1];
          var cs2 = s2;
          var c3 = q;
          var c2 = q;
          while (t <= v0)
          {
            if (cs1 == *cs2++)
              c2 = c3 = c3 - 1;
            else
              ++c2;
            c3 = *t;
            ++c3;
            if (c2 > c3)
              c2 = c3;
            *t++ = c2;
          }
        }
      }
      else
      {
        *vla = l1 - h - 1;
        // Each row covers a window of columns. Its right end v0 starts h cells short of the row's
        // end and moves right by one per row until q = h + 1. From q = l1 - h the left end also
        // moves right by one per row.
        for (q = 1; q < l1; ++q) // cycle by filler/key
        {
          int* p2;
          var cf = s1[q - 1];
          char* pach;
          int cc, rc;

          // vla[0] was seeded with l1 - h - 1, so the first row that reads it, q = l1 - h, finds
          // the previous row's column-0 value: with l1 = 5 and h = 2, q = 3 reads 2.
          if (q >= l1 - (h))
          {
            p = q - (l1 - (h));
            pach = s2 + p;
            p2 = vla + p;
            int ck1 = *p2++, ck2 = cf == *pach++ ? 0 : 1, ck3 = ck1 + ck2;
            rc = *p2;
            ++rc;
            cc = rc;
            if (rc > ck3)
              rc = ck3;
            *p2++ = rc;
          }
          else
          {
            p2 = vla + 1;
            pach = s2;
            cc = rc = q;
          }
          if (q <= h + 1) // particular, where needed to step up or down the h height
            v0 = vla + l2 + q - (h + 2);

          while (p2 <= v0)
          {
            --cc;
            int ck3 = cc + (cf == *pach++ ? 0 : 1);
            ++rc;
            if (rc > ck3)
              rc = ck3;
            cc = *p2;
            ++cc;
            if (rc > cc)
              rc = cc;
            *p2++ = rc;
          }

          // While the window is still widening, the cell just past v0 is filled from its left and
          // diagonal neighbours only, because the row above stored nothing in that column.
          if (q <= h)
          {
            --cc;
            int ck3 = cc + (cf == *pach ? 0 : 1);
            ++rc;
            if (rc > ck3)
              rc = ck3;
            *p2 = rc;
          }
        }
      }
      qdis = *v0;
      vlaHandle.Free();
      return qdis;
    }
    #endregion

    #region Helper Methods

    /// <summary>
    /// Returns 1 when c occurs in the first count characters of buffer and 0 otherwise, used as a
    /// found flag rather than a count.
    /// </summary>
    private static unsafe int MemchrRplc(char* buffer, char c, int count)
    {
      char* v1 = buffer;
      char* v2 = buffer + count;
      while (v1 < v2)
      {
        if (*v1++ == c)
          return 1;
      }
      return 0;
    }
    #endregion
  }
}
