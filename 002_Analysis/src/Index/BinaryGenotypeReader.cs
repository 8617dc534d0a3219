/*
 * Opens a three-file set from one base path, keeps the sample and variant indexes in memory, loads
 * the whole data file and decodes one variant's calls on demand. The constructor checks the files,
 * reads both indexes, builds the byte table and validates the data header. Find locates a variant
 * by name, decodes its block and caches the resulting Sequence.
 */
using System;
using System.IO;
using Analysis;
using App.Strings;
using Genealogy;

namespace Index
{
	/// <summary>
	/// Reads genotype calls packed two bits each, four to a byte, from a binary file.
	/// </summary>
	public class BinaryGenotypeReader : IRecordInfo
	{
		private string dataPath;
		private string variantPath;
		private string samplePath;
		private SampleIndex sampleIndex;
		private NameIndex variantIndex;
		private GenotypeCode[][] byteTable;
		private int bytesPerVariant;
		private byte[] data;
		private const byte MagicByte1 = 108;
		private const byte MagicByte2 = 27;
		private const int HeaderLength = 3;
		/// <summary>
		/// Only mode 1 gets past the constructor, so this is always true on a constructed reader.
		/// </summary>
		public readonly bool isSnpMajor;
		/// <summary>
		/// Counts the samples held in the last byte of each block. With 10 samples, remainder is 2
		/// and bytesPerVariant is 3, so the third byte yields only two codes.
		/// </summary>
		private int remainder;

		public string GetDataPath()
		{
			return dataPath;
		}

		public void SetDataPath(string value)
		{
			dataPath = value;
		}

		public string GetVariantPath()
		{
			return variantPath;
		}

		public void SetVariantPath(string value)
		{
			variantPath = value;
		}

		public string GetSamplePath()
		{
			return samplePath;
		}

		public void SetSamplePath(string value)
		{
			samplePath = value;
		}

		public int GetSampleCount()
		{
			return GetSamples().Count;
		}

		public SampleIndex GetSamples()
		{
			return sampleIndex;
		}

		public void SetSamples(SampleIndex value)
		{
			sampleIndex = value;
		}

		public NameIndex GetVariants()
		{
			return variantIndex;
		}

		public void SetVariants(NameIndex value)
		{
			variantIndex = value;
		}

		string IRecordInfo.DataPath { get => GetDataPath(); set => SetDataPath(value); }
		string IRecordInfo.VariantPath { get => GetVariantPath(); set => SetVariantPath(value); }
		string IRecordInfo.SamplePath { get => GetSamplePath(); set => SetSamplePath(value); }
		int IRecordInfo.SampleCount => GetSampleCount();
		SampleIndex IRecordInfo.Samples { get => GetSamples(); set => SetSamples(value); }
		NameIndex IRecordInfo.Variants { get => GetVariants(); set => SetVariants(value); }

		private GenotypeCache cache = new GenotypeCache();

		/// <summary>
		/// All three paths are checked before any of them is read, so a missing file fails with its
		/// path and nothing is loaded.
		/// </summary>
		public BinaryGenotypeReader(string basePath)
		{
			this.SetSamplePath(basePath + StringTable.GetString297());
			this.SetVariantPath(basePath + StringTable.GetString296());
			this.SetDataPath(basePath + StringTable.GetString298());
			int partial;
			byte second, mode;
			foreach (string path in new string[] { this.GetSamplePath(), this.GetVariantPath(), this.GetDataPath() })
			{
				if (!File.Exists(path))
				{
					throw new FileNotFoundException(path);
				}
			}
			this.SetSamples(new SampleIndex(this.GetSamplePath()));
			this.SetVariants(new NameIndex(this.GetVariantPath()));
			BuildByteTable();
			// Each block rounds up to whole bytes at four two-bit codes per byte, and Find depends
			// on this size.
			remainder = this.GetSampleCount() % 4;
			partial = remainder > 0 ? 1 : 0;
			bytesPerVariant = this.GetSampleCount() / 4 + partial;
			data = File.ReadAllBytes(this.GetDataPath());
			// The first two bytes must match the fixed magic values, and the third byte gives the
			// mode. A mode above 1 is a format error, and mode 0 is rejected as not supported.
			if (data.Length < HeaderLength)
			{
				throw new Exception(StringTable.GetString2010() + this.GetDataPath());
			}
			byte first = data[0];
			second = data[1];
			if (first != MagicByte1 || second != MagicByte2)
			{
				throw new Exception(StringTable.GetString2010() + this.GetDataPath());
			}
			mode = data[2];
			if (mode > 1)
			{
				throw new FormatException(StringTable.GetString2011());
			}
			if (mode != 1)
			{
				throw new NotImplementedException(StringTable.GetString2012());
			}
			isSnpMajor = mode != 0;
		}

		public unsafe Sequence Find(string name)
		{
			Sequence sequence;
			// A cached result returns before the index lookup. A name that is not in the variant
			// index returns null, and nothing is cached for it.
			if (cache.TryGetGenotype(name, out sequence))
			{
				return sequence;
			}
			int? index = GetVariants().IndexOf(name);
			if (index.HasValue)
			{
				int position = index.Value;
				IndexRecord record = GetVariants().Records[position];
				// The block starts at 3 + bytesPerVariant × offset, computed in long to avoid
				// overflow. For example, 3 bytes per block at offset 5 starts at byte 18. The
				// range is checked before any pointer read.
				long start64 = HeaderLength + (long)bytesPerVariant * (long)record.Offset;
				if (record.Offset < 0 || start64 + bytesPerVariant > data.Length)
				{
					throw new Exception(StringTable.GetString2010() + this.GetDataPath());
				}
				int offset = (int)start64;
				GenotypeCode[] calls = new GenotypeCode[this.GetSampleCount()];
				int filled = 0;
				fixed (byte* start = data)
				{
					byte* current = start + offset;
					// Each full byte copies all four of its codes. A partial last byte copies only
					// remainder codes and ignores its unused high bits.
					int fullBytes = bytesPerVariant;
					if (remainder > 0)
					{
						fullBytes--;
					}
					for (int i = 0; i < fullBytes; i++)
					{
						byte value = *current;
						Array.Copy(byteTable[value], 0, calls, filled, 4);
						filled += 4;
						current++;
					}
					if (remainder > 0)
					{
						byte last = *current;
						Array.Copy(byteTable[last], 0, calls, filled, remainder);
					}
				}
				sequence = new Sequence(record, calls);
				cache.SetGenotype(name, sequence);
				return sequence;
			}
			return null;
		}

		public void Reset()
		{
		}

		/// <summary>
		/// Precomputes four codes for every byte value, lowest two bits first. Byte 228 (binary
		/// 11100100) gives codes 0, 1, 2, 3 in that order, so sample k of a block sits in byte k/4
		/// at bits 2·(k%4).
		/// </summary>
		private void BuildByteTable()
		{
			byteTable = new GenotypeCode[256][];
			for (int i = 0; i < byteTable.Length; i++)
			{
				int bits = i;
				GenotypeCode[] calls = new GenotypeCode[4];
				for (int j = 0; j < 4; j++)
				{
					byte value = (byte)(bits & 3);
					calls[j] = (GenotypeCode)value;
					bits >>= 2;
				}
				byteTable[i] = calls;
			}
		}
	}
}
