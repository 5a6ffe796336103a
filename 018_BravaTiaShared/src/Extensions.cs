/*
 * Gathers extension helpers that share no state with each other. The sequence helpers are lazy
 * iterators, so their work runs only as the result is enumerated.
 */
using BravaTia.Shared.DI;
using BravaTia.Shared.Models;

namespace BravaTia.Shared;

public static class Extensions
{
    public static ReleasedProcessModel ToReleasedProcessModel(this IReleasedProcess releasedProcess)
    {
        // HostName is read from AgentInfo, which must be non-null; ProcessId, ProcessPath and
        // Vendor are not carried over to the model.
        return new ReleasedProcessModel(releasedProcess.ProcessGuid,
            releasedProcess.ProcessName, releasedProcess.DocumentPath,
            releasedProcess.ReleaseDateTime, releasedProcess.ReleaseType,
            releasedProcess.IsResumable, releasedProcess.AgentInfo.HostName, releasedProcess.HasScreenshot);
    }

    public static HttpClient WithTimeout(this HttpClient httpClient, int timeoutSeconds)
    {
        // A null client is returned as null without error, so calls can still be chained.
        if (httpClient != null)
        {
            httpClient.Timeout = TimeSpan.FromSeconds(timeoutSeconds);
        }

        return httpClient;
    }

    /// <summary>
    /// Starts a new group whenever predicate(previous, current) is false; for example, 1,2,3,7,8
    /// with b == a + 1 gives [1,2,3] and [7,8].
    /// </summary>
    public static IEnumerable<IEnumerable<T>> GroupConsecutive<T>(this IEnumerable<T> source, Func<T, T, bool> predicate)
    {
        var temp = default(T);
        var buffer = new List<T>();
        using (var iter = source.GetEnumerator())
        {
            while (iter.MoveNext())
            {
                // A null previous element always lets the current one join the open group.
                if (buffer.Count == 0 || temp is null || predicate(temp, iter.Current))
                {
                    buffer.Add(iter.Current);
                    temp = iter.Current;
                    continue;
                }

                yield return buffer;
                // A fresh list replaces the yielded one, so groups already handed out are not
                // changed later.
                buffer = new List<T>();
                buffer.Add(iter.Current);
                temp = iter.Current;
            }
        }

        if (buffer.Count > 0)
        {
            yield return buffer;
        }
    }


    public static IEnumerable<TSource> Distinct<TSource, TKey>(
        this IEnumerable<TSource> source,
        Func<TSource, TKey> keySelector)
    {
        // Keeps the first element seen for each key, in source order; for example, a1,b1,a2 keyed
        // by letter gives a1,b1.
        HashSet<TKey> seenKeys = new HashSet<TKey>();
        foreach (TSource element in source)
        {
            if (seenKeys.Add(keySelector(element)))
            {
                yield return element;
            }
        }
    }

    public static string ToCustomString<TKey, TValue>(this IDictionary<TKey, TValue> dictionary)
    {
        if (dictionary == null)
        {
            throw new ArgumentNullException(nameof(dictionary));
        }

        // Each pair becomes {Key:k, Value:v}, joined by a comma and newline; an empty dictionary
        // yields an empty string.
        var keyValuePair = dictionary.Select(kvp => "{" + $"Key:{kvp.Key}, " + $"Value:{kvp.Value}" + "}");

        return string.Join(", \n", keyValuePair);
    }

    public static bool IsNullOrEmpty<T>(this IEnumerable<T> source)
    {
        if (source == null)
        {
            return true;
        }

        return !source.Any();
    }

    public static bool IsDefault<T>(this T value) where T : struct
    {
        return value.Equals(default(T));
    }
}
