namespace App.Utilities;

/// <summary>
/// Setters store values without range checks, so zero or negative periods and thresholds pass
/// through.
/// </summary>
public class Settings
{
	/// <summary>
	/// Must stay descending, since Metrics.FindDegreeByShared returns the first threshold below its input.
	/// After the first entry each threshold is half the one before. The array reference is readonly
	/// but its elements can still be written.
	/// </summary>
	public static readonly double[] DegreeThresholds = new double[8] { 0.475, 0.176776695, 0.088388348, 0.044194174, 0.022097087, 0.011048543, 0.005524272, 0.002762136 };

	/// <summary>
	/// Ascending; from index 3 each entry adds the DegreeThresholds entry two places back, e.g.
	/// 0.6464466 + 0.176776695 = 0.8232233. Metrics.FindDegreeByOverlap never compares index 0.
	/// </summary>
	public static readonly double[] OverlapThresholds = new double[9] { 0.0, 0.365, 0.6464466, 0.8232233, 0.9116117, 0.9558058, 0.9779029, 0.9889515, 0.9944757 };

	private double riseThreshold = 0.004;

	private double fallThreshold = 0.008;

	private double exitThreshold = 0.008;

	private double trendFactor = 7.0;

	private double rangeFactor = 2.0;

	private double exitFactor = 3.0;

	private int longPeriod = 435;

	private int shortPeriod = 185;

	private int signalPeriod = 185;

	private int confirmBars = 2;

	private int warmupBars = 3;

	private int cooldownBars = 3;

	private bool useLongSide = false;

	private bool useShortSide = false;

	private double minimumEdge = 0.0;

	private double spreadRate = 0.00138;

	/// <summary>
	/// Metrics.SumAutosomalCentimorgans returns its own literal 3568.0, so editing this default does not
	/// change that fallback.
	/// </summary>
	private double defaultScore = 3568.0;

	private bool allowReentry = false;

	private bool verbose = false;

	private double capital = 100000.0;

	public double RiseThreshold
	{
		get
		{
			return riseThreshold;
		}
		set
		{
			riseThreshold = value;
		}
	}

	public double FallThreshold
	{
		get
		{
			return fallThreshold;
		}
		set
		{
			fallThreshold = value;
		}
	}

	public double ExitThreshold
	{
		get
		{
			return exitThreshold;
		}
		set
		{
			exitThreshold = value;
		}
	}

	public double TrendFactor
	{
		get
		{
			return trendFactor;
		}
		set
		{
			trendFactor = value;
		}
	}

	public double RangeFactor
	{
		get
		{
			return rangeFactor;
		}
		set
		{
			rangeFactor = value;
		}
	}

	public double ExitFactor
	{
		get
		{
			return exitFactor;
		}
		set
		{
			exitFactor = value;
		}
	}

	public int LongPeriod
	{
		get
		{
			return longPeriod;
		}
		set
		{
			longPeriod = value;
		}
	}

	public int ShortPeriod
	{
		get
		{
			return shortPeriod;
		}
		set
		{
			shortPeriod = value;
		}
	}

	public int SignalPeriod
	{
		get
		{
			return signalPeriod;
		}
		set
		{
			signalPeriod = value;
		}
	}

	public int ConfirmBars
	{
		get
		{
			return confirmBars;
		}
		set
		{
			confirmBars = value;
		}
	}

	public int WarmupBars
	{
		get
		{
			return warmupBars;
		}
		set
		{
			warmupBars = value;
		}
	}

	public int CooldownBars
	{
		get
		{
			return cooldownBars;
		}
		set
		{
			cooldownBars = value;
		}
	}

	public bool UseLongSide
	{
		get
		{
			return useLongSide;
		}
		set
		{
			useLongSide = value;
		}
	}

	public bool UseShortSide
	{
		get
		{
			return useShortSide;
		}
		set
		{
			useShortSide = value;
		}
	}

	public double MinimumEdge
	{
		get
		{
			return minimumEdge;
		}
		set
		{
			minimumEdge = value;
		}
	}

	public double SpreadRate
	{
		get
		{
			return spreadRate;
		}
		set
		{
			spreadRate = value;
		}
	}

	public double DefaultScore
	{
		get
		{
			return defaultScore;
		}
		set
		{
			defaultScore = value;
		}
	}

	public double Capital
	{
		get
		{
			return capital;
		}
		set
		{
			capital = value;
		}
	}

	public bool AllowReentry
	{
		get
		{
			return allowReentry;
		}
		set
		{
			allowReentry = value;
		}
	}

	public bool Verbose
	{
		get
		{
			return verbose;
		}
		set
		{
			verbose = value;
		}
	}
}
