/*
 * Numeric helpers for sample statistics and the normal distribution: spread, percentiles, percent
 * rank, a normal CDF approximation, and ways to invert the CDF. NormalQuantile inverts it with
 * piecewise rational approximations and relies on the private helpers below it for edge
 * probabilities, log-scale input and upper-tail input. InverseStandardNormal is its
 * standard-normal shortcut. InverseNormalSearch is a slower numeric alternative that integrates
 * the density step by step.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Archiving
{
    public static class Statistics
    {
        /// <summary>
        /// Population standard deviation, dividing by the count rather than count minus one; fewer
        /// than two values give 0. Example: {2, 4} has mean 3 and squared deviations summing to 2,
        /// and 2/2 = 1 gives 1. The sequence is enumerated more than once.
        /// </summary>
        public static double StandardDeviation(this IEnumerable<double> values)
        {
            double ret = 0;
            int count = values.Count();
            if (count > 1)
            {
                //Compute the Average      
                double avg = values.Average();

                //Perform the Sum of (value-avg)^2      
                double sum = values.Sum(d => (d - avg) * (d - avg));

                //Put it all together      
                ret = Math.Sqrt((sum) / count);
            }
            return ret;
        }

        /// <summary>
        /// Sorts a copy, maps a percentile in 0..1 to a 1-based position and interpolates linearly.
        /// Example: five values at 0.3 give index 2.2, so the result is the 2nd value plus 0.2 of
        /// the gap to the 3rd.
        /// </summary>
        public static double Percentile(double[] sequence, double percentile)
        {
            sequence = sequence.OrderBy(d => d).ToArray();
            int N = sequence.Length;
            // Convert percentile into the n based index
            double index = (N - 1) * percentile + 1;
            // if percentile defining point below array start then return value of first element in sorted array
            if (index == 1) return sequence[0];
            // if percentile specifies a point after end of array then return value of last element in array
            else if (index == N) return sequence[sequence.Length - 1];
            else
            {
                // truncate index to int
                int intPart = (int)index;
                // get decimal part
                double fractionPart = index - intPart;
                // Interpolate
                return sequence[intPart - 1] + fractionPart * (sequence[intPart] - sequence[intPart - 1]);
            }
        }

        /// <summary>
        /// Zero-based form of the same linear interpolation with the same results: five values at
        /// 0.3 give 1.2, so 0.8 of element 1 plus 0.2 of element 2. At percentile 1 the index lands
        /// on the last element and the maximum is returned.
        /// </summary>
        public static double Percentile(IEnumerable<double> sequence, double percentile)
        {
            var elements = sequence.ToArray();
            Array.Sort(elements);
            double realIndex = percentile * (elements.Length - 1);
            int index = (int)realIndex;
            double frac = realIndex - index;
            if (index + 1 < elements.Length)
                return (elements[index] * (1 - frac)) + (elements[index + 1] * frac);
            else
                return elements[index];// max value

        }
        /// <summary>
        /// List的百分比
        /// </summary>
        public static double PercentileRank(double value, List<double> values)
        {
            // Works on a sorted copy, so the caller's list is unchanged. A value that is absent is
            // inserted first; the rank is its first 1-based position over the count. Example: {10,
            // 20, 30} with 25 becomes {10, 20, 25, 30}, rank 3, result 75. With duplicates the
            // lowest position is used.
            values = values.OrderBy(d => d).ToList();
            if (values.IndexOf(value) == -1)
            {
                values.Add(value);
                values.Sort();
            }

            var rank = values.IndexOf(value) + 1;
            double count = values.Count;

            var percentileRank = ((rank / count) * 100);
            return percentileRank;
        }

        /// <summary>
        /// Sums the unnormalised density e^(-x²/2) from -5 in steps of delta and returns the first
        /// x where the sum exceeds p times sqrt(2π), the same as the normalised area exceeding p;
        /// for p = 0.5 this lands near 0. Area below -5 is ignored, and -5 is returned if the sum
        /// never exceeds the target.
        /// </summary>
        public static double InverseNormalSearch(double p, double delta)
        {
            double constant = 1 / Math.Sqrt(2 * Math.PI);
            double constantP = p / constant;
            double integral = 0;
            for (double x = -5; x < 5; x += delta)
            {
                integral += Math.Pow(Math.E, -0.5 * Math.Pow(x, 2)) * delta;
                if (integral > constantP)
                {
                    return x;
                }
            }

            return -5;
        }
        /// <summary>  
        /// 正态分布累积分布函数（Cumulative Distribution Function） Φ（）  
        /// </summary>  
        public static double NormalCdf(double x)
        {
            // constants  
            double a1 = 0.254829592;
            double a2 = -0.284496736;
            double a3 = 1.421413741;
            double a4 = -1.453152027;
            double a5 = 1.061405429;
            double p = 0.3275911;
            // Computes Φ(x) as 0.5(1 + erf(x/√2)), using a polynomial approximation of erf on |x|
            // and restoring the sign by symmetry. At x = 0, t = 1 and the five coefficients sum to
            // 0.999999999, so y is about 1e-9 and the result is 0.5.
            int sign = 1;
            if (x < 0)
                sign = -1;
            x = Math.Abs(x) / Math.Sqrt(2.0);
            double t = 1.0 / (1.0 + p * x);//方便下式计算 用Horner method  
            //A simple and accurate approximation to the normal distribution function  
            double y = 1.0 - ((((a5 * t + a4) * t + a3) * t + a2) * t + a1) * t * Math.Exp(-x * x);
            return 0.5 * (1.0 + sign * y);
        }

        /// <summary>
        /// Standard normal quantile for a plain lower-tail probability, e.g. 0.5 gives 0.
        /// </summary>
        public static double InverseStandardNormal(double p)
        {
            return NormalQuantile(p, 0, 1, true, false);
        }

        public static double NormalQuantile(double p, double mu, double sigma, bool lower_tail, bool log_p)
        {
            // NaN in any input comes back as NaN through the sum.
            if (double.IsNaN(mu) || double.IsNaN(sigma) || double.IsNaN(p))
                return p + mu + sigma;

            // Probabilities exactly at 0 or 1, or out of range, are answered here without the
            // approximation; e.g. lower-tail p = 0 gives negative infinity.
            if (R_Q_P01_boundaries(p, double.NegativeInfinity, double.PositiveInfinity, lower_tail, log_p, out double qn))
                return qn;

            // The sigma checks come after the boundary cases: a negative sigma gives NaN and a
            // zero sigma gives mu.
            if (sigma < 0) return double.NaN;
            if (sigma == 0) return mu;

            // p_ is the lower-tail probability on the plain scale and q is its distance from one
            // half; q chooses the branch below.
            double p_ = R_DT_qIv(p, lower_tail, log_p);
            double q = p_ - 0.5;
            double r, val;

            double[] norm_q_a = {
    3.3871328727963665,
    133.14166789178438,
    1971.5909503065513,
    13731.69376550946,
    45921.95393154987,
    67265.7709270087,
    33430.57558358813,
    2509.0809287301227
};

            double[] norm_q_b = {
    42.31333070160091,
    687.1870074920579,
    5394.196021424751,
    21213.794301586597,
    39307.89580009271,
    28729.085735721943,
    5226.495278852854
};

            double[] norm_q_c = {
    1.4234371107496835,
    4.630337846156546,
    5.769497221460691,
    3.6478483247632045,
    1.2704582524523684,
    0.2417807251774506,
    0.022723844989269184,
    0.0007745450142783414
};

            double[] norm_q_d = {
    2.053191626637759,
    1.6763848301838038,
    0.6897673349851,
    0.14810397642748008,
    0.015198666563616457,
    0.0005475938084995345,
    1.0507500716444169e-09
};

            double[] norm_q_e = {
    6.657904643501103,
    5.463784911164114,
    1.7848265399172913,
    0.29656057182850487,
    0.026532189526576124,
    0.0012426609473880784,
    2.7115555687434876e-05,
    2.0103343992922881e-07
};

            double[] norm_q_f = {
    0.599832206555888,
    0.1369298809227358,
    0.014875361290850615,
    0.0007868691311456133,
    1.8463183175100548e-05,
    1.421511758316446e-07,
    2.0442631033899397e-15
};

            // Central region: |q| ≤ 0.425 covers p from 0.075 to 0.925, and 0.180625 is 0.425
            // squared, so r runs from 0 to 0.180625. Example: p = 0.5 gives q = 0 and val = 0, so
            // the result is mu.
            if (Math.Abs(q) <= .425)
            {
                r = .180625 - q * q;
                val = q * (((((((r * norm_q_a[7] + norm_q_a[6]) * r + norm_q_a[5]) * r + norm_q_a[4]) * r + norm_q_a[3]) * r + norm_q_a[2]) * r + norm_q_a[1]) * r + norm_q_a[0]) / (((((((r * norm_q_b[6] + norm_q_b[5]) * r + norm_q_b[4]) * r + norm_q_b[3]) * r + norm_q_b[2]) * r + norm_q_b[1]) * r + norm_q_b[0]) * r + 1.0);
            }
            else
            {
                // In the tails r takes the smaller tail probability and then becomes sqrt(-log) of
                // it; on the log scale the input is used directly when it is already the log of
                // that tail, skipping an exp and log round trip.
                r = q > 0 ? R_DT_CIv(p, lower_tail, log_p) : p_;
                r = Math.Sqrt(-((log_p && ((lower_tail && q <= 0) || (!lower_tail && q > 0))) ? p : Math.Log(r)));
                // r ≤ 5 means a tail probability of at least e^-25, about 1.4e-11; smaller tails
                // use the second pair of coefficient sets.
                if (r <= 5.0)
                {
                    r += -1.6;
                    val = (((((((r * norm_q_c[7] + norm_q_c[6]) * r + norm_q_c[5]) * r + norm_q_c[4]) * r + norm_q_c[3]) * r + norm_q_c[2]) * r + norm_q_c[1]) * r + norm_q_c[0]) / (((((((r * norm_q_d[6] + norm_q_d[5]) * r + norm_q_d[4]) * r + norm_q_d[3]) * r + norm_q_d[2]) * r + norm_q_d[1]) * r + norm_q_d[0]) * r + 1.0);
                }
                else
                {
                    r += -5.0;

                    val = (((((((r * norm_q_e[7] + norm_q_e[6]) * r + norm_q_e[5]) * r + norm_q_e[4]) * r + norm_q_e[3]) * r + norm_q_e[2]) * r + norm_q_e[1]) * r + norm_q_e[0]) / (((((((r * norm_q_f[6] + norm_q_f[5]) * r + norm_q_f[4]) * r + norm_q_f[3]) * r + norm_q_f[2]) * r + norm_q_f[1]) * r + norm_q_f[0]) * r + 1.0);
                }
                // The tail formulas produce a positive value, so the lower half is mirrored by
                // sign.
                if (q < 0.0) val = -val;
            }
            return mu + sigma * val;
        }

        /// <summary>
        /// Returns true with f set when p is 0, 1 or outside the valid range, and false otherwise.
        /// _0 and _1 are the results for probability 0 and 1; on the log scale p = 0 means
        /// probability 1 and negative infinity means probability 0.
        /// </summary>
        private static bool R_Q_P01_boundaries(double p, double _0, double _1, bool lower_tail, bool log_p, out double f)
        {
            if (log_p)
            {
                if (p > 0.0)
                {
                    f = double.NaN;
                    return true;
                }
                if (p == 0.0)
                { /* upper bound*/
                    f = lower_tail ? _1 : _0;
                    return true;
                }
                if (p == double.NegativeInfinity)
                {
                    f = lower_tail ? _0 : _1;
                    return true;
                }
            }
            else
            {
                if (p < 0.0 || p > 1.0)
                {
                    f = double.NaN;
                    return true;
                }
                if (p == 0.0)
                {
                    f = lower_tail ? _0 : _1;
                    return true;
                }
                if (p == 1.0)
                { /* upper bound*/
                    f = lower_tail ? _1 : _0;
                    return true;
                }
            }
            f = double.NaN;
            return false;
        }

        /// <summary>
        /// Converts p, on either scale and for either tail, to a plain lower-tail probability;
        /// R_DT_CIv below gives the complementary upper-tail probability.
        /// </summary>
        private static double R_DT_qIv(double p, bool lower_tail, bool log_p)
        {
            return log_p ? (lower_tail ? Math.Exp(p) : -Expm1(p)) : R_D_Lval(p, lower_tail);
        }

        private static double R_DT_CIv(double p, bool lower_tail, bool log_p)
        {
            return log_p ? (lower_tail ? -Expm1(p) : Math.Exp(p)) : R_D_Cval(p, lower_tail);
        }

        private static double R_D_Lval(double p, bool lower_tail)
        {
            // 0.5 - p + 0.5 computes 1 - p.
            return lower_tail ? p : (0.5 - p + 0.5);
        }

        private static double R_D_Cval(double p, bool lower_tail)
        {
            return lower_tail ? (0.5 - p + 0.5) : p;
        }

        /// <summary>
        /// Near zero, x + x²/2 is used so small values do not lose precision to cancellation in
        /// exp(x) - 1.
        /// </summary>
        private static double Expm1(double x)
        {
            if (Math.Abs(x) < 1e-05)
                return x + 0.5 * x * x;
            else
                return Math.Exp(x) - 1.0;
        }

        /// <summary>
        /// Maps any x into the range 0 to 1; x = 0 gives 0.5 and large positive x approaches 1.
        /// </summary>
        public static double Logistic(double x)
        {
            return (1 / (1 + Math.Exp(-x)));
        }
    }
}
