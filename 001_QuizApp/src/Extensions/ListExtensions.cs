/*
 * Shuffles the list in place with Fisher–Yates: each position from the end is swapped with a
 * random index at or below it, and the same list is returned.
 */
using System;
using System.Collections.Generic;

namespace QuizApp.Extensions
{
    public static class ListExtensions
    {
        public static IList<T> Shuffle<T>(this IList<T> list, Random rng)
        {
            var n = list.Count;
            while (n > 1)
            {
                n--;
                var k = rng.Next(n + 1);
                var value = list[k];
                list[k] = list[n];
                list[n] = value;
            }
            return list;
        }
    }
}
