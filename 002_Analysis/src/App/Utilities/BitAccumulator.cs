/*
 * Keeps three unsigned running sums that Accumulate advances together, and CountZ reports how many
 * bits of ZSum are set by testing the low bit and shifting right until nothing is left, at most 64
 * rounds.
 */
namespace App.Utilities
{
    public class BitAccumulator
    {
        public ulong WeightSum;
        public ulong XSum;
        public ulong ZSum;

        public BitAccumulator()
        {
            WeightSum = 0;
            this.XSum = 0;
            this.ZSum = 0;
        }

        public void Accumulate(ulong weight, ulong x, ulong z)
        {
            WeightSum = WeightSum + weight;
            this.XSum = this.XSum + x;
            this.ZSum = this.ZSum + z;
        }

        public int CountZ()
        {
            return CountBits(ZSum);
        }

        private int CountBits(ulong value)
        {
            int count = 0;
            while (value != 0)
            {
                count = count + (int)(value & 1);
                value >>= 1;
            }

            return count;
        }


    }
}
