/*
 * List helpers for in-place reversal, reversed copies, capacity reservation, and removing and
 * returning elements by index, from the end or at random. Two coroutines spread a per-element
 * action over a given time span. They run the first element at once. Each later frame they add
 * GameTime.deltaTime to a timer and process as many elements as whole intervals have passed, so a
 * slow frame catches up on several elements at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class ListExtension {

    public static void Reverse_NoAlloc<T>(this IList<T> list) {

        var count = list.Count;
        // Swaps pairs from both ends toward the middle; with 5 elements it swaps 0 with 4 and 1
        // with 3, and the centre stays in place.
        var halfCount = count / 2;

        for(int i = 0; i < halfCount; i++) {

            var otherIndex = count - i - 1;
            var tmp = list[i];

            list[i] = list[otherIndex];
            list[otherIndex] = tmp;
        }
    }

    public static List<T> CopyReverse<T>(this List<T> list) {

        var newList = Memory.NewList<T>(list.Count);

        for(int i = list.Count -1; i >= 0; --i)
            newList.Add(list[i]);

        return newList;
    }

    public static void CopyReverse<T>(this List<T> list, List<T> to) {

        // Appends after the existing contents of to; reserving once up front keeps the loop from
        // resizing repeatedly.
        to.Reserve(list.Count);

        for(int i = list.Count -1; i >= 0; --i)
            to.Add(list[i]);
	}
	
    public static void Reserve<T>(this List<T> list, Int32 count) {

        // count is extra room beyond the current Count, not a total, so a list of 10 with
        // Reserve(5) ensures capacity 15; capacity only grows.
        var expectedCount = list.Count + count;

        if(list.Capacity < expectedCount)
            list.Capacity = expectedCount;
    }

    public static void RemoveLast<T>(this IList<T> list) {

        // On an empty List<T> this index is -1 and RemoveAt throws.
        var index = list.Count - 1;

        list.RemoveAt(index);
    }

    public static T TakeAt<T>(this IList<T> list, Int32 index) {

        var element = list[index];

        list.RemoveAt(index);

        return element;
    }

    public static T TakeLast<T>(this IList<T> list) {

        var index = list.Count - 1;
        var element = list[index];

        list.RemoveAt(index);

        return element;
    }

    public static T TakeRandom<T>(this IList<T> list) {

        // With int arguments Random.Range excludes the upper bound, so the index falls in
        // 0..Count-1.
        var index = UnityEngine.Random.Range(0, list.Count);
        var element = list[index];

        list.RemoveAt(index);

        return element;
    }

    public static Maybe<T> RandomElement<T>(this IList<T> list) {

        // Leaves the list unchanged, unlike TakeRandom, and an empty list yields Nothing instead
        // of an exception.
        return list.Count == 0 ? Maybe.Nothing : Maybe.Just(list[UnityEngine.Random.Range(0, list.Count)]);
    }

    public static T Last<T>(this IList<T> list) {

        return list[list.Count - 1];
    }

    public static IEnumerator IterateOverTime<T>(this List<T> list, TimeSpan timeSpan, Action<T> action) {

        // Per-element interval: 2 seconds over 4 elements gives 0.5 s each.
        var intervalAsTimeSpan = list.Count > 0 ? TimeSpan.FromSeconds(timeSpan.TotalSeconds / list.Count) : TimeSpan.Zero;

        if(list.Count > 0) {

            // The first element runs on the coroutine's first step, with no wait.
            action(list[0]);

            float timer = 0.0f;
            float interval = (Single)intervalAsTimeSpan.TotalSeconds;
            int indexStart = 1;

            while(indexStart < list.Count) {

                timer += GameTime.deltaTime;

                int numElementsLeft = list.Count - indexStart;
                // Counts whole intervals elapsed, so interval 0.5 with timer 1.2 gives 2. A zero
                // interval, from a zero time span, runs every remaining element in this frame.
                int numIterationsAssumed = interval > 0.0f ? Mathf.FloorToInt(timer / interval) : numElementsLeft;
                int numIterationsClamped = Mathf.Min(numIterationsAssumed, numElementsLeft);

                int indexCount = 0;
                while(indexCount < numIterationsClamped) {

                    action(list[indexStart + indexCount]);
                    
                    indexCount++;
                }

                if(indexCount > 0) {

                    // Resets to zero instead of subtracting the intervals used, so in the example
                    // above the leftover 0.2 s is not carried into the next batch.
                    timer = 0.0f;

                    indexStart += indexCount;
                }

                // Waits one frame whether or not anything ran, so batches are at least a frame
                // apart.
                yield return null;
            }
        }
    }

    /// <summary>
    /// Same pacing as the overload above, but action builds a routine from the per-element interval
    /// and each routine is yielded as a nested coroutine, running to completion before the next
    /// element; time spent inside them is not added to the timer.
    /// </summary>
    public static IEnumerator IterateOverTime<T>(this List<T> list, MonoBehaviour monoBehaviour, TimeSpan timeSpan, Func<TimeSpan, T, IEnumerator> action) {

        var intervalAsTimeSpan = list.Count > 0 ? TimeSpan.FromSeconds(timeSpan.TotalSeconds / list.Count) : TimeSpan.Zero;

        if(list.Count > 0) {

            // The first element's routine finishes before any pacing begins.
            yield return action(intervalAsTimeSpan, list[0]);

            float timer = 0.0f;
            float interval = (Single)intervalAsTimeSpan.TotalSeconds;
            int indexStart = 1;

            while(indexStart < list.Count) {

                timer += GameTime.deltaTime;

                int numElementsLeft = list.Count - indexStart;
                int numIterationsAssumed = interval > 0.0f ? Mathf.FloorToInt(timer / interval) : numElementsLeft;
                int numIterationsClamped = Mathf.Min(numIterationsAssumed, numElementsLeft);

                int indexCount = 0;
                while(indexCount < numIterationsClamped) {

                    yield return action(intervalAsTimeSpan, list[indexStart + indexCount]);

                    indexCount++;
                }

                if(indexCount > 0) {

                    timer = 0.0f;

                    indexStart += indexCount;
                }

                yield return null;
            }
        }
    }
}
