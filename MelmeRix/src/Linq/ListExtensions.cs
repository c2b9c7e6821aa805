using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MelmeRix.Validation;

namespace MelmeRix.Linq
{
    /// <summary>
    /// Contains extension methods for dealing with lists.
    /// </summary>
    public static class ListExtensions
    {
        /// <summary>
        /// Determines whether the specified list index is within range.
        /// </summary>
        /// <param name="list">The list to examine.</param>
        /// <param name="index">The index to validate.</param>
        /// <returns><c>True</c> if the index is within the lists range; otherwise, <c>False</c>.</returns>
        public static bool IsIndexWithinRange(this IList list, int index)
        {
            ArgumentValidation.VerifyNotNull(list, "list");

            return index >= 0 && index < list.Count;
        }

        /// <summary>
        /// Determines whether the specified list index is within range.
        /// </summary>
        /// <typeparam name="T">The type of item contained within the list.</typeparam>
        /// <param name="list">The list to examine.</param>
        /// <param name="index">The index to validate.</param>
        /// <returns><c>True</c> if the index is within the lists range; otherwise, <c>False</c>.</returns>
        public static bool IsIndexWithinRange<T>(this IList<T> list, int index)
        {
            ArgumentValidation.VerifyNotNull(list, "list");

            return index >= 0 && index < list.Count;
        }

        /// <summary>
        /// Ensures the specified index is within range.
        /// </summary>
        /// <param name="list">The list to validate.</param>
        /// <param name="index">The index to validate. Setting the index to a value outside the valid range
        /// <seealso cref="IsIndexWithinRange(System.Collections.IList,int)"/> will force it to a valid range using the following logic.
        /// </param>
        /// <para>If the container is empty, zero is returned.</para>
        /// <para>If the <paramref name="index"/>is less than zero, zero is returned.</para>
        /// <para>If the <paramref name="index"/> is greater than or equal to the length of the container,
        /// the last index is returned.</para>
        /// <returns>The index passed, unless the index is outside the valid range, and a valid index is returned instead.</returns>
        public static int EnsureIndexWithinRange(this IList list, int index)
        {
            ArgumentValidation.VerifyNotNull(list, "list");

            if (list.Count == 0)
            {
                return 0;
            }

            if (index <= 0)
            {
                index = 0;
            }
            else if (index >= list.Count)
            {
                index = list.Count - 1;
            }

            return index;
        }

        /// <summary>
        /// Ensures the specified index is within range.
        /// </summary>
        /// <typeparam name="T">The type of elements contained within the container.</typeparam>
        /// <param name="list">The list to validate.</param>
        /// <param name="index">The index to validate. Setting the index to a value outside the valid range
        /// <seealso cref="IsIndexWithinRange{T}(System.Collections.Generic.IList{T},int)"/> will force it to a valid range using the following logic.
        /// </param>
        /// <para>If the container is empty, zero is returned.</para>
        /// <para>If the <paramref name="index"/>is less than zero, zero is returned.</para>
        /// <para>If the <paramref name="index"/> is greater than or equal to the length of the container,
        /// the last index is returned.</para>
        /// <returns>The index passed, unless the index is outside the valid range, and a valid index is returned instead.</returns>
        public static int EnsureIndexWithinRange<T>(this IList<T> list, int index)
        {
            ArgumentValidation.VerifyNotNull(list, "list");

            if (list.Count == 0)
            {
                return 0;
            }

            if (index <= 0)
            {
                index = 0;
            }
            else if (index >= list.Count)
            {
                index = list.Count - 1;
            }

            return index;
        }

        /// <summary>
        /// Gets the object at the specified index. Unlike the indexer in the ILIst[T] interface, if the index
        /// is outside the valid range, a valid value is returned as defined below.
        /// </summary>
        /// <typeparam name="T">The type of item in the list.</typeparam>
        /// <param name="list">The list, which cannot be null.</param>
        /// <param name="index">The index to retrieve.</param>
        /// <returns><para>If the container is empty, default(T) is returned.</para>
        /// <para>If the <paramref name="index"/> is less than zero, the first value is returned.</para>
        /// <para>If the <paramref name="index"/> is greater than or equal to the length of the container,
        /// the last value is returned.</para></returns>
        public static T SafeIndex<T>(this IList<T> list, int index)
        {
            ArgumentValidation.VerifyNotNull(list, "list");

            if (list.Count == 0)
            {
                return default(T);
            }

            return list[EnsureIndexWithinRange(list, index)];
        }

        /// <summary>
        /// Swaps the element in the first position with the second.
        /// </summary>
        /// <typeparam name="T">The type of item within the list.</typeparam>
        /// <param name="list">The list to modify.</param>
        /// <param name="index1">The first index.</param>
        /// <param name="index2">The second index.</param>
        public static void Swap<T>(this IList<T> list, int index1, int index2)
        {
            ArgumentValidation.VerifyNotNull(list, "list");
            ArgumentValidation.VerifyIndexWithinRange(list, index1, "index1");
            ArgumentValidation.VerifyIndexWithinRange(list, index2, "index2");

            if (index1 != index2)
            {
                T temp = list[index1];
                list[index1] = list[index2];
                list[index2] = temp;
            }
        }

        /// <summary>
        /// Gets the first element of the list and removes it.
        /// </summary>
        /// <typeparam name="T">The type of item within the list.</typeparam>
        /// <param name="list">The list to operate on.</param>
        /// <returns>The first item in the list; <c>null</c> if the list is empty.</returns>
        public static T FirstAndRemove<T>(this IList<T> list)
        {
            ArgumentValidation.VerifyNotNull(list, "list");

            if (list.Count > 0)
            {
                T item = list[0];
                list.RemoveAt(0);
                return item;
            }

            return default(T);
        }

