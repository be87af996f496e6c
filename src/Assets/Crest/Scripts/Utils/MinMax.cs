/*
 * Draws random values from a min-max range, with the spread shaped by a curve, or picks items by
 * weighted chance. For the ranged types, a uniform 0–1 random value is passed through the curve
 * and then used to interpolate between the bounds. The default linear curve gives an even spread.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RandomBias
{
    [Serializable]
    public class Float
    {
        [SerializeField]
        private MinMaxFloat minMax;
        public AnimationCurve curve = AnimationCurve.Linear(0, 0, 1, 1);

        public float min
        {
            get { return minMax.min; }
            set { minMax.min = value; }
        }

        public float max
        {
            get { return minMax.max; }
            set { minMax.max = value; }
        }

        public float GetRandomValue()
        {
            return minMax.Lerp(curve.Evaluate(UnityEngine.Random.value));
        }
    }

    [Serializable]
    public class Int
    {
        [SerializeField]
        private MinMaxInt minMax;
        public AnimationCurve curve = AnimationCurve.Linear(0, 0, 1, 1);

        public int min
        {
            get { return minMax.min; }
            set { minMax.min = value; }
        }

        public int max
        {
            get { return minMax.max; }
            set { minMax.max = value; }
        }

        public int GetRandomValue()
        {
            // Mathf.Lerp clamps its fraction to 0–1 and RoundToInt rounds to the nearest integer.
            // With min 0, max 3 and a linear curve, the end values get half the share of the inner
            // ones: 0 comes only from fractions below 1/6.
            return Mathf.RoundToInt(Mathf.Lerp(minMax.min, minMax.max, curve.Evaluate(UnityEngine.Random.value)));
        }
    }

    [Serializable]
    public class Discrete<T>
    {
        public List<Item> items;

        public T GetRandomItem()
        {
            // Sorting reorders the serialized list in place, ascending by chance.
            items.Sort((a, b) => a.chance.CompareTo(b.chance));

            var totalChance = 0f;
            foreach (var item in items)
            {
                totalChance += item.chance;
            }

            // Example: chances 1 and 3 give a total of 4; a spinner of 0.5 returns the first item
            // and 2.5 returns the second.
            var spinner = UnityEngine.Random.Range(0f, totalChance);

            var total = 0f;

            var count = items.Count;
            for (int i = 0; i < count; ++i)
            {
                var item = items[i];
                total += item.chance;

                if (spinner < total)
                {
                    return item.item;
                }
            }

            // Reached when the list is empty, every chance is zero, or the inclusive random range
            // puts the spinner exactly on the total.
            return default(T);
        }

        [Serializable]
        public struct Item
        {
            public T item;
            public float chance;
        }
    }

    [Serializable]
    public class DiscreteInt
    {
        public List<Item> items;

        public int GetRandomItem()
        {
            // Same weighted pick as the generic version, specialised to integer items.
            items.Sort((a, b) => a.chance.CompareTo(b.chance));

            var totalChance = 0f;
            foreach (var item in items)
            {
                totalChance += item.chance;
            }

            var spinner = UnityEngine.Random.Range(0f, totalChance);

            var total = 0f;

            var count = items.Count;
            for (int i = 0; i < count; ++i)
            {
                var item = items[i];
                total += item.chance;

                if (spinner < total)
                {
                    return item.item;
                }
            }

            return default(int);
        }

        [Serializable]
        public struct Item
        {
            public int item;
            public float chance;
        }
    }
}
