/*
 * Holds a serializable weight for each value of an enum-like type and draws values at random in
 * proportion to those weights. A new instance, or a call to Reset, gives the first value weight 1
 * and all others 0, so it starts with one exclusive type. Probabilities divides each weight by the
 * total, and ExclusiveType returns the single positively weighted value.
 */
using Utilities;

using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;


namespace Belrino
{
    [Serializable]
    public class WeightDictionary<T> where T : struct, IConvertible
    {
        [Serializable] public class DictionaryOfTypeAndFloat : SerializableDictionary<T, float> { }

        [SerializeField] DictionaryOfTypeAndFloat weights = new DictionaryOfTypeAndFloat();


        public WeightDictionary()
        {
            Reset();
        }

        public DictionaryOfTypeAndFloat Weights => weights;

        public Dictionary<T, float> Probabilities
        {
            get
            {
                // If all weights are zero the sum is 0 and every probability becomes NaN.
                var sum = Weights.Sum(x => x.Value);
                var probabilities = Weights.Select(x => new KeyValuePair<T, float>(x.Key, x.Value / sum));
                var dictionary = probabilities.ToDictionary(x => x.Key, x => x.Value);
                return dictionary;
            }
        }

        public T ExclusiveType
        {
            get
            {
                Debug.Assert(HasExclusiveType(), "No exclusive type!");
                return Weights.First(x => x.Value > 0).Key;
            }
        }

        public T RandomizedType()
        {
            // Builds running totals. For example, weights A=1, B=0, C=3 give [1,1,4], and a draw
            // of 2.5 picks C because 4 is the first total above it. A zero weight never wins,
            // since its total equals the previous one.
            var cdf = new float[Weights.Count];
            float scale = 0;
            int i = 0;
            foreach (var weight in Weights)
            {
                scale += weight.Value;
                cdf[i++] = scale;
            }

            var value = UnityEngine.Random.value * scale;
            i = 0;
            foreach (var weight in Weights)
            {
                if (cdf[i++] > value)
                {
                    return weight.Key;
                }
            }

            Debug.Assert(false, "No type found!");
            return new T();
        }

        public void Reset()
        {
            var values = EnumUtil.GetValues<T>().ToArray();
            foreach (var type in values)
            {
                Weights[type] = 0;
            }

            Weights[values.First()] = 1;
        }

        public bool HasExclusiveType()
        {
            var numOfPositiveWeights = Weights.Count(x => x.Value > 0);
            return numOfPositiveWeights == 1;
        }
    }
}
