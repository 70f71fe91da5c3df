/*
 * Counts decimal places by rounding to 0, 1, 2… digits until the value is unchanged, stopping at
 * 15.
 */
using System;

namespace SyvaRa.Extensions
{
    public static class ExtensionsDecimal
    {
        public static int GetDecimalCount(this decimal val)
        {
            int res = 0;

            while (res < 15 && Math.Round(val, res) != val)
            {
                res++;
            }

            return res;
        }
    }
}
