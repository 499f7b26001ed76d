/*
 * Null-tolerant collection helpers and a parser for bracketed integer lists such as "[1, 2, 3]".
 */
using System.Collections;

namespace Horizon.Client.Extensions
{
    public static class EnumerableExtensions
    {
        public static IEnumerable<T> OrEmpty<T>(this IEnumerable<T>? @this) => @this ?? Enumerable.Empty<T>();
        public static IEnumerable OrEmpty(this IEnumerable? @this) => @this ?? Enumerable.Empty<object>();

        public static void ForEach<T>(this IEnumerable<T>? @this, Action<T>? action)
        {
            if (@this is null)
            {
                return;
            }

            foreach (var item in @this)
            {
                // A null action does nothing for each item, but the sequence is still enumerated.
                action?.Invoke(item);
            }
        }
    }

    public static class IListExtensions
    {
        /// <summary>
        /// Each call builds a new empty list, so adding to the result never changes a shared
        /// instance.
        /// </summary>
        public static IList<T> OrEmpty<T>(this IList<T>? @this) => @this ?? Enumerable.Empty<T>().ToList();

        /// <returns>null if fail</returns>
        public static IList<int>? PraseIntList(this string? list)
        {
            if (string.IsNullOrEmpty(list))
            {
                return null;
            }

            var intList = new List<int>();
            // Outer spaces and any leading or trailing brackets are removed before splitting on
            // commas, so "[1, 2]" gives 1 and 2.
            foreach (var item in list.Trim().Trim('[', ']').Split(","))
            {
                if (int.TryParse(item.Trim(), out var result))
                {
                    intList.Add(result);
                }
                else
                {
                    // One bad element rejects the whole string. Both "[1,,2]" and "[]" return null
                    // rather than a partial or empty list.
                    return null;
                }
            }
            return intList;
        }
    }
}
