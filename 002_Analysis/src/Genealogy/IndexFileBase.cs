using System;
using System.IO;
using App.Strings;

namespace Genealogy
{
	/// <summary>
	/// A base class for types that are built from a file that must exist.
	/// </summary>
	public abstract class IndexFileBase
	{
		/// <summary>
		/// Throws before any derived construction runs if the path is null or the file is absent.
		/// </summary>
		public IndexFileBase(string path)
		{
			ValidateFile(path);
		}

		public static void ValidateFile(string path)
		{
			if (path == null)
			{
				throw new NullReferenceException(StringTable.GetString276());
			}
			if (!File.Exists(path))
			{
				throw new FileNotFoundException(path);
			}
		}
	}
}
