/*
 * Holds one record's name, weight, depth and ratio plus a list of Measurement items, as plain
 * get/set properties with no checks. Items starts as an empty list, but its setter accepts any
 * value.
 */
using System.Collections.Generic;

namespace App.Utilities;

public class FileRecord
{
	private string name;

	private double weight;

	private int depth;

	private List<Measurement> items = new List<Measurement>();

	private double ratio;

	public string Name
	{
		get
		{
			return name;
		}
		set
		{
			name = value;
		}
	}

	public double Weight
	{
		get
		{
			return weight;
		}
		set
		{
			weight = value;
		}
	}

	public int Depth
	{
		get
		{
			return depth;
		}
		set
		{
			depth = value;
		}
	}

	public List<Measurement> Items
	{
		get
		{
			return items;
		}
		set
		{
			items = value;
		}
	}

	public double Ratio
	{
		get
		{
			return ratio;
		}
		set
		{
			ratio = value;
		}
	}
}
