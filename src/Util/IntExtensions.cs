/*
 * Clamps an int into [min, max]; 12.Between(0, 9) gives 9.
 */
using System;

namespace MimeTor.Util
{
    public static class IntExtensions
    {
        public static int Between(this int n, int min, int max)
        {
            return Math.Min(Math.Max(n, min), max);
        }
    }
}
