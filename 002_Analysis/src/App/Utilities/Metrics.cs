/*
 * Static helpers for weighted scores, fractions and ratios, for threshold lookups against the
 * tables in Settings, for summing per-key Centimorgans spans over Record lists, and for fixed-size
 * chunk bounds over a list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Analysis;

namespace App.Utilities;

public static class Metrics
{
	/// <summary>
	/// For example, first 4, second 2, divisor 2 and offset 1 give (1 + 1) / 2 + 1 = 2.
	/// </summary>
	public static double BlendedScore(double first, double second, double divisor, double offset)
	{
		return (0.25 * first + 0.5 * second) / divisor + offset;
	}

	public static double ResidualFraction(double value, double total, double extra)
	{
		return 1.0 - (value + 4.0 * extra) / total;
	}

	public static double Ratio(double numerator, double denominator)
	{
		return numerator / denominator;
	}

	/// <summary>
	/// Returns the index of the first DegreeThresholds entry below value, so 0.1 gives 2. A value
	/// at or under 0.002762136 returns -1.
	/// </summary>
	public static int FindDegreeByShared(double value)
	{
		for (int i = 0; i < Settings.DegreeThresholds.Length; i++)
		{
			if (value > Settings.DegreeThresholds[i])
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Starts at index 1, so 0.5 gives 2 because 0.5 &lt; 0.6464466. A value at or above 0.9944757
	/// returns -1.
	/// </summary>
	public static int FindDegreeByOverlap(double value)
	{
		for (int i = 1; i < Settings.OverlapThresholds.Length; i++)
		{
			if (value < Settings.OverlapThresholds[i])
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Keys outside 1 to 22 are dropped. Each group adds its last-minus-first Centimorgans, ordered by
	/// PositionNumber, only when positive. Null, empty or no rise returns 3568.0.
	/// </summary>
	public static double SumAutosomalCentimorgans(List<Record> records)
	{
		if (records == null || records.Count == 0)
		{
			return 3568.0;
		}
		List<IGrouping<int, Record>> list = (from q in records
			where (int)q.Column > 0 && (int)q.Column <= 22
			group q by (int)q.Column).ToList();
		double num = 0.0;
		foreach (IGrouping<int, Record> item in list)
		{
			List<Record> list2 = item.OrderBy((Record q) => q.PositionNumber).ToList();
			if (list2.Count > 0)
			{
				Record first = list2.First();
				double num2 = list2.Last().Centimorgans - first.Centimorgans;
				if (num2 > 0.0)
				{
					num += num2;
				}
			}
		}
		if (!(num > 0.0))
		{
			return 3568.0;
		}
		return num;
	}

	/// <summary>
	/// Ends are inclusive, so 130 events with chunkSize 64 give 0-63, 64-127 and 128-129. An empty
	/// list returns two empty lists.
	/// </summary>
	public static (List<int> StartIndexes, List<int> EndIndexes) BuildChunkBounds(List<Record> events, int chunkSize = 64)
	{
		List<int> list = new List<int>();
		List<int> list2 = new List<int>();
		for (int i = 0; i < events.Count; i += chunkSize)
		{
			list.Add(i);
			list2.Add(Math.Min(i + chunkSize - 1, events.Count - 1));
		}
		return (StartIndexes: list, EndIndexes: list2);
	}
}
