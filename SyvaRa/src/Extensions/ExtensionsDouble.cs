/*
 * Counts decimal places by rounding to 0, 1, 2… digits until the value is unchanged, stopping at
 * 16.
 */
using System;

namespace SyvaRa.Extensions
{
    public static class ExtensionsDouble
    {
        public static int GetDecimalCount(this double val)
        {
            int res = 0;

            while (res < 16 && Math.Round(val, res) != val)
            {
                res++;
            }

            return res;
        }
    }
}
