/*
 * Indexes the variant records of each reader base path by a chromosome-and-start key and by name;
 * later duplicates replace earlier ones.
 */
using System.Collections.Generic;
using Index;

namespace Genealogy
{
	public class VariantIndex
	{
		private Dictionary<long, IndexRecord> recordsByKey;
		private Dictionary<string, IndexRecord> recordsByName;

		/// <summary>
		/// The chromosome fills the high 32 bits; the uint cast keeps a negative start from
		/// sign-extending over them.
		/// </summary>
		private static long CombineKey(int chromosome, int start)
		{
			return (long)chromosome << 32 | (uint)start;
		}

		public VariantIndex(IEnumerable<string> paths)
		{
			recordsByKey = new Dictionary<long, IndexRecord>();
			recordsByName = new Dictionary<string, IndexRecord>();
			foreach (string path in paths)
			{
				BinaryGenotypeReader reader = new BinaryGenotypeReader(path);
				foreach (IndexRecord record in reader.GetVariants().Records)
				{
					recordsByKey[CombineKey(record.Chromosome, record.Start)] = record;
					recordsByName[record.Key] = record;
				}
			}
		}
	}
}
