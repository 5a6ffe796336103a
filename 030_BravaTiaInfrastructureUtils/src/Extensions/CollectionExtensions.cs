/*
 * Supplies LINQ-style helpers: splitting a sequence into runs of neighbouring elements, keeping
 * the first element per key, and an emptiness check that uses a count when one is available. The
 * two iterators run lazily, so their null checks throw only once enumeration starts.
 */
namespace BravaTia.Infrastructure.Utils.Extensions;

public static class CollectionExtensions
{
    public static IEnumerable<IEnumerable<T>> GroupConsecutive<T>(this IEnumerable<T> source, Func<T, T, bool> predicate)
    {
        ArgumentNullException.ThrowIfNull(source);
        ArgumentNullException.ThrowIfNull(predicate);
        
        using IEnumerator<T> enumerator = source.GetEnumerator();

        if (!enumerator.MoveNext())
        {
            yield break;
        }

        List<T> group = [enumerator.Current];

        T previous = enumerator.Current;
        
        while (enumerator.MoveNext())
        {
            T current = enumerator.Current;

            // The predicate compares each element with its immediate predecessor, not with the
            // run's first element: [1, 2, 3, 7, 8] with (a, b) => b == a + 1 yields [1, 2, 3] and
            // [7, 8].
            if (predicate(previous, current))
            {
                group.Add(current);
            }
            else
            {
                // Each run is copied to an array before the list is cleared and reused, so runs
                // already handed out stay intact.
                yield return group.ToArray();
                group.Clear();
                group.Add(current);
            }

            previous = current;
        }

        yield return group.ToArray();
    }

    public static IEnumerable<TSource> Distinct<TSource, TKey>(
        this IEnumerable<TSource> source,
        Func<TSource, TKey> keySelector,
        IEqualityComparer<TKey>? comparer = null)
    {
        ArgumentNullException.ThrowIfNull(source);
        ArgumentNullException.ThrowIfNull(keySelector);

        IEqualityComparer<TKey> keyComparer = comparer ?? EqualityComparer<TKey>.Default;
        HashSet<TKey> knownKeys = source switch
        {
            ICollection<TSource> collection => new HashSet<TKey>(collection.Count, keyComparer),
            IReadOnlyCollection<TSource> readOnlyCollection => new HashSet<TKey>(readOnlyCollection.Count, keyComparer),
            _ => new HashSet<TKey>(keyComparer)
        };

        foreach (var item in source)
        {
            // HashSet.Add returns false for a key already seen, so only the first item with each
            // key is yielded, in source order.
            if (knownKeys.Add(keySelector(item)))
            {
                yield return item;
            }
        }
    }

    public static bool IsNullOrEmpty<T>(this IEnumerable<T>? source) =>
        source switch
        {
            null => true,
            ICollection<T> collection => collection.Count == 0,
            IReadOnlyCollection<T> readOnlyCollection => readOnlyCollection.Count == 0,
            _ => !source.Any()
        };
}
