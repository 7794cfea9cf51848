/*
 * String-keyed sorted list of arbitrary objects with a casting read helper.
 */
using System.Collections.Generic;

namespace TORVIRIA.IO
{
    public class MultiSortedList : SortedList<string, object>
    {
        public CastType GetValue<CastType>(string key)
        {
            return (CastType)this[key];
        }
    }
}
