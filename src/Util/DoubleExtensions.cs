/*
 * Clamps a double into [min, max]; for example, 5.0.Between(0, 3) gives 3.
 */
using System;

namespace MimeTor.Util
{
    public static class DoubleExtensions
    {
        public static double Between(this double n, double min, double max)
        {
            return Math.Min(Math.Max(n, min), max);
        }
    }
}
