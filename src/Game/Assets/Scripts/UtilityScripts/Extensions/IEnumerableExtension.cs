using Smooth.Pools;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class IEnumerableExtension {

    /// <summary>
    /// Lazy: nothing is logged until the result is enumerated, and each enumeration logs every
    /// element again.
    /// </summary>
    public static IEnumerable<T> Log<T>(this IEnumerable<T> source) {

        return source.Do(t => {

            Debug.Log(t);
        });
    }

    //Operator yields T for each element of source and applies onNext on T
    public static IEnumerable<T> Do<T>(this IEnumerable<T> source, Action<T> onNext) {

        return source.Select(t => {

            onNext(t);

            return t;
        });
    }

    /// <summary>
    /// Keeps the elements for which predicate is false.
    /// </summary>
    public static IEnumerable<T> WhereNot<T>(this IEnumerable<T> source, Func<T, bool> predicate) {

        return source.Where(t => {

            return !predicate(t);
        });
    }

    /// <summary>
    /// Stops at the shorter sequence, so the extra elements of the longer one are never read.
    /// </summary>
    public static IEnumerable<TResult> Zip<T1, T2, TResult>(this IEnumerable<T1> source, IEnumerable<T2> other, Func<T1, T2, TResult> zipper) {

        using(var e1 = source.GetEnumerator()) {

            using(var e2 = other.GetEnumerator()) {

                while(e1.MoveNext() && e2.MoveNext()) {

                    yield return zipper(e1.Current, e2.Current);
                }
            }
        }
    }

    /// <summary>
    /// Stops as soon as any of the three sequences runs out.
    /// </summary>
    public static IEnumerable<TResult> Zip<T1, T2, T3, TResult>(this IEnumerable<T1> source, IEnumerable<T2> other1, IEnumerable<T3> other2, Func<T1, T2, T3, TResult> zipper) {

        using(var e1 = source.GetEnumerator()) {

            using(var e2 = other1.GetEnumerator()) {

                using(var e3 = other2.GetEnumerator()) {

                    while(e1.MoveNext() && e2.MoveNext() && e3.MoveNext()) {

                        yield return zipper(e1.Current, e2.Current, e3.Current);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Starts from default(TAccumulate) and does not yield it, so the output has as many items as
    /// source.
    /// </summary>
    public static IEnumerable<TAccumulate> Scan<TSource, TAccumulate>(this IEnumerable<TSource> source, Func<TAccumulate, TSource, TAccumulate> func) {

        TAccumulate state = default(TAccumulate);

        foreach(TSource item in source) {

            state = func(state, item);

            yield return state;
        }
    }

    /// <summary>
    /// Yields the seed first, so the output has one more item than source. With seed 0, sum and
    /// 1,2,3 it gives 0,1,3,6.
    /// </summary>
    public static IEnumerable<TAccumulate> Scan<TSource, TAccumulate>(this IEnumerable<TSource> source, TAccumulate seed, Func<TAccumulate, TSource, TAccumulate> func) {

        TAccumulate state = seed;

        yield return state;

        foreach(TSource item in source) {

            state = func(state, item);

            yield return state;
        }
    }

    public static IEnumerable<T> Tail<T>(this IEnumerable<T> source) {

        return source.Skip(1);
    }

    /// <summary>
    /// Separators go only between items. For a,b,c it yields a,sep,b,sep,c, and for zero or one
    /// item it yields no separator.
    /// </summary>
    public static IEnumerable<T> Intersperse<T>(this IEnumerable<T> source, T separator) {

        bool first = true;

        foreach(T item in source) {

            if(first)
                first = false;
            else
                yield return separator;

            yield return item;
        }
    }

    /// <summary>
    /// Stops at the first match, so the rest of source is not enumerated.
    /// </summary>
    public static Maybe<T> Find<T>(this IEnumerable<T> source, Func<T, bool> predicate) {

        foreach(var item in source) {

            if(predicate(item)) {

                return Maybe.Just(item);
            }
        }

        return Maybe.Nothing;
    }

    /// <summary>
    /// Enumerates source twice, once for Count and once for Last.
    /// </summary>
    public static Maybe<T> FindLast<T>(this IEnumerable<T> source) {

        return source.Count() > 0 ? Maybe.Just(source.Last()) : Maybe.Nothing;
    }

    public static IEnumerable<T> FilterMaybe<T>(this IEnumerable<Maybe<T>> source) {

        return source.Where(x => x.HasValue).Select(x => x.Value);
    }

    //Knuth Shuffle (http://en.wikipedia.org/wiki/Knuth_shuffle)
    public static IEnumerable<T> ShuffleEnumerable<T>(this IEnumerable<T> source) {

        // Source is copied once, on the first MoveNext, so later changes to it are not seen.
        var buffer = source.ToList();

        for(int i = 0; i < buffer.Count; ++i) {

            // Range with int bounds excludes the max, so j is in [i, Count).
            var j = UnityEngine.Random.Range(i, buffer.Count);

            yield return buffer[j];

            // Moves the unpicked element at i into the slot just taken. Slot i is never read
            // again, so it needs no write.
            buffer[j] = buffer[i];
        }
    }

    public static IEnumerable<Utility.Tuple<Tile, List<Tile>>> FilledCircles(this IEnumerable<Tile> tiles, int radius) {

        if(tiles.Count() > 0) {

            // The same list is yielded for every tile and cleared before the next one, so callers
            // must copy it before advancing.
            var area = ListPool<Tile>.Instance.Borrow();

            var island = tiles.First().island;

            foreach(var tile in tiles) {

                area.Clear();

                IslandGetters.GetFilledCircle(island, area, tile.x, tile.y, radius);

                yield return Utility.Tuple.Create(tile, area);
            }

            // The list goes back to the pool only when the enumeration runs to the end.
            ListPool<Tile>.Instance.Release(area);
        }
    }
	
    /*
     * Partitions the enumerable to pairs of elements and then applies
     * the selector function on the elements of each pair. 
     * For example, Select2 returns a list of the sizes of the 
     * intervals between the points in the listOfNumbers variable.
     * 
     * var listOfNumbers = new List<int>() ( 1, 8, 12, 32 );
     * var intervals = listOfNumbers.Select2(( x, y ) => y - x );
     */
    public static IEnumerable<TResult> Select2<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, TSource, TResult> selector) {

        // Enumerates source twice. n elements give n-1 results, so 1,8,12,32 gives 7,4,20.
        return source.Zip(source.Skip(1), selector);
    }

    /*
     * Partitions the enumerable to triplets of elements and then applies
     * the selector function on the elements of each triplet. This function
     * is similar to the Select2 one.
     */
    public static IEnumerable<TResult> Select3<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, TSource, TSource, TResult> selector) {

        // Enumerates source three times. n elements give n-2 results.
        return source.Zip(source.Skip(1), source.Skip(2), selector);
    }

    /*
     * Skips the specified number of elements from the end of the collection.
     */
    public static IEnumerable<T> SkipLast<T>(this IEnumerable<T> source, Int32 count) {

        var enumerator = source.GetEnumerator();
        // The queue holds at most count+1 items. An item is released only once count newer items
        // sit behind it, so a count of 0 passes everything through.
        var queue = new Queue<T>(count + 1);

        while(enumerator.MoveNext()) {

            queue.Enqueue(enumerator.Current);

            if (queue.Count > count)
                yield return queue.Dequeue();
        }
    }

    /*
     * Repeated calls to the Repeat function shall split the collection
     * into smaller collections of the specified size.
     * 
     * Example:
     * var list = new List<int>( 0, 1, 2, 3, 4, 5 );
     * var groups = list.Group( 2 );
     * 
     * Result: { (0,1), (2,3), (4,5) }
     */
    public static IEnumerable<IEnumerable<T>> Group<T>(this IEnumerable<T> source, 
        Int32 size) {

        // Each inner group reads from this shared enumerator, so groups must be enumerated fully
        // and in order before the next is requested.
        var e = source.GetEnumerator();

        while(e.MoveNext()) {

            yield return e.Repeat(size);
        }
    }

    /*
     * Similar to the Group function splits the collections  into smaller
     * collections of the specified size, the Chain function differs in the fact
     * that the smaller collections have overlapping sets of elements.
     * 
     * Thus the Chain function can be used in cases in which it is required
     * to access last / next elements (for example when checking for
     * "turns" in a trajectory).
     * 
     * Example:
     * var list = new List<int>( 0, 1, 2, 3, 4, 5 );
     * var groups = list.Chain( 2 );
     * 
     * Result: { (0,1), (1,2), (2,3), (3,4), (4,5) }
     */
    public static IEnumerable<IEnumerable<T>> Chain<T>(this IEnumerable<T> source, 
        Int32 bufferSize) {

        // Source is enumerated twice, here and by Count below.
        var e = source.GetEnumerator();

        var i = 0;
        var count = source.Count();

        if(!e.MoveNext())
            yield break;

        do {

            // Consecutive chunks share one element, so i moves by bufferSize-1. For 0..5 with size
            // 3: (0,1,2), (2,3,4), (4,5). A bufferSize of 1 never moves i, and the loop does not
            // end.
            i += bufferSize - 1;

            yield return e.ChainRepeat(bufferSize);
        } while(i + 1 < count);
    }

    /* 
     * Only called from Group above.
     */
    static IEnumerable<T> Repeat<T>(this IEnumerator<T> e, Int32 n) {

        // Current is yielded first because the outer MoveNext has already advanced. The ++i test
        // comes before MoveNext, so a full group leaves the next element for the outer loop.
        var i = 0;

        do {

            yield return e.Current;
        } while(++i < n && e.MoveNext());
    }

    /* 
     * Only called from Chain above.
     */
    static IEnumerable<T> ChainRepeat<T>(this IEnumerator<T> e, Int32 n) {

        var i = 0;

        while(true) {

            yield return e.Current;

            // Breaking before MoveNext leaves the chunk's last element as Current, and the next
            // chunk starts with it.
            if(++i >= n)
                break;

            if(!e.MoveNext())
                break;
        }
    }

    public static bool IsEmpty<T>(this IEnumerable<T> source) {

        // Stops at the first element, so long or endless sources are not fully read.
        return !source.Any(_ => true);
    }

    /// <summary>
    /// onCompleted runs only if the consumer enumerates to the end, not if it stops early.
    /// </summary>
    public static IEnumerable<T> Do<T>(this IEnumerable<T> source, 
        Action<T> onNext, 
        Action onCompleted) {

        var e = source.GetEnumerator();

        while(e.MoveNext()) {

            onNext(e.Current);

            yield return e.Current;
        }

        onCompleted();
    }
}
