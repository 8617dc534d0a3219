/*
 * Holds one series: two identifiers, a percentage, integer start, rate and end values, a long
 * timestamp, a count, open, high, low and close prices, an index and three Measurement lists.
 * Every member is a plain property with no validation and no link to the others. Keeping High at
 * or above Low, or moving items between the lists, is left to callers.
 */
using System;
using System.Collections.Generic;

namespace App.Utilities;

public class Series
{
	private string id;

	private string code;

	private double percentage;

	private int start;

	private int rate;

	private int end;

	private long timestamp;

	private int count;

	private double open;

	private double high;

	private double low;

	private double close;

	/// <summary>
	/// Index starts at -1, unlike the other numeric fields, which default to 0.
	/// </summary>
	private int index = -1;

	/// <summary>
	/// Ticks, Pending and ClosedTicks each start as a separate empty list. Their setters can
	/// replace them with shared lists or null.
	/// </summary>
	private List<Measurement> ticks = new List<Measurement>();

	private List<Measurement> pending = new List<Measurement>();

	private List<Measurement> closedTicks = new List<Measurement>();

	public string Id
	{
		get
		{
			return id;
		}
		set
		{
			id = value;
		}
	}

	public string Code
	{
		get
		{
			return code;
		}
		set
		{
			code = value;
		}
	}

	public double Percentage
	{
		get
		{
			return percentage;
		}
		set
		{
			percentage = value;
		}
	}

	public int Start
	{
		get
		{
			return start;
		}
		set
		{
			start = value;
		}
	}

	public int Rate
	{
		get
		{
			return rate;
		}
		set
		{
			rate = value;
		}
	}

	public int End
	{
		get
		{
			return end;
		}
		set
		{
			end = value;
		}
	}

	public long Timestamp
	{
		get
		{
			return timestamp;
		}
		set
		{
			timestamp = value;
		}
	}

	public int Count
	{
		get
		{
			return count;
		}
		set
		{
			count = value;
		}
	}

	public double Open
	{
		get
		{
			return open;
		}
		set
		{
			open = value;
		}
	}

	public double High
	{
		get
		{
			return high;
		}
		set
		{
			high = value;
		}
	}

	public double Low
	{
		get
		{
			return low;
		}
		set
		{
			low = value;
		}
	}

	public double Close
	{
		get
		{
			return close;
		}
		set
		{
			close = value;
		}
	}

	public int Index
	{
		get
		{
			return index;
		}
		set
		{
			index = value;
		}
	}

	public List<Measurement> Ticks
	{
		get
		{
			return ticks;
		}
		set
		{
			ticks = value;
		}
	}

	public List<Measurement> Pending
	{
		get
		{
			return pending;
		}
		set
		{
			pending = value;
		}
	}

	public List<Measurement> ClosedTicks
	{
		get
		{
			return closedTicks;
		}
		set
		{
			closedTicks = value;
		}
	}
}
