/*
 * Collection helpers: an ordered, key-by-key comparison of two sequences, its negation, and an
 * add-or-replace for collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GlobalLibrary
{
    public static class IEnumerableExtension
    {
        /// <summary>Коллекции равны, если в них столько же элементов и на каждом месте совпадают все ключи</summary>
        public static bool IsEqualEntityCollection<T>(this IEnumerable<T> first, IEnumerable<T> second, params Func<T, object>[] keys)
        {
            // Null sequences count as empty, so null and an empty list compare equal.
            var left = (first ?? Enumerable.Empty<T>()).ToList();
            var right = (second ?? Enumerable.Empty<T>()).ToList();
            if (left.Count != right.Count)
            {
                return false;
            }
            for (int i = 0; i < left.Count; i++)
            {
                // Keys are compared with object.Equals, so boxed values compare by value, and with
                // no keys any two lists of equal length are equal. For example, [1,2] and [2,1]
                // with key x => x differ at index 0.
                if (keys.Any(key => !Equals(key(left[i]), key(right[i]))))
                {
                    return false;
                }
            }
            return true;
        }

        public static bool IsNotEqualEntityCollection<T>(this IEnumerable<T> first, IEnumerable<T> second, params Func<T, object>[] keys)
        {
            return !first.IsEqualEntityCollection(second, keys);
        }

        public static void AddOrUpdate<T>(this ICollection<T> collection, T item)
        {
            // Relies on the collection's own equality in Contains and Remove. In a list, a
            // re-added item moves to the end.
            if (collection.Contains(item))
            {
                collection.Remove(item);
            }
            collection.Add(item);
        }
    }
}
