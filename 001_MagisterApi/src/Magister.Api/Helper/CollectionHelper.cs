/*
 * Extension that is true for a null sequence or one with no elements, reading at most one item.
 */
using System.Collections.Generic;
using System.Linq;

namespace Magister.Api.Helper
{
    public static class CollectionHelper
    {
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> enumerable)
        {
            return enumerable == null || !enumerable.Any();
        }
    }
}
