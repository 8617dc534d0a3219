/*
 * Holds one entry with a symbol, a Column slot, integer start and end times, quantity, leverage,
 * entry and exit prices and an open flag, serialized with Newtonsoft.Json.
 */
using Analysis;
using Newtonsoft.Json;

namespace App.Utilities;

public class Measurement
{
	private string symbol;

	private Column slot;

	private int startTime;

	private int endTime;

	private string note;

	private string comment;

	private int quantity;

	private int leverage;

	private double entryPrice;

	private double exitPrice;

	private bool isOpen;

	/// <summary>
	/// With NullValueHandling.Ignore, Newtonsoft.Json leaves Symbol out of the output when it is
	/// null. Note and Comment carry the same setting.
	/// </summary>
	[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
	public string Symbol
	{
		get
		{
			return symbol;
		}
		set
		{
			symbol = value;
		}
	}

	public Column Slot
	{
		get
		{
			return slot;
		}
		set
		{
			slot = value;
		}
	}

	public int StartTime
	{
		get
		{
			return startTime;
		}
		set
		{
			startTime = value;
		}
	}

	public int EndTime
	{
		get
		{
			return endTime;
		}
		set
		{
			endTime = value;
		}
	}

	[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
	public string Note
	{
		get
		{
			return note;
		}
		set
		{
			note = value;
		}
	}

	[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
	public string Comment
	{
		get
		{
			return comment;
		}
		set
		{
			comment = value;
		}
	}

	public int Quantity
	{
		get
		{
			return quantity;
		}
		set
		{
			quantity = value;
		}
	}

	public int Leverage
	{
		get
		{
			return leverage;
		}
		set
		{
			leverage = value;
		}
	}

	public double EntryPrice
	{
		get
		{
			return entryPrice;
		}
		set
		{
			entryPrice = value;
		}
	}

	public double ExitPrice
	{
		get
		{
			return exitPrice;
		}
		set
		{
			exitPrice = value;
		}
	}

	public bool IsOpen
	{
		get
		{
			return isOpen;
		}
		set
		{
			isOpen = value;
		}
	}

	/// <summary>
	/// Divides the time difference by one million, so StartTime 1000000 and EndTime 3500000 give
	/// 2.5. The subtraction is done in int before the cast to double, and JsonIgnore keeps the
	/// value out of serialized output.
	/// </summary>
	[JsonIgnore]
	public double DurationMs => (double)(EndTime - StartTime) / 1000000.0;

	/// <summary>
	/// Sets the three ignorable strings to null, so a fresh instance serializes without them.
	/// </summary>
	public Measurement()
	{
		Symbol = null;
		Note = null;
		Comment = null;
	}
}
