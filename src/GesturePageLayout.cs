/*
 * Splits options into display pages. All non-custom options share one first page, added only when
 * there is at least one. Custom options follow on the fewest pages that hold eight or fewer each,
 * with sizes kept nearly even.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JalleLin
{
    internal static class GesturePageLayout
    {
        internal static T[][] Create<T>(IEnumerable<T> options, Func<T, bool> isCustom)
        {
            List<T> standard = new List<T>();
            List<T> custom = new List<T>();
            foreach (T option in options)
            {
                if (isCustom(option))
                {
                    custom.Add(option);
                }
                else
                {
                    standard.Add(option);
                }
            }

            List<T[]> pages = new List<T[]>();

            if (standard.Count > 0)
            {
                pages.Add(standard.ToArray());
            }

            if (custom.Count == 0)
            {
                return pages.ToArray();
            }

            // For 17 custom options, pageCount is 3 and perPage is 6, giving pages of 6, 6 and 5.
            // For 10 options this gives 2 and 5, so two pages of 5 rather than 8 and 2.
            int pageCount = (custom.Count + 7) / 8;
            int perPage = (custom.Count + pageCount - 1) / pageCount;

            for (int start = 0; start < custom.Count; start += perPage)
            {
                pages.Add(custom.Skip(start).Take(perPage).ToArray());
            }

            return pages.ToArray();
        }
    }
}
