/*
 * Splits a sequence into consecutive arrays of size items, yielding each full array as soon as it
 * fills.
 */
using System.Collections.Generic;
using System.Linq;

namespace BravaTia.Ldap.AzureAd;

public static class LinqExt
{
    public static IEnumerable<IEnumerable<TSource>> Batch<TSource>(this IEnumerable<TSource> source, int size)
    {
        TSource[] bucket = null;
        var count = 0;
        foreach (var item in source)
        {
            if (bucket == null)
                bucket = new TSource[size];
            bucket[count++] = item;
            if (count < size)
                continue;
            // With 7 items and size 3, this yields [a,b,c] and [d,e,f]; the last bucket, [g], is
            // trimmed by Take(count).
            yield return bucket;
            bucket = null;
            count = 0;
        }

        // Return the last bucket with all remaining elements
        if (bucket != null && count > 0)
            yield return bucket.Take(count).ToArray();
    }
}
