/*
 * Collection helpers: null-or-empty checks, a per-element action, picking or removing a random
 * element, and an in-place Fisher–Yates shuffle; overloads without a generator share one static
 * System.Random.
 */
namespace Belrino.Extension
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine.Assertions;

    public static class GenericEnumerableExtensions
    {
        /// <summary>
        /// Shared by every overload that takes neither a generator nor a seed.
        /// </summary>
        static System.Random Rand = new System.Random();

        public static bool IsNullOrEmpty<T>(this ICollection<T> collection)
        {
            return collection == null || collection.IsEmpty();
        }

        public static bool IsEmpty<T>(this ICollection<T> collection)
        {
            // Throws on a null collection; use IsNullOrEmpty where null is possible.
            return collection.Count == 0;
        }

        public static bool IsNullOrEmpty(this string text)
        {
            return string.IsNullOrEmpty(text);
        }

        /// <summary>
        /// Runs the action on every element, in order.
        /// </summary>
        public static void Foreach<T>(this IEnumerable<T> enumerable, Action<T> action)
        {
            foreach (var element in enumerable)
            {
                action(element);
            }
        }

        public static T TakeRandom<T>(this IList<T> list, System.Random random)
        {
            // Unity assertions are compiled out when UNITY_ASSERTIONS is not defined, and an empty
            // list then reaches Random, where Next(0, 0) returns 0 and the indexer throws.
            Assert.IsFalse(list.IsNullOrEmpty(), "list.IsNullOrEmpty()");

            T item = list.Random(random);
            // Remove deletes the first element equal to the pick, which for duplicates may be an
            // earlier copy; the returned value is the same either way.
            list.Remove(item);
            return item;
        }

        public static T TakeRandom<T>(this IList<T> list)
        {
            return list.TakeRandom(Rand);
        }

        public static T Random<T>(this IList<T> list, System.Random random)
        {
            Assert.IsTrue(list != null, "list.IsNullOrEmpty()");
            // Next(0, Count) excludes Count, so Count 4 gives an index from 0 to 3.
            return list[random.Next(0, list.Count)];
        }

        public static T Random<T>(this IList<T> list)
        {
            return list.Random(Rand);
        }

        public static List<T> Shuffle<T>(this List<T> list)
        {
            return list.Shuffle(GenericEnumerableExtensions.Rand);
        }

        public static List<T> Shuffle<T>(this List<T> list, int seed)
        {
            // The same seed on the same starting list gives the same order every time.
            return list.Shuffle(new System.Random(seed));
        }

        public static List<T> Shuffle<T>(this List<T> list, System.Random random)
        {
            int n = list.Count;
            // Walks n down from the last index to 1, swapping slot n with a random slot at or
            // below it; for Count 3, n=2 swaps with k in 0..2, then n=1 with k in 0..1. Lists of 0
            // or 1 element are left unchanged.
            while (n > 1)
            {
                n--;
                int k = random.Next(n + 1);
                T value = list[k];
                list[k] = list[n];
                list[n] = value;
            }

            // Returns the same list instance, now reordered.
            return list;
        }
    }
}
