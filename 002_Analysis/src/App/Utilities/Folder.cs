/*
 * Groups a list of Series, a list of FileRecord segments and an integer length. Both lists start
 * empty, and each property stores whatever it is given.
 */
using System.Collections.Generic;

namespace App.Utilities;

public class Folder
{
	private List<Series> seriesList = new List<Series>();

	private List<FileRecord> segments = new List<FileRecord>();

	private int length;

	public List<Series> SeriesList
	{
		get
		{
			return seriesList;
		}
		set
		{
			seriesList = value;
		}
	}

	public List<FileRecord> Segments
	{
		get
		{
			return segments;
		}
		set
		{
			segments = value;
		}
	}

	public int Length
	{
		get
		{
			return length;
		}
		set
		{
			length = value;
		}
	}
}