        /// <summary>
        /// Gets the last element of the list and removes it.
        /// </summary>
        /// <typeparam name="T">The type of item within the list.</typeparam>
        /// <param name="list">The list to operate on.</param>
        /// <returns>The last item in the list; <c>null</c> if the list is empty.</returns>
        public static T LastAndRemove<T>(this IList<T> list)
        {
            ArgumentValidation.VerifyNotNull(list, "list");

            if (list.Count > 0)
            {
                int index = list.Count - 1;
                T item = list[index];
                list.RemoveAt(index);
                return item;
            }

            return default(T);
        }

        /// <summary>
        /// Removes elements from the start of a list so that the count of elements becomes
        /// the specified value or less.
        /// </summary>
        /// <param name="list">The list to operate on.</param>
        /// <param name="count">The required number of elements remaining in the list.</param>
        /// <returns>The number of items removed if any.</returns>
        public static int RemoveFromStart(this IList list, int count)
        {
            ArgumentValidation.VerifyNotNull(list, "list");
            ArgumentValidation.VerifyGreaterThanOrEquals(count, 0, "count");

            if (list.IsReadOnly)
            {
                throw new ArgumentException("Unable to remove items from a read only list.", "list");
            }

            if (list.IsFixedSize)
            {
                throw new ArgumentException("Unable to remove items from a fixed size list.", "list");
            }
            
            int removeCount = System.Math.Max(list.Count - count, 0);
            for (int i = 0; i < removeCount; i++)
            {
                list.RemoveAt(0);
            }

            return removeCount;
        }

        /// <summary>
        /// Removes elements from the end of a list so that the count of elements becomes the specified value or less.
        /// </summary>
        /// <param name="list">The list to operate on.</param>
        /// <param name="count">The required number of elements remaining in the list.</param>
        /// <returns>The number of items removed if any.</returns>
        public static int RemoveFromEnd(this IList list, int count)
        {
            ArgumentValidation.VerifyNotNull(list, "list");
            ArgumentValidation.VerifyGreaterThanOrEquals(count, 0, "count");

            if (list.IsReadOnly)
            {
                throw new ArgumentException("Unable to remove items from a read only list.", "list");
            }

            if (list.IsFixedSize)
            {
                throw new ArgumentException("Unable to remove items from a fixed size list.", "list");
            }

            int removeCount = System.Math.Max(list.Count - count, 0);
            for (int i = 0; i < removeCount; i++)
            {
                list.RemoveAt(list.Count - 1);
            }

            return removeCount;
        }

        /// <summary>
        /// Gets a random element from the specified list.
        /// </summary>
        /// <typeparam name="T">The type of items in the list.</typeparam>
        /// <param name="list">The list to retrieve the item from.</param>
        /// <param name="random">Optional random seed, may be <c>null</c>.</param>
        /// <returns>A random element, or default(T) if the list is empty.</returns>
        public static T Random<T>(this IList<T> list, System.Random random = null)
        {
            ArgumentValidation.VerifyNotNull(list, "list");

            if (list.Count == 0)
            {
                return default(T);
            }

            if (random == null)
            {
                random = new System.Random();
            }

            return list[random.Next(list.Count)];
        }

        /// <summary>
        /// Gets a random element from the list. If the list is not read-only, the element will also be removed.
        /// </summary>
        /// <typeparam name="T">The type of items in the list.</typeparam>
        /// <param name="list">The list to retrieve the item from.</param>
        /// <param name="random">Optional random seed, may be <c>null</c>.</param>
        /// <returns>A random element, or default(T) if the list is empty.</returns>
        public static T RandomAndRemove<T>(this IList<T> list, System.Random random = null)
        {
            ArgumentValidation.VerifyNotNull(list, "list");

            if (list.Count == 0)
            {
                return default(T);
            }

            if (random == null)
            {
                random = new System.Random();
            }

            int index = random.Next(list.Count);
            T item = list[index];

            if (!list.IsReadOnly)
            {
                list.RemoveAt(index);
            }

            return item;
        }

        /// <summary>
        /// Gets a subset of the specified list.
        /// </summary>
        /// <typeparam name="T">The type of items contained within the list.</typeparam>
        /// <param name="source">The source list containing the items to extract.</param>
        /// <param name="index">The first index to include.</param>
        /// <param name="length">The number of items to include, starting at the <paramref name="index"/>.</param>
        /// <returns>A new list containing the items specified.</returns>
        /// <exception cref="ArgumentOutOfRangeException">If the specified parameters are outside the lists bounds.</exception>
        public static IList<T> SubRange<T>(this IList<T> source, int index, int length)
        {
            ArgumentValidation.VerifyNotNull(source, "source");
            ArgumentValidation.VerifyIndexWithinRange(source, index, "source");
            ArgumentValidation.VerifyIndexWithinRange(source, index + length - 1, "source");

            return new List<T>(source.Skip(index).Take(length));
        }

        /// <summary>
        /// Gets a value indicating whether two lists are identical, including the order of items.
        /// </summary>
        /// <typeparam name="T">The type of item contained with the lists.</typeparam>
        /// <param name="right">The first list.</param>
        /// <param name="left">The second list.</param>
        /// <returns>True if the lists are identical, otherwise false of they are not.</returns>
        public static bool IsIdenticalTo<T>(this IList<T> right, IList<T> left)
        {
            ArgumentValidation.VerifyNotNull(right, "right");
            ArgumentValidation.VerifyNotNull(left, "left");

            if (right == left)
            {
                return true;
            }

            if (right.Count != left.Count)
            {
                return false;
            }

            return !right.Where((t, i) => !Equals(t, left[i])).Any();
        } 
    }
}
