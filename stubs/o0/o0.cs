// Stand-in for the collection and number helpers of the outside math library o0 (not served by
// any registry): the members that the library calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace o0
{
    public static class o0
    {
        public static void AddRange<T>(this HashSet<T> set, IEnumerable<T> items)
        {
            foreach (var item in items) set.Add(item);
        }

        /// <summary>
        /// The greatest item by comparison; the first one wins a tie.
        /// </summary>
        public static T Max<T>(IList<T> list, Comparison<T> comparison)
        {
            T max = list[0];
            foreach (var item in list.Skip(1))
            {
                if (comparison(item, max) > 0) max = item;
            }
            return max;
        }
    }
}

namespace o0.Num
{
    public static class Statistic
    {
        public static float Mean(this float[] values) => values.Average();
    }
}
