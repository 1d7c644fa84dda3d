/*
 * Picks one entry from the serialized prize list at random, with each entry's chance proportional
 * to its weight.
 */
using UnityEngine;
using System;

public class GatchaHelper : MonoBehaviour
{
    public enum ePrizeType
    {
        None,
        Character,
        Coin,
        Shield
    }

    [Serializable]
    public struct Prize
    {
        public ePrizeType type;
        public int amount;
        public float weight;

        public static Prize None { get { return new Prize { type = ePrizeType.None, amount = 0 }; } }
    }

    [SerializeField] private Prize[] prizes;

    public Prize GetPrize()
    {
        float totalWeight = 0;
        for (int i = 0; i < this.prizes.Length; i++)
        {
            totalWeight += this.prizes[i].weight;
        }

        // Example: weights 1 and 3 give a total of 4; a roll of 2.5 passes the first running sum
        // (1) and stops at the second (4), picking the second prize. A zero-weight entry wins only
        // if the roll lands exactly on its running sum.
        float weight = UnityEngine.Random.Range(0, totalWeight);

        float current = 0;
        for (int i = 0; i < this.prizes.Length; i++)
        {
            current += this.prizes[i].weight;

            if (weight <= current)
            {
                return this.prizes[i];
            }
        }

        // Reached when no running sum reaches the roll, for example with an empty prizes array,
        // where the total is 0 and the loop never runs.
        throw new ArithmeticException("GatchaHelper.GetPrize: could not find a prize with with weights; current = " + current + ", weight = " + weight + ", totalWeight = " + totalWeight);
    }
}
