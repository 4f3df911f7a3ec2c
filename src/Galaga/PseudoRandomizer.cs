/*
 * Draws random integers from 0 to maxValue - 1, and a value cannot come back within the next
 * nonRepeatingFor draws. Each draw first returns the oldest picked value to the pool once the
 * queue holds more than nonRepeatingFor values. It then removes a random value from the pool and
 * queues it. For example, with maxValue 5 and nonRepeatingFor 2, a value drawn at draw 1 goes back
 * to the pool before draw 4.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pelsara.Galaga
{
    public class PseudoRandomizer
    {
        private int maxValue;
        private int nonRepeatingFor;
        private List<int> valuePool = new List<int>();
        private Queue<int>valuesPicked = new Queue<int>();

        public PseudoRandomizer(int maxValue, int nonRepeatingFor)
        {
            this.maxValue = maxValue;
            this.nonRepeatingFor = nonRepeatingFor;

            CheckConstructorArguments();

            CreateValuesInPool();
        }

        private void CheckConstructorArguments()
        {
            // This check keeps the pool from running empty. Before each pick the pool holds at
            // least maxValue - nonRepeatingFor values, which is at least one.
            if(nonRepeatingFor >= maxValue)
            {
                throw new ArgumentException("Argument 'nonRepeatingFor' cannot be equal or greater than the number of elements the randomizer can pick from");
            }

            if(maxValue > 1000)
            {
                Debug.LogWarning("PseudoRandomizer is not optimized for using big range of values");
            }
        }

        private void CreateValuesInPool()
        {
            for (int i = 0; i < maxValue; i++)
            {
                valuePool.Add(i);
            }
        }

        public int GetRandomValue()
        {
            CheckAndReturnValueToPool();

            return GetValueFromPool();
        }

        private void CheckAndReturnValueToPool()
        {
            if(valuesPicked.Count > nonRepeatingFor)
            {
                int value = valuesPicked.Dequeue();

                valuePool.Add(value);
            }
        }

        private int GetValueFromPool()
        {
            // UnityEngine.Random.Range with int arguments excludes the upper bound, so the index
            // always lies inside the list.
            int pick = valuePool[UnityEngine.Random.Range(0, valuePool.Count)];

            valuePool.Remove(pick);
            valuesPicked.Enqueue(pick);

            return pick;
        }
    }
}
