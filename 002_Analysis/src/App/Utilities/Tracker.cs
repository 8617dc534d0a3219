/*
 * Tracks one span over indexed sites: its start and end indices, the values at those ends, and
 * counts of confirmed, pending and skipped sites. Record and Accumulate buffer pending counts
 * while their count argument is positive. When count is zero or less, they fold the buffered
 * counts into the confirmed and skipped totals and move the end. Begin or StartAt opens a span,
 * Clear resets it, and IsLongEnough and Efficiency judge it.
 */
using System.Collections.Generic;

namespace App.Utilities;

public class Tracker
{
	public int StartIndex;

	public int EndIndex;

	public int AnchorIndex;

	public int ExitIndex;

	public string Tag;

	public string Label;

	public double StartValue;

	public double EndValue;

	public double BaseValue;

	public int ConfirmedCount;

	public int PendingCount;

	public int PendingSum;

	public int SkippedCount;

	public int DeferredCount;

	/// <summary>
	/// Shared by every instance. When both indices fall inside it, IsLongEnough uses these values
	/// instead of EndValue minus StartValue.
	/// </summary>
	public static List<float> Centimorgans;

	public int Kind;

	public bool IsComplete;

	public int Chromosome;

	/// <summary>
	/// Gives the same value as SiteCount(). For example, StartIndex 10, EndIndex 19 and
	/// SkippedCount 2 give 8.
	/// </summary>
	public int ActiveLength => EndIndex - StartIndex - SkippedCount + 1;

	/// <summary>
	/// EndIndex -100 sits below StartIndex -1, so a fresh tracker fails IsLongEnough and Efficiency
	/// returns 0.
	/// </summary>
	public Tracker()
	{
		StartIndex = -1;
		AnchorIndex = -1;
		StartValue = -1.0;
		ConfirmedCount = 0;
		PendingCount = 0;
		PendingSum = 0;
		SkippedCount = 0;
		DeferredCount = 0;
		ExitIndex = -1;
		EndValue = -1.0;
		EndIndex = -100;
		IsComplete = false;
	}

	public double Change()
	{
		return EndValue - StartValue;
	}

	public int SiteCount()
	{
		return EndIndex - StartIndex + 1 - SkippedCount;
	}

	public double Efficiency()
	{
		int num = SiteCount();
		if (num <= 0)
		{
			return 0.0;
		}
		return (double)ConfirmedCount / (double)num;
	}

	/// <summary>
	/// Divides ConfirmedCount + PendingCount + additional by the sites from StartIndex to index,
	/// minus skipped sites and offset. For example, 6 counts over 10 sites with limit 0.5 gives
	/// 0.6, which is true. A span of zero or fewer sites counts as exceeded.
	/// </summary>
	public bool HasExceededLimit(int additional, int offset, int index, double limit)
	{
		int num = ConfirmedCount + PendingCount + additional;
		int num2 = index - StartIndex - SkippedCount - offset;
		if (num2 <= 0)
		{
			return true;
		}
		return (double)num / (double)num2 > limit;
	}

	/// <summary>
	/// A positive count only adds to PendingCount, PendingSum and DeferredCount. Otherwise the end
	/// moves to index and pending counts become confirmed, so PendingCount 3 with ConfirmedCount 5
	/// leaves 0 and 8.
	/// </summary>
	public void Record(int index, int exitIndex, double value, int count, int sum, int skipped)
	{
		if (count <= 0)
		{
			EndIndex = index;
			ExitIndex = exitIndex;
			EndValue = value;
			ConfirmedCount += PendingCount;
			PendingCount = 0;
			PendingSum = 0;
			SkippedCount += DeferredCount + skipped;
			DeferredCount = 0;
			return;
		}
		PendingCount += count;
		PendingSum += sum;
		DeferredCount += skipped;
	}

	/// <summary>
	/// Works like Record but leaves ExitIndex and EndValue unchanged.
	/// </summary>
	public void Accumulate(int index, int count, int sum, int skipped)
	{
		if (count <= 0)
		{
			EndIndex = index;
			ConfirmedCount += PendingCount;
			PendingCount = 0;
			PendingSum = 0;
			SkippedCount += DeferredCount + skipped;
			DeferredCount = 0;
		}
		else
		{
			PendingCount += count;
			PendingSum += sum;
			DeferredCount += skipped;
		}
	}

	/// <summary>
	/// Unlike Clear, it leaves EndIndex, EndValue, ExitIndex, Tag and Label as they were.
	/// </summary>
	public void Begin(int startIndex, int anchorIndex, double startValue)
	{
		StartIndex = startIndex;
		AnchorIndex = anchorIndex;
		StartValue = startValue;
		PendingCount = 0;
		PendingSum = 0;
		ConfirmedCount = 0;
		IsComplete = false;
		SkippedCount = 0;
		DeferredCount = 0;
	}

	/// <summary>
	/// Works like Begin but keeps AnchorIndex and StartValue.
	/// </summary>
	public void StartAt(int index)
	{
		StartIndex = index;
		PendingCount = 0;
		PendingSum = 0;
		ConfirmedCount = 0;
		IsComplete = false;
		SkippedCount = 0;
		DeferredCount = 0;
	}

	public bool IsLongEnough(double minLength, int minimumSites)
	{
		if (EndIndex <= StartIndex || StartIndex < 0)
		{
			return false;
		}
		if (IsComplete)
		{
			return true;
		}
		// Counts one site fewer than SiteCount, because the +1 is absent here.
		if (EndIndex - StartIndex - SkippedCount < minimumSites)
		{
			return false;
		}
		double num = EndValue - StartValue;
		if (Centimorgans != null && EndIndex < Centimorgans.Count && StartIndex < Centimorgans.Count && StartIndex >= 0)
		{
			num = Centimorgans[EndIndex] - Centimorgans[StartIndex];
		}
		return num > minLength;
	}

	public bool IsActive()
	{
		return StartIndex >= 0;
	}

	/// <summary>
	/// BaseValue, Kind and Chromosome are left as they are.
	/// </summary>
	public void Clear()
	{
		StartIndex = -1;
		AnchorIndex = -1;
		StartValue = -1.0;
		ConfirmedCount = 0;
		PendingCount = 0;
		PendingSum = 0;
		SkippedCount = 0;
		DeferredCount = 0;
		ExitIndex = -1;
		EndValue = -1.0;
		EndIndex = -100;
		IsComplete = false;
		Tag = null;
		Label = null;
	}

	/// <summary>
	/// Copies every instance field into a new Tracker. The static Centimorgans list stays shared.
	/// </summary>
	public Tracker Clone()
	{
		return new Tracker
		{
			StartIndex = StartIndex,
			EndIndex = EndIndex,
			AnchorIndex = AnchorIndex,
			ExitIndex = ExitIndex,
			Tag = Tag,
			Label = Label,
			StartValue = StartValue,
			EndValue = EndValue,
			BaseValue = BaseValue,
			ConfirmedCount = ConfirmedCount,
			PendingCount = PendingCount,
			PendingSum = PendingSum,
			SkippedCount = SkippedCount,
			DeferredCount = DeferredCount,
			Kind = Kind,
			IsComplete = IsComplete,
			Chromosome = Chromosome
		};
	}

	public void Complete()
	{
	}
}
